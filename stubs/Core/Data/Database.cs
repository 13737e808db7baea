// Stand-in for the platform's data access: one SQLite database file (Mono.Data.Sqlite), made from
// the module's schema file (Schema.sql beside the application) when it is absent.
using System;
using System.Configuration;
using System.IO;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	public static class Database
	{
		static readonly object s_Lock = new object();
		static string s_Path;

		/// <summary>The database file: setting Welririx.Database (relative to the application's
		/// folder), App_Data/crm.db when none is set.</summary>
		public static string FilePath
		{
			get
			{
				if (s_Path == null)
				{
					string setting = ConfigurationManager.AppSettings["Welririx.Database"] ?? "App_Data/crm.db";
					s_Path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, setting);
				}
				return s_Path;
			}
		}

		/// <summary>The schema and seed file, Schema.sql in the application's folder.</summary>
		public static string SchemaFile
		{
			get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql"); }
		}

		/// <summary>Points the application at another database file (made when first opened).</summary>
		public static void Use(string path)
		{
			lock (s_Lock)
			{
				s_Path = path;
				CDBProvider.ResetDefault();
			}
		}

		/// <summary>Makes the database from the schema file unless it exists.</summary>
		public static void EnsureCreated()
		{
			lock (s_Lock)
			{
				if (File.Exists(FilePath))
					return;
				string dir = Path.GetDirectoryName(FilePath);
				if (!string.IsNullOrEmpty(dir))
					Directory.CreateDirectory(dir);
				string temp = FilePath + ".new";
				File.Delete(temp);
				using (SqliteConnection connection = Connect(temp))
				using (SqliteCommand command = new SqliteCommand(File.ReadAllText(SchemaFile), connection))
				{
					command.ExecuteNonQuery();
				}
				File.Move(temp, FilePath);
			}
		}

		internal static SqliteConnection Open()
		{
			EnsureCreated();
			return Connect(FilePath);
		}

		static SqliteConnection Connect(string path)
		{
			SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3;Default Timeout=30");
			connection.Open();
			return connection;
		}
	}
}
