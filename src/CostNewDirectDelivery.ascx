<%@ Control Language="c#" AutoEventWireup="false" Inherits="CRMApplet.CostNewDirectDelivery" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="groupCostExtraItem1" runat="server" GroupingText="Direct delivery">
	Item <Welririx:EditBox id="editBoxExtraItem" runat="server" />
	Quantity <Welririx:EditBox id="editBoxQuantityUsed" runat="server" />
	Comments <Welririx:EditBox id="editBoxComments" runat="server" />
	<Welririx:EditBox id="editBoxExtraItemChargeFrom" runat="server" Visible="false" /> <Welririx:EditBox id="editBoxExtraItemChargeTo" runat="server" Visible="false" />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" /> Rate (empty: the item's) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<%-- No rule adds a direct delivery: the window's Add button stays disabled on this page. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:TextButton id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostExtraItem2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridExtraItemUsage" runat="server" KeyColumn="gcCostKey">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" />
			<Welririx:GridColumn ID="gcRate" Caption="Rate" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
