// Stand-in for the platform's grid (Welririx.UI.Web.Controls.Grid): a table of rows from a
// DataTable, its columns bound by data column name or, with UseBindForId, by common id; and the
// grid's posted state (GridState).
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;

namespace Welririx.UI.Web.Controls
{
	public enum DataType { Text, Number, Date, DateTime, Money, Boolean }

	public class GridColumn
	{
		public string ID { get; set; }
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
	}

	public class Grid : WebControl
	{
		readonly GridColumnCollection m_Columns = new GridColumnCollection();

		public Grid() : base(HtmlTextWriterTag.Table) { }

		public GridColumnCollection Columns { get { return m_Columns; } }
		public bool UseBindForId { get; set; }
		public string SortColumn { get; set; }
		public bool SortAscending { get; set; }
		public string KeyColumn { get; set; }

		/// <summary>The rows shown.</summary>
		public DataTable Data { get; private set; }

		public Result AddData(DataTable table)
		{
			return AddData(table, false);
		}

		/// <summary>Shows the table's rows, after the rows already shown when append is true.</summary>
		public Result AddData(DataTable table, bool append)
		{
			if (append && Data != null)
				Data.Merge(table);
			else
				Data = table;
			return Result.Success;
		}

		/// <summary>The data column a grid column shows.</summary>
		public DataColumn DataColumn(GridColumn column)
		{
			if (Data == null)
				return null;
			string name = column.Bind ?? column.ID;
			foreach (DataColumn data in Data.Columns)
			{
				if (UseBindForId ? name == data.ExtendedProperties["CommonID"] as string : name == data.ColumnName)
					return data;
			}
			return Data.Columns[name];
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			foreach (GridColumn column in m_Columns)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Th);
				writer.WriteEncodedText(column.Caption ?? column.ID);
				writer.RenderEndTag();
			}
			writer.RenderEndTag();
			if (Data == null)
				return;
			foreach (DataRow row in Data.Rows)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				foreach (GridColumn column in m_Columns)
				{
					DataColumn data = DataColumn(column);
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
					writer.WriteEncodedText(data == null ? "" : row[data].ToString());
					writer.RenderEndTag();
				}
				writer.RenderEndTag();
			}
		}
	}

	/// <summary>What a grid posts back: its selected and deleted row keys. It refills its grid.</summary>
	public class GridState
	{
		readonly ArrayList m_DeletedKeys = new ArrayList();

		public Grid Grid { get; private set; }
		public ArrayList DeletedKeys { get { return m_DeletedKeys; } }

		public GridState(Grid grid)
		{
			Grid = grid;
		}

		public Result AddData(DataTable table)
		{
			return AddData(table, false);
		}

		public Result AddData(DataTable table, bool append)
		{
			return Grid.AddData(table, append);
		}

		/// <summary>Shows the grid again from its data.</summary>
		public Result Refresh(bool reload)
		{
			return Result.Success;
		}
	}

	public class MenuCommandCollection : List<object>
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
