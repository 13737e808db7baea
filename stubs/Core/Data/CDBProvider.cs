// Stand-in for the platform's database provider: a user's connection to the database, with the
// named transactions the code begins, commits and rolls back.
using System;
using Welririx.Core.Business;
using System.Collections.Generic;
using System.Data;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	public enum PlatformVendor { SqlServer, Oracle, SQLite, MySql, Sybase }

	public class CDBProvider
	{
		static CDBProvider s_Default;

		SqliteConnection m_Connection;
		SqliteTransaction m_Transaction;
		readonly Stack<string> m_TransactionNames = new Stack<string>();

		/// <summary>The provider of code that runs for no user.</summary>
		public static CDBProvider Default
		{
			get { return s_Default ?? (s_Default = new CDBProvider()); }
		}

		internal static void ResetDefault()
		{
			s_Default = null;
		}

		public PlatformVendor PlatformVendor { get { return PlatformVendor.SQLite; } }

		public int GetInt(object value)
		{
			return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
		}

		SqliteConnection Connection
		{
			get { return m_Connection ?? (m_Connection = Database.Open()); }
		}

		public Result BeginTransaction() { return BeginTransaction(null); }
		public Result CommitTransaction() { return CommitTransaction(null); }
		public Result RollBackTransaction() { return RollBackTransaction(null); }

		public Result BeginTransaction(string name)
		{
			if (m_Transaction == null)
				m_Transaction = Connection.BeginTransaction();
			m_TransactionNames.Push(name);
			return Result.Success;
		}

		/// <summary>Commits when the outermost named transaction commits.</summary>
		public Result CommitTransaction(string name)
		{
			if (m_Transaction == null)
				return new Result(31001, ResultSeverity.Error, "No transaction " + name + " to commit.");
			m_TransactionNames.Pop();
			if (m_TransactionNames.Count == 0)
			{
				m_Transaction.Commit();
				m_Transaction = null;
			}
			return Result.Success;
		}

		/// <summary>Rolls back the whole transaction, whichever name asks.</summary>
		public Result RollBackTransaction(string name)
		{
			if (m_Transaction == null)
				return new Result(31002, ResultSeverity.Error, "No transaction " + name + " to roll back.");
			m_Transaction.Rollback();
			m_Transaction = null;
			m_TransactionNames.Clear();
			return Result.Success;
		}

		internal SqliteCommand Command(string sql, DBParameterCollection parameters)
		{
			SqliteCommand command = new SqliteCommand(sql, Connection, m_Transaction);
			if (parameters != null)
			{
				foreach (KeyValuePair<string, object> parameter in parameters)
					command.Parameters.Add(new SqliteParameter(parameter.Key, DbValue(parameter.Value)));
			}
			return command;
		}

		internal DataTable Select(string sql, DBParameterCollection parameters)
		{
			DataTable table = new DataTable();
			using (SqliteCommand command = Command(sql, parameters))
			using (SqliteDataAdapter adapter = new SqliteDataAdapter(command))
			{
				adapter.Fill(table);
			}
			return table;
		}

		internal int Execute(string sql, DBParameterCollection parameters)
		{
			using (SqliteCommand command = Command(sql, parameters))
			{
				return command.ExecuteNonQuery();
			}
		}

		public object Scalar(string sql, DBParameterCollection parameters)
		{
			using (SqliteCommand command = Command(sql, parameters))
			{
				return command.ExecuteScalar();
			}
		}

		/// <summary>How a value is stored: flags as Y/N, dates as text, no date as null.</summary>
		internal static object DbValue(object value)
		{
			if (value == null || NullDefault.StringDefault.Equals(value))
				return DBNull.Value;
			if (value is bool)
				return (bool)value ? "Y" : "N";
			if (value is DateTime)
				return (DateTime)value == DateTime.MinValue ? (object)DBNull.Value : ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss");
			if (value is Enum)
				return Convert.ToInt32(value);
			return value;
		}
	}
}
