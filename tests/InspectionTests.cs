/*
 * Drives the inspection, log, re-inspection, resolution and follow-up pages of service requests
 * the way the browser would, then reloads the requests from the database to check what was saved.
 * Each test takes its calls through the take-a-call job and opens an applet on a new session.
 * Because no page markup is loaded, it adds by hand the controls the rules read, then runs rules
 * by control ID and rule name. The FreshDatabase fixture is shared by the whole class, so
 * requests, types and logs from one test stay visible to the others.
 */
using System;
using System.Collections;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>Inspecting, logging, sending back for re-inspection and resolving the requests taken
	/// through the take-a-call job.</summary>
	public class InspectionTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// One database serves every test in this class. Lists can therefore hold requests from
		/// other tests, and the checks filter to the numbers the test itself took.
		/// </summary>
		readonly FreshDatabase m_Database;

		public InspectionTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>Takes a call of the type (made once) and returns the new request's number.</summary>
		int TakeCall(string typeCode)
		{
			// Every call is taken for the same caller. The database assigns the number, so tests
			// compare against the returned value and never against a fixed number.
			return TakeACallTests.TakeCall(m_Database, "Caller", typeCode);
		}

		ServiceRequest Load(int number)
		{
			// Loads through a fresh session's user, so the result shows what was saved and not the
			// applet's components in memory. The test fails here if the number is not found.
			return FreshDatabase.SavedRequest(m_Database.NewSession().User, number);
		}

		/// <summary>The inspection page opened on the requests, as its to-do list or menu link opens it.</summary>
		static VisualApplet OpenInspection(AppletSession session, params int[] numbers)
		{
			// The page's controls are added before Open because no .aspx is parsed in the test.
			// Without them the rules that read btnAction, ebInspection or ebResolution would find
			// nothing.
			VisualApplet applet = session.Create("Welririx.CRM.InspectionApplet");
			applet.Page.Controls.Add(new ActionButton { ID = "btnAction" });
			applet.Page.Controls.Add(new EditBox { ID = "ebInspection" });
			applet.Page.Controls.Add(new EditBox { ID = "ebResolution" });
			// The request numbers go in as an ArrayList. One number opens a single request and
			// several open them to be inspected together.
			Assert.True(applet.Open(new ArrayList(numbers)).IsSuccess);
			Assert.Equal("~/Inspection.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			// Confirms that LoadPage wrote the resolution box, which shows the requests were
			// loaded into the page.
			Assert.StartsWith("Resolve by", applet.FindControl<EditBox>("ebResolution").Text);
			return applet;
		}

		/// <summary>The inline log form of a page, as its container hosts it.</summary>
		static VisualApplet InlineLog(VisualApplet page, int number)
		{
			// The log form is a child applet of the page applet, found by its applet name and not
			// created anew.
			VisualApplet log = page.FindChild("Welririx.CRM.InspectionLogApplet").Applet;
			log.Page.Controls.Add(new EditBox { ID = "ebLogType", LabelText = "Log type" });
			UserControlContainer container = new UserControlContainer { ID = "uccAddInspectionLog" };
			// Gives the container the OnAddLog attribute a real page sets, naming
			// LoadInspectionLogGrid.
			container.Attributes["OnAddLog"] = "LoadInspectionLogGrid";
			// Ties the log form to one request and to its container. Callers pass the first
			// number, and on finishing the entry is expected on every request.
			Assert.True(log.InitViewEx(number, container).IsSuccess);
			Assert.True(log.LoadPage().IsSuccess);
			return log;
		}

		/// <summary>Types a log entry into the inline form.</summary>
		static void TypeLog(VisualApplet log, string type, string comments)
		{
			// The entry is set on the component and also in the client values, as a browser post
			// would carry both.
			IServiceRequestLog entry = (IServiceRequestLog)log.CompList.GetByID("ServiceRequestLog");
			entry.LogType.Code = type;
			entry.Comments = comments;
			log.Client.Values["ebLogType"] = type;
			log.Client.Values["hcLogComments"] = comments;
			// Runs the change rule the log-type box fires. An empty type leaves comments without a
			// type, which the later finish and update rules are expected to refuse.
			Assert.True(log.RunRule("ebLogType", "OnChangeCreateLogMode").IsSuccess);
		}

		static void EnterInspection(VisualApplet applet, DateTime done)
		{
			IServiceRequest request = (IServiceRequest)applet.CompList.GetByID("ServiceRequest");
			// The start is one hour before the finish, so a finish of 10:00 gives a start of
			// 09:00.
			request.StartDateTime = done.AddHours(-1);
			request.InspectedDateTime = done;
			// "admin" is the user of every session the fixture makes, so the inspector matches the
			// signed-in user.
			request.Inspector.EmployeeID = "admin";
		}

		/// <summary>Inspects the requests together, with a log entry.</summary>
		void Inspect(DateTime done, params int[] numbers)
		{
			VisualApplet applet = OpenInspection(m_Database.NewSession(), numbers);
			EnterInspection(applet, done);
			// Only one log entry is typed, on the first request's inline form. The checks below
			// expect that entry on both requests.
			TypeLog(InlineLog(applet, numbers[0]), "VISIT", "Looked at it");
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			// A successful finish closes the applet, and later steps rely on that to know the save
			// went through.
			Assert.True(applet.IsClosed);
		}

		[Fact]
		public void TwoRequestsAreInspectedTogetherWithALogEntry()
		{
			int first = TakeCall("INSPECT"), second = TakeCall("INSPECT");
			DateTime done = new DateTime(2027, 2, 1, 10, 0, 0);
			Inspect(done, first, second);

			foreach (int number in new[] { first, second })
			{
				ServiceRequest request = Load(number);
				Assert.True(request.WasInspected);
				Assert.Equal(done, request.InspectedDateTime);
				Assert.Equal("admin", request.Inspector.EmployeeID);
				// Exactly one log per request: the typed VISIT entry, with no duplicate from the
				// shared form.
				Assert.Equal(new[] { "VISIT" }, request.Logs.Items.Cast<IServiceRequestLog>().Select(log => log.LogType.Code));
			}
		}
		[Fact]
		public void ALogCommentWithoutATypeStopsTheInspection()
		{
			int number = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			EnterInspection(applet, new DateTime(2027, 2, 2, 9, 0, 0));
			TypeLog(InlineLog(applet, number), "", "No type given");
			// The rule itself reports success even though it refuses. The refusal shows only as
			// the last client message, with the applet left open.
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			Assert.Equal("The log comments need a log type.", applet.Client.Messages.Last());
			Assert.False(applet.IsClosed);
			// Nothing is saved when the finish is refused.
			Assert.False(Load(number).WasInspected);
		}

		[Fact]
		public void TheReinspectionTickKeepsARecordOfEachRequestAndClearsItsInspection()
		{
			int first = TakeCall("INSPECT"), second = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), first, second);
			EnterInspection(applet, new DateTime(2027, 2, 3, 9, 0, 0));
			// The box is ticked in the client values before its toggle rule runs, as the browser
			// posts the value first.
			applet.Client.Values["cbIsSubmitSRReInsp"] = true;
			Assert.True(applet.RunRule("cbIsSubmitSRReInsp", "OnToggleSubmitSRReInsp").IsSuccess);
			((IServiceRequest)applet.CompList.GetByID("ServiceRequest")).Responsibility.Code = "WATER";
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);

			foreach (int number in new[] { first, second })
			{
				ServiceRequestInspectionCollection kept = new ServiceRequestInspectionCollection { CurrentUser = applet.CurrentUser, ServiceRequest = number };
				Assert.True(kept.Load().IsSuccess);
				// Assert.Single requires exactly one kept inspection record per request.
				ServiceRequestInspection record = Assert.Single(kept.Items.Cast<ServiceRequestInspection>());
				// The kept record holds the entered finish time, the inspector and the
				// responsibility.
				Assert.Equal(new object[] { new DateTime(2027, 2, 3, 9, 0, 0), "admin", "WATER" }, new object[] { record.CompleteDateTime, record.Inspector.EmployeeID, record.Responsibility.Code });
				ServiceRequest request = Load(number);
				Assert.Equal("WATER", request.Responsibility.Code);
				Assert.False(request.WasInspected);
				// The request's own inspection is cleared back to DateTime.MinValue.
				Assert.Equal(DateTime.MinValue, request.InspectedDateTime);
			}
		}

		[Fact]
		public void AResourceTabShowsTheCostsOfTheRequest()
		{
			int number = TakeCall("INSPECT"), other = TakeCall("INSPECT");
			foreach (int request in new[] { number, other })
			{
				// Each request gets a cost of 2 units: rate 40 for the opened request and 10 for
				// the other. Only 2 × 40 = 80 should show, so the other request's 2 × 10 = 20 must
				// be left out.
				LaborInspectionCost cost = new LaborInspectionCost { CurrentUser = m_Database.NewSession().User, QuantityUsed = 2, Rate = request == number ? 40 : 10 };
				cost.ServiceRequest.ServiceRequestNumber = request;
				Assert.True(cost.Add().IsSuccess);
			}

			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			// The tab rule receives the tab page ID and records the user control to load into that
			// tab.
			Assert.True(applet.RunRule("tpResourceUsage", "LoadLaborUsage", "tabPage1").IsSuccess);
			Assert.Equal("~/LaborUsage.ascx", applet.Client.Tabs["tabPage1"]);
			Assert.Equal(new[] { 80m }, ((LaborInspectionCostCollection)applet.CompList.GetByID("LaborInspectionCost")).Items.Cast<LaborInspectionCost>().Select(c => c.TotalCost));
		}
		[Fact]
		public void ALogIsAddedAndEditedInItsPopupAndABlankTypeIsRefusedInline()
		{
			int number = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			// Adding from the grid opens the log popup as the applet's active child.
			Assert.True(applet.RunRule("gdInspectionLog", "AddInspectionLog").IsSuccess);
			VisualApplet popup = applet.ActiveChild;
			Assert.Equal("~/InspectionLog.aspx", popup.ViewPage);
			Assert.True(popup.RunRule("button3", "OnGenericPopupSelected").IsSuccess);
			VisualApplet lookup = popup.ActiveChild;
			Assert.True(lookup.LoadPage().IsSuccess);
			((GridState)lookup.Client.Values["gdRows"]).Select(1);
			Assert.True(lookup.RunRule("btnOK", "OnOK").IsSuccess);
			IServiceRequestLog entry = (IServiceRequestLog)popup.CompList.GetByID("ServiceRequestLog");
			Assert.Equal("VISIT", entry.LogType.Code);
			entry.Comments = "First visit";
			Assert.True(popup.RunRule("button1", "UpdateInspectionLog").IsSuccess);
			// Updating in the popup closes it and refreshes the log collection shown on the page.
			Assert.True(popup.IsClosed);
			ServiceRequestLogCollection shown = (ServiceRequestLogCollection)applet.CompList.GetByID("ServiceRequestLogCollection");
			Assert.Equal(new[] { "First visit" }, shown.Items.Cast<ServiceRequestLog>().Select(log => log.Comments));

			// Editing opens the popup on the entry chosen by its log key, here the first shown
			// row.
			Assert.True(applet.RunRule("gdInspectionLog", "EditInspectionLog", shown[0].CustomerLogKey).IsSuccess);
			popup = applet.ActiveChild;
			((IServiceRequestLog)popup.CompList.GetByID("ServiceRequestLog")).Comments = "Second visit";
			Assert.True(popup.RunRule("button1", "UpdateInspectionLog").IsSuccess);
			// The edited comment replaces the first one rather than adding a second log.
			Assert.Equal(new[] { "Second visit" }, Load(number).Logs.Items.Cast<IServiceRequestLog>().Select(log => log.Comments));

			VisualApplet inline = InlineLog(applet, number);
			TypeLog(inline, "", "No type given");
			Assert.True(inline.RunRule("btnAddAnotherLog", "OnAddAnotherLog").IsSuccess);
			// The inline form refuses a blank type with a validation message on the type box,
			// unlike the finish rule, which uses a client message.
			Assert.Equal("Log type is required.", inline.Client.ValidationMessages["ebLogType"]);
		}

		[Fact]
		public void ARequestIsSentBackForReinspectionWithAnotherType()
		{
			int number = TakeCall("INSPECT");
			// This call exists only so that the REINSPECT type is created. Its request is not
			// used.
			TakeCall("REINSPECT");
			DateTime done = new DateTime(2027, 2, 4, 11, 0, 0);
			Inspect(done, number);

			VisualApplet applet = m_Database.NewSession().Create("Welririx.CRM.ReinspectionApplet");
			// This applet takes the request number as a string, not as a list.
			Assert.True(applet.Open(number.ToString()).IsSuccess);
			Assert.Equal("~/Reinspection.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			Assert.True(applet.RunRule("ebRequestTypeforReinsp", "OnSelectRequestType", "REINSPECT").IsSuccess);
			// The update rule is run with no control ID.
			Assert.True(applet.RunRule(null, "UpdateServiceRequest").IsSuccess);
			Assert.True(applet.IsClosed);

			ServiceRequest request = Load(number);
			Assert.False(request.WasInspected);
			Assert.Equal(DateTime.MinValue, request.InspectedDateTime);
			// The inspector is cleared to an empty string, while the kept record below still holds
			// "admin".
			Assert.Equal("", request.Inspector.EmployeeID);
			Assert.Equal("REINSPECT", request.RequestType.RequestType);
			ServiceRequestInspectionCollection kept = new ServiceRequestInspectionCollection { CurrentUser = applet.CurrentUser, ServiceRequest = number };
			Assert.True(kept.Load().IsSuccess);
			Assert.Equal(done, kept[0].CompleteDateTime);
			Assert.Equal("admin", kept[0].Inspector.EmployeeID);
		}

		/// <summary>The to-be-resolved list, as its search page shows it.</summary>
		static VisualApplet OpenResolutionList(AppletSession session)
		{
			VisualApplet applet = session.Create("Welririx.CRM.ResolutionApplet");
			Assert.True(applet.Open().IsSuccess);
			Assert.Equal("~/CustomSearch.aspx", applet.ViewPage);
			// The grid is keyed by request number so that Listed can read numbers from the row
			// keys. The prefix attribute and columns are what the search fills.
			Grid grid = new Grid { ID = "gdInspectedReq", KeyColumn = "ServiceRequest.ServiceRequestNumber", UseBindForId = true };
			grid.Attributes["Prefix"] = "CRM";
			grid.Columns.Add(new GridColumn("ServiceRequest.ServiceRequestNumber", "Number", "ServiceRequest.ServiceRequestNumber"));
			grid.Columns.Add(new GridColumn("ServiceRequest.Inspector.EmployeeID", "Inspector", "ServiceRequest.Inspector.EmployeeID"));
			applet.Page.Controls.Add(grid);
			applet.Page.Controls.Add(new CheckBox { ID = "SearchCheck_cbShowLinkedRequests" });
			// Names the grid that the search rule fills.
			applet.Client.SearchGrid = "gdInspectedReq";
			Assert.True(applet.LoadPage().IsSuccess);
			return applet;
		}

		static int[] Listed(VisualApplet list)
		{
			// Converts each row key to an int. With no rows it returns an empty array.
			GridState grid = (GridState)list.GetControlValue("gdInspectedReq");
			return Enumerable.Range(0, grid.Data.Rows.Count).Select(i => Convert.ToInt32(grid.Row(i).Key)).ToArray();
		}

		[Fact]
		public void InspectedRequestsAreListedUntilTheyAreResolvedTogetherWithACode()
		{
			// The request kept in "waiting" is never inspected, so it must not be listed.
			int first = TakeCall("RESOLVE"), second = TakeCall("RESOLVE"), waiting = TakeCall("RESOLVE");
			Inspect(new DateTime(2027, 2, 5, 9, 0, 0), first, second);
			AppletSession session = m_Database.NewSession();
			VisualApplet list = OpenResolutionList(session);
			// Filters out requests left by other tests in the shared database. The two inspected
			// requests are expected in taking order.
			Assert.Equal(new[] { first, second }, Listed(list).Where(n => n == first || n == second || n == waiting));
			list.Client.Values["ebResResp"] = "WATER";
			list.Client.Values["SearchEdit_ebInspector"] = "admin";
			Assert.True(list.RunRule("btnSearch", "OnSearch").IsSuccess);
			// Searching with responsibility WATER and inspector admin lists nothing, which shows
			// the filters narrow the rows.
			Assert.Empty(Listed(list));
			// Clearing the responsibility and searching again brings the inspected requests back
			// for selection.
			list.Client.Values["ebResResp"] = "";
			Assert.True(list.RunRule("btnSearch", "OnSearch").IsSuccess);

			GridState grid = (GridState)list.GetControlValue("gdInspectedReq");
			for (int i = 0; i < grid.Data.Rows.Count; i++)
				if (new[] { first, second }.Contains(Convert.ToInt32(grid.Row(i).Key)))
					grid.Select(i);
			Assert.True(list.RunRule("btnResolve", "CallResolveRequestApplet").IsSuccess);
			VisualApplet resolve = list.ActiveChild;
			Assert.Equal("~/ResolveRequest.aspx", resolve.ViewPage);
			// Added before LoadPage for the same reason as on the inspection page.
			resolve.Page.Controls.Add(new ActionButton { ID = "btnAction" });
			Assert.True(resolve.LoadPage().IsSuccess);
			IServiceRequest primary = (IServiceRequest)resolve.CompList.GetByID("ServiceRequest");
			// The code and date are set on the primary request only. The checks below expect them
			// on both selected requests.
			primary.Resolution.Code = "FIXED";
			primary.ResolvedDateTime = new DateTime(2027, 2, 6, 15, 0, 0);
			Assert.True(resolve.RunRule("button1", "UpdateServiceRequest").IsSuccess);
			Assert.True(resolve.IsClosed);

			// A resolved request leaves the to-be-resolved list.
			Assert.DoesNotContain(first, Listed(list));
			foreach (int number in new[] { first, second })
			{
				ServiceRequest request = Load(number);
				Assert.True(request.IsResolved);
				Assert.Equal("FIXED", request.Resolution.Code);
				Assert.Equal(new DateTime(2027, 2, 6, 15, 0, 0), request.ResolvedDateTime);
			}
		}
		[Fact]
		public void AResolutionLogWithoutATypeStopsTheResolution()
		{
			int number = TakeCall("RESOLVE");
			Inspect(new DateTime(2027, 2, 7, 9, 0, 0), number);
			VisualApplet resolve = m_Database.NewSession().Create("Welririx.CRM.ResolveRequestApplet");
			// Opens the resolve page directly with the number and true, without going through the
			// list.
			Assert.True(resolve.Open(new ArrayList { number, true }).IsSuccess);
			resolve.Page.Controls.Add(new ActionButton { ID = "btnAction" });
			Assert.True(resolve.LoadPage().IsSuccess);
			((IServiceRequest)resolve.CompList.GetByID("ServiceRequest")).Resolution.Code = "FIXED";
			TypeLog(InlineLog(resolve, number), "", "Closed without a type");
			Assert.True(resolve.RunRule("button1", "UpdateServiceRequest").IsSuccess);
			// As with inspecting, the rule succeeds but the refusal shows as the last message and
			// the request stays unresolved.
			Assert.Equal("The log comments need a log type.", resolve.Client.Messages.Last());
			Assert.False(Load(number).IsResolved);
		}

		[Fact]
		public void FollowUpItemsRefusedByTheirLicencesAreRefusedAgainOnRetry()
		{
			// The type allows work orders and the other business object, both made automatically
			// at inspection. Cases and asset inspections are not allowed.
			ServiceRequestType type = new ServiceRequestType { CurrentUser = m_Database.NewSession().User, RequestType = "FOLLOWUP", ValidOnWeekday = true,
				AllowWorkOrder = true, HowToCreateWO = HowToCreateBusObj.Auto, WhenToCreateWO = WhenToCreateBusObj.Inspection,
				AllowOOC = true, HowToCreateOOC = HowToCreateBusObj.Auto, WhenToCreateOOC = WhenToCreateBusObj.Inspection };
			type.Category.CategoryKey = 1;
			Assert.True(type.Add().IsSuccess);
			int number = TakeCall("FOLLOWUP");
			ServiceRequest request = Load(number);
			// Account 2 is set on the request before it is inspected.
			request.Account.AccountKey = 2;
			Assert.True(request.Update().IsSuccess);

			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			// The action button is hidden for this request.
			Assert.Equal("false", applet.Client.Attributes("btnAction")["visible"]);
			EnterInspection(applet, new DateTime(2027, 2, 8, 9, 0, 0));
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			VisualApplet followUps = applet.ActiveChild;
			Assert.Equal("~/PostSRToDoList.aspx", followUps.ViewPage);
			Grid grid = new Grid { ID = "gdPostSRToDoList", KeyColumn = "gcServiceRequestNumber" };
			followUps.Page.Controls.Add(grid);
			Assert.True(followUps.LoadPage().IsSuccess);
			// Both automatic items show Error/Retry, and the kinds the type does not allow show
			// empty cells.
			Assert.Equal(new object[] { number, "Error/Retry", "", "", "Error/Retry" }, new[] { "gcServiceRequestNumber", "gcCreateWO", "gcCreateCase", "gcCreateAssetInsp", "gcCreateOOC" }.Select(c => grid.Data.Rows[0][c]));

			foreach (string rule in new[] { "OnAddWorkOrder", "OnAddOOC" })
			{
				// The row is selected again before each rule, as a click on it would do.
				grid.State.Select(0);
				Assert.True(followUps.RunRule("gdPostSRToDoList", rule, number).IsSuccess);
				Assert.EndsWith("Would you like to retry?", followUps.Client.Question.Text);
				// Answering Yes to the retry question opens the create applet as the active child.
				Assert.True(followUps.Client.Answer(CmdShowMessageBox.MessageBoxButton.Yes.ToString()).IsSuccess);
				VisualApplet create = followUps.ActiveChild;
				Assert.True(create.RunRule("btnOK", "OnOK").IsSuccess);
				// The message names the missing licence: Billing for the charge and Work
				// Management for the work order.
				Assert.EndsWith("of service request " + number + " was not created: " + (rule == "OnAddOOC" ? "Billing" : "Work Management") + " is not licensed.", create.Client.Messages.Last());
				// The charge list's close handler answers an error for a close with no key.
				create.RunRule("btnCancel", "OnCancel");
				Assert.True(create.IsClosed);
			}
			Assert.False(followUps.IsClosed);
			// Refused retries leave both statuses at Error/Retry, and the list stays open.
			Assert.Equal(new object[] { "Error/Retry", "Error/Retry" }, new[] { "gcCreateWO", "gcCreateOOC" }.Select(c => grid.Data.Rows[0][c]));
			// No work order and no one-off charge were saved for the request.
			Assert.False(new Welririx.WorkManagement.WorkOrderCollection { CurrentUser = applet.CurrentUser, ServiceRequest = number }.Load().IsNotNoDataFoundOrEmpty);
			Welririx.Billing.OneoffCharge charge = new Welririx.Billing.OneoffCharge { CurrentUser = applet.CurrentUser };
			Assert.False(charge.Load(new Core.Data.DBOperativeCollection { new Core.Data.IDOperativeByCommonID("Billing", "OneoffCharge.ServiceRequest", Core.Data.ComparisonOperator.Equal, number) }).IsNotNoDataFoundOrEmpty);
		}

		[Fact]
		public void ACaseOnPromptIsListedToCreateAndRefusedByItsLicenceWhenCreated()
		{
			ServiceRequestType type = new ServiceRequestType { CurrentUser = m_Database.NewSession().User, RequestType = "PROMPTCASE", ValidOnWeekday = true,
				AllowCase = true, HowToCreateCase = HowToCreateBusObj.Prompt, WhenToCreateCase = WhenToCreateBusObj.Inspection };
			type.Category.CategoryKey = 1;
			Assert.True(type.Add().IsSuccess);
			int first = TakeCall("PROMPTCASE"), second = TakeCall("PROMPTCASE");

			VisualApplet applet = OpenInspection(m_Database.NewSession(), first, second);
			EnterInspection(applet, new DateTime(2027, 2, 8, 11, 0, 0));
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			VisualApplet followUps = applet.ActiveChild;
			Grid grid = new Grid { ID = "gdPostSRToDoList", KeyColumn = "gcServiceRequestNumber" };
			followUps.Page.Controls.Add(grid);
			Assert.True(followUps.LoadPage().IsSuccess);
			// Each of the two requests gets its own row showing Create.
			Assert.Equal(new[] { "Create", "Create" }, Enumerable.Range(0, grid.Data.Rows.Count).Select(i => grid.Data.Rows[i]["gcCreateCase"]));

			Assert.True(followUps.RunRule("gdPostSRToDoList", "OnAddCase", first).IsSuccess);
			VisualApplet create = followUps.ActiveChild;
			Assert.True(create.RunRule("btnOK", "OnOK").IsSuccess);
			// Creating the case is refused because its licence is missing.
			Assert.Equal("The case of service request " + first + " was not created: CDR Code Enforcement is not licensed.", create.Client.Messages.Last());

			// opened by its name alone, with no requests, the list shows none
			VisualApplet empty = m_Database.NewSession().Create("Welririx.CRM.PostSRToDoListApplet");
			Assert.True(empty.Open().IsSuccess);
			// A new grid is used so that rows from the earlier list are not counted.
			Grid none = new Grid { ID = "gdPostSRToDoList", KeyColumn = "gcServiceRequestNumber" };
			empty.Page.Controls.Add(none);
			Assert.True(empty.LoadPage().IsSuccess);
			Assert.Equal(0, none.Data.Rows.Count);
		}

		[Fact]
		public void AFailureSavingOneRequestLeavesNoneOfThemInspected()
		{
			int first = TakeCall("INSPECT"), second = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), first, second);
			EnterInspection(applet, new DateTime(2027, 2, 9, 9, 0, 0));
			TypeLog(InlineLog(applet, first), "VISIT", "Looked at it");
			// the database refuses the log entry copied to the second (the latest) request, after the first is saved
			Core.Data.CDBProvider provider = applet.CurrentUser.GetProvider();
			provider.Scalar("CREATE TRIGGER REFUSELOG BEFORE INSERT ON SRLOG WHEN NEW.SERVNO = (SELECT MAX(SERVNO) FROM CUSTPROB) BEGIN SELECT RAISE(ABORT, 'refused'); END", null);
			// The trigger is dropped in finally, so later tests in the shared database can still
			// add logs even if the check fails.
			try
			{
				// Here the rule itself reports failure, unlike the validation refusals above.
				Assert.False(applet.RunRule("button1", "OnFinish").IsSuccess);
			}
			finally
			{
				provider.Scalar("DROP TRIGGER REFUSELOG", null);
			}
			Assert.False(applet.IsClosed);
			// The first request was saved before the refusal, yet it is not inspected, so the
			// saves of all requests are undone together.
			Assert.False(Load(first).WasInspected);
			Assert.False(Load(second).WasInspected);
		}
	}
}
