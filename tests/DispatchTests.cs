using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Welririx.Core.Calendar;
using Welririx.ResourcesManager.Scheduling;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.StandIns;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>Handing requests out: dispatch, reassign, the to-do lists, the dashboard lists and the calendars.</summary>
	public class DispatchTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// The fixture is shared by every test of the class, so requests from earlier tests stay in
		/// the database beside each test's own.
		/// </summary>
		readonly FreshDatabase m_Database;

		public DispatchTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>Takes a call through the take-a-call job for a type of the ROADS responsibility.</summary>
		int TakeCall()
		{
			// Each call makes a new request and returns its number; every test starts from
			// requests made this way.
			return TakeACallTests.TakeCall(m_Database, "Dispatch", "POTHOLE", "ROADS", "3");
		}

		/// <summary>
		/// Climbs from the test binary's folder one parent at a time until a folder holds src/name.
		/// If none does, the root's parent is null and Path.Combine throws.
		/// </summary>
		static string MarkupPath(string name)
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "src", name)))
				dir = Path.GetDirectoryName(dir);
			return Path.Combine(dir, "src", name);
		}

		/// <summary>The binds of the grid columns of the markup's text.</summary>
		static IEnumerable<string> ColumnBinds(string text)
		{
			// Takes the Bind attribute of each GridColumn tag, in markup order, so long as it
			// comes after a space and before the tag's closing '>'; for example
			// Bind="ServiceRequest.ServiceRequestNumber" yields
			// ServiceRequest.ServiceRequestNumber.
			return Regex.Matches(text, "<Welririx:GridColumn[^>]* Bind=\"([^\"]+)\"").Cast<Match>().Select(column => column.Groups[1].Value);
		}

		/// <summary>Opens a list as its search page sets it up from its markup: the grid's columns
		/// and key, the fields that search, the linked requests hidden.</summary>
		internal static SearchApplet OpenList(FreshDatabase database, string applet, string markup)
		{
			// The cast needs the named applet to derive from SearchApplet.
			SearchApplet list = (SearchApplet)database.NewSession().Create("Welririx.CRM." + applet);
			Assert.True(list.Open().IsSuccess);
			// Open with no arguments runs the applet's InitView, which names the shared search
			// page.
			Assert.Equal("~/CustomSearch.aspx", list.ViewPage);
			string text = File.ReadAllText(MarkupPath(markup));
			// The first Grid tag whose id comes before its KeyColumn: group 1 is the grid's id,
			// group 2 its key.
			Match grid = Regex.Match(text, "<Welririx:Grid id=\"(\\w+)\"[^>]*KeyColumn=\"([^\"]+)\"");
			GridState state = new GridState(grid.Groups[1].Value, null) { KeyColumn = grid.Groups[2].Value, Prefix = "CRM" };
			foreach (string bind in ColumnBinds(text))
				state.Columns.Add(new GridColumn { Bind = bind });
			// The grid state is stored under the id the client names as its search grid; Grid()
			// looks it up the same way.
			list.Client.SearchGrid = state.ID;
			list.Client.Values[state.ID] = state;
			// Every server control with an id is visited. One with a Search attribute becomes a
			// search field with that CommonID. cbShow boxes start unticked and eb or SearchEdit
			// boxes start with empty text, as a posted page would carry them.
			foreach (Match field in Regex.Matches(text, "id=\"(\\w+)\" runat=\"server\"(?: Search=\"([^\"]+)\")?"))
			{
				if (field.Groups[2].Success)
					list.Client.SearchFields[field.Groups[1].Value] = new SearchField { CommonID = field.Groups[2].Value };
				if (field.Groups[1].Value.Contains("cbShow"))
					list.Client.Values[field.Groups[1].Value] = false;
				else if (field.Groups[1].Value.StartsWith("eb") || field.Groups[1].Value.StartsWith("SearchEdit"))
					list.Client.Values[field.Groups[1].Value] = "";
			}
			// LoadPage runs only after the grid, fields and state are in place. The to-do list
			// tests read rows straight after this, with no search.
			list.SaveStateValue("ShowLinkedRequests", false);
			Assert.True(list.LoadPage().IsSuccess);
			return list;
		}

		static GridState Grid(VisualApplet list)
		{
			// The cast fails if anything other than a GridState is stored under the search grid's
			// id.
			return (GridState)list.Client.Values[list.Client.SearchGrid];
		}

		internal static int[] Shown(GridState grid)
		{
			// The rows' keys as numbers, in grid order; a grid with no Data gives an empty array.
			return Enumerable.Range(0, grid.Data == null ? 0 : grid.Data.Rows.Count).Select(i => Convert.ToInt32(grid.Row(i).Key)).ToArray();
		}

		/// <summary>Ticks the rows of the requests, as the user does.</summary>
		static void Tick(GridState grid, params int[] numbers)
		{
			// Clearing first makes the tick replace whatever was selected before, rather than add
			// to it.
			grid.SelectedRows.Clear();
			foreach (int number in numbers)
				grid.Select(Array.IndexOf(Shown(grid), number));
		}

		/// <summary>The inspector's bookings for the request.</summary>
		EmployeeSchedule[] Bookings(int number, string inspector)
		{
			// The bookings are filtered both by request and by employee, so an empty result means
			// that inspector holds none for the request.
			EmployeeScheduleCollection bookings = new EmployeeScheduleCollection { CurrentUser = m_Database.NewSession().User, ServiceRequestNumber = number, Employee = inspector };
			bookings.Load();
			return bookings.Items.Cast<EmployeeSchedule>().ToArray();
		}

		ServiceRequest Saved(int number)
		{
			// Each call reads again with a new session's user, so a check made after a rule sees
			// the request as it then stands.
			return FreshDatabase.SavedRequest(m_Database.NewSession().User, number);
		}

		[Fact]
		public void DispatchAssignsChangesSchedulesAndLinksTheTickedRequests()
		{
			// The first request is assigned; the second is changed, linked to the first, and then
			// unlinked.
			int first = TakeCall(), second = TakeCall();
			SearchApplet dispatch = OpenList(m_Database, "DispatchApplet", "DispatchRequests.ascx");
			Assert.True(dispatch.RunRule("Button1", "OnSearch").IsSuccess);
			Assert.Contains(first, Shown(Grid(dispatch)));

			Tick(Grid(dispatch), first);
			// The open rule switches the view to the popup page; its OK rule saves and returns the
			// view to the search page.
			Assert.True(dispatch.RunRule("btnAssign", "OpenAssignToWindow").IsSuccess);
			Assert.Equal("~/AssignToPopup.aspx", dispatch.ViewPage);
			dispatch.Client.Values["ebAssignTo"] = "jsmith";
			dispatch.Client.Values["ebScheduleOn"] = "2027-03-01 09:00";
			Assert.True(dispatch.RunRule("button1", "OnAssignTo").IsSuccess);
			Assert.Equal("~/CustomSearch.aspx", dispatch.ViewPage);
			Assert.Equal("jsmith", Saved(first).Inspector.EmployeeID);
			Assert.Equal(new DateTime(2027, 3, 1, 9, 0, 0), Saved(first).ScheduledStartDateTime);
			// Once assigned, a request leaves the dispatch list, and one booking for jsmith
			// carries the same start time.
			Assert.DoesNotContain(first, Shown(Grid(dispatch)));
			Assert.Equal(new DateTime(2027, 3, 1, 9, 0, 0), Bookings(first, "jsmith").Single().ScheduledStartDateTime);

			// The row is ticked again before each action, because each popup acts on the ticked
			// rows.
			Tick(Grid(dispatch), second);
			Assert.True(dispatch.RunRule("btnResp", "OpenChangeRespWindow").IsSuccess);
			Assert.Equal("~/ChangeRespPopup.aspx", dispatch.ViewPage);
			dispatch.Client.Values["ebNewResp"] = "WATER";
			Assert.True(dispatch.RunRule("button1", "OnChangeResp").IsSuccess);
			Tick(Grid(dispatch), second);
			Assert.True(dispatch.RunRule("btnPriority", "OpenChangePriWindow").IsSuccess);
			dispatch.Client.Values["ebNewPriority"] = "1";
			Assert.True(dispatch.RunRule("button2", "OnChangePri").IsSuccess);
			Tick(Grid(dispatch), second);
			Assert.True(dispatch.RunRule("btnSchedule", "OpenSchdInspWindow").IsSuccess);
			Assert.Equal("~/SchedulePopup.aspx", dispatch.ViewPage);
			dispatch.Client.Values["ebScheduleOn"] = "2027-03-02 10:30";
			Assert.True(dispatch.RunRule("btnOK", "OnSchedule").IsSuccess);
			ServiceRequest changed = Saved(second);
			// All three fields are compared in one array, so a failure shows every value at once.
			Assert.Equal(new object[] { "WATER", "1", new DateTime(2027, 3, 2, 10, 30, 0) }, new object[] { changed.Responsibility.Code, changed.Priority.Code, changed.ScheduledStartDateTime });

			Tick(Grid(dispatch), second);
			Assert.True(dispatch.RunRule("btnLink", "OpenLinkWindow").IsSuccess);
			// StartsWith is used because the link page's URL carries a query string, for example
			// ~/LinkSRPopup.aspx?link=.
			Assert.StartsWith("~/LinkSRPopup.aspx", dispatch.ViewPage);
			dispatch.Client.Values["ebLinkTo"] = first.ToString();
			Assert.True(dispatch.RunRule("button1", "OnLinkSR").IsSuccess);
			Assert.Equal(first, Saved(second).LinkedServiceRequest.ServiceRequestNumber);
			// Linked requests are hidden while the box is unticked, so the linked second request
			// drops out.
			Assert.DoesNotContain(second, Shown(Grid(dispatch)));

			// Ticking the box shows the linked requests again, which lets the second request be
			// ticked for the unlink.
			dispatch.Client.Values["SearchCheck_cbShowLinkedRequests"] = true;
			Assert.True(dispatch.RunRule("SearchCheck_cbShowLinkedRequests", "OnLinkedRequestsChange").IsSuccess);
			// an unlink from the map drawer first: the list's unlink still takes the ticked rows
			Core.Business.ComponentList drawer = new Core.Business.ComponentList();
			drawer.Add(Saved(first), "first");
			Assert.True(((DispatchApplet)dispatch).UnlinkServiceRequestFromMapDrawer(drawer).IsSuccess);
			Tick(Grid(dispatch), second);
			Assert.True(dispatch.RunRule("btnUnlink", "UnlinkServiceRequest").IsSuccess);
			// The check expects 1, the same value that
			// DispatchAsksForATickedRowAndARequestToLinkTo expects of a request that was never
			// linked.
			Assert.Equal(1, Saved(second).LinkedServiceRequest.ServiceRequestNumber);
			dispatch.Client.Values["SearchCheck_cbShowLinkedRequests"] = false;
			Assert.True(dispatch.RunRule("SearchCheck_cbShowLinkedRequests", "OnLinkedRequestsChange").IsSuccess);
		}

		/// <summary>Dispatch opened on its page: the grid of its markup and the linked box.</summary>
		SearchApplet DispatchPage()
		{
			// Unlike OpenList, this puts real Grid and CheckBox controls on the applet's page,
			// with one column per markup bind. No grid state goes into the client values before
			// LoadPage.
			SearchApplet dispatch = (SearchApplet)m_Database.NewSession().Create("Welririx.CRM.DispatchApplet");
			Assert.True(dispatch.Open().IsSuccess);
			Grid grid = new Grid { ID = "gdDispatchList", KeyColumn = "ServiceRequest.ServiceRequestNumber", UseBindForId = true };
			grid.Attributes["Prefix"] = "CRM";
			foreach (string bind in ColumnBinds(File.ReadAllText(MarkupPath("DispatchRequests.ascx"))))
				grid.Columns.Add(new GridColumn(bind, "", bind));
			dispatch.Page.Controls.Add(grid);
			dispatch.Page.Controls.Add(new CheckBox { ID = "SearchCheck_cbShowLinkedRequests" });
			dispatch.Client.SearchGrid = grid.ID;
			dispatch.Client.Values["ebResponsibility"] = "";
			Assert.True(dispatch.LoadPage().IsSuccess);
			return dispatch;
		}

		/// <summary>Ticks or unticks "Show linked requests": the Linked To columns the grid then has.</summary>
		static int LinkedColumns(SearchApplet dispatch, bool show)
		{
			dispatch.Client.Values["SearchCheck_cbShowLinkedRequests"] = show;
			Assert.True(dispatch.RunRule("SearchCheck_cbShowLinkedRequests", "OnLinkedRequestsChange").IsSuccess);
			// Counts the columns captioned Linked To after the rule runs.
			return Grid(dispatch).Columns.Cast<GridColumn>().Count(column => column.Caption == "Linked To");
		}

		[Fact]
		public void DispatchReopenedWithLinkedRequestsShownTogglesOneLinkedColumn()
		{
			// Ticking on a fresh page gives one Linked To column. A second page, opened afresh,
			// gives none when unticked and exactly one, not two, when ticked again.
			Assert.Equal(1, LinkedColumns(DispatchPage(), true));
			SearchApplet reopened = DispatchPage();
			Assert.Equal(0, LinkedColumns(reopened, false));
			Assert.Equal(1, LinkedColumns(reopened, true));
		}

		[Fact]
		public void DispatchAsksForATickedRowAndARequestToLinkTo()
		{
			int number = TakeCall();
			SearchApplet dispatch = OpenList(m_Database, "DispatchApplet", "DispatchRequests.ascx");
			Assert.True(dispatch.RunRule("Button1", "OnSearch").IsSuccess);
			// With nothing ticked, the rule still succeeds: it adds a message and the view stays
			// on the search page.
			Assert.True(dispatch.RunRule("btnAssign", "OpenAssignToWindow").IsSuccess);
			Assert.Equal("Select at least one service request to action.", dispatch.Client.Messages.Last());
			Assert.Equal("~/CustomSearch.aspx", dispatch.ViewPage);

			Tick(Grid(dispatch), number);
			Assert.True(dispatch.RunRule("btnLink", "OpenLinkWindow").IsSuccess);
			dispatch.Client.Values["ebLinkTo"] = "99999";
			// The rule's result is not checked here. What the test checks is the validation
			// message on ebLinkTo, the popup staying open and the request staying unlinked.
			dispatch.RunRule("button1", "OnLinkSR");
			Assert.Equal("99999 is not a valid Service Request number", dispatch.Client.ValidationMessages["ebLinkTo"]);
			Assert.StartsWith("~/LinkSRPopup.aspx", dispatch.ViewPage);
			Assert.Equal(1, Saved(number).LinkedServiceRequest.ServiceRequestNumber);
		}

		[Fact]
		public void ReassignHandsAssignedRequestsToAnotherInspectorOrNone()
		{
			int number = TakeCall();
			// The request is assigned before the list opens, since reassign acts on requests that
			// already have an inspector.
			Assert.True(Saved(number).AssignInspector(new[] { number }, "jsmith", new DateTime(2027, 4, 1, 8, 0, 0)).IsSuccess);
			SearchApplet reassign = OpenList(m_Database, "ReassignApplet", "ReassignInspector.ascx");
			Assert.True(reassign.RunRule("Button1", "OnSearch").IsSuccess);
			Tick(Grid(reassign), number);
			Assert.True(reassign.RunRule("btnAssign", "OpenAssignToWindow").IsSuccess);
			Assert.Equal("~/AssignToPopup.aspx", reassign.ViewPage);
			reassign.Client.Values["ebAssignTo"] = "nobody";
			reassign.Client.Values["ebScheduleOn"] = "";
			// An unknown inspector's message comes back in the Result's Description, and the popup
			// stays open.
			Assert.Equal("nobody is not a valid Inspector.", reassign.RunRule("button1", "OnAssignTo").Description);
			Assert.Equal("~/AssignToPopup.aspx", reassign.ViewPage);

			reassign.Client.Values["ebAssignTo"] = "admin";
			reassign.Client.Values["ebScheduleOn"] = "2027-04-02 08:00";
			Assert.True(reassign.RunRule("button1", "OnAssignTo").IsSuccess);
			Assert.Equal("admin", Saved(number).Inspector.EmployeeID);
			// The booking moves from jsmith to admin: none is left for jsmith and exactly one
			// exists for admin.
			Assert.Empty(Bookings(number, "jsmith"));
			Assert.Single(Bookings(number, "admin"));

			Tick(Grid(reassign), number);
			// Unassigning clears the assignment and drops the request from the list.
			Assert.True(reassign.RunRule("btnUnassign", "UnassignInspector").IsSuccess);
			Assert.False(Saved(number).IsAssigned);
			Assert.DoesNotContain(number, Shown(Grid(reassign)));
		}

		/// <summary>Requests taken and handed to the inspectors: their numbers.</summary>
		int[] Assigned(params string[] inspectors)
		{
			// One request per name, in the same order, so numbers[i] belongs to inspectors[i];
			// every one is scheduled at DateTime.MinValue.
			return inspectors.Select(inspector =>
			{
				int number = TakeCall();
				Assert.True(Saved(number).AssignInspector(new[] { number }, inspector, DateTime.MinValue).IsSuccess);
				return number;
			}).ToArray();
		}

		[Fact]
		public void TheInspectionToDoListActsOnTheUsersRequests()
		{
			int[] numbers = Assigned("admin", "admin", "jsmith");
			SearchApplet list = OpenList(m_Database, "CheckToDoListApplet", "CheckToDoList.ascx");
			// Right after opening, the list holds admin's requests and not jsmith's.
			Assert.Contains(numbers[0], Shown(Grid(list)));
			Assert.DoesNotContain(numbers[2], Shown(Grid(list)));

			Tick(Grid(list), numbers[0]);
			// The third argument names the grid whose ticked rows the rule reads.
			Assert.True(list.RunRule("btnAssign", "OpenAssignToWindow", "gdCheckToDoList").IsSuccess);
			// Loading the popup page fills ebAssignTo with the current inspector, here admin.
			Assert.True(list.LoadPage().IsSuccess);
			Assert.Equal("admin", list.Client.Values["ebAssignTo"]);
			list.Client.Values["ebAssignTo"] = "jsmith";
			Assert.True(list.RunRule("button1", "OnAssignTo").IsSuccess);
			Assert.Equal("jsmith", Saved(numbers[0]).Inspector.EmployeeID);
			// After the reassignment to jsmith, numbers[0] leaves the list while numbers[1], still
			// admin's, stays.
			Assert.Contains(numbers[1], Shown(Grid(list)));
			Assert.DoesNotContain(numbers[0], Shown(Grid(list)));
			Assert.DoesNotContain(numbers[2], Shown(Grid(list)));

			Tick(Grid(list), numbers[1]);
			Assert.True(list.RunRule("btnResp", "OpenChangeRespWindow", "gdCheckToDoList").IsSuccess);
			list.Client.Values["ebNewResp"] = "PARKS";
			Assert.True(list.RunRule("button1", "OnChangeResp").IsSuccess);
			Tick(Grid(list), numbers[1]);
			Assert.True(list.RunRule("btnLink", "OpenLinkWindow", "gdCheckToDoList").IsSuccess);
			list.Client.Values["ebLinkTo"] = numbers[2].ToString();
			Assert.True(list.RunRule("button1", "OnLinkSR").IsSuccess);
			Assert.Equal(new object[] { "PARKS", numbers[2] }, new object[] { Saved(numbers[1]).Responsibility.Code, Saved(numbers[1]).LinkedServiceRequest.ServiceRequestNumber });

			// No row is ticked here, so the unlink only adds the message.
			Assert.True(list.RunRule("btnUnlink", "UnlinkServiceRequest", "gdCheckToDoList").IsSuccess);
			Assert.Equal("Select at least one service request to action.", list.Client.Messages.Last());
		}

		[Fact]
		public void TheInspectorsToDoListShowsHisUninspectedRequests()
		{
			int[] numbers = Assigned("admin", "jsmith");
			SearchApplet list = OpenList(m_Database, "InspectorToDoListApplet", "InspectorToDoList.ascx");
			Assert.Contains(numbers[0], Shown(Grid(list)));
			Assert.DoesNotContain(numbers[1], Shown(Grid(list)));

			// Filling the inspector box and searching switches the list to jsmith's requests.
			list.Client.Values["SearchEdit_ebInspector"] = "jsmith";
			Assert.True(list.RunRule("btnSearch", "OnSearch").IsSuccess);
			Assert.Contains(numbers[1], Shown(Grid(list)));
			Assert.DoesNotContain(numbers[0], Shown(Grid(list)));
		}

		/// <summary>Opens a work list on the dashboard as its page does: the list fills the grid and
		/// names its commands.</summary>
		VisualApplet Dashboard(string applet, out GridState grid, out MenuCommandCollection commands)
		{
			// The host opens the named list as its child. CallChildApplet keeps it as ActiveChild
			// only if it opened successfully, named a page and did not close.
			VisualApplet host = m_Database.NewSession().Create("Welririx.UI.Web.StandIns.ToDoListHost");
			Assert.True(host.Open("Welririx.CRM." + applet).IsSuccess);
			VisualApplet list = host.ActiveChild;
			Assert.Equal("~/ToDoList.aspx", list.ViewPage);
			Grid control = new Grid { ID = "gdToDoList" };
			// The list fills the control's grid. Its state then goes into the client values under
			// gdToDoList, where the rules look for it.
			Assert.True(((IToDoList)list).InitializeToDoListGrid(control, list.CurrentUser, null).IsSuccess);
			list.Client.Values[control.ID] = grid = control.State;
			commands = new MenuCommandCollection();
			Assert.True(((IToDoList)list).PopulateToDoListActionCommands(commands).IsSuccess);
			return list;
		}

		static void Run(VisualApplet list, MenuCommandCollection commands, string command)
		{
			// Single requires exactly one command with that text; its Rule runs against
			// gdToDoList.
			Assert.True(list.RunRule("gdToDoList", commands.Single(c => c.Text == command).Rule, "gdToDoList").IsSuccess);
		}

		[Fact]
		public void TheDashboardsCheckListRunsItsCommands()
		{
			int[] numbers = Assigned("admin", "admin");
			GridState grid;
			MenuCommandCollection commands;
			VisualApplet list = Dashboard("MyWelririxCheckToDoListApplet", out grid, out commands);
			// Both numbers must be among the shown rows; the grid may also hold other tests'
			// requests.
			Assert.Subset(Shown(grid).ToHashSet(), numbers.ToHashSet());
			Assert.Equal(new[] { "Change responsibility", "Link", "Schedule Inspection", "Unlink" }, commands.Select(c => c.Text));

			Tick(grid, numbers[0]);
			Run(list, commands, "Link");
			// The link popup's URL carries an empty link query.
			Assert.Equal("~/LinkSRPopup.aspx?link=", list.ViewPage);
			list.Client.Values["ebLinkTo"] = numbers[1].ToString();
			Assert.True(list.RunRule("button1", "OnLinkSR").IsSuccess);
			Tick(grid, numbers[0]);
			Run(list, commands, "Change responsibility");
			Assert.Equal("~/ChangeRespPopup.aspx", list.ViewPage);
			list.Client.Values["ebNewResp"] = "PARKS";
			Assert.True(list.RunRule("button1", "OnChangeResp").IsSuccess);
			Assert.Equal("~/ToDoList.aspx", list.ViewPage);
			Tick(grid, numbers[0]);
			Run(list, commands, "Schedule Inspection");
			list.Client.Values["ebScheduleOn"] = "2027-06-01 13:00";
			Assert.True(list.RunRule("btnOK", "OnSchedule").IsSuccess);
			ServiceRequest changed = Saved(numbers[0]);
			Assert.Equal(new object[] { "PARKS", new DateTime(2027, 6, 1, 13, 0, 0), numbers[1] }, new object[] { changed.Responsibility.Code, changed.ScheduledStartDateTime, changed.LinkedServiceRequest.ServiceRequestNumber });
			Tick(grid, numbers[0]);
			Run(list, commands, "Unlink");
			Assert.Equal(1, Saved(numbers[0]).LinkedServiceRequest.ServiceRequestNumber);
		}

		[Fact]
		public void TheDashboardsOtherListsShowTheirRequestsAndCheckThemIn()
		{
			int[] numbers = Assigned("admin", "admin", "jsmith");
			ServiceRequest inspected = Saved(numbers[0]), resolved = Saved(numbers[1]);
			// numbers[0] is inspected only; numbers[1] is inspected, resolved and marked mobile Y;
			// numbers[2] stays as assigned to jsmith.
			inspected.WasInspected = true;
			resolved.WasInspected = resolved.IsResolved = true;
			resolved.IsMobile = "Y";
			Assert.True(inspected.Update().IsSuccess && resolved.Update().IsSuccess);

			GridState grid;
			MenuCommandCollection commands;
			Dashboard("MyWelririxUnresolvedRequestsApplet", out grid, out commands);
			// Intersect keeps the grid's order. The unresolved list shows only numbers[0], open
			// ones show [0] and [2], resolved ones show [1], and the supervisor's list shows [2].
			Assert.Equal(new[] { numbers[0] }, Shown(grid).Intersect(numbers));
			Dashboard("MyWelririxRespOpenRequestsApplet", out grid, out commands);
			Assert.Equal(new[] { numbers[0], numbers[2] }, Shown(grid).Intersect(numbers));
			Dashboard("MyWelririxRespResolvedRequestsApplet", out grid, out commands);
			Assert.Equal(new[] { numbers[1] }, Shown(grid).Intersect(numbers));
			Dashboard("MyWelririxSupervisorInspectorsRequestsApplet", out grid, out commands);
			Assert.Equal(new[] { numbers[2] }, Shown(grid).Intersect(numbers));

			VisualApplet list = Dashboard("MyWelririxResolvedRequestsApplet", out grid, out commands);
			Assert.Equal(new[] { numbers[1] }, Shown(grid).Intersect(numbers));
			Tick(grid, numbers[1]);
			Run(list, commands, "Check In Selected Items");
			// Checking in sets IsMobile to N and leaves the inspector as admin.
			Assert.Equal(new object[] { "N", "admin" }, new object[] { Saved(numbers[1]).IsMobile, Saved(numbers[1]).Inspector.EmployeeID });
		}

		/// <summary>Asks a calendar for the month's and the days' items of May 2027.</summary>
		static DetailCalendarItemCollection Items(ICalendarPopulator calendar, SummaryCalendarItemCollection month, params string[] employees)
		{
			// The days collection spans the month's range; the summary is filled into month and
			// the details are returned.
			DetailCalendarItemCollection days = new DetailCalendarItemCollection(month.BeginRange, month.EndRange);
			Assert.True(calendar.GetSummaryCalendarItems(month, employees, false, false).IsSuccess);
			Assert.True(calendar.GetDetailCalendarItems(days, employees, false, false).IsSuccess);
			return days;
		}

		[Fact]
		public void TheCalendarsShowTheInspectorsRequestsAndMoveThem()
		{
			int number = TakeCall();
			Assert.True(Saved(number).AssignInspector(new[] { number }, "jsmith", new DateTime(2027, 5, 3, 9, 0, 0)).IsSuccess);
			foreach (string moniker in new[] { "ServiceRequestCalendarApplet", "ServiceRequestAssignedCalendarApplet" })
			{
				VisualApplet host = m_Database.NewSession().Create("Welririx.UI.Web.StandIns.CalendarHost");
				Assert.True(host.Open("Welririx.CRM." + moniker).IsSuccess);
				ICalendarPopulator calendar = (ICalendarPopulator)host.ActiveChild;
				SummaryCalendarItemCollection month = new SummaryCalendarItemCollection(new DateTime(2027, 5, 1), new DateTime(2027, 5, 31));
				// Exactly one item carries the request's number as its key. The month summary then
				// holds a single day, May 3.
				DetailCalendarItem item = Items(calendar, month, "jsmith").Single(i => i.Key == number.ToString());
				Assert.Equal(new DateTime(2027, 5, 3), month.Single().Day);
				Assert.Equal("jsmith", item.EmployeeID);
				// Asking with no employees gives no items at all.
				Assert.Empty(Items(calendar, new SummaryCalendarItemCollection(month.BeginRange, month.EndRange)));

				// Zooming on the item opens an SRInfoViewerChildApplet as the calendar's own
				// child, one level below the host.
				Assert.True(calendar.OnZoom(item.Key).IsSuccess);
				Assert.IsType<SRInfoViewerChildApplet>(host.ActiveChild.ActiveChild);
			}

			// Created directly, without a host, since rescheduling needs no page.
			ICalendarPopulator assigned = (ICalendarPopulator)m_Database.NewSession().Create("Welririx.CRM.ServiceRequestAssignedCalendarApplet");
			DetailCalendarItemCollection moved = new DetailCalendarItemCollection(new DateTime(2027, 5, 4), new DateTime(2027, 5, 4));
			Assert.True(assigned.OnRescheduleItem(number.ToString(), "admin", new DateTime(2027, 5, 4, 14, 0, 0), moved).IsSuccess);
			Assert.Equal(new object[] { "admin", new DateTime(2027, 5, 4, 14, 0, 0) }, new object[] { Saved(number).Inspector.EmployeeID, Saved(number).ScheduledStartDateTime });
			// After the move, admin's May items are exactly this request.
			Assert.Equal(number.ToString(), Items(assigned, new SummaryCalendarItemCollection(new DateTime(2027, 5, 1), new DateTime(2027, 5, 31)), "admin").Single().Key);
		}

		[Fact]
		public void ACalendarsMonthHoldsTheLastDayOfItsRange()
		{
			int number = TakeCall();
			Assert.True(Saved(number).AssignInspector(new[] { number }, "jsmith", new DateTime(2027, 8, 31, 9, 0, 0)).IsSuccess);
			VisualApplet host = m_Database.NewSession().Create("Welririx.UI.Web.StandIns.CalendarHost");
			Assert.True(host.Open("Welririx.CRM.ServiceRequestAssignedCalendarApplet").IsSuccess);
			// A one-day range on August 31 still returns the item booked that day, and its summary
			// day is August 31.
			SummaryCalendarItemCollection month = new SummaryCalendarItemCollection(new DateTime(2027, 8, 31), new DateTime(2027, 8, 31));
			Assert.Equal(number.ToString(), Items((ICalendarPopulator)host.ActiveChild, month, "jsmith").Single().Key);
			Assert.Equal(new DateTime(2027, 8, 31), month.Single().Day);
		}
	}
}
