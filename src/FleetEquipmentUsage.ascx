<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Grid id="gdFleetEquipmentUsage" runat="server" Bind="FleetEquipmentInspectionCost" KeyColumn="CostKey">
	<Columns>
		<Welririx:GridColumn ID="gcStart" Caption="From" Bind="ChargeDateTimeStart" />
		<Welririx:GridColumn ID="gcEnd" Caption="To" Bind="ChargeDateTimeEnd" />
		<Welririx:GridColumn ID="gcQuantity" Caption="Quantity" Bind="QuantityUsed" />
		<Welririx:GridColumn ID="gcRate" Caption="Rate" Bind="Rate" />
		<Welririx:GridColumn ID="gcTotal" Caption="Cost" Bind="TotalCost" />
		<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
	</Columns>
</Welririx:Grid>
