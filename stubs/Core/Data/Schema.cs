// Stand-in for the platform's schema-driven select: a schema names the tables of a search by
// common id, and a data source selects columns by common id from it into one table.
using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core.Data.Paging;

namespace Welririx.Core.Data
{
	public class CDBSchema
	{
		internal readonly List<KeyValuePair<string, string>> Paths = new List<KeyValuePair<string, string>>();
	}

	public class SchemaLoader
	{
		public SchemaLoader(CDBProvider provider)
		{
		}

		public Result GenerateSchemaByCommonID(string prefix, string commonID, out CDBSchema schema)
		{
			schema = new CDBSchema();
			return AddToSchemaByCommonID(prefix, commonID, ref schema);
		}

		/// <summary>Adds the tables of a path; fails on a path that names no component.</summary>
		public Result AddToSchemaByCommonID(string prefix, string commonID, ref CDBSchema schema)
		{
			try
			{
				new SqlQuery().Include(prefix, commonID);
			}
			catch (Exception e)
			{
				return new Result(31010, ResultSeverity.Error, e.Message, e);
			}
			if (schema == null)
				schema = new CDBSchema();
			schema.Paths.Add(new KeyValuePair<string, string>(prefix, commonID));
			return Result.Success;
		}
	}

	public class DataSource
	{
		/// <summary>At most this many rows are selected; 0 selects them all.</summary>
		public int MaxRecords { get; set; }

		CDBSchema m_Schema;
		CDBProvider m_Provider;

		public Result Init(CDBSchema schema, CDBProvider provider)
		{
			m_Schema = schema;
			m_Provider = provider;
			return Result.Success;
		}

		/// <summary>Selects the columns by common id, from the schema's tables and any others the
		/// columns and conditions name, into one table whose columns are named by their database
		/// column (a repeated name by its common id), each holding its common id; a column of an
		/// integer property holds integers.</summary>
		public Result Select_AsSingleTable(DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, out DataSetPager pager)
		{
			pager = null;
			try
			{
				SqlQuery query = new SqlQuery();
				foreach (KeyValuePair<string, string> path in m_Schema.Paths)
					query.Include(path.Key, path.Value);
				List<string> columns = new List<string>();
				List<IDOperativeByCommonID> selected = new List<IDOperativeByCommonID>();
				List<string> names = new List<string>();
				List<Type> types = new List<Type>();
				foreach (IDOperative operative in select)
				{
					IDOperativeByCommonID byId = operative as IDOperativeByCommonID;
					if (byId == null)
						continue;
					ColumnMap column, holder;
					columns.Add(query.Column(byId.Prefix, byId.CommonID, out column, true) + " AS c" + selected.Count);
					// named by the column of the row that holds the key (a request's PRIORITY, INSPECTOR)
					query.Column(byId.Prefix, byId.CommonID, out holder);
					selected.Add(byId);
					names.Add(holder.Column);
					types.Add(column.IsComponent ? column.Target.Key.Property.PropertyType : column.Property.PropertyType);
				}
				string filter = query.Where(where, Concatinator.And);
				List<string> order = new List<string>();
				if (orderBy != null)
				{
					foreach (IDOperative operative in orderBy)
					{
						IDOperativeByCommonID byId = operative as IDOperativeByCommonID;
						ColumnMap column;
						if (byId != null)
							order.Add(query.Column(byId.Prefix, byId.CommonID, out column));
					}
				}
				string sql = "SELECT " + string.Join(", ", columns.ToArray()) + " FROM " + query.From() +
					(filter.Length > 0 ? " WHERE " + filter : "") +
					(order.Count > 0 ? " ORDER BY " + string.Join(", ", order.ToArray()) : "");
				DataTable table = m_Provider.Select(sql, query.Parameters);
				DataTable typed = table.Clone();
				for (int i = 0; i < selected.Count; i++)
				{
					if (types[i] == typeof(int))
						typed.Columns[i].DataType = typeof(int);
				}
				foreach (DataRow row in table.Rows)
					typed.ImportRow(row);
				table = typed;
				for (int i = 0; i < selected.Count; i++)
				{
					DataColumn column = table.Columns[i];
					column.ColumnName = table.Columns.Contains(names[i]) ? selected[i].CommonID : names[i];
					column.ExtendedProperties["CommonID"] = selected[i].CommonID;
				}
				pager = new DataSetPager();
				pager.Tables.Add(new DataTablePager(table));
				return Result.Success;
			}
			catch (Exception e)
			{
				return new Result(31011, ResultSeverity.Error, e.Message, e);
			}
		}
	}

	/// <summary>The forms of the calls that pass their result by reference.</summary>
	public static class SchemaCalls
	{
		public static Result GenerateSchemaByCommonID(this SchemaLoader loader, string prefix, string commonID, ref CDBSchema schema)
		{
			return loader.GenerateSchemaByCommonID(prefix, commonID, out schema);
		}

		public static Result Select_AsSingleTable(this DataSource source, DBOperativeCollection select, DBOperativeCollection where, DBOperativeCollection orderBy, ref DataSetPager pager)
		{
			return source.Select_AsSingleTable(select, where, orderBy, out pager);
		}
	}
}
