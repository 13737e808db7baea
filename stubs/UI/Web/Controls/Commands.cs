// Stand-in for the platform's client commands (Welririx.UI.Web.Controls.Cmd…): what an applet asks
// the browser to do to its controls. Each one changes the applet's ClientPage, which the web page
// then shows.
using System.Collections;
using System.Collections.Generic;

namespace Welririx.UI.Web.Controls
{
	public abstract class Command
	{
		internal abstract void Apply(ClientPage page);
	}

	public class CmdSetControlValue : Command
	{
		readonly string m_Id; readonly object m_Value;
		public CmdSetControlValue(string id, object value) { m_Id = id; m_Value = value; }
		internal override void Apply(ClientPage page) { page.SetValue(m_Id, m_Value); }
	}

	/// <summary>Sets an attribute of a control: "visible", "enabled", "disabled", "Required", …</summary>
	public class CmdSetControlAttribute : Command
	{
		readonly string m_Id; readonly string m_Name; readonly object m_Value;
		public CmdSetControlAttribute(string id, string name, object value) { m_Id = id; m_Name = name; m_Value = value; }
		/// <summary>A command for no control (a null id) changes nothing.</summary>
		internal override void Apply(ClientPage page) { if (m_Id != null) page.Attributes(m_Id)[m_Name.ToLowerInvariant()] = m_Value; }
	}

	/// <summary>Sets an attribute of an action button (its "visible" …).</summary>
	public class CmdSetActionButtonAttribute : CmdSetControlAttribute
	{
		public CmdSetActionButtonAttribute(string buttonId, bool isButton, string name, string value) : base(buttonId, name, value) { }
	}

	/// <summary>Moves the focus to a control: the plain page keeps no focus, so it changes nothing.</summary>
	public class CmdSetFocus : Command
	{
		public CmdSetFocus(string id) { }
		internal override void Apply(ClientPage page) { }
	}

	/// <summary>Runs a script in the browser: the platform's scripts are not on the plain page, so it changes nothing.</summary>
	public class CmdRenderScript : Command
	{
		public CmdRenderScript(string script) { }
		internal override void Apply(ClientPage page) { }
	}

	/// <summary>A message box: its text is shown on the next page.</summary>
	public class CmdShowMessageBox : Command
	{
		public enum MessageBoxType { Show, mbOKOnly, Question, UserInformation, Warning, YesNo, YESNO = YesNo, ERROR, Error = ERROR, EntryOkCancel, OK = mbOKOnly }
		public enum MessageBoxButton { OK, Cancel, Yes, No, YesNo, YES = Yes, NO = No, OKC }

		readonly string m_Text;
		public CmdShowMessageBox(MessageBoxType type, string title, string text, object icon, int width, int height, bool modal, object onAnswer, object tag) { m_Text = text; }
		internal override void Apply(ClientPage page) { page.Messages.Add(m_Text); }
	}

	/// <summary>Shows or hides a tab of a tab pane.</summary>
	public class CmdShowTab : CmdSetControlAttribute
	{
		public CmdShowTab(string tabPaneId, string tabId, bool show) : base(tabId, "visible", show) { }
	}

	/// <summary>Takes a tab off its tab pane.</summary>
	public class CmdRemoveTab : CmdSetControlAttribute
	{
		public CmdRemoveTab(string tabPaneId, string tabId) : base(tabId, "visible", false) { }
	}

	/// <summary>Puts a tab (one the markup holds) on its tab pane.</summary>
	public class CmdAddTab : CmdSetControlAttribute
	{
		public CmdAddTab(string tabPaneId, string caption, string tabId, string icon, int index, string appletId, string moniker, string method)
			: base(tabId, "visible", true) { }
	}

	/// <summary>Fills a tab with a user control.</summary>
	public class CmdFillTab : Command
	{
		readonly string m_Tab;
		readonly string m_Url;

		public CmdFillTab(string tabPaneId, string tabId, string url, bool reload, string data)
		{
			m_Tab = tabId;
			m_Url = url;
		}

		internal override void Apply(ClientPage page)
		{
			page.Tabs[m_Tab] = m_Url;
		}

		internal VisualApplet Applet;

		/// <summary>Loads the user control into its tab now, so that the applet finds its controls.</summary>
		public Welririx.Core.Result PreloadChildControls()
		{
			return Applet == null ? Welririx.Core.Result.Success : Applet.FillTab(null, m_Tab, m_Url);
		}
	}

