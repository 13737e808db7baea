<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CostNewUsageGroups" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Usage group">
	Group <Welririx:DropDownBox id="ddbUsageGroup" runat="server" ItemsBind="UsageGroups" ItemText="Description" ItemValue="UsageGroupKey" Rule="RuleSelectUsageGroup" AutoPostBack="true"><asp:ListItem Value="1">(pick a group)</asp:ListItem></Welririx:DropDownBox> <Welririx:DropDownItem id="dropDownItem1" runat="server" />
	<Welririx:Grid id="gridUsageGroups" runat="server" KeyColumn="gcOrdinal" MultiSelect="true">
		<Columns>
			<Welririx:GridColumn ID="gcOrdinal" Caption="Resource" Bind="gcOrdinal" />
			<Welririx:GridColumn ID="gcUsageType" Caption="Kind" Bind="gcUsageType" />
			<Welririx:GridColumn ID="gcID" Caption="Id" Bind="gcID" />
			<Welririx:GridColumn ID="gcUnitType" Caption="Type" Bind="gcUnitType" />
			<Welririx:GridColumn ID="gcJobClass" Caption="Job class" Bind="gcJobClass" />
			<Welririx:GridColumn ID="gcTotalUsage" Caption="Meter" Bind="gcTotalUsage" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Charge">
	Hours each <Welririx:EditBox id="ebUsage" runat="server" LabelText="Hours each" DataType="Number" /> Pay type <Welririx:EditBox id="editboxPayType" runat="server" Bind="persist.PayType.Code" />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" />
	<%-- The window's Add and Add all buttons add the ticked or all resources. --%>
	<Welririx:Button id="ButtonAddSelected" runat="server" Text="Add selected" Visible="false" /> <Welririx:Button id="ButtonAddAll" runat="server" Text="Add all" Visible="false" />
	<%-- The unit id boxes the window reads after it charges a unit: here the units come from the rows. --%>
	<Welririx:EditBox id="AssetControl_VEH_SearchEdit_ebID" runat="server" Visible="false" /> <Welririx:EditBox id="AssetControl_FEQ_SearchEdit_ebID" runat="server" Visible="false" /> <Welririx:EditBox id="AssetControl_PEQ_SearchEdit_ebID" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox3" runat="server" GroupingText="Costs of the request">
	<Welririx:Grid id="gridResourceUsage" runat="server" KeyColumn="gcSummarySROrdinal" DeleteRule="EventDeleteCost">
		<Columns>
			<Welririx:GridColumn ID="gridColumn18" Caption="Cost" Bind="gcSummarySROrdinal" />
			<Welririx:GridColumn ID="gcType" Caption="Kind" Bind="gcSummaryType" />
			<Welririx:GridColumn ID="gcResource" Caption="Resource" Bind="gcSummaryResource" />
			<Welririx:GridColumn ID="gcQuantity" Caption="Quantity" Bind="gcSummaryQuantity" />
			<Welririx:GridColumn ID="gcChargeFrom" Caption="From" Bind="gcSummaryChargeFrom" />
			<Welririx:GridColumn ID="gcCost" Caption="Cost" Bind="gcSummaryCost" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
