// Stand-ins for the platform's web controls (Welririx.UI.Web.Controls): each is the ASP.NET
// control it is used as, rendered plainly.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	/// <summary>A block of comments or HTML text: a multi-line text box.</summary>
	public class HTMLComments : TextBox
	{
		public HTMLComments()
		{
			TextMode = TextBoxMode.MultiLine;
			Rows = 10;
			Columns = 70;
		}

		/// <summary>The text is written unindented, so that it posts back as it was.</summary>
		protected override void Render(HtmlTextWriter writer)
		{
			int indent = writer.Indent;
			writer.Indent = 0;
			base.Render(writer);
			writer.Indent = indent;
		}
	}

	/// <summary>The bar at the top of a page: it shows the page's header title, then its buttons.</summary>
	[ParseChildren(false), PersistChildren(true)]
	public class NavigationBar : WebControl
	{
		public NavigationBar() : base(HtmlTextWriterTag.Div) { }

		/// <summary>The buttons in the bar.</summary>
		public System.Collections.Generic.List<Button> Items
		{
			get { return Welririx.UI.Web.Controls.Page.All<Button>(this); }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			Page page = Page as Page;
			writer.RenderBeginTag(HtmlTextWriterTag.H2);
			writer.WriteEncodedText(page == null ? "" : page.HeaderTitle ?? "");
			writer.RenderEndTag();
			base.RenderContents(writer);
		}
	}

	/// <summary>A captioned group of controls: a panel drawn as a field set.</summary>
	public class GroupBox : Panel
	{
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>A text box. Its Rule attribute names the applet rule its change runs.</summary>
	public class EditBox : TextBox
	{
		/// <summary>The box's label, as messages name the field.</summary>
		public string LabelText { get; set; }

		protected override void OnTextChanged(System.EventArgs e)
		{
			base.OnTextChanged(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}

	public class CheckBox : System.Web.UI.WebControls.CheckBox
	{
		protected override void OnCheckedChanged(System.EventArgs e)
		{
			base.OnCheckedChanged(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}

	/// <summary>A button: its Rule attribute names the applet rule it runs.</summary>
	public class Button : System.Web.UI.WebControls.Button
	{
		public enum PredefinedButtons { None, New, Save, Delete, Select, Search, Clear, Close, Help, Action, RelatedInformation }

		/// <summary>The image the button shows.</summary>
		public string UpImageUrl { get; set; }

		readonly MenuCommandCollection m_ContextMenu = new MenuCommandCollection();

		/// <summary>The standard role of the button on a bar.</summary>
		public PredefinedButtons PredefinedType { get; set; }

		/// <summary>The menu the button opens.</summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public MenuCommandCollection ContextMenu { get { return m_ContextMenu; } }

		/// <summary>The rule the button's click runs.</summary>
		public string ClickRuleId { get { return Attributes["Rule"]; } }

		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}

	/// <summary>A button drawn as its text.</summary>
	public class TextButton : Button
	{
	}

	/// <summary>A label; with InfoViewer set and enabled it links to that page, or runs the rule
	/// its Rule attribute names (the applet opens the viewer).</summary>
	public class Label : System.Web.UI.WebControls.Label, IPostBackEventHandler
	{
		public string InfoViewer { get; set; }
		public bool InfoViewerEnabled { get; set; }

		public void RaisePostBackEvent(string argument)
		{
			((Page)Page).RaiseRule(this);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (InfoViewerEnabled && !string.IsNullOrEmpty(InfoViewer))
				writer.Write("<a href=\"" + System.Web.HttpUtility.HtmlAttributeEncode(Attributes["Rule"] == null ? InfoViewer : Page.ClientScript.GetPostBackClientHyperlink(this, "", true)) + "\">");
			base.RenderContents(writer);
			if (InfoViewerEnabled && !string.IsNullOrEmpty(InfoViewer))
				writer.Write("</a>");
		}
	}

	/// <summary>Picks an asset of a type: assets belong to Asset Management, which is licensed
	/// separately and refused here, so it offers none. It answers with the asset the host holds
	/// (its Bind path, by default the request's), as its drop-down (id + "_ddl") would, and shows
	/// its key.</summary>
	public class AssetControl : WebControl
	{
		public int AssetTypeValue { get; set; }
		public bool EnableInfoViewer { get; set; }
		public bool AssetRequired { get; set; }
		public string AssetTypeList { get; set; }
		public string AssetListID { get; set; }
		/// <summary>The component path of the host's applet that holds the asset's key.</summary>
		public string Bind { get; set; }

		/// <summary>The key of the asset the host holds; 1 (none) when it holds none.</summary>
		int HeldAsset
		{
			get
			{
				VisualApplet applet = Welririx.UI.Web.Controls.Page.AppletOf(this);
				if (applet == null)
				{
					return 1;
				}
				object key = Binding.GetValue(applet.CompList, Bind ?? "ServiceRequest.Asset.AssetKey");
				return System.Math.Max(1, Welririx.Core.Converter.CastToInt(key));
			}
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			VisualApplet applet = Welririx.UI.Web.Controls.Page.AppletOf(this);
			if (applet != null)
			{
				applet.Client.Values[ID + "_ddl"] = HeldAsset.ToString();
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			int key = HeldAsset;
			if (key > 1)
			{
				writer.Write("Asset " + key);
			}
			else
			{
				writer.Write("(no assets)");
			}
		}
	}

	public class DropDownBox : DropDownList
	{
		/// <summary>
		/// Adds an item to the box. The applet's client lists it too, as a command's item, so that the
		/// box offers it again when its page is drawn anew (below a window that closed).
		/// </summary>
		public void AddItem(DropDownItem item)
		{
			Items.Add(new ListItem(item.Text, item.Value));
			VisualApplet oApplet = Welririx.UI.Web.Controls.Page.AppletOf(this);
			if (oApplet != null)
			{
				oApplet.Client.AddCommand(new CmdAddDropDownSelection(ID, item.Text, item.Value));
			}
		}

		/// <summary>The path of a component collection whose items the box lists after the items
		/// of its markup, each by its ItemText and ItemValue properties.</summary>
		public string ItemsBind { get; set; }
		public string ItemText { get; set; }
		public string ItemValue { get; set; }

		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			System.Collections.IEnumerable items = ItemsBind == null || Page.Applet == null ? null : Binding.GetValue(Page.Applet.CompList, ItemsBind) as System.Collections.IEnumerable;
			foreach (object item in items ?? new object[0])
			{
				string value = System.Convert.ToString(Binding.GetPath(item, ItemValue));
				if (Items.FindByValue(value) == null)
					Items.Add(new ListItem(System.Convert.ToString(Binding.GetPath(item, ItemText)), value));
			}
		}

		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}

	/// <summary>An item of a drop-down box; the markup lists the items as asp:ListItem.</summary>
	public class DropDownItem : Control
	{
		public DropDownItem() { }

		public DropDownItem(string text, string value, object tag)
		{
			Text = text;
			Value = value;
		}

		public string Text { get; set; }
		public string Value { get; set; }
	}

	public class RadioButtonArray : RadioButtonList
	{
		protected override void OnSelectedIndexChanged(System.EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>Hosts a child applet (its Moniker attribute) or a user control its applet loads.
	/// A hosted stand-in child shows its fields here, and the post writes them back to it. A
	/// hosted contained applet is opened on the value its Bind attribute names (InitViewEx) and
	/// shows its own user control here.</summary>
	public class UserControlContainer : ContentPanel
	{
		public string Moniker { get; set; }
		public string AppletId { get; set; }
		public string AppletMoniker { get; set; }
		/// <summary>The component path of the page's applet whose value the hosted applet opens on.</summary>
		public string Bind { get; set; }

		/// <summary>The contained applet the container hosts; null for a stand-in or none.</summary>
		public ContainedVisualApplet Hosted
		{
			get
			{
				Page page = Page as Page;
				VisualDelegate child = Moniker == null || page == null || page.Applet == null ? null : page.Applet.FindChild(Moniker);
				return child == null ? null : child.Applet as ContainedVisualApplet;
			}
		}

		StandIns.ControlStandIn Child
		{
			get
			{
				Page page = Page as Page;
				VisualDelegate child = Moniker == null || page == null || page.Applet == null ? null : page.Applet.FindChild(Moniker);
				return child == null ? null : child.Applet as StandIns.ControlStandIn;
			}
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			ContainedVisualApplet hosted = Hosted;
			if (hosted != null)
			{
				hosted.CurrentPage = Page;
				hosted.HostControl = this;
				if (hosted.Container == null)
					hosted.InitViewEx(string.IsNullOrEmpty(Bind) ? null : Binding.GetValue(((Page)Page).Applet.CompList, Bind), this);
				if (hosted.PageNeedsLoad)
				{
					hosted.PageNeedsLoad = false;
					hosted.LoadPage();
				}
			}
			StandIns.ControlStandIn child = Child;
			if (child == null || !Page.IsPostBack)
				return;
			foreach (StandIns.StandInField field in child.Fields)
			{
				string value = Page.Request.Form[UniqueID + "$" + field.Name];
				if (value != null)
					child.SetField(field, value);
			}
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			base.RenderContents(writer);
			StandIns.ControlStandIn child = Child;
			if (child == null)
				return;
			foreach (StandIns.StandInField field in child.Fields)
			{
				writer.Write("<label>" + System.Web.HttpUtility.HtmlEncode(field.Label) + " ");
				string value = System.Web.HttpUtility.HtmlAttributeEncode(child.GetField(field));
				if (field.Choices == null)
					writer.Write("<input name=\"" + UniqueID + "$" + field.Name + "\" value=\"" + value + "\"/>");
				else
				{
					writer.Write("<select name=\"" + UniqueID + "$" + field.Name + "\">");
					foreach (System.Data.DataRow row in field.Choices.Rows)
					{
						string key = System.Convert.ToString(row[0]);
						writer.Write("<option value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(key) + "\"" + (key == child.GetField(field) ? " selected=\"selected\"" : "") + ">" +
							System.Web.HttpUtility.HtmlEncode(System.Convert.ToString(row[1])) + "</option>");
					}
					writer.Write("</select>");
				}
				writer.Write("</label> ");
			}
		}
	}

	public class RadioButton : System.Web.UI.WebControls.RadioButton
	{
	}

	/// <summary>Overrides the bindings of a hosted control; the stand-in binds nothing more.</summary>
	public class UCCBindOverride : Control
	{
	}

	/// <summary>A box whose inner HTML the applet writes.</summary>
	public class SubProcessBox : Panel
	{
		/// <summary>Kept in the view state, as a label's text is, across the page's postbacks.</summary>
		public string Inner
		{
			get { return (string)ViewState["Inner"]; }
			set { ViewState["Inner"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write(Inner);
			base.RenderContents(writer);
		}
	}

	/// <summary>The map is not part of this module: the stand-in draws a note in its place.</summary>
	public class MapDrawer : WebControl
	{
		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.Write("(map)");
		}
	}

	/// <summary>Attachments are not part of this module: the stand-in draws nothing.</summary>
	public class AttachmentsCtl : WebControl
	{
	}

	public class GroupArea : Panel
	{
	}

	/// <summary>A button with a menu of actions.</summary>
	/// <summary>A button with a menu: each visible command of its menu is a button that runs the
	/// command's rule. A command is hidden by its Visible, or by the client attribute
	/// "visible" of "buttonId.commandId".</summary>
	[ParseChildren(true), PersistChildren(false)]
	public class ActionButton : Button
	{
		bool Shows(MenuCommand command)
		{
			ClientPage client = Page == null ? null : ((Page)Page).Applet.Client;
			string id = ID + "." + command.CommandId;
			if (client != null && client.HasAttributes(id) && client.Attributes(id).ContainsKey("visible"))
				return (bool)client.Attributes(id)["visible"];
			return command.Visible;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			for (int i = 0; Page.IsPostBack && i < ContextMenu.Count; i++)
			{
				if (Page.Request.Form[UniqueID + "$cmd" + i] != null)
					((Page)Page).RaiseRule(ID, ContextMenu[i].Rule);
			}
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.WriteEncodedText(Text + ": ");
			for (int i = 0; i < ContextMenu.Count; i++)
			{
				if (Shows(ContextMenu[i]) && Enabled)
					writer.Write("<input type=\"submit\" name=\"" + UniqueID + "$cmd" + i + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(ContextMenu[i].Text) + "\"/> ");
			}
		}
	}

	/// <summary>A page shown inside the service request info viewer.</summary>
	public class InfoViewerPage : Page
	{
	}
}