	/// <summary>Empties a container of what was loaded into it.</summary>
	public class CmdClearContainerControl : Command
	{
		readonly string m_Id;
		public CmdClearContainerControl(string id) { m_Id = id; }
		internal override void Apply(ClientPage page) { if (m_Id != null) page.Tabs.Remove(m_Id); }
	}

	/// <summary>Shows or hides a command of an action button's menu.</summary>
	public class CmdSetActionButtonCommandsVisibility : CmdSetControlAttribute
	{
		public CmdSetActionButtonCommandsVisibility(string buttonId, bool visible, string commandId, bool value) : base(buttonId + "." + commandId, "visible", visible && value) { }
	}

	/// <summary>Opens an address in a browser window of its own: a link on the next page.</summary>
	public class CmdOpenChildBrowser : Command
	{
		readonly string m_Url;
		public CmdOpenChildBrowser(string url, int width, int height) { m_Url = url; }
		internal override void Apply(ClientPage page) { page.Browsers.Add(m_Url); }
	}

	/// <summary>Tells the user the record was saved.</summary>
	public class CmdUpdateRecordSuccess : Command
	{
		internal override void Apply(ClientPage page) { page.Messages.Add("The record was saved."); }
	}

	/// <summary>Shows a tab of a tab pane.</summary>
	public class CmdSetCurrentTab : CmdSetControlValue
	{
		public CmdSetCurrentTab(string tabPaneId, string tabId) : base(tabPaneId, tabId) { }
	}

	/// <summary>Shows or hides a button of the page.</summary>
	public class CmdSetInternalButtonVisible : CmdSetControlAttribute
	{
		public CmdSetInternalButtonVisible(string id, bool visible) : base(id, "visible", visible) { }
	}

	/// <summary>A message at the top of the page.</summary>
	public class CmdSetPageLevelMsg : Command
	{
		readonly string m_Text;
		public CmdSetPageLevelMsg(string title, string text, bool isError) { m_Text = text; }
		internal override void Apply(ClientPage page) { page.Messages.Add(m_Text); }
	}

	/// <summary>Disables (or enables) a button of the page.</summary>
	public class CmdSetInternalButtonDisabled : CmdSetControlAttribute
	{
		public CmdSetInternalButtonDisabled(string id, bool disabled) : base(id, "disabled", disabled) { }
	}

	public class CmdSetValidationMsg : Command
	{
		readonly string m_Id; readonly string m_Message;
		public CmdSetValidationMsg(string id, string message) { m_Id = id; m_Message = message; }
		internal override void Apply(ClientPage page) { page.ValidationMessages[m_Id] = m_Message; }
	}

	public class CmdAddDropDownSelection : Command
	{
		readonly string m_Id; readonly string m_Text; readonly string m_Value;
		public CmdAddDropDownSelection(string id, string text, string value) { m_Id = id; m_Text = text; m_Value = value; }
		internal override void Apply(ClientPage page) { page.DropDown(m_Id).Add(new DropDownSelection { Text = m_Text, Value = m_Value }); }
	}

	public class CmdClearDropDownBox : Command
	{
		readonly string m_Id;
		public CmdClearDropDownBox(string id) { m_Id = id; }
		internal override void Apply(ClientPage page) { page.DropDown(m_Id).Clear(); }
	}

	#region tree
	/// <summary>Adds a node under a parent node, replacing one of the same id.</summary>
	public class CmdAddTreeNode : TreeNodeCommand
	{
		readonly TreeNodeWeb m_Node;
		public CmdAddTreeNode(string treeId, string parentId, TreeNodeWeb node) : base(treeId, parentId) { m_Node = node; }
		protected override void Apply(TreeNodeWeb parent)
		{
			parent.Remove(m_Node.ID);
			parent.Children.Add(m_Node);
			parent.Expanded = true;
			parent.HasNoMoreNodes = false;
		}
	}

	/// <summary>Replaces a node by another, keeping its children.</summary>
	public class CmdTreeReplaceNode : TreeNodeCommand
	{
		readonly TreeNodeWeb m_Node;
		public CmdTreeReplaceNode(string treeId, string nodeId, TreeNodeWeb node) : base(treeId, nodeId) { m_Node = node; }
		protected override void Apply(TreeNodeWeb old)
		{
			old.ID = m_Node.ID;
			old.Text = m_Node.Text;
			old.IconUrl = m_Node.IconUrl;
			old.ContextMenu.Clear();
			old.ContextMenu.AddRange(m_Node.ContextMenu);
		}
	}

