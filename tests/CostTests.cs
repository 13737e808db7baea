/*
 * Drives the cost pages of a service request through the applet engine. Each test takes a request
 * of its own, opens its cost summary, opens the add window from the summary's grid and picks a
 * kind of cost. It then fills the window's form components and client values, runs the window's
 * rules, and reads back summary rows, totals, messages and saved records. The helpers play the
 * browser: they seed the grid states and client values a page would post, call LoadPage after Open
 * as a first page load would, and answer questions through the client. Rows and Usages turn grid
 * rows into short strings, so a whole table compares in one assertion.
 */
using System;
using System.Linq;
using Welririx.Inventory;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>The costs of a request taken through the take-a-call job: its cost summary, and the
	/// add window with a page for each kind of cost.</summary>
	public class CostTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// The day the charge periods here are built from; offsets such as AddHours(22) or
		/// AddDays(2) place starts and ends on it or after it.
		/// </summary>
		static readonly DateTime Day = new DateTime(2027, 1, 4);
		/// <summary>
		/// One database shared by every test of the class through the xUnit class fixture; records
		/// a test adds stay for the tests after it, so each test takes a request of its own.
		/// </summary>
		readonly FreshDatabase m_Database;

		public CostTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>The number of a request taken through the take-a-call job.</summary>
		int TakenRequest()
		{
			// Each call makes a new request, so costs added by one test or window do not show in
			// another request's summary.
			return TakeACallTests.TakeCall(m_Database, "Costa", "COSTS");
		}

		/// <summary>The cost summary of the request opened from the start page; its grid reads the
		/// costing method from the settings as the page shows it.</summary>
		static VisualApplet Summary(AppletSession session, int number)
		{
			// The request is loaded from the database first, so the applet opens on the full
			// record rather than a bare number.
			ServiceRequest request = new ServiceRequest { CurrentUser = session.User, ServiceRequestNumber = number };
			Assert.True(request.LoadByKey().IsSuccess);
			VisualApplet costs = session.Create("Welririx.CRM.CRMCostsApplet");
			// The request goes in as the one argument; Open runs an InitView(object[]) if the
			// applet has one, else the InitView overload whose parameters take the arguments,
			// preferring fewer parameters typed object.
			Assert.True(costs.Open(request).IsSuccess);
			// The summary shows on the contained-applet page rather than on a page of its own.
			Assert.Equal("~/ContainedApplet.aspx", costs.ViewPage);
			// The client's grid state must exist before LoadPage, as a posted page would supply
			// it; KeyColumn names the column that keys its rows.
			costs.Client.Values["gdCostsGrid"] = new GridState("gdCostsGrid", null) { KeyColumn = "gcSummarySROrdinal" };
			// Saved before LoadPage because the load reads it; the add window gets its own value
			// in MaterialsWindow.
			costs.SaveStateValue("CostingMethod", "No Checks");
			// LoadPage stands for the page's first load and runs InitialLoad; the rows and total
			// the tests read after it come from this load.
			Assert.True(costs.LoadPage().IsSuccess);
			return costs;
		}

		/// <summary>The add window opened from the summary, showing a kind of cost.</summary>
		static VisualApplet AddWindow(VisualApplet costs, string kind)
		{
			// The add rule of the summary's grid opens the add window as a child applet.
			Assert.True(costs.RunRule("gdCostsGrid", "EventAddCost").IsSuccess);
			// ActiveChild is set only when a child opened successfully with a page and did not
			// close at once, so here it is the open add window.
			VisualApplet add = costs.ActiveChild;
			Assert.Equal("~/CRMCostsAdd.aspx", add.ViewPage);
			// The window's own first load runs before a kind is chosen, as a page loads before the
			// user picks from it.
			Assert.True(add.LoadPage().IsSuccess);
			Choose(add, kind);
			return add;
		}

		/// <summary>The add window on a kind, opened from the summary of a new request.</summary>
		VisualApplet AddWindow(string kind)
		{
			// A fresh session and a fresh request for each window, for tests that need neither the
			// summary nor a second window.
			return AddWindow(Summary(m_Database.NewSession(), TakenRequest()), kind);
		}

		/// <summary>Closes the add window: the rows of the summary it returns to.</summary>
		static string[] Closed(VisualApplet add)
		{
			// The close button's rule ends the window; the summary is then read through
			// ParentApplet, which stays set on the closed window.
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);
			return Rows(add.ParentApplet);
		}

		/// <summary>Adds the cost of the window's fields and closes the window: the rows of the summary.</summary>
		static string[] AddedAndClosed(VisualApplet add)
		{
			Add(add);
			return Closed(add);
		}

		static void Choose(VisualApplet add, string kind)
		{
			// The chosen kind goes into the client values first, since the select rule reads it
			// from there.
			add.Client.Values["DropDownBoxCostType"] = kind;
			// Choosing a kind changes the form the window shows and which buttons are on, as the
			// assertions on Tabs and Attributes check.
			Assert.True(add.RunRule("DropDownBoxCostType", "RuleDropdownSelect").IsSuccess);
		}

		/// <summary>The charge period and rate the window's fields hold.</summary>
		static ILaborInspectionCost Charge(VisualApplet add, decimal rate)
		{
			// Charge is called for every kind the tests use, so the component under "persist"
			// holds the period and rate apart from each kind's own form.
			ILaborInspectionCost persist = (ILaborInspectionCost)add.CompList.GetByID("persist");
			// Each charge starts at the start of Day; callers set an end on the returned component
			// when a test needs one.
			persist.ChargeDateTimeStart = Day;
			// With 0 the tests expect the resource's own rate, such as 8.00 a part for P-200 (2
			// parts, 16.00).
			persist.Rate = rate;
			return persist;
		}

		/// <summary>Adds the cost of the window's fields; the message the window shows last.</summary>
		static string Add(VisualApplet add)
		{
			// The rule's Result is asserted successful even when a cost is refused, so Add suits
			// outcomes shown as messages; tests that expect a failed Result call RunRule
			// themselves and read its Description.
			Assert.True(add.RunRule("AddButton", "RuleAddResource").IsSuccess);
			// LastOrDefault gives null when the window has no message.
			return add.Client.Messages.LastOrDefault();
		}

		static T Form<T>(VisualApplet add, string id) where T : class
		{
			// as T gives null when no component has the id or it is of another type, so a wrong id
			// shows up as a NullReferenceException at the caller.
			return add.CompList.GetByID(id) as T;
		}

		/// <summary>Adds four hours of the job class LABORER at the rate (0: none typed), then closes the window.</summary>
		static void AddJobClassLabourAndClose(VisualApplet add, decimal rate)
		{
			Choose(add, "LaborJobClass");
			ILaborInspectionCost labor = Form<ILaborInspectionCost>(add, "LaborInspectionCost");
			// The employee is cleared so only the job class names who is charged; an employee set
			// earlier on this form may still be there.
			labor.Employee.EmployeeID = "";
			labor.JobClassification.Code = "LABORER";
			// Four hours: at rate 30 this costs 120.00, and at rate 0 the tests expect 100.00,
			// 25.00 an hour.
			labor.HoursWorked = 4;
			Charge(add, rate);
			Add(add);
			// The window is closed here, so callers read the summary next, not the window.
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);
		}

		static string[] Rows(VisualApplet costs)
		{
			// The grid state Summary seeded; the page's rules fill its Data.
			GridState grid = (GridState)costs.Client.Values["gdCostsGrid"];
			// Each row becomes type, resource and cost with two decimals, such as "Labor jsmith
			// 320.00" for 8 hours at 40.
			return Enumerable.Range(0, grid.Data.Rows.Count).Select(i => grid.Data.Rows[i]["gcSummaryType"] + " " + grid.Data.Rows[i]["gcSummaryResource"] + " " + Convert.ToDecimal(grid.Data.Rows[i]["gcSummaryCost"]).ToString("0.00")).ToArray();
		}

		static string Total(VisualApplet costs)
		{
			// The total is compared as text: 440 shows as "440", with no decimals.
			return Convert.ToString(costs.Client.Values["ebRequestTotal"]);
		}

		/// <summary>
		/// Labour refusals in turn on one form: neither employee nor job class, an employee who
		/// left before the charge ends, an unknown employee; then jsmith for 8 hours at 40 costs
		/// 320.00 and LABORER for 4 hours at 30 costs 120.00, 440 in all.
		/// </summary>
		[Fact]
		public void LabourIsChargedByEmployeeOrJobClass()
		{
			VisualApplet costs = Summary(m_Database.NewSession(), TakenRequest());
			VisualApplet add = AddWindow(costs, "Labor");
			// Choosing Labor loads the labour control into the window's tab container.
			Assert.Equal("~/CRMCostNewLabor.ascx", add.Client.Tabs["UserControlContainer1"]);
			ILaborInspectionCost labor = Form<ILaborInspectionCost>(add, "LaborInspectionCost");
			Charge(add, 40);
			Assert.Equal("Enter an employee or a job class.", Add(add));
			labor.Employee.EmployeeID = "rlee";
			labor.HoursWorked = 8;
			Assert.Equal("The employee rlee has left before the end of the charge.", Add(add));
			labor.Employee.EmployeeID = "nobody";
			Assert.Equal("The employee nobody does not exist.", Add(add));
			labor.Employee.EmployeeID = "jsmith";
			// The add for jsmith is not checked for a message; its row shows in the summary below.
			Add(add);
			AddJobClassLabourAndClose(add, 30);

			Assert.Equal(new[] { "Labor jsmith 320.00", "Job Class LABORER 120.00" }, Rows(costs));
			Assert.Equal("440", Total(costs));
		}

		/// <summary>
		/// Two costs are added through their business objects, not the window: 8 hours at 40
		/// (320.00) and 2 jackhammer uses at 15 (30.00), 350 in all.
		/// </summary>
		[Fact]
		public void TheSummaryShowsTheCostsAndDeletesTheTickedOnesTheUserMayDelete()
		{
			int number = TakenRequest();
			AppletSession session = m_Database.NewSession();
			LaborInspectionCost labor = new LaborInspectionCost { CurrentUser = session.User, HoursWorked = 8, Rate = 40, ChargeDateTimeStart = Day };
			labor.ServiceRequest.ServiceRequestNumber = number;
			labor.Employee.EmployeeID = "jsmith";
			Assert.True(labor.Add().IsSuccess);
			ToolInspectionCost tool = new ToolInspectionCost { CurrentUser = session.User, QuantityUsed = 2, Rate = 15, ChargeDateTimeStart = Day };
			tool.ServiceRequest.ServiceRequestNumber = number;
			tool.Tool.Code = "JACKHAMMER";
			Assert.True(tool.Add().IsSuccess);
			VisualApplet costs = Summary(session, number);
			Assert.Equal(new[] { "Labor jsmith 320.00", "Tool JACKHAMMER 30.00" }, Rows(costs));
			Assert.Equal("350", Total(costs));

			// A second summary on the same request for the user clerk, whose session is made here
			// rather than by the fixture.
			VisualApplet clerks = Summary(new AppletSession(new Core.Users.User("clerk")), number);
			((GridState)clerks.Client.Values["gdCostsGrid"]).Select(0);
			// The clerk ticked row 0, the labour cost; the delete is refused with a message naming
			// the kind, and both rows remain.
			Assert.True(clerks.RunRule("btnDelete", "OnDeleteSelectedUsage").IsSuccess);
			Assert.Equal("You may not delete these costs: Labor.", clerks.Client.Messages.Last());
			Assert.Equal(2, Rows(clerks).Length);

			((GridState)costs.Client.Values["gdCostsGrid"]).Select(0);
			// The first user deletes the same row; only the tool row stays and the total falls
			// from 350 to 30.
			Assert.True(costs.RunRule("btnDelete", "OnDeleteSelectedUsage").IsSuccess);
			Assert.Equal(new[] { "Tool JACKHAMMER 30.00" }, Rows(costs));
			Assert.Equal("30", Total(costs));
		}

		/// <summary>
		/// On DirectDelivery the Add button is disabled; on Tool it is enabled with Add All hidden;
		/// on Schedules Add All shows; for the clerk, Tool keeps Add disabled.
		/// </summary>
		[Fact]
		public void TheAddWindowOffersTheKindsTheUserMayAddAndChecksTheChargePeriod()
		{
			VisualApplet add = AddWindow("DirectDelivery");
			Assert.Equal("~/CostNewDirectDelivery.ascx", add.Client.Tabs["UserControlContainer1"]);
			Assert.Equal(true, add.Client.Attributes("AddButton")["disabled"]);
			Choose(add, "Tool");
			Assert.Equal(false, add.Client.Attributes("AddButton")["disabled"]);
			Assert.Equal(false, add.Client.Attributes("AddAllButton")["visible"]);
			Choose(add, "Schedules");
			Assert.Equal(true, add.Client.Attributes("AddAllButton")["visible"]);
			// The clerk's window is on another session and request, so the first window's state is
			// untouched.
			VisualApplet clerks = AddWindow(Summary(new AppletSession(new Core.Users.User("clerk")), TakenRequest()), "Tool");
			Assert.Equal(true, clerks.Client.Attributes("AddButton")["disabled"]);

			// Back on Tool in the first window, an end one day before the start is refused through
			// the Result's Description rather than a message.
			Choose(add, "Tool");
			Form<IToolInspectionCost>(add, "ToolInspectionCost").Tool.Code = "JACKHAMMER";
			// Charge returns the persist component, so the end is set on the object that holds the
			// start.
			Charge(add, 0).ChargeDateTimeEnd = Day.AddDays(-1);
			Core.Result result = add.RunRule("AddButton", "RuleAddResource");
			Assert.Equal("The charge end is before the charge start.", result.Description);
		}

		/// <summary>
		/// The contractor is typed into a client box: an unknown one gets a validation message on
		/// that box, and ACME for 3 hours at rate 0 costs 195.00, 65.00 an hour.
		/// </summary>
		[Fact]
		public void AContractorIsChargedAtHisRate()
		{
			VisualApplet add = AddWindow("Professional");
			Form<IContractorInspectionCost>(add, "ContractorInspectionCost").HoursWorked = 3;
			Charge(add, 0);
			add.Client.Values["editboxContractor"] = "NOPE";
			Add(add);
			Assert.Equal("The contractor does not exist.", add.Client.ValidationMessages["editboxContractor"]);
			add.Client.Values["editboxContractor"] = "ACME";
			Assert.Equal(new[] { "Contractor ACME 195.00" }, AddedAndClosed(add));
		}

		/// <summary>
		/// A line item's checks in turn: subsection 2 SEAL has no rates; for subsection 1 PAVE, 10
		/// hours exceed the approved quantities, rate 70 is outside the line item's rates, 8 hours
		/// at 60 (480.00) exceed the approved costs, and 4 hours at rate 0 pass at 200.00, 50.00 an
		/// hour.
		/// </summary>
		[Fact]
		public void AContractedServiceIsChargedAtTheRateOfItsLineItem()
		{
			VisualApplet add = AddWindow("ServiceContract");
			IContractorInspectionCost service = Form<IContractorInspectionCost>(add, "ContractorInspectionCost");
			service.Contract.ContractID = "C-2024-01";
			Charge(add, 0);
			add.Client.Values["ebContract"] = "C-2024-01";
			add.Client.Values["ebContractor"] = "ACME";
			add.Client.Values["ebSection"] = "A";
			add.Client.Values["ebSubsection"] = "2";
			add.Client.Values["ebReference"] = "SEAL";
			// Changing the reference runs the rule that reads the contract boxes; it runs again
			// after the boxes change for the second line item.
			Assert.True(add.RunRule("ebReference", "OnChangeServiceContractInfo").IsSuccess);
			service.HoursWorked = 4;
			Assert.Equal("The contract has no rates for this line item and contractor.", Add(add));

			add.Client.Values["ebSubsection"] = "1";
			add.Client.Values["ebReference"] = "PAVE";
			Assert.True(add.RunRule("ebReference", "OnChangeServiceContractInfo").IsSuccess);
			service.HoursWorked = 10;
			Assert.Equal("The quantity is outside the quantities the contract approves.", Add(add));
			service.HoursWorked = 8;
			Charge(add, 70);
			Assert.Equal("The rate is outside the rates the line item allows.", Add(add));
			Charge(add, 60);
			Assert.Equal("The cost is outside the costs the contract approves.", Add(add));
			service.HoursWorked = 4;
			Charge(add, 0);
			Assert.Equal(new[] { "Service Contract ACME 200.00" }, AddedAndClosed(add));
		}

		/// <summary>
		/// The second charge component, persist2, holds the work times of the day: 22:00 to 06:00
		/// is refused, 22:00 to 23:00 passes.
		/// </summary>
		[Fact]
		public void ToolsAndExtraItemsAreChargedAtTheirRates()
		{
			VisualApplet add = AddWindow("Tool");
			IToolInspectionCost tool = Form<IToolInspectionCost>(add, "ToolInspectionCost");
			tool.QuantityUsed = 2;
			tool.Tool.Code = "JACKHAMMER";
			Charge(add, 0);
			ILaborInspectionCost window = Form<ILaborInspectionCost>(add, "persist2");
			window.ChargeDateTimeStart = Day.AddHours(22);
			window.ChargeDateTimeEnd = Day.AddHours(6);
			// This refusal comes back as the Result's Description, so RunRule is called directly
			// rather than through Add.
			Assert.Equal("The work end time is before the work start time.", add.RunRule("AddButton", "RuleAddResource").Description);
			window.ChargeDateTimeEnd = Day.AddHours(23);
			Add(add);

			// Two jackhammer uses make 30.00 and ten cones make 25.00, 2.50 each.
			Choose(add, "ExtraItem");
			IExtraItemInspectionCost item = Form<IExtraItemInspectionCost>(add, "ExtraItemInspectionCost");
			item.ExtraItem.Code = "CONES";
			item.QuantityUsed = 10;
			Charge(add, 0);
			Assert.Equal(new[] { "Tool JACKHAMMER 30.00", "Extra Item CONES 25.00" }, AddedAndClosed(add));
		}

		/// <summary>
		/// Units go into the asset search boxes' client values and types on the form; Charge is
		/// called once, and the later adds use the period and rate already on the persist
		/// component.
		/// </summary>
		[Fact]
		public void EquipmentAndVehiclesAreChargedByUnitOrTypeAndAnUnknownUnitIsRefused()
		{
			VisualApplet add = AddWindow("Vehicle");
			IVehicleInspectionCost vehicle = Form<IVehicleInspectionCost>(add, "VehicleInspectionCost");
			add.Client.Values["AssetControl_VEH_SearchEdit_ebID"] = "TRK-101";
			vehicle.QuantityUsed = 2;
			Charge(add, 0);
			Add(add);
			// After TRK-101 is added the window shows its current usage, 1200.0, which the saved
			// vehicle also holds at the end.
			Assert.Equal(1200.0, add.Client.Values["ebVEHCurrentUsage"]);
			Choose(add, "VehicleType");
			vehicle.VehicleType.Code = "DUMP";
			vehicle.QuantityUsed = 1;
			Add(add);

			Choose(add, "FleetEquipment");
			IFleetEquipmentInspectionCost fleet = Form<IFleetEquipmentInspectionCost>(add, "FleetEquipmentInspectionCost");
			add.Client.Values["AssetControl_FEQ_SearchEdit_ebID"] = "GEN-7";
			fleet.QuantityUsed = 3;
			Add(add);
			Choose(add, "PlantEquipmentType");
			IPlantEquipmentInspectionCost plant = Form<IPlantEquipmentInspectionCost>(add, "PlantEquipmentInspectionCost");
			plant.EquipmentType.Code = "EXCAVATOR";
			plant.QuantityUsed = 1;
			Add(add);

			// A grid state as the page would post after editing row 2 of the vehicle usages: an
			// unknown vehicle, an unknown source budget and an empty destination budget.
			GridState grid = new GridState("gridVehicleUsage", null);
			GridState.GridRow edited = new GridState.GridRow(2);
			edited.Cells.Set("gcVehicle", "TRK-999");
			edited.Cells.Set("gcSourceBudgetNum", "B-999");
			edited.Cells.Set("gcDestBudgetNum", "");
			grid.UpdatedRows.Add(edited);
			add.Client.Values["gridVehicleUsage"] = grid;
			// The save succeeds as a call; each refused cell gets a validation message keyed
			// grid!column.
			Assert.True(add.SaveGridData().IsSuccess);
			Assert.Equal("The vehicle does not exist.", add.Client.ValidationMessages["gridVehicleUsage!gcVehicle"]);
			Assert.Equal("The budget number does not exist.", add.Client.ValidationMessages["gridVehicleUsage!gcSourceBudgetNum"]);

			// One summary row for each of the four adds.
			Assert.Equal(new[] { "Fleet Equipment GEN-7 90.00", "Plant Equipment Type EXCAVATOR 120.00", "Vehicle TRK-101 90.00", "Vehicle Type DUMP 90.00" }, Closed(add));
			Welririx.AssetManagement.Fleet.Vehicle unit = new Welririx.AssetManagement.Fleet.Vehicle { CurrentUser = add.CurrentUser, ID = "TRK-101" };
			Assert.True(unit.LoadByID().IsSuccess);
			// The vehicle's total usage is read from the database after the window has closed.
			Assert.Equal(1200, unit.TotalUsage);
		}

		/// <summary>
		/// Alternates an unknown and a known unit on one window: only TRK-101 is costed, and the
		/// unknown unit's validation message is still set after the last pass.
		/// </summary>
		[Fact]
		public void AnUnknownVehicleIsNotCosted()
		{
			VisualApplet add = AddWindow("Vehicle");
			foreach (string unit in new[] { "TRK-999", "TRK-101", "TRK-999" })
			{
				add.Client.Values["AssetControl_VEH_SearchEdit_ebID"] = unit;
				Form<IVehicleInspectionCost>(add, "VehicleInspectionCost").QuantityUsed = 2;
				Charge(add, 0);
				Add(add);
			}
			Assert.Equal(new[] { "Vehicle TRK-101 90.00" }, Closed(add));
			Assert.Equal("The vehicle does not exist.", add.Client.ValidationMessages["AssetControl_VEH_SearchEdit_ebID"]);
		}

		/// <summary>
		/// After an add with no end typed, the persist component's end is still DateTime.MinValue,
		/// so a second add starting three days later is not refused for an end before its start;
		/// checked for a vehicle and for labour.
		/// </summary>
		[Fact]
		public void AnAddWithNoEndDateTypedDoesNotKeepTheEndForTheNextAddOnALaterDay()
		{
			VisualApplet add = AddWindow("Vehicle");
			add.Client.Values["AssetControl_VEH_SearchEdit_ebID"] = "TRK-101";
			Form<IVehicleInspectionCost>(add, "VehicleInspectionCost").QuantityUsed = 2;
			ILaborInspectionCost persist = Charge(add, 0);
			Add(add);
			Assert.Equal(DateTime.MinValue, persist.ChargeDateTimeEnd);
			persist.ChargeDateTimeStart = Day.AddDays(3);
			Assert.True(add.RunRule("AddButton", "RuleAddResource").IsSuccess);

			Choose(add, "Labor");
			ILaborInspectionCost labor = Form<ILaborInspectionCost>(add, "LaborInspectionCost");
			labor.Employee.EmployeeID = "jsmith";
			labor.HoursWorked = 1;
			Charge(add, 40);
			Add(add);
			Assert.Equal(DateTime.MinValue, persist.ChargeDateTimeEnd);
			persist.ChargeDateTimeStart = Day.AddDays(3);
			Assert.True(add.RunRule("AddButton", "RuleAddResource").IsSuccess);
			// Two rows of 1 hour at 40 and two vehicle rows of 90.00, one for each add.
			Assert.Equal(new[] { "Labor jsmith 40.00", "Labor jsmith 40.00", "Vehicle TRK-101 90.00", "Vehicle TRK-101 90.00" }, Closed(add));
		}

		/// <summary>The add window showing the materials page of a costing method of the settings.</summary>
		static VisualApplet MaterialsWindow(VisualApplet costs, string costingMethod)
		{
			// The window opens on Labor and switches to Materials only after the costing method
			// and materials grid are in place.
			VisualApplet add = AddWindow(costs, "Labor");
			add.SaveStateValue("CostingMethod", costingMethod);
			add.Client.Values["gridMaterialsUsage"] = new GridState("gridMaterialsUsage", null) { KeyColumn = "gcCostKey" };
			// The radio value is posted as text; one case in
			// MaterialsFromUnknownStockOrBeyondTheStockOnHandAreRefused posts "False" instead.
			add.Client.Values["rbIssue"] = "True";
			Choose(add, "Materials");
			Charge(add, 0);
			return add;
		}

		static IIssueTransaction Issue(VisualApplet add, string area, string location, string part, double quantity)
		{
			// Sets stock area, location, part and quantity on the component under
			// "IssueTransaction" and returns it.
			IIssueTransaction issue = Form<IIssueTransaction>(add, "IssueTransaction");
			issue.StockArea.StockArea = area;
			issue.StockInformation.StockLocation.LocationName = location;
			issue.Part.PartNumber = part;
			issue.Quantity = quantity;
			return issue;
		}

		/// <summary>
		/// The three costing methods on one request, each in its own window from the same summary:
		/// No Checks costs a part directly, Auto Record issues from stock as it costs, Check Issues
		/// costs against parts already issued.
		/// </summary>
		[Fact]
		public void MaterialsAreCostedUnderEachCostingMethod()
		{
			int number = TakenRequest();
			VisualApplet costs = Summary(m_Database.NewSession(), number);
			VisualApplet add = MaterialsWindow(costs, "No Checks");
			// Each costing method shows its own materials control in the tab container.
			Assert.Equal("~/CRMCostNewMaterials.ascx", add.Client.Tabs["UserControlContainer1"]);
			IMaterialInspectionCost material = Form<IMaterialInspectionCost>(add, "MaterialsInspectionCost");
			material.Part.PartNumber = "P-200";
			material.QuantityUsed = 2;
			Add(add);
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);

			add = MaterialsWindow(costs, "Auto Record");
			Assert.Equal("~/CRMCostNewMaterialsAutoRecord.ascx", add.Client.Tabs["UserControlContainer1"]);
			Issue(add, "MAIN", "A1", "P-100", 4);
			Add(add);
			// The materials grid gets a row for the issue; its columns from the third hold area,
			// location, part and quantity.
			System.Data.DataTable issues = ((GridState)add.Client.Values["gridMaterialsUsage"]).Data.Table;
			Assert.Equal("MAIN A1 P-100 4", string.Join(" ", issues.Rows[issues.Rows.Count - 1].ItemArray.Skip(2).Take(4)));
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);

			// Five parts from stock record 2 are issued to the request outside the window, so
			// Check Issues has issued parts to cost against.
			IssueTransaction issued = new IssueTransaction { CurrentUser = add.CurrentUser, Quantity = 5 };
			issued.StockInformation.StockInformationKey = 2;
			Assert.True(issued.StockInformation.LoadByKey().IsSuccess);
			issued.ServiceRequestNumber.PrimaryKey = number;
			Assert.True(issued.AddIssue(false).IsSuccess);
			add = MaterialsWindow(costs, "Check Issues");
			Assert.Equal("~/CRMCostNewMaterialsCheckIssues.ascx", add.Client.Tabs["UserControlContainer1"]);
			Issue(add, "MAIN", "A1", "P-100", 0);
			add.Client.Values["ebQuantity"] = "2";
			Form<IMaterialInspectionCost>(add, "MaterialsInspectionCost").Comments = "Patched the edge";
			// The comment is set before the first Check Issues add; the saved cost at index 2
			// carries it.
			Add(add);
			add.Client.Values["ebQuantity"] = "4";
			Add(add);
			// Of the 5 issued, 2 are costed, leaving 3; a quantity of 4 is 1 more, so the window
			// asks to issue the difference.
			Assert.Equal("The quantity used (4) is more than the parts issued and not costed yet (3). Issue 1 more?", add.Client.Question.Text);
			Assert.True(add.Client.Answer("Yes").IsSuccess);
			// After Yes the issue form is the window's child; its OK issues the extra part.
			Assert.True(add.ActiveChild.RunRule("btnOK", "OnOK").IsSuccess);
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);

			// Rows in the order added: 2 of P-200 at 8.00, then P-100 at 10.00 for 4, 2 and 4
			// parts.
			Assert.Equal(new[] { "Materials P-200 16.00", "Materials P-100 40.00", "Materials P-100 20.00", "Materials P-100 40.00" }, Rows(costs));
			MaterialInspectionCostCollection saved = new MaterialInspectionCostCollection { CurrentUser = add.CurrentUser, ServiceRequest = number };
			Assert.True(saved.Load().IsSuccess);
			Assert.Equal("Patched the edge", saved[2].Comments);
			StockInformation stock = new StockInformation { CurrentUser = add.CurrentUser, StockInformationKey = 2 };
			Assert.True(stock.LoadByKey().IsSuccess);
			// The Auto Record issue took 4, the direct issue 5 and the answered question 1; 40 - 4
			// - 5 - 1 leaves 30.
			Assert.Equal(40 - 4 - 5 - 1, stock.QuantityOnHand);
		}

		/// <summary>
		/// Cancels the issue form opened by a Check Issues question, then checks the window still
		/// lists 16 kinds and still adds labour by job class.
		/// </summary>
		[Fact]
		public void TheWindowStillOffersEveryKindOnceTheIssueFormCloses()
		{
			VisualApplet costs = Summary(m_Database.NewSession(), TakenRequest());
			Assert.True(costs.RunRule("gdCostsGrid", "EventAddCost").IsSuccess);
			VisualApplet add = costs.ActiveChild;
			// A drop-down with the kind box's id is put on the window's page before its first
			// load, so the page holds that box when it loads.
			add.Page.Controls.Add(new DropDownBox { ID = "DropDownBoxCostType" });
			Assert.True(add.LoadPage().IsSuccess);
			add.SaveStateValue("CostingMethod", "Check Issues");
			add.Client.Values["gridMaterialsUsage"] = new GridState("gridMaterialsUsage", null) { KeyColumn = "gcCostKey" };
			add.Client.Values["rbIssue"] = "True";
			Choose(add, "Materials");
			Charge(add, 0);
			Issue(add, "MAIN", "A1", "P-100", 0);
			add.Client.Values["ebQuantity"] = "2";
			Add(add);
			Assert.True(add.Client.Answer("Yes").IsSuccess);
			Assert.True(add.ActiveChild.RunRule("btnCancel", "OnCancel").IsSuccess);

			Assert.Equal(16, add.Client.DropDown("DropDownBoxCostType").Count);
			AddJobClassLabourAndClose(add, 0);
			// Only the labour row reaches the summary; the cancelled issue form costed nothing.
			Assert.Equal(new[] { "Job Class LABORER 100.00" }, Rows(costs));
		}

		/// <summary>
		/// The Check Issues question runs twice for one part at B2: after OK the cost is saved,
		/// after Cancel it is not, so one cost of quantity 1 remains.
		/// </summary>
		[Fact]
		public void CancelOnTheIssueFormCostsNothing()
		{
			int number = TakenRequest();
			VisualApplet add = MaterialsWindow(Summary(m_Database.NewSession(), number), "Check Issues");
			foreach (string rule in new[] { "OnOK", "OnCancel" })
			{
				Issue(add, "MAIN", "B2", "P-200", 0);
				add.Client.Values["ebQuantity"] = "1";
				Add(add);
				Assert.True(add.Client.Answer("Yes").IsSuccess);
				Assert.True(add.ActiveChild.RunRule(null, rule).IsSuccess);
			}
			MaterialInspectionCostCollection saved = new MaterialInspectionCostCollection { CurrentUser = add.CurrentUser, ServiceRequest = number };
			Assert.True(saved.Load().IsSuccess);
			Assert.Equal(new[] { 1.0 }, saved.Items.Cast<IMaterialInspectionCost>().Select(cost => cost.QuantityUsed));
		}

		/// <summary>
		/// Each row is area, location, part, the box the message goes on, the message and, where
		/// present, the radio value; messages are cleared on each pass so each assertion sees only
		/// its own case.
		/// </summary>
		[Fact]
		public void MaterialsFromUnknownStockOrBeyondTheStockOnHandAreRefused()
		{
			VisualApplet add = MaterialsWindow(Summary(m_Database.NewSession(), TakenRequest()), "Auto Record");
			string[][] mistakes =
			{
				new[] { "NOPE", "A1", "P-100", "ebStockArea", "The stock area does not exist." },
				new[] { "YARD", "Y1", "P-100", "ebStockArea", "You may not take stock from this stock area." },
				new[] { "MAIN", "Z9", "P-100", "ebLocationName", "The location does not exist in the stock area." },
				new[] { "MAIN", "A1", "P-200", "ebPartNumber", "The part is not stocked at the location." },
				new[] { "MAIN", "", "P-999", "ebPartNumber", "The part does not exist.", "False" },
			};
			foreach (string[] mistake in mistakes)
			{
				Issue(add, mistake[0], mistake[1], mistake[2], 1);
				add.Client.Values["rbIssue"] = mistake.Length > 5 ? mistake[5] : "True";
				add.Client.ValidationMessages.Clear();
				Add(add);
				Assert.Equal(mistake[4], add.Client.ValidationMessages[mistake[3]]);
			}
			Issue(add, "MAIN", "B2", "P-200", 6);
			add.Client.Values["rbIssue"] = "True";
			// Six P-200 parts at B2 are more than the stock holds; no material cost reaches the
			// request.
			Assert.Equal("There is not enough of the part in stock.", Add(add));
			Assert.Equal(0, Form<IServiceRequest>(add, "ServiceRequest").MaterialInspectionCosts.Count);
		}

		/// <summary>
		/// P-200 is costed with No Checks, then P-999 is refused through the Result, and only the
		/// P-200 cost is saved.
		/// </summary>
		[Fact]
		public void APartNumberThatNamesNoPartIsNotCosted()
		{
			int number = TakenRequest();
			VisualApplet add = MaterialsWindow(Summary(m_Database.NewSession(), number), "No Checks");
			IMaterialInspectionCost material = Form<IMaterialInspectionCost>(add, "MaterialsInspectionCost");
			material.Part.PartNumber = "P-200";
			material.QuantityUsed = 5;
			Add(add);
			material.Part.PartNumber = "P-999";
			Assert.Equal("The part P-999 does not exist.", add.RunRule("AddButton", "RuleAddResource").Description);
			MaterialInspectionCostCollection saved = new MaterialInspectionCostCollection { CurrentUser = add.CurrentUser, ServiceRequest = number };
			Assert.True(saved.Load().IsSuccess);
			Assert.Equal(new[] { "P-200" }, saved.Items.Cast<IMaterialInspectionCost>().Select(cost => cost.Part.PartNumber));
		}

		/// <summary>Marks the window's newest material cost for deletion, as its grid's delete box does.</summary>
		static void MarkLastMaterial(VisualApplet add)
		{
			// The request's material costs are loaded again so the newest, last in the collection,
			// is known by its key.
			IMaterialInspectionCostCollection materials = Form<IServiceRequest>(add, "ServiceRequest").MaterialInspectionCosts;
			Assert.True(materials.Load().IsSuccess);
			((GridState)add.Client.Values["gridMaterialsUsage"]).DeletedKeys.Add(((IMaterialInspectionCost)materials.Items[materials.Count - 1]).CostKey);
		}

		/// <summary>
		/// Auto Record deletes through the return form's OK; with Check Issues the clerk is refused
		/// until the parts are returned, while the first user is asked to return them and the cost
		/// is deleted.
		/// </summary>
		[Fact]
		public void AMaterialCostIsDeletedOnceItsPartsAreReturned()
		{
			int number = TakenRequest();
			VisualApplet costs = Summary(m_Database.NewSession(), number);
			VisualApplet add = MaterialsWindow(costs, "Auto Record");
			Issue(add, "MAIN", "A1", "P-100", 2);
			Add(add);
			Issue(add, "MAIN", "A1", "P-100", 3);
			Add(add);
			MarkLastMaterial(add);
			// Under Auto Record the delete opens a child form whose OK ends the return and the
			// delete, leaving one of the two rows.
			Assert.True(add.RunRule("gridMaterialsUsage", "DeleteMaterialUsageAutoRecord").IsSuccess);
			Assert.True(add.ActiveChild.RunRule("btnOK", "OnOK").IsSuccess);
			Assert.Equal(1, ((GridState)add.Client.Values["gridMaterialsUsage"]).Data.Rows.Count);

			VisualApplet clerks = MaterialsWindow(Summary(new AppletSession(new Core.Users.User("clerk")), number), "Check Issues");
			MarkLastMaterial(clerks);
			Assert.True(clerks.RunRule("gridMaterialsUsage", "DeleteMaterialUsageCheckIssues").IsSuccess);
			Assert.Equal("The parts must be returned to stock before the cost is deleted.", clerks.Client.Messages.Last());
			add = MaterialsWindow(costs, "Check Issues");
			MarkLastMaterial(add);
			Assert.True(add.RunRule("gridMaterialsUsage", "DeleteMaterialUsageCheckIssues").IsSuccess);
			Assert.Equal("Return the parts of this cost to stock?", add.Client.Question.Text);
			Assert.True(add.Client.Answer("OK").IsSuccess);
			Assert.True(add.ActiveChild.RunRule("btnOK", "OnOK").IsSuccess);
			Assert.Equal(0, ((GridState)add.Client.Values["gridMaterialsUsage"]).Data.Rows.Count);
			StockInformation stock = new StockInformation { CurrentUser = add.CurrentUser, StockInformationKey = 2 };
			Assert.True(stock.LoadByKey().IsSuccess);
			Assert.Equal(40, stock.QuantityOnHand);
		}

		/// <summary>The grids of a page of resources to charge, as the page makes them.</summary>
		static void ResourceGrids(VisualApplet add, string resources)
		{
			// The page's resource grid and the usages grid, each keyed by its own column; the
			// three asset search boxes are posted empty.
			add.Client.Values[resources] = new GridState(resources, null) { KeyColumn = "gcOrdinal" };
			add.Client.Values["gridResourceUsage"] = new GridState("gridResourceUsage", null) { KeyColumn = "gcSummarySROrdinal" };
			foreach (string unit in new[] { "VEH", "FEQ", "PEQ" })
				add.Client.Values["AssetControl_" + unit + "_SearchEdit_ebID"] = "";
		}

		static string[] Usages(VisualApplet add)
		{
			System.Data.DataTable rows = ((GridState)add.Client.Values["gridResourceUsage"]).Data.Table;
			// Each usage becomes the first character of its key, the resource and the cost, such
			// as "V TRK-101 180.00".
			return rows.Rows.Cast<System.Data.DataRow>().Select(r => r["gcSummarySROrdinal"].ToString().Substring(0, 1) + " " + r["gcSummaryResource"] + " " + Convert.ToDecimal(r["gcSummaryCost"]).ToString("0.00")).ToArray();
		}

		/// <summary>
		/// Bookings of jsmith and TRK-102 from 08:00 to 12:00 are added first; usage group 2 with
		/// TRK-101 ticked at 4 units costs 180.00; Add All on the schedules at rate 30 charges 4
		/// hours each, 120.00; a schedules-only window then lists no bookings and three usages.
		/// </summary>
		[Fact]
		public void UsageGroupsAndBookingsAreChargedTogether()
		{
			int number = TakenRequest();
			AppletSession session = m_Database.NewSession();
			Welririx.ResourcesManager.Scheduling.EmployeeSchedule booked = new Welririx.ResourcesManager.Scheduling.EmployeeSchedule { CurrentUser = session.User, ScheduledStartDateTime = Day.AddHours(8), ScheduledCompletionDateTime = Day.AddHours(12) };
			booked.ServiceRequestNumber.PrimaryKey = number;
			booked.Employee.EmployeeID = "jsmith";
			Assert.True(booked.Add().IsSuccess);
			Welririx.ResourcesManager.Scheduling.VehicleSchedule truck = new Welririx.ResourcesManager.Scheduling.VehicleSchedule { CurrentUser = session.User, UnitID = "TRK-102", ScheduledStartDateTime = Day.AddHours(8), ScheduledCompletionDateTime = Day.AddHours(12) };
			truck.ServiceRequestNumber.PrimaryKey = number;
			Assert.True(truck.Add().IsSuccess);
			VisualApplet costs = Summary(session, number);
			VisualApplet add = AddWindow(costs, "Labor");
			ResourceGrids(add, "gridUsageGroups");
			add.Client.Values["ddbUsageGroup"] = "2";
			Choose(add, "UsageGroup");
			Assert.Equal(true, add.Client.Attributes("AddAllButton")["visible"]);
			// With nothing ticked the add asks for resources to be ticked.
			Assert.Equal("Tick the resources to add.", Add(add));
			((GridState)add.Client.Values["gridUsageGroups"]).Select(1);
			add.Client.Values["ebUsage"] = "4";
			Charge(add, 0);
			Add(add);
			Assert.Equal(new[] { "V TRK-101 180.00" }, Usages(add));

			ResourceGrids(add, "gridSchedules");
			Choose(add, "Schedules");
			Assert.Equal(new[] { "Ejsmith", "VTRK-102" }, ((GridState)add.Client.Values["gridSchedules"]).Data.Rows.Cast<System.Data.DataRow>().Select(r => r["gcOrdinal"]));
			Charge(add, 30);
			Assert.True(add.RunRule("AddAllButton", "RuleAddAll").IsSuccess);
			Assert.Equal(new[] { "L jsmith 120.00", "V TRK-101 180.00", "V TRK-102 120.00" }, Usages(add));

			VisualApplet only = session.Create("Welririx.CRM.CRMCostsAddApplet");
			// Opened alone with the request number, the add applet shows the schedules-only page.
			Assert.True(only.Open(number).IsSuccess);
			Assert.Equal("~/CRMCostNewSchedulesOnly.aspx", only.ViewPage);
			ResourceGrids(only, "gridSchedules");
			Assert.True(only.LoadPage().IsSuccess);
			Assert.Equal(0, ((GridState)only.Client.Values["gridSchedules"]).Data.Rows.Count);
			Assert.Equal(3, Usages(only).Length);
		}

		/// <summary>
		/// Add All on usage group 2 at 2 units and rate 50 makes two usages of 100.00; deleting row
		/// 1 from the usages removes it from the summary too, leaving a total of 100.
		/// </summary>
		[Fact]
		public void ACostDeletedFromTheWindowsUsagesLeavesTheSummaryAndItsTotal()
		{
			int number = TakenRequest();
			AppletSession session = m_Database.NewSession();
			VisualApplet costs = Summary(session, number);
			VisualApplet add = AddWindow(costs, "Labor");
			ResourceGrids(add, "gridUsageGroups");
			add.Client.Values["ddbUsageGroup"] = "2";
			Choose(add, "UsageGroup");
			add.Client.Values["ebUsage"] = "2";
			Charge(add, 50);
			Assert.True(add.RunRule("AddAllButton", "RuleAddAll").IsSuccess);
			Assert.Equal(new[] { "L jsmith 100.00", "V TRK-101 100.00" }, Usages(add));
			GridState usages = (GridState)add.Client.Values["gridResourceUsage"];
			// Row 1's key goes into DeletedKeys as a ticked delete box would put it there.
			usages.DeletedKeys.Add(usages.Row(1).Key);
			Assert.True(add.RunRule("gridResourceUsage", "EventDeleteCost").IsSuccess);
			Assert.Equal(new[] { "L jsmith 100.00" }, Usages(add));
			Assert.Equal(new[] { "Labor jsmith 100.00" }, Closed(add));
			Assert.Equal("100", Total(costs));
		}

		/// <summary>
		/// Two truck bookings on a schedules-only window: charging the ticked first one takes it
		/// off the list, Add All charges the rest, and each booking is charged once.
		/// </summary>
		[Fact]
		public void AChargedBookingLeavesTheListAndIsNotChargedAgain()
		{
			int number = TakenRequest();
			AppletSession session = m_Database.NewSession();
			foreach (string unit in new[] { "TRK-101", "TRK-102" })
			{
				Welririx.ResourcesManager.Scheduling.VehicleSchedule truck = new Welririx.ResourcesManager.Scheduling.VehicleSchedule { CurrentUser = session.User, UnitID = unit, ScheduledStartDateTime = Day.AddHours(8), ScheduledCompletionDateTime = Day.AddHours(12) };
				truck.ServiceRequestNumber.PrimaryKey = number;
				Assert.True(truck.Add().IsSuccess);
			}
			VisualApplet only = session.Create("Welririx.CRM.CRMCostsAddApplet");
			Assert.True(only.Open(number).IsSuccess);
			ResourceGrids(only, "gridSchedules");
			Assert.True(only.LoadPage().IsSuccess);
			((GridState)only.Client.Values["gridSchedules"]).Select(0);
			Assert.True(only.RunRule("button1", "RuleAddSelectedSchedules").IsSuccess);
			Assert.Equal(new[] { "VTRK-102" }, ((GridState)only.Client.Values["gridSchedules"]).Data.Rows.Cast<System.Data.DataRow>().Select(r => r["gcOrdinal"]));
			Assert.True(only.RunRule("button2", "RuleAddAllSchedules").IsSuccess);
			Assert.Equal(0, ((GridState)only.Client.Values["gridSchedules"]).Data.Rows.Count);
			// Substring(0, 9) keeps kind and unit, such as "V TRK-101", without the cost.
			Assert.Equal(new[] { "V TRK-101", "V TRK-102" }, Usages(only).Select(u => u.Substring(0, 9)));
		}

		/// <summary>
		/// Issues 1 of P-100 at A1 and 2 of P-200 at B2, then returns both costs one at a time;
		/// stock record 3 ends at 5.
		/// </summary>
		[Fact]
		public void AMaterialIsCostedUnderThePartIssued()
		{
			VisualApplet costs = Summary(m_Database.NewSession(), TakenRequest());
			VisualApplet add = MaterialsWindow(costs, "Auto Record");
			Issue(add, "MAIN", "A1", "P-100", 1);
			Add(add);
			Issue(add, "MAIN", "B2", "P-200", 2);
			Add(add);
			System.Data.DataTable issues = ((GridState)add.Client.Values["gridMaterialsUsage"]).Data.Table;
			Assert.Equal("MAIN B2 P-200 2", string.Join(" ", issues.Rows[1].ItemArray.Skip(2).Take(4)));
			// Each pass clears the marked keys before marking the newest cost, so the second pass
			// does not mark the first cost again.
			for (int returned = 0; returned < 2; returned++)
			{
				((GridState)add.Client.Values["gridMaterialsUsage"]).DeletedKeys.Clear();
				MarkLastMaterial(add);
				Assert.True(add.RunRule("gridMaterialsUsage", "DeleteMaterialUsageAutoRecord").IsSuccess);
				Assert.True(add.ActiveChild.RunRule("btnOK", "OnOK").IsSuccess);
			}
			StockInformation stock = new StockInformation { CurrentUser = add.CurrentUser, StockInformationKey = 3 };
			Assert.True(stock.LoadByKey().IsSuccess);
			Assert.Equal(5, stock.QuantityOnHand);
		}

		/// <summary>
		/// At rate 0, 2 units of jsmith from usage group 2 cost 64.00, 32.00 an hour, and 4 hours
		/// of LABORER cost 100.00, 25.00 an hour.
		/// </summary>
		[Fact]
		public void LabourWithNoRateTypedIsCostedAtTheRateOfItsEmployeeOrJobClass()
		{
			VisualApplet costs = Summary(m_Database.NewSession(), TakenRequest());
			VisualApplet add = AddWindow(costs, "Labor");
			ResourceGrids(add, "gridUsageGroups");
			add.Client.Values["ddbUsageGroup"] = "2";
			Choose(add, "UsageGroup");
			((GridState)add.Client.Values["gridUsageGroups"]).Select(0);
			add.Client.Values["ebUsage"] = "2";
			Charge(add, 0);
			Add(add);
			Assert.Equal(new[] { "L jsmith 64.00" }, Usages(add));
			AddJobClassLabourAndClose(add, 0);
			Assert.Equal(new[] { "Labor jsmith 64.00", "Job Class LABORER 100.00" }, Rows(costs));
		}

		/// <summary>
		/// 2 hours at 35 (70.00) from Day to two days later are split over three days as 0.67, 0.67
		/// and 0.66 hours, costing 23.45, 23.45 and 23.10, which add up to 70.00; the last piece
		/// runs from the start of its day to one second before the next.
		/// </summary>
		[Fact]
		public void LabourChargedOverSeveralDaysIsSplitByDayAndAddsUpToTheHoursEntered()
		{
			int number = TakenRequest();
			VisualApplet costs = Summary(m_Database.NewSession(), number);
			VisualApplet add = AddWindow(costs, "Labor");
			ILaborInspectionCost labor = Form<ILaborInspectionCost>(add, "LaborInspectionCost");
			labor.Employee.EmployeeID = "jsmith";
			labor.HoursWorked = 2;
			Charge(add, 35).ChargeDateTimeEnd = Day.AddDays(2);
			Add(add);
			Assert.True(add.RunRule("btnClose", "CloseView").IsSuccess);
			Assert.Equal(new[] { "Labor jsmith 23.45", "Labor jsmith 23.45", "Labor jsmith 23.10" }, Rows(costs));
			Assert.Equal("70", Total(costs));
			LaborInspectionCostCollection saved = new LaborInspectionCostCollection { CurrentUser = add.CurrentUser, ServiceRequest = number };
			Assert.True(saved.Load().IsSuccess);
			Assert.Equal(0.67, saved[0].QuantityUsed);
			Assert.Equal(Day.AddDays(2), saved[2].ChargeDateTimeStart);
			Assert.Equal(Day.AddDays(3).AddSeconds(-1), saved[2].ChargeDateTimeEnd);
		}
	}
}
