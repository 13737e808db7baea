// Stand-in for the platform's grid (Welririx.UI.Web.Controls.Grid): a table of rows from a
// DataTable, its columns bound by data column name or, with UseBindForId, by common id; and the
// grid's posted state (GridState).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	public enum DataType { Text, Number, Date, DateTime, Money, Boolean, Int = Number, INT = Number, Integer = Number, Numeric = Number, Char = Text, s = Text }

	/// <summary>A column of a grid: a control of the grid, known by its id.</summary>
	public class GridColumn : Control
	{
		/// <summary>The column's id; a column given none goes by its binding (the markup cannot
		/// give a dotted common id as an ID).</summary>
		public override string ID { get { return base.ID ?? Bind; } set { base.ID = value; } }
		public string Caption { get; set; }
		public string Bind { get; set; }
		public DataType DataType { get; set; }
		public int DecimalPlaces { get; set; }
		public Unit Width { get; set; }
		public string ZoomColumn { get; set; }
		public string Zoom { get; set; }
		public string Moniker { get; set; }
		public string SourceMoniker { get; set; }
		public string SourceMode { get; set; }
		/// <summary>Shows an empty cell where the row has no value.</summary>
		public bool ConvertNullRecs { get; set; }
		/// <summary>The column is never shown.</summary>
		public bool HideAlways { get { return !Visible; } set { Visible = !value; } }
		/// <summary>The column takes no part in the row's key.</summary>
		public bool ExcludeFromUniqueId { get; set; }
		/// <summary>The applet rule that a cell of the column runs, with its row's key, when
		/// clicked: the cell shows its text as a link.</summary>
		public string Rule { get; set; }

		public GridColumn() { }

		public GridColumn(string id, string caption, string bind)
		{
			ID = id;
			Caption = caption;
			Bind = bind;
		}
	}

	public class GridColumnCollection : List<GridColumn>
	{
		/// <summary>The column of that id, or bound to that common id (the id a grid that uses
		/// its binds for ids gives it); null when none has it.</summary>
		public GridColumn this[string id] { get { return Find(delegate(GridColumn column) { return column.ID == id || column.Bind == id; }); } }
	}

	/// <summary>A grid: it shows its GridState, kept in its applet's ClientPage, with a box to tick
	/// each row (selected), a box to mark it for deletion with a button that runs the rule its
	/// DeleteRule attribute names, an "add" link that runs the rule its AddRule attribute names, and
	/// (AllowAdd="true") a row of empty cells with an Add button. A grid whose Bind attribute names
	/// a component collection shows it and adds rows to it.</summary>
	[ParseChildren(true), PersistChildren(false)]
	public class Grid : WebControl, IPostBackEventHandler
	{
		GridColumnCollection m_Columns = new GridColumnCollection();
		GridState m_Own;

		public Grid() : base(HtmlTextWriterTag.Table) { }

		[PersistenceMode(PersistenceMode.InnerProperty)]
		public GridColumnCollection Columns { get { return m_Columns; } }
		public bool UseBindForId { get; set; }
		public string SortColumn { get; set; }
		public bool SortAscending { get; set; }
		public string KeyColumn { get; set; }
		public bool MultiSelect { get; set; }
		/// <summary>Whether the user may add, edit and delete rows (adding and deleting are the state's).</summary>
		public bool CanAdd { get { return State.CanAdd; } set { State.CanAdd = value; } }
		public bool CanEdit { get; set; }
		public bool CanDelete { get { return State.CanDelete; } set { State.CanDelete = value; } }

		/// <summary>A grid the applet hides or shows stays so on the next requests.</summary>
		public override bool Visible
		{
			get { return base.Visible; }
			set
			{
				base.Visible = value;
				Page page = Page as Page;
				if (Parent != null && ID != null && page != null && page.Applet != null)
					Welririx.UI.Web.Controls.Page.AppletOf(this).Client.Attributes(ID)["visible"] = value;
			}
		}

		public GridColumn FindColById(string id)
		{
			return m_Columns.Find(delegate(GridColumn column) { return column.ID == id; });
		}

		/// <summary>The grid's state: its applet's (the page's, or the applet hosted in the
		/// container it sits in), or its own outside a page.</summary>
		public GridState State
		{
			get
			{
				Page page = Page as Page;
				if (page == null || page.Applet == null)
					return m_Own ?? (m_Own = new GridState(this));
				VisualApplet applet = Welririx.UI.Web.Controls.Page.AppletOf(this);
				GridState state = applet.Client.GetValue(ID) as GridState;
				if (state == null)
					applet.Client.Values[ID] = state = new GridState(this);
				// The columns the applet set on the page's earlier requests stay.
				if (state.Grid != null && state.Grid != this && string.Equals(state.Grid.Page == null ? null : state.Grid.Page.AppRelativeVirtualPath, page.AppRelativeVirtualPath))
					m_Columns = state.Grid.Columns;
				state.Grid = this;
				return state;
			}
		}

		/// <summary>The rows shown.</summary>
		public DataTable Data { get { return State.Data == null ? null : State.Data.Table; } }

		public Result AddData(DataTable table)
		{
			return AddData(table, false);
		}

		/// <summary>Shows the table's rows, after the rows already shown when append is true.</summary>
		public Result AddData(DataTable table, bool append)
		{
			return State.AddData(table, append);
		}

		public Result ClearData()
		{
			return State.ClearData();
		}

		DataTable m_Added;

		/// <summary>Shows a row of these cells, in the order of the grid's columns, after the rows
		/// added on this request; the first cell is its key.</summary>
		public Result AddRow(params object[] cells)
		{
			if (m_Added == null)
			{
				m_Added = new DataTable();
				foreach (GridColumn column in m_Columns)
					m_Added.Columns.Add(column.Bind ?? column.ID);
			}
			m_Added.Rows.Add(cells);
			return AddData(m_Added);
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
			if (!Page.IsPostBack)
				return;
			GridState state = State;
			state.SelectedRows.Clear();
			state.AddedRows.Clear();
			state.DeletedKeys.Clear();
			string[] selected = Page.Request.Form.GetValues(UniqueID + "$sel") ?? new string[0];
			string[] deleted = Page.Request.Form.GetValues(UniqueID + "$del") ?? new string[0];
			for (int i = 0; state.Data != null && i < state.Data.Rows.Count; i++)
			{
				if (System.Array.IndexOf(selected, i.ToString()) >= 0)
					state.SelectedRows.Add(state.Row(i));
				if (System.Array.IndexOf(deleted, i.ToString()) >= 0)
					state.DeletedKeys.Add(state.Row(i).Key);
			}
			GridState.GridRow added = new GridState.GridRow(null);
			foreach (GridColumn column in m_Columns)
			{
				string value = Page.Request.Form[UniqueID + "$new$" + column.ID];
				if (!string.IsNullOrEmpty(value))
					added.Cells.Set(column.ID, value);
			}
			if (added.Cells.Count > 0 && Page.Request.Form[UniqueID + "$add"] != null)
				state.AddedRows.Add(added);
			if (Page.Request.Form[UniqueID + "$delete"] != null)
				((Page)Page).RaiseRule(ID, Attributes["DeleteRule"]);
			if (Page.Request.Form[UniqueID + "$save"] != null && state.EditorKey != null)
				state.UpdatedRows.Add(EditedRow(state));
		}

		/// <summary>The row being edited with the values posted for its shown columns, each of the
		/// type the row's item (or the row) holds.</summary>
		GridState.GridRow EditedRow(GridState state)
		{
			int index = 0;
			while (index < state.Data.Rows.Count && Convert.ToString(state.Row(index).Key) != Convert.ToString(state.EditorKey))
				index++;
			GridState.GridRow shown = state.Row(index);
			object item = null;
			foreach (object candidate in state.DataSource as IEnumerable ?? new object[0])
			{
				if (Convert.ToString(Binding.GetPath(candidate, state.KeyColumn)) == Convert.ToString(state.EditorKey))
					item = candidate;
			}
			GridState.GridRow edited = new GridState.GridRow(state.EditorKey);
			foreach (GridColumn column in m_Columns)
			{
				object value = item != null && column.Bind != null ? Binding.GetPath(item, column.Bind) : shown.Cells[column.ID].Value;
				string posted = Page.Request.Form[UniqueID + "$cell$" + column.ID];
				if (posted != null)
				{
					try { value = value == null || value is string ? posted : posted == "" ? Activator.CreateInstance(value.GetType()) : Convert.ChangeType(posted, value.GetType(), System.Globalization.CultureInfo.InvariantCulture); }
					catch (FormatException) { value = posted; }
				}
				edited.Cells.Set(column.ID, value, column);
			}
			return edited;
		}

		/// <summary>
		/// The value a zoom column's link opens on: the row's cell of the column that its ZoomColumn
		/// names, or else the row's key.
		/// </summary>
		static object ZoomKey(GridColumn column, GridState.GridRow row)
		{
			if (string.IsNullOrEmpty(column.ZoomColumn) || row.Cells.IndexOf(column.ZoomColumn) < 0)
			{
				return row.Key;
			}
			return row.Cells[column.ZoomColumn].Value;
		}

		/// <summary>"edit|row": runs the rule of the EditRule attribute with the row's key;
		/// "zoom|row|column": opens the applet the column zooms to on the value of the column its
		/// ZoomColumn names (else the row's key), and lets it step through that of the other rows;
		/// "cell|row|column": ticks the row and runs the column's rule with the row's key. With
		/// AllowEdit="true" an edited row is shown in boxes with a Save button; the save posts it as
		/// an updated row.</summary>
		public void RaisePostBackEvent(string argument)
		{
			string[] parts = argument.Split('|');
			if (parts[0] == "zoom")
			{
				GridColumn oColumn = State.Columns[parts[2]];
				ArrayList keys = new ArrayList();
				for (int i = 0; i < State.Data.Rows.Count; i++)
				{
					object oKey = ZoomKey(oColumn, State.Row(i));
					if (Convert.ToString(oKey) != "")
					{
						keys.Add(oKey);
					}
				}
				Result result = ((Page)Page).Applet.Zoom(oColumn.Zoom, ZoomKey(oColumn, State.Row(int.Parse(parts[1]))), keys);
				if (result.HasFailed)
					((Page)Page).Applet.Client.Messages.Add(result.Description);
				return;
			}
			if (parts[0] == "add")
			{
				((Page)Page).RaiseRule(ID, Attributes["AddRule"]);
				return;
			}
			GridState.GridRow row = State.Row(int.Parse(parts[1]));
			if (parts[0] == "cell")
			{
				State.SelectedRows.Clear();
				State.SelectedRows.Add(row);
			}
			else if (Attributes["AllowEdit"] == "true")
				State.EditorKey = row.Key;
			((Page)Page).RaiseRule(ID, parts[0] == "cell" ? State.Columns[parts[2]].Rule : Attributes["EditRule"], row.Key);
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			GridState state = State;
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.RenderBeginTag(HtmlTextWriterTag.Th);
			writer.RenderEndTag();
			foreach (GridColumn column in state.Columns.FindAll(delegate(GridColumn c) { return c.Visible; }))
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Th);
				writer.WriteEncodedText(column.Caption ?? column.ID);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
			for (int i = 0; state.Data != null && i < state.Data.Rows.Count; i++)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
				object key = state.Row(i).Key;
				bool ticked = state.SelectedRows.Exists(delegate(GridState.GridRow row) { return Equals(row.Key, key); });
				writer.Write("<input type=\"checkbox\" name=\"" + UniqueID + "$sel\" value=\"" + i + "\"" + (ticked ? " checked=\"checked\"" : "") + "/>");
				writer.Write("<input type=\"checkbox\" title=\"delete\" name=\"" + UniqueID + "$del\" value=\"" + i + "\"/>");
				bool editing = Attributes["AllowEdit"] == "true" && state.EditorKey != null && Convert.ToString(state.EditorKey) == Convert.ToString(state.Row(i).Key);
				if (Attributes["EditRule"] != null || Attributes["AllowEdit"] == "true")
					writer.Write(" <a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "edit|" + i, true) + "\">edit</a>");
				if (editing)
					writer.Write(" <input type=\"submit\" name=\"" + UniqueID + "$save\" value=\"Save\"/>");
				writer.RenderEndTag();
				foreach (GridColumn column in state.Columns.FindAll(delegate(GridColumn c) { return c.Visible; }))
				{
					DataColumn data = state.DataColumn(column);
					string text = data == null ? "" : Binding.Text(state.Data.Rows[i][data]);
					// A column that a contained applet draws (SourceMoniker) shows the parts its row holds under the column's id.
					foreach (DataColumn part in state.Data.Columns)
					{
						if (data == null && column.SourceMoniker != null && ((part.ExtendedProperties["CommonID"] as string) ?? part.ColumnName).StartsWith((column.Bind ?? column.ID) + "."))
							text = (text + " " + Binding.Text(state.Data.Rows[i][part])).Trim();
					}
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					if (editing)
						writer.Write("<input name=\"" + UniqueID + "$cell$" + column.ID + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(text) + "\"/>");
					else
					{
						bool link = !string.IsNullOrEmpty(column.Zoom) || column.Rule != null && text != "";
						if (link)
							writer.Write("<a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, (string.IsNullOrEmpty(column.Zoom) ? "cell|" : "zoom|") + i + "|" + column.ID, true) + "\">");
						writer.WriteEncodedText(text);
						if (link)
							writer.Write("</a>");
					}
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}
			if (Attributes["AllowAdd"] == "true")
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				writer.Write("<td>new</td>");
				foreach (GridColumn column in m_Columns)
					writer.Write("<td><input name=\"" + UniqueID + "$new$" + column.ID + "\"/></td>");
				writer.Write("<td><input type=\"submit\" name=\"" + UniqueID + "$add\" value=\"Add\"/></td>");
				writer.RenderEndTag();
			}
			if (Attributes["DeleteRule"] != null)
				writer.Write("<tr><td colspan=\"" + (m_Columns.Count + 1) + "\"><input type=\"submit\" name=\"" + UniqueID + "$delete\" value=\"Delete the marked rows\"/></td></tr>");
			if (Attributes["AddRule"] != null)
				writer.Write("<tr><td colspan=\"" + (m_Columns.Count + 1) + "\"><a href=\"" + Page.ClientScript.GetPostBackClientHyperlink(this, "add|", true) + "\">add</a></td></tr>");
		}
	}

	/// <summary>The rows a grid shows: a view (DataView) of its table, the table kept as a paged
	/// table; its rows and columns are the table's.</summary>
	public class GridData : DataView
	{
		public GridData(DataTable table) : base(table as Welririx.Core.Data.Paging.DataTablePager ?? new Welririx.Core.Data.Paging.DataTablePager(table))
		{
		}

		public DataRowCollection Rows { get { return Table.Rows; } }
		public DataColumnCollection Columns { get { return Table.Columns; } }
	}

	/// <summary>What a grid shows and posts back: its rows, and the rows ticked, added or marked for
	/// deletion. A grid bound to a collection has it as its DataSource.</summary>
	public class GridState
	{
		readonly ArrayList m_DeletedKeys = new ArrayList();
		readonly List<GridRow> m_SelectedRows = new List<GridRow>();
		readonly List<GridRow> m_AddedRows = new List<GridRow>();
		readonly List<GridRow> m_UpdatedRows = new List<GridRow>();
		readonly GridColumnCollection m_Columns;

		public GridState(Grid grid)
		{
			Grid = grid;
			ID = grid.ID;
			m_Columns = grid.Columns;
			KeyColumn = grid.KeyColumn;
			Bind = grid.Attributes["Bind"];
			Prefix = grid.Attributes["Prefix"];
		}

		public GridState(string id, DataTable data)
		{
			ID = id;
			m_Columns = new GridColumnCollection();
			Data = data == null ? null : new GridData(data);
		}

		public string ID { get; private set; }
		public Grid Grid { get; internal set; }
		/// <summary>The rows shown, as a view of the grid's table.</summary>
		public GridData Data { get; private set; }
		public object DataSource { get; set; }
		/// <summary>Whether the user may add or delete rows.</summary>
		public bool CanAdd { get; set; }
		public bool CanDelete { get; set; }
		/// <summary>The path of the component collection the grid shows, from its Bind attribute.</summary>
		public string Bind { get; set; }
		/// <summary>The module prefix of the common ids its columns bind (Prefix attribute).</summary>
		public string Prefix { get; set; }
		public string KeyColumn { get; set; }
		public GridColumnCollection Columns { get { return Grid == null ? m_Columns : Grid.Columns; } }
		public ArrayList DeletedKeys { get { return m_DeletedKeys; } }
		public List<GridRow> SelectedRows { get { return m_SelectedRows; } }
		public List<GridRow> AddedRows { get { return m_AddedRows; } }
		public List<GridRow> UpdatedRows { get { return m_UpdatedRows; } }

		/// <summary>The key of the row being edited.</summary>
		public object EditorKey { get; set; }

		/// <summary>Sets a cell of a row: "_EDITOR_RECORD_" is the row being edited.</summary>
		public void SetCellValue(string rowId, GridColumn column, object value)
		{
			if (rowId == "_EDITOR_RECORD_" && m_UpdatedRows.Count > 0)
				m_UpdatedRows[0].Cells.Set(column.ID, value);
		}

		public Result ClearSelections()
		{
			m_SelectedRows.Clear();
			return Result.Success;
		}

		/// <summary>Writes the edited cells into the rows shown.</summary>
		public Result SynchronizeDataView(string filter)
		{
			for (int i = 0; Data != null && i < Data.Rows.Count; i++)
			{
				GridRow shown = Row(i);
				foreach (GridRow edited in m_UpdatedRows)
				{
					if (!Equals(Convert.ToString(edited.Key), Convert.ToString(shown.Key)))
						continue;
					foreach (GridCell cell in edited.Cells)
					{
						if (Data.Columns.Contains(cell.Name))
							Data.Rows[i][cell.Name] = cell.Value ?? DBNull.Value;
					}
				}
			}
			return Result.Success;
		}

		/// <summary>Drops the edits: the rows show what they held.</summary>
		public Result AcceptEdits()
		{
			m_UpdatedRows.Clear();
			return Result.Success;
		}

		/// <summary>The key of the first selected row, null when none is.</summary>
		public object SelectedKey { get { return m_SelectedRows.Count == 0 ? null : m_SelectedRows[0].Key; } }

		/// <summary>A row of the data, its cells named by column name and by grid column id.</summary>
		public GridRow Row(int index)
		{
			DataRow row = Data.Rows[index];
			DataColumn keyColumn = KeyColumn == null ? (Data.Table.PrimaryKey.Length > 0 ? Data.Table.PrimaryKey[0] : Data.Columns[0]) : Data.Columns[KeyColumn];
			foreach (DataColumn column in Data.Columns)
			{
				if (keyColumn == null && KeyColumn == column.ExtendedProperties["CommonID"] as string)
					keyColumn = column;
			}
			GridRow gridRow = new GridRow(row[keyColumn ?? Data.Columns[0]]);
			foreach (DataColumn column in Data.Columns)
			{
				GridColumn shown = Columns.Find(delegate(GridColumn c) { return DataColumn(c) == column; }) ?? new GridColumn(column.ColumnName, column.ColumnName, column.ColumnName);
				gridRow.Cells.Set(column.ColumnName, row[column], shown);
				if (column.ExtendedProperties["CommonID"] != null)
					gridRow.Cells.Set((string)column.ExtendedProperties["CommonID"], row[column], shown);
			}
			foreach (GridColumn column in Columns)
			{
				DataColumn data = DataColumn(column);
				if (data != null && gridRow.Cells.IndexOf(column.ID) < 0)
					gridRow.Cells.Set(column.ID, row[data], column);
			}
			return gridRow;
		}

		public Result ClearColumns()
		{
			Columns.Clear();
			return Result.Success;
		}

		public void AddColumn(GridColumn column)
		{
			Columns.Add(column);
		}

		/// <summary>The ticked rows by key.</summary>
		public Hashtable GetSelectedList()
		{
			Hashtable selected = new Hashtable();
			foreach (GridRow row in m_SelectedRows)
				selected[row.Key] = row;
			return selected;
		}

		/// <summary>Ticks a row, as the user does.</summary>
		public void Select(int index)
		{
			m_SelectedRows.Add(Row(index));
		}

		/// <summary>The data column a grid column shows.</summary>
		public DataColumn DataColumn(GridColumn column)
		{
			if (Data == null)
				return null;
			string name = column.Bind ?? column.ID;
			foreach (DataColumn data in Data.Columns)
			{
				if (Grid != null && Grid.UseBindForId ? name == data.ExtendedProperties["CommonID"] as string : name == data.ColumnName)
					return data;
			}
			return Data.Columns[name] ?? Data.Columns[column.ID];
		}

		public Result AddData(DataTable table)
		{
			return AddData(table, false);
		}

		public Result AddData(DataTable table, bool append)
		{
			if (append && Data != null)
				Data.Table.Merge(table);
			else
				Data = new GridData(table);
			return Result.Success;
		}

		public Result ClearData()
		{
			Data = null;
			m_SelectedRows.Clear();
			return Result.Success;
		}

		/// <summary>Shows the grid again from its data.</summary>
		public Result Refresh(bool reload)
		{
			return Result.Success;
		}

		public class GridCell
		{
			public string Name { get; set; }
			public object Value { get; set; }
			/// <summary>The grid column that shows the cell.</summary>
			public GridColumn Column { get; set; }
		}

		public class GridRow
		{
			readonly GridCellCollection m_Cells = new GridCellCollection();

			public GridRow(object key) { Key = key; }

			public object Key { get; set; }
			public GridCellCollection Cells { get { return m_Cells; } }
		}
	}

	/// <summary>The cells of a row, by name or by position.</summary>
	public class GridCellCollection : List<GridState.GridCell>
	{
		public GridState.GridCell this[string name] { get { int i = IndexOf(name); return i < 0 ? new GridState.GridCell { Name = name } : this[i]; } }

		public int IndexOf(string name)
		{
			return FindIndex(delegate(GridState.GridCell cell) { return cell.Name == name; });
		}

		public void Set(string name, object value)
		{
			Set(name, value, null);
		}

		public void Set(string name, object value, GridColumn column)
		{
			int i = IndexOf(name);
			if (i < 0)
				Add(new GridState.GridCell { Name = name, Value = value, Column = column });
			else
			{
				this[i].Value = value;
				this[i].Column = column ?? this[i].Column;
			}
		}
	}

	public class MenuCommandCollection : List<MenuCommand>
	{
	}

	/// <summary>A work list shown on the dashboard.</summary>
	public interface IToDoList
	{
		Result InitializeToDoListGrid(Grid grid, Welririx.Core.AccessControl.IAccessUser user, System.Collections.Specialized.StringDictionary parameters);
		Result UpdateToDoListGrid(string gridId, GridState gridState, Welririx.Core.AccessControl.IAccessUser user, System.Collections.Specialized.StringDictionary parameters);
		Result PopulateToDoListActionCommands(MenuCommandCollection commands);
		Result OnValidate();
	}
}
