// Stand-in for the platform's plain SQL services: named queries read from the application's
// Queries.xml (<queries><moniker name="..."><query name="...">SQL</query></moniker></queries>), and
// SQL run into a DataSet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace Welririx.Core.Data
{
	/// <summary>Parameters by name (@name in the SQL).</summary>
	public class DBParameterCollection : Dictionary<string, object>
	{
	}

	public class QueryItem
	{
		public string Name { get; set; }
		public string SQL { get; set; }
		public CDBProvider Provider { get; set; }
	}

	/// <summary>A moniker's queries by name; a missing name gives null.</summary>
	public class QueryList : Hashtable
	{
	}

	public static class DataServices
	{
		public static Result ExecSQL(CDBProvider provider, string sql, DBParameterCollection parameters, ref DataSet dataSet)
		{
			try
			{
				DataTable table = provider.Select(sql, parameters);
				if (dataSet == null)
					dataSet = new DataSet();
				dataSet.Tables.Add(table);
				return Result.Success;
			}
			catch (Exception e)
			{
				return new Result(31020, ResultSeverity.Error, e.Message, e);
			}
		}

		public static string QueryFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Queries.xml"); }
		}

		internal static Result GetQueries(string moniker, out QueryList queries)
		{
			queries = new QueryList();
			if (!File.Exists(QueryFile))
				return Result.NoDataFound;
			XmlDocument document = new XmlDocument();
			document.Load(QueryFile);
			foreach (XmlElement query in document.SelectNodes("/queries/moniker[@name='" + moniker.Replace("'", "") + "']/query"))
				queries[query.GetAttribute("name")] = new QueryItem { Name = query.GetAttribute("name"), SQL = query.InnerText.Trim(), Provider = CDBProvider.Default };
			return queries.Count == 0 ? Result.NoDataFound : Result.Success;
		}
	}
}