	/// <summary>A command on one node of a tree; nothing happens when the node is not there.</summary>
	public abstract class TreeNodeCommand : Command
	{
		readonly string m_Tree; readonly string m_Id;
		protected TreeNodeCommand(string treeId, string nodeId) { m_Tree = treeId; m_Id = nodeId; }
		protected abstract void Apply(TreeNodeWeb node);
		internal override void Apply(ClientPage page)
		{
			TreeNodeWeb node = page.Tree(m_Tree, m_Id).Find(m_Id);
			if (node != null)
				Apply(node);
		}
	}

	/// <summary>Removes a node's children, so that it can be filled again.</summary>
	public class CmdResetNode : TreeNodeCommand
	{
		public CmdResetNode(string treeId, string nodeId) : base(treeId, nodeId) { }
		protected override void Apply(TreeNodeWeb node) { node.Children.Clear(); }
	}

	/// <summary>Marks a node as a leaf: it shows no expander.</summary>
	public class CmdNoMoreTreeNodes : TreeNodeCommand
	{
		public CmdNoMoreTreeNodes(string treeId, string nodeId) : base(treeId, nodeId) { }
		protected override void Apply(TreeNodeWeb node) { node.HasNoMoreNodes = true; }
	}

	public class CmdTreeExpandNode : TreeNodeCommand
	{
		public CmdTreeExpandNode(string treeId, string nodeId) : base(treeId, nodeId) { }
		protected override void Apply(TreeNodeWeb node) { node.Expanded = true; }
	}

	public class CmdAddTreeContextMenuCommands : TreeNodeCommand
	{
		readonly bool m_Append; readonly MenuCommandCollection m_Commands;
		public CmdAddTreeContextMenuCommands(string treeId, string nodeId, bool append, MenuCommandCollection commands) : base(treeId, nodeId) { m_Append = append; m_Commands = commands; }
		protected override void Apply(TreeNodeWeb node)
		{
			if (!m_Append)
				node.ContextMenu.Clear();
			node.ContextMenu.AddRange(m_Commands);
		}
	}
	#endregion

	/// <summary>A node of a tree: its id, text, icon, menu of applet rules and children.</summary>
	public class TreeNodeWeb
	{
		readonly MenuCommandCollection m_ContextMenu = new MenuCommandCollection();
		readonly List<TreeNodeWeb> m_Children = new List<TreeNodeWeb>();

		public TreeNodeWeb(string id, string text) { ID = id; Text = text; }

		public string ID { get; set; }
		public string Text { get; set; }
		public string IconUrl { get; set; }
		public bool IsSortedByText { get; set; }
		public bool Expanded { get; set; }
		public bool HasNoMoreNodes { get; set; }
		/// <summary>False for a leaf: the node shows no expander.</summary>
		public bool MightHaveChildren { get { return !HasNoMoreNodes; } set { HasNoMoreNodes = !value; } }
		public MenuCommandCollection ContextMenu { get { return m_ContextMenu; } }
		public List<TreeNodeWeb> Children { get { return m_Children; } }

		/// <summary>This node or the node of that id below it.</summary>
		public TreeNodeWeb Find(string id)
		{
			if (ID == id)
				return this;
			foreach (TreeNodeWeb child in m_Children)
			{
				TreeNodeWeb found = child.Find(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal void Remove(string id)
		{
			m_Children.RemoveAll(delegate(TreeNodeWeb child) { return child.ID == id; });
		}
	}

	/// <summary>What a tree posts: the node the user acted on (expanded, or opened its menu).</summary>
	public class TreeSelectionState
	{
		public TreeSelectionState(string actionNodeId) { ActionNodeId = actionNodeId; }
		public string ActionNodeId { get; private set; }
	}

	/// <summary>An entry of a menu: its text and the applet rule it runs.</summary>
	public class MenuCommand
	{
		public MenuCommand() { IsInitiallyVisible = true; Visible = true; Enabled = true; Text = ""; Rule = ""; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
		public string CommandId { get { return ID; } set { ID = value; } }
		public MenuCommand(string text, string rule) : this() { Text = text; Rule = rule; }
		public string ID { get; set; }
		public string Text { get; set; }
		public string Rule { get; set; }
		public string DisplayText { get { return Text; } set { Text = value; } }
		public string ServerRule { get { return Rule; } set { Rule = value; } }
		public bool IsInitiallyVisible { get; set; }
	}
}
