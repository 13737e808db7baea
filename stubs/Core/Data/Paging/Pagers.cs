// Stand-in for the platform's paged results: a table of rows that the grids page through, and a
// set of such tables.
using System.Collections.Generic;
using System.Data;

namespace Welririx.Core.Data.Paging
{
	public class DataTablePager : DataTable
	{
		/// <summary>False shows every row at once.</summary>
		public bool AutoPage { get; set; }

		public DataTablePager()
		{
			AutoPage = true;
		}

		public DataTablePager(DataTable source) : this()
		{
			foreach (DataColumn column in source.Columns)
			{
				DataColumn copy = Columns.Add(column.ColumnName, column.DataType);
				foreach (object key in column.ExtendedProperties.Keys)
					copy.ExtendedProperties[key] = column.ExtendedProperties[key];
			}
			foreach (DataRow row in source.Rows)
				ImportRow(row);
		}

		/// <summary>The table itself, as a grid's callers read its data (a view's Table).</summary>
		public DataTable Table { get { return this; } }

		public new DataTablePager Copy()
		{
			DataTablePager copy = new DataTablePager(this);
			copy.AutoPage = AutoPage;
			return copy;
		}
	}

	public class DataSetPager
	{
		readonly List<DataTablePager> m_Tables = new List<DataTablePager>();

		public List<DataTablePager> Tables { get { return m_Tables; } }
	}
}
