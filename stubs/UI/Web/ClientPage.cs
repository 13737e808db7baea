// Stand-in for the platform's client side of an applet (the applet's Client): what the browser holds
// of the applet's controls, kept with the applet so that it lasts across pages and windows. A post
// writes the control values into it; the applet's commands (Page.AddCommand) change it; the web
// page shows it. Tests read and set it directly.
using System.Collections;
using System.Collections.Generic;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public class ClientPage
	{
		readonly Hashtable m_Values = new Hashtable();
		readonly Dictionary<string, Hashtable> m_Attributes = new Dictionary<string, Hashtable>();
		readonly Dictionary<string, TreeNodeWeb> m_Trees = new Dictionary<string, TreeNodeWeb>();
		readonly Dictionary<string, List<DropDownSelection>> m_DropDowns = new Dictionary<string, List<DropDownSelection>>();
		readonly Dictionary<string, string> m_Tabs = new Dictionary<string, string>();
		readonly List<string> m_Messages = new List<string>();
		readonly List<string> m_Browsers = new List<string>();
		readonly Hashtable m_ValidationMessages = new Hashtable();
		readonly List<string> m_Changed = new List<string>();

		readonly Dictionary<string, SearchField> m_SearchFields = new Dictionary<string, SearchField>();

		/// <summary>The search fields of a search page by control id.</summary>
		public Dictionary<string, SearchField> SearchFields { get { return m_SearchFields; } }
		/// <summary>The id of a search page's result grid, null until the page names it.</summary>
		public string SearchGrid { get; set; }

		/// <summary>Control values by control id.</summary>
		public Hashtable Values { get { return m_Values; } }
		/// <summary>The ids whose value a command set since the page was last shown.</summary>
		public List<string> Changed { get { return m_Changed; } }
		/// <summary>Messages to show on the next page.</summary>
		public List<string> Messages { get { return m_Messages; } }
		/// <summary>Addresses to open in browser windows of their own: links on the next page.</summary>
		public List<string> Browsers { get { return m_Browsers; } }
		public Hashtable ValidationMessages { get { return m_ValidationMessages; } }
		/// <summary>The tabs the applet added to a tab pane, by tab id: (pane, tab, caption, method, moniker).</summary>
		public Dictionary<string, string[]> AddedTabs { get { return m_AddedTabs; } }
		readonly Dictionary<string, string[]> m_AddedTabs = new Dictionary<string, string[]>();

		/// <summary>The control values last posted from a page, by control id: the page shows them
		/// again when it comes back from a window.</summary>
		public Hashtable Posted(string page)
		{
			Hashtable values;
			if (!m_Posted.TryGetValue(page, out values))
				m_Posted[page] = values = new Hashtable();
			return values;
		}
		readonly Dictionary<string, Hashtable> m_Posted = new Dictionary<string, Hashtable>();

		/// <summary>The content loaded into each tab page, by tab page id.</summary>
		public Dictionary<string, string> Tabs { get { return m_Tabs; } }

		/// <summary>The question the page asks, null when none is open.</summary>
		public ClientQuestion Question { get; set; }

		/// <summary>Answers the open question, as its button does.</summary>
		public Result Answer(string answer)
		{
			ClientQuestion question = Question;
			Question = null;
			return question == null || question.OnAnswer == null ? Result.Success : question.OnAnswer(answer);
		}

		public Result AddCommand(Command command)
		{
			command.Apply(this);
			return Result.Success;
		}

		public void SetValue(string id, object value)
		{
			m_Values[id] = value;
			if (!m_Changed.Contains(id))
				m_Changed.Add(id);
		}

		public object GetValue(string id)
		{
			return id == null ? null : m_Values[id];
		}

		/// <summary>The attributes that commands set on a control ("visible", "enabled", …).</summary>
		public Hashtable Attributes(string id)
		{
			Hashtable attributes;
			if (!m_Attributes.TryGetValue(id, out attributes))
				m_Attributes[id] = attributes = new Hashtable();
			return attributes;
		}

		public bool HasAttributes(string id)
		{
			return id != null && m_Attributes.ContainsKey(id);
		}

		/// <summary>The root node of a tree, made with its id on first use.</summary>
		public TreeNodeWeb Tree(string treeId, string rootId)
		{
			TreeNodeWeb root;
			if (!m_Trees.TryGetValue(treeId, out root))
				m_Trees[treeId] = root = new TreeNodeWeb(rootId, rootId);
			return root;
		}

		public TreeNodeWeb Tree(string treeId)
		{
			TreeNodeWeb root;
			return m_Trees.TryGetValue(treeId, out root) ? root : null;
		}

		/// <summary>The items of a drop-down box that commands added.</summary>
		public List<DropDownSelection> DropDown(string id)
		{
			List<DropDownSelection> items;
			if (!m_DropDowns.TryGetValue(id, out items))
				m_DropDowns[id] = items = new List<DropDownSelection>();
			return items;
		}

		public bool HasDropDown(string id)
		{
			return m_DropDowns.ContainsKey(id);
		}
	}

	public class DropDownSelection
	{
		public string Text { get; set; }
		public string Value { get; set; }
	}
}
