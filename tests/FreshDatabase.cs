using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welririx.Core.Data;
using Welririx.Core.Users;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CRM.Tests
{
	/// <summary>A database made from the schema for one test class, and a signed-in session; the
	/// requests and request types the tests read from it or add to it.</summary>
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

		/// <summary>
		/// The request of the number as it is saved.
		/// </summary>
		public static ServiceRequest SavedRequest(User oUser, int iNumber)
		{
			ServiceRequest oRequest = new ServiceRequest();
			oRequest.CurrentUser = oUser;
			oRequest.ServiceRequestNumber = iNumber;
			Assert.True(oRequest.LoadByKey().IsSuccess);
			return oRequest;
		}

		/// <summary>
		/// The request type of the code, added (valid on weekdays, with the responsibility and
		/// priority given) the first time it is asked for.
		/// </summary>
		public static ServiceRequestType RequestType(User oUser, string sCode, string sResponsibility = null, string sPriority = null)
		{
			ServiceRequestType oType = new ServiceRequestType();
			oType.CurrentUser = oUser;
			oType.RequestType = sCode;
			if (!oType.LoadByID().IsSuccess || !oType.IsLoaded)
			{
				oType.ValidOnWeekday = true;
				oType.Responsibility.Code = sResponsibility ?? oType.Responsibility.Code;
				oType.Priority.Code = sPriority ?? oType.Priority.Code;
				Assert.True(oType.Add().IsSuccess);
			}
			return oType;
		}
	}

	/// <summary>
	/// A tree of a page, as the browser works it: a node's menu entry run, a node found by its text.
	/// </summary>
	public static class Trees
	{
		/// <summary>
		/// The applet of the tree opened on its page, as the start page's link opens it.
		/// </summary>
		public static VisualApplet Open(FreshDatabase database, string sApplet, string sPage)
		{
			VisualApplet applet = database.NewSession().Create(sApplet);
			Assert.True(applet.Open().IsSuccess);
			Assert.Equal(sPage, applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			return applet;
		}

		/// <summary>
		/// Runs a node's menu entry, as the tree does.
		/// </summary>
		public static Core.Result OnNode(VisualApplet applet, string sTree, string sNodeId, string sRule)
		{
			applet.Client.Values[sTree] = new TreeSelectionState(sNodeId);
			return applet.RunRule(sTree, sRule);
		}

		/// <summary>
		/// The node of the tree that shows the text; null when none does.
		/// </summary>
		public static TreeNodeWeb Node(VisualApplet applet, string sTree, string sText)
		{
			return Flatten(applet.Client.Tree(sTree)).FirstOrDefault(node => node.Text == sText);
		}

		static IEnumerable<TreeNodeWeb> Flatten(TreeNodeWeb oNode)
		{
			return new[] { oNode }.Concat(oNode.Children.SelectMany(Flatten));
		}
	}
}
