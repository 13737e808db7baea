using System;
using System.IO;
using Welririx.Core.Data;
using Welririx.Core.Users;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CRM.Tests
{
	/// <summary>A database made from the schema for one test class, and a signed-in session.</summary>
	public class FreshDatabase : IDisposable
	{
		readonly string m_Path = Path.Combine(Path.GetTempPath(), "crm-test-" + Guid.NewGuid().ToString("N") + ".db");

		public FreshDatabase()
		{
			Database.Use(m_Path);
		}

		public AppletSession NewSession()
		{
			return new AppletSession(new User("admin"));
		}

		public void Dispose()
		{
			Database.Use(null);
			File.Delete(m_Path);
		}
	}
}
