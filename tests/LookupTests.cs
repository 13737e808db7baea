using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>Finding requests: the search page and its saved status filters.</summary>
	public class LookupTests : IClassFixture<FreshDatabase>
	{
		readonly FreshDatabase m_Database;

		public LookupTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>The search page as its markup sets it up: its search fields and result columns.</summary>
		static SearchApplet OpenSearch(FreshDatabase database)
		{
			SearchApplet applet = (SearchApplet)database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			Assert.True(applet.Open().IsSuccess);
			Assert.Equal("~/CustomSearch.aspx", applet.ViewPage);
			GridState grid = new GridState("gdSearch", null) { KeyColumn = "ServiceRequest.ServiceRequestNumber", Prefix = "CRM" };
			grid.Columns.Add(new GridColumn("gridColumn1", "Number", "ServiceRequest.ServiceRequestNumber"));
			grid.Columns.Add(new GridColumn("gridColumn2", "Type", "ServiceRequest.RequestType.RequestType"));
			applet.Client.Values["gdSearch"] = grid;
			applet.Client.SearchFields["SearchEdit_ebSRNum"] = new SearchField { CommonID = "ServiceRequest.ServiceRequestNumber" };
			applet.Client.SearchFields["ebReqType"] = new SearchField { CommonID = "ServiceRequest.RequestType.RequestType" };
			foreach (string box in new[] { "ddbAssigned", "ddbScheduled", "ddbStarted", "ddbCompleted", "ddbResolved", "ddbDue", "ddbMobile" })
				applet.Client.Values[box] = "BOTH";
			applet.SaveStateValue("ShowLinkedRequests", false);
			return applet;
		}

		static int NewRequest(VisualApplet applet, string typeCode)
		{
			ServiceRequestType type = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = typeCode };
			if (!type.LoadByID().IsSuccess || !type.IsLoaded)
			{
				type.ValidOnWeekday = true;
				Assert.True(type.Add().IsSuccess);
			}
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser, IsResolved = false };
			((ServiceRequestType)request.RequestType).RequestTypeKey = type.RequestTypeKey;
			Assert.True(request.Add().IsSuccess);
			return request.ServiceRequestNumber;
		}

		[Fact]
		public void RequestsAreFoundByNumberAndType()
		{
			SearchApplet applet = OpenSearch(m_Database);
			int first = NewRequest(applet, "LAMP");
			int second = NewRequest(applet, "LAMP");
			NewRequest(applet, "TREE");

			applet.Client.Values["ebReqType"] = "LAMP";
			Assert.True(applet.RunRule("btnSearch", "PerformSearch").IsSuccess);
			GridState grid = (GridState)applet.Client.Values["gdSearch"];
			Assert.Equal(new[] { first, second }, Enumerable.Range(0, grid.Data.Rows.Count).Select(i => System.Convert.ToInt32(grid.Row(i).Key)).OrderBy(k => k));

			applet.Client.Values["ebReqType"] = "";
			applet.Client.Values["SearchEdit_ebSRNum"] = second.ToString();
			Assert.True(applet.RunRule("btnSearch", "PerformSearch").IsSuccess);
			Assert.Equal(1, grid.Data.Rows.Count);
		}
	}
}
