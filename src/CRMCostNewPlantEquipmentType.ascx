<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMCostNewPlantEquipmentType" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="groupCostPlantEqType1" runat="server" GroupingText="Plant equipment type">
	Type <Welririx:EditBox id="editBoxEquipmentType" runat="server" Bind="PlantEquipmentInspectionCost.EquipmentType.Code" />
	Operator <Welririx:EditBox id="editBoxOperator" runat="server" Bind="PlantEquipmentInspectionCost.Operator.EmployeeID" />
	Hours <Welririx:EditBox id="editBoxQuantityUsed" runat="server" LabelText="Hours" Bind="PlantEquipmentInspectionCost.QuantityUsed" />
	Comments <Welririx:EditBox id="editBoxComments" runat="server" Bind="PlantEquipmentInspectionCost.Comments" />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" /> Rate (empty: the item's) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<%-- The window's Add button adds the cost. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:Label id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostPlantEqType2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridPlantEqTypeUsage" runat="server" Bind="ServiceRequest.PlantEquipmentInspectionCosts" KeyColumn="CostKey" AllowEdit="true">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Bind="CostKey" Visible="false" />
			<Welririx:GridColumn ID="gcCompKey" Caption="Unit key" Bind="EquipmentUnit.AssetKey" Visible="false" />
			<Welririx:GridColumn ID="gcEquipment" Caption="Unit" Bind="EquipmentUnit.ID" />
			<Welririx:GridColumn ID="gcEquipmentType" Caption="Type" Bind="EquipmentType.Code" />
			<Welririx:GridColumn ID="gcOperator" Caption="Operator" Bind="Operator.EmployeeID" />
			<Welririx:GridColumn ID="gcUsage" Caption="Hours" Bind="QuantityUsed" />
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
