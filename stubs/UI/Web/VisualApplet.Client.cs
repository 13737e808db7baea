// Stand-in for the platform's applets, continued: the applet's side of its pages. Its Client holds
// what the browser shows and its Page is the web page showing it; VContext tells which control
// raised the rule that runs; messages, validation, local strings, tab contents and grids bound to
// component collections.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	/// <summary>The context of the rule that runs: the control that raised it and the page.</summary>
	public class VisualContext : Welririx.Core.Context
	{
		public VisualContext() { }

		public VisualContext(string instanceId, Controls.Page page, string sourceId, string appletId, string moniker, object data, object instance = null)
		{
			InstanceId = instanceId;
			Page = page;
			SourceID = sourceId;
			AppletID = appletId;
			Moniker = moniker == null ? null : new Welririx.Core.Business.Moniker(moniker);
			Data = data;
		}

		/// <summary>A context of the applet of that id, with the control values its caller holds.</summary>
		public VisualContext(string instanceId, Controls.Page page, Hashtable controlValues, string appletId, string moniker, object data)
			: this(instanceId, page, (string)null, appletId, moniker, data)
		{
			ControlValues = controlValues;
		}

		public string AppletID { get; set; }
		public Welririx.Core.Business.Moniker Moniker { get; set; }
		public string SourceID { get; set; }
		public Controls.Page Page { get; set; }
		public Hashtable ControlValues { get; set; }
		/// <summary>Values shared by the applets of the user's session.</summary>
		public Hashtable Session { get; set; }
		public object Data { get; set; }
		public VisualApplet Instance { get; set; }
		public Welririx.Core.Users.User CurrentUser { get; set; }
	}

	public abstract partial class VisualApplet
	{
		readonly ClientPage m_Client;
		readonly VisualContext m_Context = new VisualContext();
		readonly Stack<string> m_Windows = new Stack<string>();
		/// <summary>The tabs loaded below each open window, when it opened.</summary>
		readonly Stack<List<string>> m_BelowTabs = new Stack<List<string>>();

		/// <summary>What the client shows of this applet's controls.</summary>
		public ClientPage Client { get { return m_Client; } }

		Controls.Page m_Headless;

		/// <summary>The web page showing the applet; outside a request, or for an applet hosted in
		/// a container of its parent's page, a page with no controls whose commands still reach the
		/// Client.</summary>
		public Controls.Page Page
		{
			get
			{
				Controls.Page shown = CurrentPage as Controls.Page;
				if (shown != null && shown.Applet == this)
					return shown;
				if (m_Headless == null)
					m_Headless = new Controls.Page { Applet = this };
				return m_Headless;
			}
		}

		public VisualContext VContext
		{
			get
			{
				m_Context.InstanceId = AppletID;
				m_Context.ControlValues = m_Client.Values;
				m_Context.Session = AppletSession.Values;
				m_Context.Instance = this;
				if (m_Context.Moniker == null)
					m_Context.Moniker = new Welririx.Core.Business.Moniker(GetType().FullName);
				m_Context.CurrentUser = CurrentUser;
				return m_Context;
			}
		}

		protected VisualApplet()
		{
			m_Client = new ClientPage();
		}

		public bool IsClean { get; set; }

		/// <summary>Runs on each post before its rule: an applet with a step left pending takes it up.</summary>
		protected virtual Result CheckContinue()
		{
			return Result.Success;
		}

		internal Result Continue()
		{
			return CheckContinue();
		}

		/// <summary>Keeps or restores what the applet saves across its pages; nothing by default.</summary>
		protected virtual void SaveStateSettings() { }
		protected virtual void SaveStateSettings(bool final) { }
		protected virtual Result RetrieveStateSettings() { return Result.Success; }

		/// <summary>Checks the applet's entries before its host goes on.</summary>
		public virtual Result OnValidate() { return Result.Success; }

		/// <summary>Opens the applet inside a control of its host's page.</summary>
		public virtual Result InitViewEx(object key, string id) { return InitView(key); }
		public virtual Result InitViewEx(object key, UserControlContainer container) { return InitView(key); }

		/// <summary>The rule of a page's Clear button.</summary>
		public virtual Result DefaultClearRule()
		{
			return Result.Success;
		}

		/// <summary>The page extensions configured for the applet's pages: none are configured here.</summary>
		protected virtual Result GetAgencyPageExtension(out AgencyPageExtensionColl coll, out string linkedPageName)
		{
			coll = new AgencyPageExtensionColl();
			linkedPageName = null;
			return Result.Success;
		}

		public T GetStateValue<T>(string key)
		{
			object value = GetStateValue(key);
			return value is T ? (T)value : default(T);
		}

		protected Result SetViewPage(string url, bool newWindow)
		{
			return SetViewPage(url);
		}

		public Result OpenErrorBox(Result result)
		{
			return OpenMessageBox(result.Description);
		}

		/// <summary>A local string by key into text, with {0}… filled.</summary>
		public Result LoadLocalString(ref string text, string key, params object[] args)
		{
			text = LoadLocalString(key, args);
			return Result.Success;
		}

		/// <summary>A text of the owner's (InspectionApplet.WindowTitle), else of the key, with {0}… filled.</summary>
		public string LoadLocalString(string key, Type owner, params object[] args)
		{
			string text = LocalStrings.Get(owner, key);
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		/// <summary>Opens the generic lookup that the applet's definition names (the stand-in
		/// lookup "&lt;applet&gt;.GenericLookup"); the delegate gets the lookup's grid.</summary>
		public Result OpenGenericSearchWindow(EventDelegate onClose, bool modal, bool multiSelect)
		{
			return CallChildApplet(GetType().FullName + ".GenericLookup", onClose);
		}

		/// <summary>Runs the public method a control names as its rule, as a post from that control does.</summary>
		public Result RunRule(string sourceId, string rule, params object[] args)
		{
			VContext.SourceID = sourceId;
			foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
			{
				ParameterInfo[] parameters = method.GetParameters();
				if (method.Name != rule || method.ReturnType != typeof(Result))
					continue;
				if (parameters.Length == 0)
					return (Result)method.Invoke(this, null);
				if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
					return (Result)method.Invoke(this, new object[] { args ?? new object[0] });
				if (parameters.Length == 1)
				{
					object arg = args != null && args.Length > 0 ? args[0] : null;
					Type type = parameters[0].ParameterType;
					if (arg != null && !type.IsInstanceOfType(arg) && arg is IConvertible)
						arg = Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
					return (Result)method.Invoke(this, new object[] { arg });
				}
			}
			return new Result(1, ResultSeverity.Error, GetType().FullName + " has no rule " + rule + ".");
		}

		#region controls
		public Control FindControl(string id)
		{
			return ViewRoot == null ? null : Binding.Find(ViewRoot, id);
		}

		/// <summary>The container of the parent's page that shows a hosted applet; null otherwise.</summary>
		public Control HostControl { get; internal set; }

		/// <summary>The controls the applet shows: its container's, its page's, or outside a
		/// request those added to its page with no controls.</summary>
		Control ViewRoot { get { return HostControl ?? CurrentPage ?? m_Headless; } }

		public T FindControl<T>(string id) where T : Control
		{
			return FindControl(id) as T;
		}

		/// <summary>Control ids are plain: one page holds one control of an id.</summary>
		public string GetDecoratedName(string id)
		{
			return id;
		}

		/// <summary>The value of the first control whose id contains the text; null when none has one.</summary>
		/// <summary>The value of the control of that id, or else of one whose (decorated) id ends
		/// with it, or else contains it.</summary>
		public object GetControlValueContaining(string part)
		{
			if (m_Client.Values.ContainsKey(part))
				return m_Client.Values[part];
			object contained = null;
			foreach (DictionaryEntry entry in m_Client.Values)
			{
				if (((string)entry.Key).EndsWith(part))
					return entry.Value;
				if (contained == null && ((string)entry.Key).Contains(part))
					contained = entry.Value;
			}
			return contained;
		}

		public T GetControlValueContaining<T>(string part)
		{
			object value = GetControlValueContaining(part);
			return value is T ? (T)value : default(T);
		}

		public T GetControlValContaining<T>(string part)
		{
			return GetControlValueContaining<T>(part);
		}

		public System.Web.UI.Control GetByID(string id)
		{
			return FindControl(id);
		}

		public object GetControlValContaining(string part)
		{
			return GetControlValueContaining(part);
		}

		public Result SetControlValue(string id, object value)
		{
			return m_Client.AddCommand(new CmdSetControlValue(id, value));
		}

		/// <summary>Sets the value of the control whose id contains the text.</summary>
		public Result SetControlValueContaining(string part, object value)
		{
			foreach (string id in m_Client.Values.Keys)
			{
				if (id.Contains(part))
					return SetControlValue(id, value);
			}
			return SetControlValue(part, value);
		}

		public Result SetControlAttribute(string id, string name, object value)
		{
			return m_Client.AddCommand(new CmdSetControlAttribute(id, name, value));
		}

		/// <summary>Shows a user control in a container of the page (a tab page or other holder).</summary>
		public Result SwapView(string containerId, string url)
		{
			return FillTab(null, containerId, url);
		}

		/// <summary>Opens the lookup of another module's field; its pick is set at the bound path.</summary>
		/// <summary>The lookup of the field whose control raised the rule: the platform's field
		/// lookups are set up per field, and none is set up here.</summary>
		public Result SystemPopupSearch()
		{
			return Result.Success;
		}

		public Result SystemPopupSearch(string moniker, string path)
		{
			SaveStateValue("SystemPopupPath", path);
			return CallChildApplet(moniker + "LookupApplet", new EventDelegate(SystemPopupClosed), path);
		}

		public Result SystemPopupClosed(params object[] values)
		{
			string path = GetStateValue("SystemPopupPath") as string;
			if (path != null && values != null && values.Length > 0)
				Binding.SetValue(CompList, path, values[0]);
			return Result.Success;
		}

		/// <summary>Loads a user control into a tab page of the page shown, and on its later requests.</summary>
		public Result FillTab(string tabPaneId, string tabPageId, string url)
		{
			ContentPanel tab = FindControl(tabPageId) as ContentPanel;
			if (tab != null)
				return tab.LoadContent(url);
			m_Client.Tabs[tabPageId] = url;
			return Result.Success;
		}
		#endregion

		#region windows and messages
		/// <summary>Closes the window the applet opened over its page; a rule name given runs on the
		/// page below. When no window is open, the applet itself closes.</summary>
		public Result CloseModalView(params object[] values)
		{
			return CloseModalView(true, values);
		}

		/// <summary>As CloseModalView; when notify is false the caller's callback is not run.</summary>
		public Result CloseModalView(bool notify, params object[] values)
		{
			if (m_Windows.Count == 0)
				return CloseView(notify, values);
			ViewPage = PopWindow();
			PageNeedsLoad = false;
			string rule = values != null && values.Length > 0 ? values[0] as string : null;
			if (rule == null || !Array.Exists(GetType().GetMethods(), delegate(MethodInfo m) { return m.Name == rule; }))
				return Result.Success;
			object[] args = new object[values.Length - 1];
			Array.Copy(values, 1, args, 0, args.Length);
			// Values handed on as one array (CloseModalView(rule, args)) reach the rule as they are.
			if (args.Length == 1 && args[0] is object[])
				args = (object[])args[0];
			return RunRule(null, rule, args);
		}

		/// <summary>Closes the window over the applet's page without a rule: its Cancel.</summary>
		public Result CloseWindow()
		{
			if (m_Windows.Count > 0)
				ViewPage = PopWindow();
			PageNeedsLoad = false;
			return Result.Success;
		}

		/// <summary>Keeps the page below a window that opens, and the tabs it has loaded.</summary>
		void PushWindow()
		{
			m_Windows.Push(ViewPage);
			m_BelowTabs.Push(new List<string>(m_Client.Tabs.Keys));
		}

		/// <summary>The page below the window that closes. The tabs the window loaded go with it, so
		/// that the window opened again starts with none of its tabs loaded.</summary>
		string PopWindow()
		{
			List<string> below = m_BelowTabs.Pop();
			foreach (string tab in new List<string>(m_Client.Tabs.Keys))
			{
				if (!below.Contains(tab))
					m_Client.Tabs.Remove(tab);
			}
			return m_Windows.Pop();
		}

		public Result OpenMessageBox(string text)
		{
			m_Client.Messages.Add(text);
			return Result.Success;
		}

		public Result OpenErrorBox(Exception e)
		{
			return OpenMessageBox(e.Message);
		}

		public Result SetValidationMessage(string id, string message)
		{
			return m_Client.AddCommand(new CmdSetValidationMsg(id, message));
		}

		/// <summary>False when a control that the markup marks Required="true" is empty, or when a
		/// box holds a value not of its kind: a number or a date, as its DataType attribute or else
		/// the property its Bind names says. Only the page being posted is checked (not the one
		/// below a window that closed).</summary>
		public bool ValidatePageControls()
		{
			bool valid = true;
			bool posted = CurrentPage == null || System.Web.HttpContext.Current == null || System.Web.HttpContext.Current.Handler == CurrentPage;
			foreach (Control control in ViewRoot == null || !posted ? new List<Control>() : Controls.Page.All<Control>(ViewRoot))
			{
				IAttributeAccessor attributes = control as IAttributeAccessor;
				if (attributes != null && string.Equals(attributes.GetAttribute("Required"), "true", StringComparison.OrdinalIgnoreCase) && control is ITextControl && ((ITextControl)control).Text.Trim() == "")
				{
					valid = false;
					SetValidationMessage(control.ID, LabelOf(control) + " is required.");
				}
				else if (control is IEditableTextControl && attributes != null)
				{
					Type oKind = KindOf(control, attributes);
					string sText = ((ITextControl)control).Text.Trim();
					if (oKind != null && sText != "" && !Binding.Converts(sText, oKind))
					{
						valid = false;
						SetValidationMessage(control.ID, LabelOf(control) + (oKind == typeof(DateTime) ? " is not a date." : " is not a number."));
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// The label that messages name a box by: its LabelText, else its id.
		/// </summary>
		static string LabelOf(Control control)
		{
			EditBox oBox = control as EditBox;
			if (oBox != null && !string.IsNullOrEmpty(oBox.LabelText))
			{
				return oBox.LabelText;
			}
			return control.ID;
		}

		/// <summary>
		/// The kind of value a box takes: DateTime for a date, decimal or the property's own type for
		/// a number; null for a box of text. The markup's DataType attribute ("Date", "Number") says
		/// it, else the type of the property that its Bind attribute names.
		/// </summary>
		Type KindOf(Control control, IAttributeAccessor attributes)
		{
			DataType eDeclared;
			string sPath = attributes.GetAttribute("Bind");
			if (Enum.TryParse(attributes.GetAttribute("DataType"), true, out eDeclared))
			{
				if (eDeclared == DataType.Date || eDeclared == DataType.DateTime)
				{
					return typeof(DateTime);
				}
				if (eDeclared == DataType.Number || eDeclared == DataType.Money)
				{
					return typeof(decimal);
				}
				return null;
			}
			if (string.IsNullOrEmpty(sPath))
			{
				return null;
			}
			VisualApplet oOwner = Controls.Page.AppletOf(control) ?? this;
			Type oType = Binding.TypeAt(oOwner.CompList, sPath);
			if (oType == typeof(DateTime) || (oType != null && oType.IsPrimitive && oType != typeof(bool) && oType != typeof(char)) || oType == typeof(decimal))
			{
				return oType;
			}
			return null;
		}

		/// <summary>A text of the module's strings file, with {0}… filled.</summary>
		public string LoadLocalString(string key, params object[] args)
		{
			string text = LocalStrings.Get(key);
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		/// <summary>A text of the strings file of the owner's module, with {0}… filled.</summary>
		public string LoadLocalString(string key, Type owner, params string[] args)
		{
			return LoadLocalString(key, (object[])args);
		}

		/// <summary>Enables or disables a control.</summary>
		public Result EnableControl(string id, bool enabled)
		{
			return SetControlAttribute(id, "enabled", enabled);
		}
		#endregion

		#region grids bound to component collections
		/// <summary>Adds a grid's new rows to the collection it shows, then shows it again.</summary>
		protected virtual Result AddGridRows(GridState grid)
		{
			IComponentCollection collection = grid.DataSource as IComponentCollection;
			if (collection == null)
				return Result.Success;
			foreach (GridState.GridRow row in grid.AddedRows)
			{
				IComponent item = collection.NewItem();
				foreach (GridColumn column in grid.Columns)
				{
					if (column.Bind != null && row.Cells.IndexOf(column.ID) >= 0)
						Binding.SetPath(item, column.Bind, row.Cells[column.ID].Value);
				}
			}
			grid.AddedRows.Clear();
			return UpdateGridStates();
		}

		/// <summary>Deletes the rows marked for deletion from the collection a grid shows, and their records.</summary>
		protected Result DeleteGridRows(GridState grid)
		{
			Result result = Result.Success;
			IComponentCollection collection = grid.DataSource as IComponentCollection;
			if (collection == null)
				return result;
			foreach (object key in grid.DeletedKeys)
			{
				foreach (IComponent item in new ArrayList(collection.Items))
				{
					if (Convert.ToString(Binding.GetPath(item, grid.KeyColumn)) == Convert.ToString(key))
					{
						result += item.Delete();
						collection.Remove(item);
					}
				}
			}
			grid.DeletedKeys.Clear();
			return result + UpdateGridStates();
		}

		/// <summary>Applies the rows added to and deleted from each bound grid, and the rows edited
		/// in any grid.</summary>
		public Result SaveGridData()
		{
			Result result = Result.Success;
			foreach (GridState grid in BoundGrids())
			{
				if (grid.AddedRows.Count > 0)
					result += AddGridRows(grid);
				if (grid.DeletedKeys.Count > 0)
					result += DeleteGridRows(grid);
			}
			foreach (object value in new ArrayList(m_Client.Values.Values))
			{
				GridState grid = value as GridState;
				if (grid != null && grid.UpdatedRows.Count > 0)
					result += UpdateRows(grid);
			}
			return result;
		}

		/// <summary>Saves the rows edited in a grid: the cells of its bound columns go into the
		/// item of the row's key in the collection it shows, which is updated.</summary>
		protected virtual Result UpdateGridRows(GridState grid)
		{
			Result result = Result.Success;
			IComponentCollection collection = grid.DataSource as IComponentCollection;
			foreach (GridState.GridRow row in collection == null ? new List<GridState.GridRow>() : grid.UpdatedRows)
			{
				foreach (IComponent item in collection.Items)
				{
					if (Convert.ToString(Binding.GetPath(item, grid.KeyColumn)) != Convert.ToString(row.Key))
						continue;
					foreach (GridColumn column in grid.Columns)
					{
						if (column.Bind != null && row.Cells.IndexOf(column.ID) >= 0)
							Binding.SetPath(item, column.Bind, Convert.ToString(row.Cells[column.ID].Value));
					}
					result += item.Update();
				}
			}
			return result;
		}

		/// <summary>The page engine's call for a grid whose rows were edited.</summary>
		internal Result UpdateRows(GridState grid)
		{
			Result result = UpdateGridRows(grid);
			grid.UpdatedRows.Clear();
			return result;
		}

		/// <summary>Shows every bound grid again from its collection.</summary>
		protected Result UpdateGridStates()
		{
			foreach (GridState grid in BoundGrids())
			{
				grid.DataSource = Binding.GetValue(CompList, grid.Bind);
				System.Data.DataTable table = new System.Data.DataTable();
				table.Columns.Add(grid.KeyColumn ?? "Key", typeof(object));
				foreach (GridColumn column in grid.Columns)
					table.Columns.Add(column.ID);
				foreach (object item in grid.DataSource as IEnumerable ?? new object[0])
				{
					System.Data.DataRow row = table.NewRow();
					row[0] = grid.KeyColumn == null ? null : Binding.GetPath(item, grid.KeyColumn);
					foreach (GridColumn column in grid.Columns)
						row[column.ID] = column.Bind == null ? null : Binding.Text(Binding.GetPath(item, column.Bind));
					table.Rows.Add(row);
				}
				grid.AddData(table, false);
			}
			return Result.Success;
		}

		/// <summary>The page engine's calls: the rows a grid posted, and the bound grids shown again.</summary>
		internal Result AddRows(GridState grid)
		{
			return AddGridRows(grid);
		}

		internal Result ShowGrids()
		{
			return UpdateGridStates();
		}

		List<GridState> BoundGrids()
		{
			List<GridState> grids = new List<GridState>();
			foreach (object value in m_Client.Values.Values)
			{
				GridState grid = value as GridState;
				if (grid != null && grid.Bind != null)
					grids.Add(grid);
			}
			return grids;
		}
		#endregion
	}
}
