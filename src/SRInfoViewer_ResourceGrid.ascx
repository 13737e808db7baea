<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbServiceRequestCosts" runat="server" GroupingText="Costs of the request">
	<Welririx:Grid id="gdCostsGrid" runat="server" KeyColumn="gcSummarySROrdinal">
		<Columns>
			<Welririx:GridColumn ID="gcSummarySROrdinal" Caption="Cost" Bind="gcSummarySROrdinal" />
			<Welririx:GridColumn ID="gcSummaryType" Caption="Kind" Bind="gcSummaryType" />
			<Welririx:GridColumn ID="gcSummaryResource" Caption="Resource" Bind="gcSummaryResource" />
			<Welririx:GridColumn ID="gcSummaryQuantity" Caption="Quantity" Bind="gcSummaryQuantity" />
			<Welririx:GridColumn ID="gcSummaryRate" Caption="Rate" Bind="gcSummaryRate" />
			<Welririx:GridColumn ID="gcSummaryChargeFrom" Caption="From" Bind="gcSummaryChargeFrom" />
			<Welririx:GridColumn ID="gcSummaryChargeTo" Caption="To" Bind="gcSummaryChargeTo" />
			<Welririx:GridColumn ID="gcSummaryCost" Caption="Cost" Bind="gcSummaryCost" />
		</Columns>
	</Welririx:Grid>
	<Welririx:Button id="btnAddCost" runat="server" Text="Add costs" Rule="EventAddCost" />
	<Welririx:Button id="btnDeleteCost" runat="server" Text="Delete the ticked costs" Rule="OnDeleteSelectedUsage" />
	Total <Welririx:EditBox id="ebRequestTotal" runat="server" ReadOnly="true" />
</Welririx:GroupBox>
<Welririx:GroupBox id="gbWorkOrderCosts" runat="server" GroupingText="Costs of its work orders">
	<Welririx:Grid id="gdWOCostsGrid" runat="server" />
	<Welririx:EditBox id="ebWOTotal" runat="server" ReadOnly="true" />
</Welririx:GroupBox>
