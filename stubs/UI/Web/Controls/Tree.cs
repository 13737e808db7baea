// Stand-ins for the platform's tree and tab controls (Welririx.UI.Web.Controls). The tree shows the
// nodes its applet's commands put in the applet's ClientPage: a node's text selects it, "+" expands
// it (the tree's Rule, e.g. GetChildNodes) and each entry of its menu runs that applet rule. A tab
// page shows the user control its applet loaded into it; its header runs its Method.
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	[ParseChildren(true), PersistChildren(false)]
	public class Tree : WebControl, IPostBackEventHandler
	{
		readonly MenuCommandCollection m_RootMenu = new MenuCommandCollection();

		public Tree() : base(HtmlTextWriterTag.Div) { }

		/// <summary>The root node's menu as the markup lists it, when the applet gives it none.</summary>
		[PersistenceMode(PersistenceMode.InnerProperty)]
		public MenuCommandCollection RootMenu { get { return m_RootMenu; } }

		/// <summary>The id of the root node.</summary>
		public string RootId { get; set; }
		public string RootText { get; set; }

		TreeNodeWeb Root
		{
			get
			{
				TreeNodeWeb root = ((Page)Page).Applet.Client.Tree(ID, RootId ?? "Root");
				if (RootText != null)
					root.Text = RootText;
				if (root.ContextMenu.Count == 0)
					root.ContextMenu.AddRange(m_RootMenu);
				return root;
			}
		}

		/// <summary>Arguments: "select|node", "expand|node" or "rule|node|Method".</summary>
		public void RaisePostBackEvent(string argument)
		{
			string[] parts = argument.Split('|');
			Page page = (Page)Page;
			page.Applet.Client.SetValue(ID, new TreeSelectionState(parts[1]));
			if (parts[0] == "expand")
				page.RaiseRule(ID, Attributes["Rule"]);
			else if (parts[0] == "rule")
				page.RaiseRule(ID, parts[2]);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			TreeSelectionState selected = ((Page)Page).Applet.Client.GetValue(ID) as TreeSelectionState;
			RenderNode(writer, Root, selected == null ? null : selected.ActionNodeId);
		}

		void RenderNode(HtmlTextWriter writer, TreeNodeWeb node, string selectedId)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Ul);
			writer.RenderBeginTag(HtmlTextWriterTag.Li);
			if (!node.HasNoMoreNodes && node.Children.Count == 0)
				Link(writer, "expand|" + node.ID, "+");
			writer.Write(node.ID == selectedId ? "<b>" : "");
			Link(writer, "select|" + node.ID, node.Text);
			writer.Write(node.ID == selectedId ? "</b>" : "");
			foreach (MenuCommand command in node.ContextMenu)
				Link(writer, "rule|" + node.ID + "|" + command.Rule, "[" + command.Text + "]");
			System.Collections.Generic.List<TreeNodeWeb> children = new System.Collections.Generic.List<TreeNodeWeb>(node.Children);
			if (node.IsSortedByText || children.Exists(delegate(TreeNodeWeb child) { return child.IsSortedByText; }))
				children.Sort(delegate(TreeNodeWeb a, TreeNodeWeb b) { return string.Compare(a.Text, b.Text, System.StringComparison.OrdinalIgnoreCase); });
			foreach (TreeNodeWeb child in children)
				RenderNode(writer, child, selectedId);
			writer.RenderEndTag();
			writer.RenderEndTag();
		}

		void Link(HtmlTextWriter writer, string argument, string text)
		{
			writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, argument, true));
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(text);
			writer.RenderEndTag();
			writer.Write(" ");
		}
	}

	/// <summary>A set of tab pages, drawn one under another; it holds nothing but its tab pages.</summary>
	public class TabPane : Panel
	{
		/// <summary>The key of the record the tabs show.</summary>
		public object ReferenceValue { get; set; }

		public ControlCollection Pages { get { return Controls; } }

		/// <summary>A tab the applet adds is kept, so that it is there again on the next requests.</summary>
		protected override void AddedControl(Control control, int index)
		{
			base.AddedControl(control, index);
			TabPage tab = control as TabPage;
			Page page = Page as Page;
			if (tab != null && page != null && page.Applet != null && !page.Applet.Client.AddedTabs.ContainsKey(tab.ID))
				page.Applet.Client.AddedTabs[tab.ID] = new[] { ID, tab.ID, tab.Caption, tab.Method, tab.Moniker };
		}

		/// <summary>A tab the applet takes off stays off on the next requests.</summary>
		protected override void RemovedControl(Control control)
		{
			base.RemovedControl(control);
			Page page = Page as Page;
			if (control is TabPage && control.ID != null && page != null && page.Applet != null)
				Welririx.UI.Web.Controls.Page.AppletOf(this).Client.Attributes(control.ID)["visible"] = false;
		}

		/// <summary>Puts back the tabs the applet added on earlier requests.</summary>
		internal void Restore(ClientPage client)
		{
			foreach (string[] tab in client.AddedTabs.Values)
			{
				if (tab[0] == ID && FindControl(tab[1]) == null)
					Controls.Add(new TabPage(tab[1]) { Caption = tab[2], Method = tab[3], Moniker = tab[4] });
			}
		}

		protected override void AddParsedSubObject(object obj)
		{
			if (obj is TabPage)
				base.AddParsedSubObject(obj);
		}
	}

	/// <summary>A tab: its Moniker and Method name the applet rule that fills it when opened.</summary>
	public class TabPage : ContentPanel, IPostBackEventHandler
	{
		public TabPage() { }
		public TabPage(string id) { ID = id; }

		public string Title { get { return Caption; } set { Caption = value; } }
		public string Icon { get; set; }
		public string Moniker { get; set; }
		public string Method { get; set; }
		public string AppletId { get; set; }
		public string Caption { get; set; }

		/// <summary>Opening a tab runs its rule, unless its content is already shown.</summary>
		public void RaisePostBackEvent(string argument)
		{
			if (!((Page)Page).Applet.Client.Tabs.ContainsKey(ID))
				((Page)Page).RaiseRule(Parent.ID, Method, ID);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.H3);
			writer.AddAttribute(HtmlTextWriterAttribute.Href, Page.ClientScript.GetPostBackClientHyperlink(this, "", true));
			writer.RenderBeginTag(HtmlTextWriterTag.A);
			writer.WriteEncodedText(Caption ?? ID);
			writer.RenderEndTag();
			writer.RenderEndTag();
			base.Render(writer);
		}
	}

	/// <summary>A panel that shows the user control its applet loaded into it (SwapView, FillTab).</summary>
	public class ContentPanel : Panel
	{
		/// <summary>Shows a user control in the tab, on this request and the ones after it.</summary>
		public Result LoadContent(string url)
		{
			((Page)Page).Applet.Client.Tabs[ID] = url;
			Controls.Clear();
			Add(url);
			return Result.Success;
		}

		/// <summary>The content keeps one id, so that its controls post back under the names they showed.</summary>
		void Add(string url)
		{
			Control content = Page.LoadControl(url);
			content.ID = ID + "Content";
			Controls.Add(content);
		}

		/// <summary>Loads again what was loaded into the tab before.</summary>
		internal void Reload()
		{
			string url;
			if (((Page)Page).Applet.Client.Tabs.TryGetValue(ID, out url) && Controls.Count == 0)
				Add(url);
		}

	}
}
