<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRInfoViewer_Schedules" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Button id="btnAddSchedules" runat="server" Text="Schedule resources" Rule="OnAddSchedules" />
Employees
<Welririx:Grid id="gEmpSchedule" runat="server" Bind="EmployeeSchedules" KeyColumn="ScheduleKey" DeleteRule="OnDeleteSchedules">
	<Columns>
		<Welririx:GridColumn ID="gcKey" Caption="Booking" Bind="ScheduleKey" />
		<Welririx:GridColumn ID="gdTaskKey" Caption="Employee" Bind="Employee.EmployeeID" />
		<Welririx:GridColumn ID="gridColumn1" Caption="Start" Bind="ScheduledStartDateTime" />
		<Welririx:GridColumn ID="gridColumn2" Caption="Completion" Bind="ScheduledCompletionDateTime" />
		<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
	</Columns>
</Welririx:Grid>
Fleet equipment
<Welririx:Grid id="gFeqSchedule" runat="server" Bind="FleetEqSchedules" KeyColumn="ScheduleKey">
	<Columns><Welririx:GridColumn ID="gcFeq" Caption="Unit" Bind="UnitID" /><Welririx:GridColumn ID="gcFeqStart" Caption="Start" Bind="ScheduledStartDateTime" /><Welririx:GridColumn ID="gcFeqEnd" Caption="Completion" Bind="ScheduledCompletionDateTime" /></Columns>
</Welririx:Grid>
Plant equipment
<Welririx:Grid id="gPeqSchedule" runat="server" Bind="PlantEqSchedules" KeyColumn="ScheduleKey">
	<Columns><Welririx:GridColumn ID="gcPeq" Caption="Unit" Bind="UnitID" /><Welririx:GridColumn ID="gcPeqStart" Caption="Start" Bind="ScheduledStartDateTime" /><Welririx:GridColumn ID="gcPeqEnd" Caption="Completion" Bind="ScheduledCompletionDateTime" /></Columns>
</Welririx:Grid>
Vehicles
<Welririx:Grid id="gVehSchedule" runat="server" Bind="VehicleSchedules" KeyColumn="ScheduleKey">
	<Columns><Welririx:GridColumn ID="gcVeh" Caption="Vehicle" Bind="UnitID" /><Welririx:GridColumn ID="gridColumn3" Caption="Start" Bind="ScheduledStartDateTime" /><Welririx:GridColumn ID="gcVehEnd" Caption="Completion" Bind="ScheduledCompletionDateTime" /></Columns>
</Welririx:Grid>
