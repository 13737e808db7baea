<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMCostNewMaterials" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="groupCostMaterials1" runat="server" GroupingText="Materials">
	Part <Welririx:EditBox id="ebPartNumber" runat="server" Bind="MaterialsInspectionCost.Part.PartNumber" />
	Quantity <Welririx:EditBox id="ebBQuantityUsed" runat="server" LabelText="Quantity" Bind="MaterialsInspectionCost.QuantityUsed" />
	Pay type <Welririx:EditBox id="editboxPayType" runat="server" Bind="persist.PayType.Code" />
	Comments <Welririx:EditBox id="editBoxComments" runat="server" Bind="MaterialsInspectionCost.Comments" />
	Charged on <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charged on" Bind="persist.ChargeDateTimeStart" />
	Rate (empty: the part's bill cost) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:Label id="Label1" runat="server" Text="Costed without checks against stock." />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<%-- The window's Add button adds the cost. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:Label id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostMaterials2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridMaterialsUsage" runat="server" Bind="ServiceRequest.MaterialInspectionCosts" KeyColumn="CostKey">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Bind="CostKey" Visible="false" />
			<Welririx:GridColumn ID="gcStocklessPart" Caption="Part" Bind="Part.PartNumber" />
			<Welririx:GridColumn ID="gcQuantityUsed" Caption="Quantity" Bind="QuantityUsed" />
			<Welririx:GridColumn ID="gcRate" Caption="Rate" Bind="Rate" />
			<Welririx:GridColumn ID="gcChargeFrom" Caption="Charged on" Bind="ChargeDateTime" />
			<Welririx:GridColumn ID="gcSourceBudgetNum" Caption="Source budget" Bind="SourceBudgetKey.Code" />
			<Welririx:GridColumn ID="gcDestBudgetNum" Caption="Destination budget" Bind="DestinationBudgetKey.Code" />
			<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
			<Welririx:GridColumn ID="gcTotalCost" Caption="Total" Bind="TotalCost" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
