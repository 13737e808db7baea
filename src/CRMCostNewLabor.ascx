<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMCostNewLabor" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBoxLabor1" runat="server" GroupingText="Labor">
	Employee <Welririx:EditBox id="editboxEmployee" runat="server" Bind="LaborInspectionCost.Employee.EmployeeID" />
	Job class <Welririx:EditBox id="editboxJobClassification" runat="server" Bind="LaborInspectionCost.JobClassification.Code" />
	Hours worked <Welririx:EditBox id="editboxHoursWorked" runat="server" LabelText="Hours worked" Bind="LaborInspectionCost.HoursWorked" />
	Pay type <Welririx:EditBox id="editboxPayType" runat="server" Bind="persist.PayType.Code" />
	Comments <Welririx:EditBox id="editboxComments" runat="server" Bind="LaborInspectionCost.Comments" />
	<Welririx:Label id="Label1" runat="server" Text="An employee, a job class, or both." />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" /> Rate (empty: the item's) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<%-- The window's Add button adds the cost. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:Label id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBoxLabor2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridLaborUsage" runat="server" Bind="ServiceRequest.LaborInspectionCosts" KeyColumn="CostKey">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Bind="CostKey" Visible="false" />
			<Welririx:GridColumn ID="gcEmployee" Caption="Employee" Bind="Employee.EmployeeID" />
			<Welririx:GridColumn ID="gcJobClass" Caption="Job class" Bind="JobClassification.Code" />
			<Welririx:GridColumn ID="gcPayType" Caption="Pay type" Bind="PayType.Code" />
			<Welririx:GridColumn ID="gcHoursWorked" Caption="Hours" Bind="HoursWorked" />
			<Welririx:GridColumn ID="gcRate" Caption="Rate" Bind="Rate" />
			<Welririx:GridColumn ID="gcChargeFrom" Caption="From" Bind="ChargeDateTimeStart" />
			<Welririx:GridColumn ID="gcChargeTo" Caption="To" Bind="ChargeDateTimeEnd" />
			<Welririx:GridColumn ID="gcSourceBudgetNum" Caption="Source budget" Bind="SourceBudgetKey.Code" />
			<Welririx:GridColumn ID="gcDestBudgetNum" Caption="Destination budget" Bind="DestinationBudgetKey.Code" />
			<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
			<Welririx:GridColumn ID="gcTotalCost" Caption="Total" Bind="TotalCost" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
