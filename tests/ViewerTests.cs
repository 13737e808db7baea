/*
 * Tests the service request info viewer against one database fixture. Requests come from
 * NewRequest, and the viewer is opened from a lookup applet with OpenViewer. Each test then runs
 * buttons and rules and checks both the viewer's in-memory components and the stored request,
 * which Saved reloads. A popup is reached through ActiveChild after a rule runs on the viewer.
 * Grid deletions are set up by putting a GridState in the client values and adding keys to its
 * DeletedKeys before the delete rule runs.
 */
using System.Linq;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>The service request info viewer: stepping through requests, editing one, and what
	/// hangs off it (calls, links).</summary>
	public class ViewerTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// One fixture instance is shared by every test in this class; each helper opens a new
		/// session from it.
		/// </summary>
		readonly FreshDatabase m_Database;

		public ViewerTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>A request of the type, with its primary call.</summary>
		int NewRequest(string typeCode)
		{
			// This lookup applet is only used for its CurrentUser, which the type, request and
			// call are created under.
			VisualApplet applet = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			ServiceRequestType type = FreshDatabase.RequestType(applet.CurrentUser, typeCode);
			// The count starts at 1 for the primary call saved with the request;
			// CallsAreAddedAndDeletedWithTheCount expects it to go to 2 after adding a call and
			// back to 1 after deleting it.
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser, NumberOfCallsReceived = 1 };
			((ServiceRequestType)request.RequestType).RequestTypeKey = type.RequestTypeKey;
			request.Priority.Code = "3";
			// Contact 2 on this primary, initial call is what the viewer and the detail pane tests
			// read back from their CustomerCall component.
			CustomerCall call = new CustomerCall { CurrentUser = applet.CurrentUser, IsPrimaryCaller = true, IsInitialCaller = true };
			call.Contact.ContactKey = 2;
			// An empty list is passed by ref because the save method takes one; its contents
			// afterwards are not checked.
			var items = new System.Collections.Generic.List<AssociatedItems>();
			Assert.True(request.SaveSubmittedRequestAndCustCall(call, ref items).IsSuccess);
			return request.ServiceRequestNumber;
		}

		/// <summary>
		/// Zooms from a lookup applet to the viewer on number; list holds the request numbers the
		/// viewer steps through with InfoNext and InfoPrevious, in that order.
		/// </summary>
		InfoViewerApplet OpenViewer(int number, params int[] list)
		{
			VisualApplet search = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			Assert.True(search.Zoom("Welririx.CRM.SRInfoViewerChildApplet", number, list.ToList()).IsSuccess);
			Assert.NotNull(search.ActiveChild);
			// The cast throws if the zoom made some other applet the active child.
			InfoViewerApplet viewer = (InfoViewerApplet)search.ActiveChild;
			Assert.Equal("~/SRInfoViewer.aspx", viewer.ViewPage);
			return viewer;
		}

		/// <summary>The applet that a button of the viewer opens.</summary>
		static VisualApplet Opened(VisualApplet viewer, string button, string rule)
		{
			// Whatever the viewer's ActiveChild is after the rule runs is returned, so the rule
			// must open a child for the result to be the popup.
			Assert.True(viewer.RunRule(button, rule).IsSuccess);
			return viewer.ActiveChild;
		}

		static ServiceRequest Saved(VisualApplet applet, int number)
		{
			// Reloads the request from the database, so assertions on it check stored values, not
			// the viewer's components.
			return FreshDatabase.SavedRequest(applet.CurrentUser, number);
		}

		[Fact]
		public void ViewerStepsThroughTheSearchResultsToTheirEnds()
		{
			// Both requests share the type; they are told apart below by giving them addresses 2
			// and 3.
			int first = NewRequest("STEP");
			int second = NewRequest("STEP");
			VisualApplet setup = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			foreach (int number in new[] { first, second })
			{
				ServiceRequest request = Saved(setup, number);
				request.Address.AddressKey = number == first ? 2 : 3;
				Assert.True(request.Update().IsSuccess);
			}
			// The viewer starts on first, with the step list first, second.
			InfoViewerApplet viewer = OpenViewer(first, first, second);
			Assert.Equal(2, ((ICustomerCall)viewer.CompList.GetByID("CustomerCall")).Contact.ContactKey);

			// the session address the other applets read is the one of the request stepped to
			Assert.True(viewer.InfoNext().IsSuccess);
			Assert.Equal(second, ((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).ServiceRequestNumber);
			Assert.Equal(3, viewer.AppletSession.Values["AddressKey"]);
			// Stepping past the last entry still succeeds but posts a Last Record message and
			// stays on second.
			Assert.True(viewer.InfoNext().IsSuccess);
			Assert.StartsWith("Last Record", viewer.Client.Messages.Last());
			// Going back lands on first, so the session AddressKey returns to 2.
			Assert.True(viewer.InfoPrevious().IsSuccess);
			Assert.Equal(2, viewer.AppletSession.Values["AddressKey"]);
			// A second step back at the start succeeds, keeps first shown and posts First Record.
			Assert.True(viewer.InfoPrevious().IsSuccess);
			Assert.Equal(first, ((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).ServiceRequestNumber);
			Assert.StartsWith("First Record", viewer.Client.Messages.Last());
		}

		[Fact]
		public void AnEditIsSavedUnlessTheTypeNeedsACallerThatIsMissing()
		{
			int number = NewRequest("EDIT");
			InfoViewerApplet viewer = OpenViewer(number, number);
			// The edit button is clicked before the priority is changed and saved.
			Assert.True(viewer.InfoEditButtonClicked("btnEdit").IsSuccess);
			((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).Priority.Code = "1";
			Assert.True(viewer.RunRule("btnSave", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("1", Saved(viewer, number).Priority.Code);

			// After the first save, the EDIT type is changed to require caller info.
			ServiceRequestType type = new ServiceRequestType { CurrentUser = viewer.CurrentUser, RequestType = "EDIT" };
			Assert.True(type.LoadByID().IsSuccess);
			type.IsCallerInfoRequired = true;
			Assert.True(type.Update().IsSuccess);
			((ICustomerCall)viewer.CompList.GetByID("CustomerCall")).Contact.ContactKey = 1;
			viewer.CancelChildApplets();
			((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).Priority.Code = "2";
			// With caller info now required and the call's contact set to 1, this save is expected
			// to post SRTypeCustomerContactReq.
			Assert.True(viewer.RunRule("btnSave", "ProcessServiceRequest").IsSuccess);
			Assert.Equal(viewer.LoadLocalString("SRTypeCustomerContactReq"), viewer.Client.Messages.Last());
			// The stored priority is still 1 from the first save, so the edit to 2 was not
			// written.
			Assert.Equal("1", Saved(viewer, number).Priority.Code);
		}

		[Fact]
		public void CallsAreAddedAndDeletedWithTheCount()
		{
			int number = NewRequest("CALL");
			InfoViewerApplet viewer = OpenViewer(number, number);
			// The other-calls grid is keyed on the call key and placed in the client values so the
			// add and delete rules can refresh it and read deleted keys from it.
			GridState others = new GridState("gdOtherCalls", null) { KeyColumn = "CustomerCall.CustomerCallKey" };
			viewer.Client.Values["gdOtherCalls"] = others;

			VisualApplet popup = Opened(viewer, "btnAddCall", "AddCustomerCall");
			((ICustomerCall)popup.CompList.GetByID("CustomerCall")).Comments = "Called again";
			Assert.True(popup.RunRule("btnSave", "SaveCustomerCall").IsSuccess);
			Assert.Equal(2, Saved(viewer, number).NumberOfCallsReceived);
			// After the add, the grid has one row: the new call. The primary call from NewRequest
			// is not listed.
			Assert.Equal(1, others.Data.Rows.Count);

			// The delete is set up with that row's key; the rule is then run with no button.
			others.DeletedKeys.Add(others.Row(0).Key);
			Assert.True(viewer.RunRule(null, "DeleteCustomerCall").IsSuccess);
			Assert.Equal(1, Saved(viewer, number).NumberOfCallsReceived);
			Assert.Equal(0, others.Data.Rows.Count);
		}

		[Fact]
		public void DetailPaneShowsTheRequestAndItsPrimaryCallerAndRefusesOtherKeys()
		{
			int number = NewRequest("PANE");
			VisualApplet pane = m_Database.NewSession().Create("Welririx.CRM.CRMInfoApplet");
			// The pane is opened with the number as a string.
			Assert.True(pane.Open(number.ToString()).IsSuccess);
			Assert.Equal("~/ContainedApplet.aspx", pane.ViewPage);
			Assert.Equal(number, ((IServiceRequest)pane.CompList.GetByID("ServiceRequest")).ServiceRequestNumber);
			Assert.Equal(2, ((ICustomerCall)pane.CompList.GetByID("CustomerCall")).Contact.ContactKey);

			// A double key (2.5) yields NoDataFound with the message below instead of a loaded
			// request.
			Assert.True(pane.InitViewEx(2.5, (string)null).IsNoDataFound);
			Assert.Equal("Check the key's type.", pane.Client.Messages.Last());
		}

		[Fact]
		public void ALogEntryIsAddedAndDeleted()
		{
			int number = NewRequest("LOG");
			InfoViewerApplet viewer = OpenViewer(number, number);
			// The log grid is keyed on CustomerLogKey, which the delete below is set up with.
			viewer.Client.Values["gdInspectionLog"] = new GridState("gdInspectionLog", null) { KeyColumn = "CustomerLogKey" };

			VisualApplet log = Opened(viewer, "btnAddLog", "AddInspectionLog");
			IServiceRequestLog entry = (IServiceRequestLog)log.CompList.GetByID("ServiceRequestLog");
			entry.LogType.Code = "VISIT";
			entry.Comments = "Cones placed";
			Assert.True(log.RunRule("button1", "UpdateInspectionLog").IsSuccess);
			// After the popup's save, the viewer's log collection holds the new entry.
			IServiceRequestLogCollection logs = (IServiceRequestLogCollection)viewer.CompList.GetByID("ServiceRequestLogs");
			Assert.Equal(1, logs.Count);

			GridState grid = (GridState)viewer.Client.Values["gdInspectionLog"];
			grid.DeletedKeys.Add(((ServiceRequestLog)logs.Items[0]).CustomerLogKey);
			Assert.True(viewer.RunRule(null, "DeleteInspectionLog").IsSuccess);
			// The same collection object read earlier is checked, so the delete updates it in
			// place.
			Assert.Equal(0, logs.Count);
		}

		[Fact]
		public void ResolvingFromTheViewerReloadsTheRequest()
		{
			int number = NewRequest("RES");
			InfoViewerApplet viewer = OpenViewer(number, number);

			VisualApplet resolve = Opened(viewer, "btnResolve", "CallResolveRequestApplet");
			Assert.Equal("Welririx.CRM.ResolveRequestApplet", resolve.GetType().FullName);
			((IServiceRequest)resolve.CompList.GetByID("ServiceRequest")).Resolution.Code = "FIXED";
			Assert.True(resolve.RunRule("button1", "UpdateServiceRequest").IsSuccess);
			// The viewer's own ServiceRequest component shows the resolution made in the child
			// applet.
			Assert.True(((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).IsResolved);
		}

		[Fact]
		public void AnEmployeeIsBookedThroughTheSchedulerAndTheBookingDeleted()
		{
			int number = NewRequest("BOOK");
			InfoViewerApplet viewer = OpenViewer(number, number);

			VisualApplet scheduler = Opened(viewer, "btnAddSchedules", "OnAddSchedules");
			// The scheduler reads one text value holding the employee ID, start and end, separated
			// by commas.
			scheduler.Client.Values["ebValue"] = "admin, 2026-12-20 09:00, 2026-12-20 11:00";
			Assert.True(scheduler.RunRule("btnOK", "OnOK").IsSuccess);
			// The booking's start, 09:00 on the given day, is stored as the request's scheduled
			// start.
			Assert.Equal(new System.DateTime(2026, 12, 20, 9, 0, 0), Saved(viewer, number).ScheduledStartDateTime);
			IComponentCollection bookings = (IComponentCollection)viewer.CompList.GetByID("EmployeeSchedules");
			Assert.Equal(1, bookings.Count);

			// This grid has no KeyColumn; the booking is deleted by its ScheduleKey.
			GridState grid = new GridState("gEmpSchedule", null);
			grid.DeletedKeys.Add(((ResourcesManager.Scheduling.EmployeeSchedule)bookings.Items[0]).ScheduleKey);
			viewer.Client.Values["gEmpSchedule"] = grid;
			Assert.True(viewer.RunRule(null, "OnDeleteSchedules").IsSuccess);
			// The schedules tab is switched to again before the count is read.
			Assert.True(viewer.RunRule("tabPage9", "SwapTab_Schedules", "tabPage9").IsSuccess);
			Assert.Equal(0, bookings.Count);
		}

		[Fact]
		public void AnAssignedRequestIsBookedFromTheInspectionTab()
		{
			int number = NewRequest("BOOK");
			// The inspector is set and saved before the viewer opens.
			ServiceRequest request = Saved(m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet"), number);
			request.Inspector.EmployeeID = "jsmith";
			Assert.True(request.Update().IsSuccess);
			InfoViewerApplet viewer = OpenViewer(number, number);

			// with an inspector set, the scheduler is handed the request itself
			VisualApplet scheduler = Opened(viewer, "btnSchedule", "OnAddAssignSchedules");
			scheduler.Client.Values["ebValue"] = "admin, 2026-12-20 09:00, 2026-12-20 11:00";
			Assert.True(scheduler.RunRule("btnOK", "OnOK").IsSuccess);
			// The booking count is read after switching to the schedules tab.
			Assert.True(viewer.RunRule("tabPage9", "SwapTab_Schedules", "tabPage9").IsSuccess);
			Assert.Equal(1, ((IComponentCollection)viewer.CompList.GetByID("EmployeeSchedules")).Count);
		}

		[Fact]
		public void ALinkedRequestIsListedAndUnlinked()
		{
			int parent = NewRequest("LINK");
			int child = NewRequest("LINK");
			InfoViewerApplet viewer = OpenViewer(parent, parent);
			// The linked-requests grid is keyed on SERVNO, which holds the child's request number.
			viewer.Client.Values["gdLinkedRequests"] = new GridState("gdLinkedRequests", null) { KeyColumn = "SERVNO" };

			// Passing the child's number to the rule links the child to the parent shown in the
			// viewer.
			Assert.True(viewer.RunRule(null, "SaveLinkedServiceRequest", child).IsSuccess);
			Assert.Equal(parent, Saved(viewer, child).LinkedServiceRequest.ServiceRequestNumber);
			GridState linked = (GridState)viewer.Client.Values["gdLinkedRequests"];
			// The row key is converted to int before it is compared with the request number.
			Assert.Equal(child, System.Convert.ToInt32(linked.Row(0).Key));

			linked.DeletedKeys.Add(child);
			Assert.True(viewer.RunRule(null, "RemoveLinkedServiceRequest").IsSuccess);
			// After unlinking, the child's linked request number is expected to read 1, not the
			// parent's number.
			Assert.Equal(1, Saved(viewer, child).LinkedServiceRequest.ServiceRequestNumber);
		}

		[Fact]
		public void ADueDateMovedBeforeABookingAsksToRemoveItAndYesRemovesIt()
		{
			int number = NewRequest("BOOKED");
			VisualApplet setup = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			ServiceRequest request = Saved(setup, number);
			// The request is scheduled from 10:00 to 16:00, and a booking for admin covers 14:00
			// to 16:00 on the same day.
			request.ScheduledStartDateTime = new System.DateTime(2027, 3, 1, 10, 0, 0);
			request.ScheduledDueDateTime = new System.DateTime(2027, 3, 1, 16, 0, 0);
			Assert.True(request.Update().IsSuccess);
			ResourcesManager.Scheduling.EmployeeSchedule booking = new ResourcesManager.Scheduling.EmployeeSchedule { CurrentUser = setup.CurrentUser,
				ScheduledStartDateTime = new System.DateTime(2027, 3, 1, 14, 0, 0), ScheduledCompletionDateTime = new System.DateTime(2027, 3, 1, 16, 0, 0) };
			booking.ServiceRequestNumber.PrimaryKey = number;
			booking.Employee.EmployeeID = "admin";
			Assert.True(booking.Add().IsSuccess);

			InfoViewerApplet viewer = OpenViewer(number, number);
			// The schedules tab is opened first, so the EmployeeSchedules collection checked below
			// is loaded.
			Assert.True(viewer.RunRule("tabPage9", "SwapTab_Schedules", "tabPage9").IsSuccess);
			Assert.True(viewer.InfoEditButtonClicked("btnEdit").IsSuccess);
			((IServiceRequest)viewer.CompList.GetByID("ServiceRequest")).ScheduledDueDateTime = new System.DateTime(2027, 3, 1, 13, 0, 0);
			// The new due time, 13:00, is before the booking's 14:00 start, so the save asks
			// ConfirmChangeScheduleUpdate instead of finishing.
			Assert.True(viewer.RunRule("btnSave", "ProcessServiceRequest").IsSuccess);
			Assert.Equal(viewer.LoadLocalString("ConfirmChangeScheduleUpdate"), viewer.Client.Question.Text);
			// Answering YES removes the booking from the collection and stores the 13:00 due time.
			Assert.True(viewer.Client.Answer("YES").IsSuccess);
			Assert.Equal(0, ((IComponentCollection)viewer.CompList.GetByID("EmployeeSchedules")).Count);
			Assert.Equal(new System.DateTime(2027, 3, 1, 13, 0, 0), Saved(viewer, number).ScheduledDueDateTime);
		}

		[Fact]
		public void ChangingToAnAutoResolveTypeSavesItsStandardResolutionCode()
		{
			int number = NewRequest("MANUAL");
			VisualApplet setup = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			// AUTO is set to auto-resolve with standard resolution code FIXED before the viewer
			// opens.
			ServiceRequestType type = FreshDatabase.RequestType(setup.CurrentUser, "AUTO");
			type.AutoResolve = true;
			type.StandardResolutionCode.Code = "FIXED";
			Assert.True(type.Update().IsSuccess);

			InfoViewerApplet viewer = OpenViewer(number, number);
			Assert.True(viewer.InfoEditButtonClicked("btnEdit").IsSuccess);
			// In edit mode, the type is changed through the rule with AUTO as its argument; the
			// save then resolves the request with FIXED.
			Assert.True(viewer.RunRule("ebRequestType", "OnRequestTypeChange", "AUTO").IsSuccess);
			Assert.True(viewer.RunRule("btnSave", "ProcessServiceRequest").IsSuccess);
			ServiceRequest saved = Saved(viewer, number);
			Assert.Equal("AUTO", saved.RequestType.RequestType);
			Assert.Equal("FIXED", saved.Resolution.Code);
			Assert.True(saved.IsResolved);
		}
	}
}
