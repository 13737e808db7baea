<%@ Control Language="c#" AutoEventWireup="false" Inherits="CRMApplet.CRMCostNewExtraItem" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="groupCostExtraItem1" runat="server" GroupingText="Extra item">
	Extra item <Welririx:EditBox id="editBoxExtraItem" runat="server" Bind="ExtraItemInspectionCost.ExtraItem.Code" />
	Quantity <Welririx:EditBox id="editBoxQuantityUsed" runat="server" LabelText="Quantity" Bind="ExtraItemInspectionCost.QuantityUsed" />
	Pay type <Welririx:EditBox id="editboxPayType" runat="server" Bind="persist.PayType.Code" />
	Comments <Welririx:EditBox id="editBoxComments" runat="server" Bind="ExtraItemInspectionCost.Comments" />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" /> Rate (empty: the item's) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<%-- The window's Add button adds the cost. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:Label id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostExtraItem2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridExtraItemUsage" runat="server" Bind="ServiceRequest.ExtraItemInspectionCosts" KeyColumn="CostKey">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Bind="CostKey" Visible="false" />
			<Welririx:GridColumn ID="gcExtraItem" Caption="Extra item" Bind="ExtraItem.Code" />
			<Welririx:GridColumn ID="gcQuantityUsed" Caption="Quantity" Bind="QuantityUsed" />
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
