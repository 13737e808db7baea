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
	}

	/// <summary>The bar at the top of a page: it shows the page's header title.</summary>
	public class NavigationBar : WebControl
	{
		public NavigationBar() : base(HtmlTextWriterTag.H2) { }

		protected override void RenderContents(HtmlTextWriter writer)
		{
			Page page = Page as Page;
			writer.WriteEncodedText(page == null ? "" : page.HeaderTitle ?? "");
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
		protected override void OnClick(System.EventArgs e)
		{
			base.OnClick(e);
			Page.RaiseRule(this);
		}

		new Page Page { get { return (Page)base.Page; } }
	}

	public class Label : System.Web.UI.WebControls.Label
	{
	}

	public class DropDownBox : DropDownList
	{
		public void AddItem(DropDownItem item)
		{
			Items.Add(new ListItem(item.Text, item.Value));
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
