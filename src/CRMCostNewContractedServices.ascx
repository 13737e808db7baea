<%@ Control Language="c#" AutoEventWireup="false" Inherits="CRMApplet.CRMCostNewContractedServices" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBoxProfessional1" runat="server" GroupingText="Contracted service">
	Contract <Welririx:EditBox id="ebContract" runat="server" Bind="ContractorInspectionCost.Contract.ContractID" />
	Contractor id <Welririx:EditBox id="ebContractor" runat="server" />
	Section <Welririx:EditBox id="ebSection" runat="server" Rule="OnChangeServiceContractInfo" AutoPostBack="true" />
	Subsection <Welririx:EditBox id="ebSubsection" runat="server" Rule="OnChangeServiceContractInfo" AutoPostBack="true" />
	Reference <Welririx:EditBox id="ebReference" runat="server" Rule="OnChangeServiceContractInfo" AutoPostBack="true" />
	Line item <Welririx:Label id="lblLineItem" runat="server" Bind="ContractorInspectionCost.ContractLineItem.ContractLineItemKey" />
	Hours <Welririx:EditBox id="ebUsage" runat="server" LabelText="Hours" Bind="ContractorInspectionCost.HoursWorked" />
	Comments <Welririx:EditBox id="editboxComments" runat="server" Bind="ContractorInspectionCost.Comments" />
	<Welririx:EditBox id="editBoxExtraItemChargeFrom" runat="server" Visible="false" /> <Welririx:EditBox id="editBoxExtraItemChargeTo" runat="server" Visible="false" />
	Charge from <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charge from" Bind="persist.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxChargeTo" runat="server" LabelText="Charge to" Bind="persist.ChargeDateTimeEnd" /> Work from (time) <Welririx:EditBox id="editboxWorkFrom" runat="server" LabelText="Work from (time)" Bind="persist2.ChargeDateTimeStart" /> to <Welririx:EditBox id="editboxWorkTo" runat="server" LabelText="Work to (time)" Bind="persist2.ChargeDateTimeEnd" /> Rate (empty: the item's) <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostExtraItem2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridProfessionalUsage" runat="server" Bind="ServiceRequest.ContractorInspectionCosts" KeyColumn="CostKey">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Bind="CostKey" Visible="false" />
			<Welririx:GridColumn ID="gcContractor" Caption="Contractor" Bind="ContractorContact.ContractorId" />
			<Welririx:GridColumn ID="gcUsage" Caption="Hours" Bind="HoursWorked" />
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
