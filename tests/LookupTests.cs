/*
 * Exercises the request search page and the popups it opens: saved status filters, the request
 * type lookup, deleting and checking in ticked rows, and linking a picked request to a case.
 * OpenSearch posts the field and grid state the page's markup would give, and NewRequest adds rows
 * directly with a type made on first use. All tests share one fixture database, so each test uses
 * its own request type codes to keep its rows apart. Some tests also take calls through the
 * TakeACallTests helpers.
 */
using System.Linq;
using Welririx.Search;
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
			// Rows are keyed on the request number, which the tests read back through each row's
			// Key.
			GridState grid = new GridState("gdSearch", null) { KeyColumn = "ServiceRequest.ServiceRequestNumber", Prefix = "CRM" };
			grid.Columns.Add(new GridColumn("gridColumn1", "Number", "ServiceRequest.ServiceRequestNumber"));
			grid.Columns.Add(new GridColumn("gridColumn2", "Type", "ServiceRequest.RequestType.RequestType"));
			applet.Client.Values["gdSearch"] = grid;
			// Maps the page's number box and type box to their bound paths; these are the boxes
			// the tests fill.
			applet.Client.SearchFields["SearchEdit_ebSRNum"] = new SearchField { CommonID = "ServiceRequest.ServiceRequestNumber" };
			applet.Client.SearchFields["ebReqType"] = new SearchField { CommonID = "ServiceRequest.RequestType.RequestType" };
			// Every status dropdown starts at BOTH; the saved status test later sees two of them
			// set to YES and NO.
			foreach (string box in new[] { "ddbAssigned", "ddbScheduled", "ddbStarted", "ddbCompleted", "ddbResolved", "ddbDue", "ddbMobile" })
				applet.Client.Values[box] = "BOTH";
			applet.SaveStateValue("ShowLinkedRequests", false);
			return applet;
		}

		static int NewRequest(VisualApplet applet, string typeCode)
		{
			// The type is loaded by code or added on first use, so requests with one code share a
			// type; each request starts unresolved and gets its number on Add.
			ServiceRequestType type = FreshDatabase.RequestType(applet.CurrentUser, typeCode);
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

			// No other test here uses LAMP or TREE, so the type filter returns exactly the two
			// LAMP requests; the keys are sorted before they are compared.
			applet.Client.Values["ebReqType"] = "LAMP";
			Assert.True(applet.RunRule("btnSearch", "PerformSearch").IsSuccess);
			GridState grid = (GridState)applet.Client.Values["gdSearch"];
			Assert.Equal(new[] { first, second }, Enumerable.Range(0, grid.Data.Rows.Count).Select(i => System.Convert.ToInt32(grid.Row(i).Key)).OrderBy(k => k));

			// With the type box cleared, the number box alone filters; the same GridState object
			// is refilled, so reading it again sees one row.
			applet.Client.Values["ebReqType"] = "";
			applet.Client.Values["SearchEdit_ebSRNum"] = second.ToString();
			Assert.True(applet.RunRule("btnSearch", "PerformSearch").IsSuccess);
			Assert.Equal(1, grid.Data.Rows.Count);
		}
		[Fact]
		public void TickedRequestsAreDeletedOnceConfirmedAndCheckedIn()
		{
			SearchApplet applet = OpenSearch(m_Database);
			int mobile = NewRequest(applet, "DEL");
			int gone = NewRequest(applet, "DEL");
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = mobile };
			Assert.True(request.LoadByKey().IsSuccess);
			// One of the two DEL requests is marked mobile so it can be checked in later.
			request.IsMobile = "Y";
			Assert.True(request.Update().IsSuccess);
			applet.Client.Values["ebReqType"] = "DEL";
			Assert.True(applet.RunRule("btnSearch", "PerformSearch").IsSuccess);
			GridState grid = (GridState)applet.Client.Values["gdSearch"];

			Assert.True(applet.RunRule("btnDelete", "OnDeleteServiceRequest").IsSuccess);
			// With nothing ticked, the delete rule only shows a message.
			Assert.Equal("Tick a row first.", applet.Client.Messages.Last());

			// The row to delete is found by key among the two rows, since their order is not
			// assumed.
			grid.SelectedRows.Add(grid.Row(Enumerable.Range(0, 2).First(i => System.Convert.ToInt32(grid.Row(i).Key) == gone)));
			Assert.True(applet.RunRule("btnDelete", "OnDeleteServiceRequest").IsSuccess);
			// The rule asks first and deletes only on Yes; the grid is then refreshed to the one
			// remaining row, and the deleted number loads no data.
			Assert.Equal("Delete the 1 ticked request(s)?", applet.Client.Question.Text);
			Assert.True(applet.Client.Answer("Yes").IsSuccess);
			Assert.Equal(1, grid.Data.Rows.Count);
			Assert.True(new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = gone }.LoadByKey().IsNoDataFound);

			grid.SelectedRows.Clear();
			// Row 0 is now the mobile request; CheckInSR sets its flag back to N, as reloading the
			// earlier object shows.
			grid.Select(0);
			Assert.True(applet.RunRule("btnCheckIn", "CheckInSR").IsSuccess);
			Assert.True(request.LoadByKey().IsSuccess);
			Assert.Equal("N", request.IsMobile);
		}

		[Fact]
		public void SavedStatusFiltersAreAddedPickedAndKeptUnique()
		{
			SearchApplet search = OpenSearch(m_Database);
			Assert.True(search.RunRule("btnStatus", "RequestStatusPopup").IsSuccess);
			// The status popup opens as the search applet's active child, and new statuses are
			// edited through its RequestStatus component.
			VisualApplet statuses = search.ActiveChild;
			Assert.True(statuses.RunRule("button2", "OnAddNewStatus").IsSuccess);
			IServiceRequestQueryOptions status = (IServiceRequestQueryOptions)statuses.CompList.GetByID("RequestStatus");
			status.OptionsName = "Open and assigned";
			status.Assigned = YesNoBoth.Yes;
			status.Resolved = YesNoBoth.No;
			Assert.True(statuses.RunRule("button1", "SaveRequestStatus").IsSuccess);
			// Saving keeps the popup on its own page, ready for the next status.
			Assert.Equal("~/RequestStatusPopup.aspx", statuses.ViewPage);

			Assert.True(statuses.RunRule("button2", "OnAddNewStatus").IsSuccess);
			status.OptionsName = "Open and assigned";
			Assert.True(statuses.RunRule("button1", "SaveRequestStatus").IsSuccess);
			// A second status with the same name is refused with a validation message on the name
			// box.
			Assert.Equal("A status of this name already exists.", statuses.Client.ValidationMessages["ebRequestStatus"]);
			statuses.CloseWindow();

			IServiceRequestQueryOptionsCollection saved = (IServiceRequestQueryOptionsCollection)statuses.CompList.GetByID("RequestStatuses");
			Assert.True(saved.Load().IsSuccess);
			GridState grid = new GridState("gRequestStatus", null);
			// The first saved status's key is ticked in a grid posted as the popup's list.
			grid.SelectedRows.Add(new GridState.GridRow(((ServiceRequestQueryOptions)saved.Items[0]).ServiceRequestOptionsKey));
			statuses.Client.Values["gRequestStatus"] = grid;
			Assert.True(statuses.RunRule("button1", "SelectRecord").IsSuccess);
			// SelectRecord writes the status into the search page's dropdowns: Assigned Yes
			// becomes YES and Resolved No becomes NO.
			Assert.Equal("YES", search.Client.Values["ddbAssigned"]);
			Assert.Equal("NO", search.Client.Values["ddbResolved"]);
		}
		[Fact]
		public void APickedRequestIsLinkedToTheCaseThatAskedAndCasesNeedOneRowOfAType()
		{
			SearchApplet search = OpenSearch(m_Database);
			int number = NewRequest(search, "CASE");
			// A case needs an application row, so the case is added under the new application's
			// key.
			CDR.Application application = new CDR.Application { CurrentUser = search.CurrentUser };
			Assert.True(application.Add().IsSuccess);
			CDR.CodeEnforcement.Case caseRow = new CDR.CodeEnforcement.Case { CurrentUser = search.CurrentUser };
			caseRow.Application.PrimaryKey = application.ApplicationKey;
			Assert.True(caseRow.Add().IsSuccess);

			bool closed = false;
			VisualApplet caseViewer = m_Database.NewSession().Create("Welririx.CRM.IntakeInstructionsApplet");
			// A separate applet opens the request lookup as its child and passes the case key; the
			// callback records that the child finished.
			Assert.True(caseViewer.CallChildApplet("Welririx.CRM.SRLookupApplet", delegate(object[] values) { closed = true; return Core.Result.Success; }, caseRow.CaseKey, true, false).IsSuccess);
			SearchApplet picker = (SearchApplet)caseViewer.ActiveChild;
			// The picker reuses the search page's grid state, given a one-row table keyed on
			// SERVNO, with that row ticked.
			picker.Client.Values["gdSearch"] = search.Client.Values["gdSearch"];
			GridState grid = (GridState)picker.Client.Values["gdSearch"];
			grid.AddData(new System.Data.DataTable { Columns = { "SERVNO" } });
			grid.Data.Rows.Add(number);
			grid.KeyColumn = "SERVNO";
			grid.Select(0);
			Assert.True(picker.RunRule("btnSelect", "OnSelect").IsSuccess);
			// OnSelect calls back to the opener and saves exactly one link row for the request.
			Assert.True(closed);
			CDR.ApplicationServiceRequestCollection links = new CDR.ApplicationServiceRequestCollection { CurrentUser = search.CurrentUser, ServiceRequest = number };
			Assert.True(links.Load().IsSuccess);
			Assert.Equal(1, links.Count);

			// The same grid, now with nothing ticked, goes to the search page. AssociateCase wants
			// exactly one ticked row, and with one ticked it still refuses, because the CASE type,
			// added with default settings, does not allow cases.
			grid.SelectedRows.Clear();
			search.Client.Values["gdSearch"] = grid;
			Assert.True(search.RunRule("button1", "AssociateCase").IsSuccess);
			Assert.Equal("Tick exactly one request.", search.Client.Messages.Last());
			grid.SelectedRows.Add(new GridState.GridRow(number));
			grid.SelectedRows[0].Cells.Set("ServiceRequest.ServiceRequestNumber", number);
			Assert.True(search.RunRule("button1", "AssociateCase").IsSuccess);
			Assert.Equal("This Service Request Type does not Allow cases.", search.Client.Messages.Last());
		}

		[Fact]
		public void ADeletedRequestsNumberAndRowsDoNotComeBack()
		{
			SearchApplet search = OpenSearch(m_Database);
			NewRequest(search, "GONE");
			// A call taken for GONE is submitted through the intake pages; its request is then
			// found by number and deleted on a Yes answer, and its customer call rows go with it.
			VisualApplet call = TakeACallTests.StartCall(m_Database, "Gone", 2, "GONE");
			Assert.True(call.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			TakeACallTests.SubmitFromAdditionalInfo(call);
			int deleted = TakeACallTests.Request(call).ServiceRequestNumber;
			search.Client.Values["SearchEdit_ebSRNum"] = deleted.ToString();
			Assert.True(search.RunRule("btnSearch", "PerformSearch").IsSuccess);
			GridState grid = (GridState)search.Client.Values["gdSearch"];
			grid.SelectedRows.Add(grid.Row(0));
			Assert.True(search.RunRule("btnDelete", "OnDeleteServiceRequest").IsSuccess);
			Assert.True(search.Client.Answer("Yes").IsSuccess);
			Assert.True(new CustomerCallCollection { CurrentUser = search.CurrentUser, ServiceRequest = deleted }.Load().IsNoDataFound);

			call = TakeACallTests.StartCall(m_Database, "Next", 2, "GONE");
			Assert.True(call.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			TakeACallTests.SubmitFromAdditionalInfo(call);
			int number = TakeACallTests.Request(call).ServiceRequestNumber;
			// A later call gets a larger number than the deleted one, and only its own call row is
			// linked to that number.
			Assert.True(number > deleted);
			CustomerCallCollection calls = new CustomerCallCollection { CurrentUser = search.CurrentUser, ServiceRequest = number };
			Assert.True(calls.Load().IsSuccess);
			Assert.Equal(1, calls.Count);
		}

		[Fact]
		public void ATypePickedInItsLookupFillsTheTypeBoxAndFilters()
		{
			SearchApplet search = OpenSearch(m_Database);
			int sign = NewRequest(search, "SIGN");
			NewRequest(search, "GRAFFITI");
			// The box is cleared so its value afterwards can come only from the lookup.
			search.Client.Values["ebReqType"] = "";
			Assert.True(search.RunRule("btnReqType", "OpenReqTypeLookupWin").IsSuccess);
			VisualApplet lookup = search.ActiveChild;
			Assert.True(lookup.LoadPage().IsSuccess);
			// Picking the TYPE_SIGN node in the child lookup fills the search page's box and marks
			// it changed.
			lookup.Client.Values["trReqTypes"] = new TreeSelectionState("TYPE_SIGN");
			Assert.True(lookup.RunRule("button2", "OnSelect").IsSuccess);
			Assert.Equal("SIGN", search.Client.Values["ebReqType"]);
			Assert.Contains("ebReqType", search.Client.Changed);

			Assert.True(search.RunRule("btnSearch", "PerformSearch").IsSuccess);
			GridState grid = (GridState)search.Client.Values["gdSearch"];
			// The filled box limits the search to the one SIGN request.
			Assert.Equal(new[] { sign }, Enumerable.Range(0, grid.Data.Rows.Count).Select(i => System.Convert.ToInt32(grid.Row(i).Key)));
		}

		/// <summary>
		/// The quick lookup finds the requests of a caller saved as a contact by his last name.
		/// </summary>
		[Fact]
		public void TheQuickLookupFindsASavedCallersRequestsByLastName()
		{
			// A request for another caller is taken first, so the search has to leave it out.
			TakeACallTests.TakeCall(m_Database, "Quinn", "QUICK");
			int[] iCarters = new int[2];
			for (int i = 0; i < iCarters.Length; i++)
			{
				VisualApplet oCall = TakeACallTests.StartCall(m_Database, "", 2, "QUICK");
				// Each call loads contact 2 into the contact control before going on; going by the
				// search below, that contact's last name is Carter.
				Assert.True(((Welririx.UI.Web.StandIns.ContactControlStandIn)oCall.FindChild("Welririx.Resources.ContactControlApplet").Applet).LoadContact(2).IsSuccess);
				Assert.True(oCall.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
				TakeACallTests.SubmitFromAdditionalInfo(oCall);
				// Numbers grow with each request, so the array is already in the ascending order
				// the shown numbers are sorted into.
				iCarters[i] = TakeACallTests.Request(oCall).ServiceRequestNumber;
			}

			SearchApplet oLookup = DispatchTests.OpenList(m_Database, "SRLookupLiteApplet", "ServiceRequestLookupLite.ascx");
			oLookup.Client.Values["ebLastName"] = "Carter";
			Assert.True(oLookup.RunRule("btnSearch", "PerformSearch").IsSuccess);
			Assert.Equal(iCarters, DispatchTests.Shown((GridState)oLookup.Client.Values["gdSearch"]).OrderBy(iNumber => iNumber));
		}
	}
}
