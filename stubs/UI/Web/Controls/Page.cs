// Stand-in for the platform's page base (Welririx.UI.Web.Controls.Page). A page shows one applet,
// found by the AppletID in its URL: on its first load it runs the applet's InitialLoad; on a
// post-back it writes the posted values into the bound components and the applet's ClientPage and
// runs the rule of the control that posted. Before rendering it fills the controls from the
// components and the ClientPage, or goes to the page the applet turned to (its open child's, its
// modal window, or its parent's once it closed). The controls inside a container that hosts a
// contained applet belong to that applet: its components, its ClientPage and its rules.
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Welririx.UI.Web.Controls
{
	public class Page : System.Web.UI.Page
	{
		string m_SourceId, m_Rule;
		object[] m_RuleArgs;
		VisualApplet m_RuleApplet;
		bool m_Close, m_Returned;
		string m_Messages;

		public string HeaderTitle { get; set; }
		public VisualApplet Applet { get; internal set; }
		/// <summary>True while the page holds no changes the user has not saved.</summary>
		public bool IsClean { get; set; }

		/// <summary>The applet a control belongs to: the one hosted by the container it sits in,
		/// else the page's.</summary>
		public static VisualApplet AppletOf(Control control)
		{
			for (Control parent = control.Parent; parent != null; parent = parent.Parent)
			{
				UserControlContainer container = parent as UserControlContainer;
				if (container != null && container.Hosted != null)
					return container.Hosted;
			}
			Page page = control.Page as Page;
			return page == null ? null : page.Applet;
		}

		/// <summary>The applet shown over another: its open child, or the one that an applet
		/// hosted in its page opened.</summary>
		static VisualApplet Over(VisualApplet applet)
		{
			if (applet.ActiveChild != null)
				return applet.ActiveChild;
			VisualDelegate hosted = applet.ChildDelegates.Find(delegate(VisualDelegate d) { return d.Applet.ActiveChild != null; });
			return hosted == null ? null : hosted.Applet.ActiveChild;
		}

		/// <summary>True for an applet shown in a container of its parent's page.</summary>
		static bool IsHosted(VisualApplet applet)
		{
			return applet.ParentApplet != null && applet.ParentApplet.ChildDelegates.Exists(delegate(VisualDelegate d) { return d.Applet == applet; });
		}

		/// <summary>The containers of the page that host a contained applet.</summary>
		List<UserControlContainer> Hosts()
		{
			return All<UserControlContainer>(this).FindAll(delegate(UserControlContainer c) { return c.Hosted != null; });
		}

		/// <summary>This page's path, as "~/Name.aspx".</summary>
		public string ViewPage { get { return AppRelativeVirtualPath; } }

		/// <summary>The address that shows an applet's current page.</summary>
		public static string AppletUrl(VisualApplet applet)
		{
			return applet.ViewPage + (applet.ViewPage.Contains("?") ? "&" : "?") + "AppletID=" + applet.AppletID;
		}

		/// <summary>The page's first navigation bar.</summary>
		public NavigationBar FindNaviBar()
		{
			List<NavigationBar> bars = All<NavigationBar>(this);
			return bars.Count == 0 ? null : bars[0];
		}

		/// <summary>Sends a command to the client: it changes the applet's ClientPage.</summary>
		public Welririx.Core.Result AddCommand(Command command)
		{
			if (command is CmdFillTab)
				((CmdFillTab)command).Applet = Applet;
			return Applet.Client.AddCommand(command);
		}

		/// <summary>Called by a control that posted: its applet rule runs once the posted values are
		/// in, with the control's Argument attribute as its argument when it has one.</summary>
		public void RaiseRule(Control source)
		{
			string rule = source is IAttributeAccessor ? ((IAttributeAccessor)source).GetAttribute("Rule") : null;
			string argument = source is IAttributeAccessor ? ((IAttributeAccessor)source).GetAttribute("Argument") : null;
			if (source is IButtonControl && ((IAttributeAccessor)source).GetAttribute("Close") == "true")
				m_Close = true;
			if ((source is IButtonControl || Request.Form["__EVENTTARGET"] == source.UniqueID) && m_SourceId == null && !string.IsNullOrEmpty(rule))
				m_RuleApplet = AppletOf(source);
			if (source is IButtonControl || Request.Form["__EVENTTARGET"] == source.UniqueID)
				RaiseRule(source.ID, rule, argument == null ? new object[0] : new object[] { argument });
		}

		public void RaiseRule(string sourceId, string rule, params object[] args)
		{
			if (m_SourceId == null && !string.IsNullOrEmpty(rule))
			{
				m_SourceId = sourceId;
				m_Rule = rule;
				m_RuleArgs = args;
			}
		}

		protected override void OnPreLoad(EventArgs e)
		{
			Applet = AppletSession.Current.Get(Request["AppletID"]);
			if (Applet == null)
				throw new InvalidOperationException("This page has no applet: open it from Default.aspx.");
			Applet.CurrentPage = this;
			Applet.VContext.Page = this;
			foreach (TabPane pane in All<TabPane>(this))
				pane.Restore(Applet.Client);
			// A tab's content may hold panels of its own: they are filled again in turn.
			List<ContentPanel> filled = new List<ContentPanel>();
			for (List<ContentPanel> next; (next = All<ContentPanel>(this).FindAll(tab => !filled.Contains(tab))).Count > 0; )
			{
				foreach (ContentPanel tab in next)
				{
					filled.Add(tab);
					tab.Reload();
				}
			}
			base.OnPreLoad(e);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (!IsPostBack && Applet.PageNeedsLoad)
			{
				Applet.PageNeedsLoad = false;
				Welririx.Core.Result result = Applet.LoadPage();
				if (result.HasFailed)
					Applet.Client.Messages.Add(result.Description);
			}
			// Shown again below a window that closed: the page comes back as it was left, before its
			// hosted applets load.
			else if (!IsPostBack)
			{
				m_Returned = true;
				foreach (Control control in All<Control>(this))
					Restore(control, AppletOf(control).Client.Posted(ViewPage));
			}
			base.OnLoad(e);
		}

		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);
			if (!IsPostBack)
				return;
			Binding.Write(this, Applet.CompList);
			foreach (UserControlContainer host in Hosts())
				Binding.Write(host, host.Hosted.CompList);
			foreach (Control control in All<Control>(this))
			{
				object value = PostedValue(control);
				if (value != null && control.ID != null)
				{
					VisualApplet owner = AppletOf(control);
					owner.Client.Values[control.ID] = value;
					owner.Client.Posted(ViewPage)[control.ID] = value;
					// A grid's state is one object: it is found by its page-wide id too (the quick
					// lookup's "_gdSearch").
					if (value is GridState && control.ClientID != control.ID)
						owner.Client.Values[control.ClientID] = value;
				}
			}
			if (Request.Form["__answer"] != null)
				Applet.Client.Answer(Request.Form["__answer"]);
			Applet.ShowGrids();
			Applet.Continue();
			foreach (Grid grid in All<Grid>(this))
			{
				if (grid.State.AddedRows.Count > 0)
					Applet.AddRows(grid.State);
				if (grid.State.UpdatedRows.Count > 0)
				{
					Welririx.Core.Result saved = Applet.UpdateRows(grid.State);
					grid.State.EditorKey = null;
					if (saved.HasFailed)
						Applet.Client.Messages.Add(saved.Description);
				}
			}
			if (m_Rule != null)
			{
				Welririx.Core.Result result = (m_RuleApplet ?? Applet).RunRule(m_SourceId, m_Rule, m_RuleArgs);
				if (result.HasFailed)
					Applet.Client.Messages.Add(result.Description);
				// A grid whose delete rule went through (asking nothing first) drops the rows marked for deletion.
				foreach (Grid grid in All<Grid>(this).FindAll(g => g.ID == m_SourceId && Request.Form[g.UniqueID + "$delete"] != null && !result.HasFailed && Applet.Client.Question == null && Over(Applet) == null))
					DropDeleted(grid.State);
			}
			if (m_Close)
				Applet.CloseWindow();
		}

		/// <summary>Takes the rows of the deleted keys off a grid: the items off the collection it
		/// shows, else the rows off its data.</summary>
		static void DropDeleted(GridState state)
		{
			foreach (object key in state.DeletedKeys)
			{
				Welririx.Core.Business.IComponentCollection collection = state.DataSource as Welririx.Core.Business.IComponentCollection;
				foreach (object item in collection == null ? new System.Collections.ArrayList() : new System.Collections.ArrayList(collection.Items))
				{
					if (Convert.ToString(Binding.GetPath(item, state.KeyColumn)) == Convert.ToString(key))
						collection.Remove((Welririx.Core.Business.IComponent)item);
				}
				for (int i = state.Data == null || collection != null ? -1 : state.Data.Rows.Count - 1; i >= 0; i--)
				{
					if (Convert.ToString(state.Row(i).Key) == Convert.ToString(key))
						state.Data.Rows.RemoveAt(i);
				}
			}
			state.DeletedKeys.Clear();
		}

		/// <summary>What the browser sent for the control (a text box's posted text, even when the
		/// page's own code set its Text again since).</summary>
		object PostedValue(Control control)
		{
			if (control is IEditableTextControl && Request.Form[control.UniqueID] != null)
				return Request.Form[control.UniqueID];
			if (control is Grid)
				return ((Grid)control).State;
			if (control is ICheckBoxControl)
				return ((ICheckBoxControl)control).Checked;
			if (control is ListControl)
				return ((ListControl)control).SelectedValue;
			// The browser's text, as it posted it: a page's own Load may have set the box since.
			if (control is IEditableTextControl)
				return control.Page.Request.Form[control.UniqueID] ?? ((ITextControl)control).Text;
			return null;
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			VisualApplet shown = Applet;
			while (shown != null && Over(shown) != null)
				shown = Over(shown);
			while (shown != null && (shown.IsClosed || IsHosted(shown)))
				shown = shown.ParentApplet;
			string page = shown == null || shown.ViewPage == null ? null : shown.ViewPage.Split('?')[0];
			if (shown != Applet || (page != null && !string.Equals(page, ViewPage, StringComparison.OrdinalIgnoreCase)))
			{
				Response.Redirect(shown == null ? "~/Default.aspx?message=" + HttpUtility.UrlEncode(string.Join(" ", Applet.Client.Messages.ToArray())) : AppletUrl(shown), false);
				Context.ApplicationInstance.CompleteRequest();
				return;
			}
			foreach (Grid grid in All<Grid>(this))
				grid.State.Grid = grid;
			// An applet hosted during the post (a tab's contained applet) loads before the page is drawn.
			foreach (UserControlContainer host in Hosts().FindAll(h => h.Hosted.PageNeedsLoad))
			{
				host.Hosted.PageNeedsLoad = false;
				Welririx.Core.Result loaded = host.Hosted.LoadPage();
				if (loaded.HasFailed)
					Applet.Client.Messages.Add(loaded.Description);
			}
			Applet.ShowGrids();
			Binding.Read(this, Applet.CompList);
			foreach (UserControlContainer host in Hosts())
				Binding.Read(host, host.Hosted.CompList);
			ShowClientPage();
			// What the code wrote straight on a label or a box is not posted: it is kept too, so that
			// the page comes back below a closed window as it was left.
			foreach (Control control in All<Control>(this))
			{
				if (control.ID == null)
					continue;
				if (control is SubProcessBox)
					AppletOf(control).Client.Posted(ViewPage)[control.ID] = ((SubProcessBox)control).Inner;
				else if (control is System.Web.UI.WebControls.Label)
					AppletOf(control).Client.Posted(ViewPage)[control.ID] = ((System.Web.UI.WebControls.Label)control).Text;
			}
			if (Header != null && !string.IsNullOrEmpty(HeaderTitle))
				Title = HeaderTitle;
		}

		/// <summary>Shows the values, items and attributes that the applet's commands set, and its messages.</summary>
		void ShowClientPage()
		{
			ClientPage client = Applet.Client;
			ShowClient(client, this, m_Returned ? client.Posted(ViewPage) : null);
			foreach (UserControlContainer host in Hosts())
			{
				ClientPage hosted = host.Hosted.Client;
				ShowClient(hosted, host, m_Returned ? hosted.Posted(ViewPage) : null);
				client.Messages.AddRange(hosted.Messages);
				foreach (object message in hosted.ValidationMessages.Values)
					client.Messages.Add(Convert.ToString(message));
				hosted.Changed.Clear();
				hosted.Messages.Clear();
				hosted.ValidationMessages.Clear();
			}
			foreach (object message in client.ValidationMessages.Values)
				client.Messages.Add(Convert.ToString(message));
			if (client.Messages.Count > 0)
				m_Messages = "<div class=\"messages\"><p>" + string.Join("</p><p>", client.Messages.ConvertAll(HttpUtility.HtmlEncode).ToArray()).Replace("\n", "<br/>") + "</p></div>";
			if (client.Question != null)
			{
				m_Messages += "<div class=\"question\"><p>" + HttpUtility.HtmlEncode(client.Question.Text) + "</p>";
				foreach (string answer in client.Question.Answers)
					m_Messages += "<input type=\"submit\" name=\"__answer\" value=\"" + HttpUtility.HtmlEncode(answer) + "\"/> ";
				m_Messages += "</div>";
			}
			foreach (string url in client.Browsers)
				m_Messages += "<p><a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" target=\"_blank\">" + HttpUtility.HtmlEncode(url) + "</a></p>";
			client.Browsers.Clear();
			client.Changed.Clear();
			client.Messages.Clear();
			client.ValidationMessages.Clear();
		}

		/// <summary>Shows what a client holds on the controls below the root; the values last posted
		/// (when given) on the drop-down boxes it fills again.</summary>
		static void ShowClient(ClientPage client, Control root, System.Collections.Hashtable posted)
		{
			foreach (Control control in All<Control>(root))
			{
				string id = control.ID;
				if (id == null)
					continue;
				if (client.HasDropDown(id) && control is ListControl)
				{
					ListControl list = (ListControl)control;
					// The item the browser posted stays picked once the list is filled again.
					string sPicked = list.SelectedValue;
					list.Items.Clear();
					foreach (DropDownSelection item in client.DropDown(id))
						list.Items.Add(new ListItem(item.Text, item.Value));
					SetValue(list, sPicked);
				}
				if (client.Changed.Contains(id))
					SetValue(control, client.GetValue(id));
				else if (posted != null && client.HasDropDown(id))
					Restore(control, posted);
				if (client.HasAttributes(id))
					SetAttributes(control, client.Attributes(id));
			}
		}

		/// <summary>Shows the value last posted for an unbound control.</summary>
		protected static void Restore(Control control, System.Collections.Hashtable posted)
		{
			if (control.ID != null && posted.ContainsKey(control.ID) && string.IsNullOrEmpty(control is IAttributeAccessor ? ((IAttributeAccessor)control).GetAttribute("Bind") : null))
				SetValue(control, posted[control.ID]);
		}

		static void SetValue(Control control, object value)
		{
			if (control is ICheckBoxControl)
				((ICheckBoxControl)control).Checked = value is bool ? (bool)value : Convert.ToString(value) == "True";
			else if (control is ListControl)
			{
				ListItem item = ((ListControl)control).Items.FindByValue(Convert.ToString(value));
				if (item != null)
					((ListControl)control).SelectedValue = item.Value;
			}
			else if (control is ITextControl)
				((ITextControl)control).Text = Convert.ToString(value);
			else if (control is SubProcessBox)
				((SubProcessBox)control).Inner = Convert.ToString(value);
		}

		static void SetAttributes(Control control, System.Collections.Hashtable attributes)
		{
			foreach (System.Collections.DictionaryEntry attribute in new System.Collections.Hashtable(attributes))
			{
				string name = (string)attribute.Key;
				bool on = attribute.Value is bool ? (bool)attribute.Value : Convert.ToString(attribute.Value).ToLowerInvariant() == "true";
				if (name == "visible")
					control.Visible = on;
				else if (name == "enabled" && control is WebControl)
					((WebControl)control).Enabled = on;
				else if (name == "disabled" && control is WebControl)
					((WebControl)control).Enabled = !on;
				else if (control is IAttributeAccessor)
					((IAttributeAccessor)control).SetAttribute(name, Convert.ToString(attribute.Value));
			}
		}

		/// <summary>Once the page is sent, the applet has no page until the next request.</summary>
		protected override void OnUnload(EventArgs e)
		{
			base.OnUnload(e);
			if (Applet != null && Applet.CurrentPage == this)
				Applet.CurrentPage = null;
			// The applets hosted in the page's containers let go of them too.
			foreach (VisualDelegate hosted in Applet == null ? new List<VisualDelegate>() : Applet.ChildDelegates.FindAll(d => d.Applet.CurrentPage == this))
			{
				hosted.Applet.CurrentPage = null;
				hosted.Applet.HostControl = null;
			}
		}

		/// <summary>Renders the page with its messages at the top of its form.</summary>
		protected override void Render(HtmlTextWriter writer)
		{
			if (m_Messages == null)
			{
				base.Render(writer);
				return;
			}
			System.IO.StringWriter page = new System.IO.StringWriter();
			base.Render(new HtmlTextWriter(page));
			string text = page.ToString();
			int form = text.IndexOf("<form", StringComparison.OrdinalIgnoreCase);
			int at = form < 0 ? 0 : text.IndexOf('>', form) + 1;
			writer.Write(text.Substring(0, at) + m_Messages + text.Substring(at));
		}

		/// <summary>Every control of a kind below the root.</summary>
		public static List<T> All<T>(Control root) where T : Control
		{
			List<T> found = new List<T>();
			foreach (Control control in root.Controls)
			{
				if (control is T)
					found.Add((T)control);
				found.AddRange(All<T>(control));
			}
			return found;
		}
	}
}
