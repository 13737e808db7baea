<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMCostNewMaterialsCheckIssues" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="groupCostMaterials1" runat="server" GroupingText="Materials (checked against issues)">
	<Welririx:RadioButtonArray id="rbIssue" runat="server" RepeatDirection="Horizontal" Rule="OnChangeMaterialsType" AutoPostBack="true"><asp:ListItem Value="True" Selected="True">Issue from stock</asp:ListItem><asp:ListItem Value="False">Direct delivery</asp:ListItem></Welririx:RadioButtonArray>
	Stock area <Welririx:EditBox id="ebStockArea" runat="server" Bind="IssueTransaction.StockArea.StockArea" />
	Location <Welririx:EditBox id="ebLocationName" runat="server" Bind="IssueTransaction.StockInformation.StockLocation.LocationName" />
	Part <Welririx:EditBox id="ebPartNumber" runat="server" Bind="IssueTransaction.Part.PartNumber" Rule="OnLoadPartInfo" AutoPostBack="true" />
	<Welririx:EditBox id="ebPartDescription" runat="server" ReadOnly="true" />
	Quantity <Welririx:EditBox id="ebQuantity" runat="server" LabelText="Quantity" Bind="IssueTransaction.Quantity" />
	Unit <Welririx:EditBox id="ebUnitOfIssue" runat="server" ReadOnly="true" />
	Unit cost (direct delivery) <Welririx:EditBox id="ebUnitCost" runat="server" LabelText="Unit cost (direct delivery)" Bind="IssueTransaction.UnitCost" Enabled="false" />
	Direct shipment <Welririx:EditBox id="ebDirectShip" runat="server" LabelText="Direct shipment" Bind="IssueTransaction.ReceiptTransactionNumber.TransactionNumber" Enabled="false" />
	Reserve <Welririx:EditBox id="ebResTransNumber" runat="server" />
	Comments <Welririx:EditBox id="editBoxComments" runat="server" Bind="MaterialsInspectionCost.Comments" />
	Charged on <Welririx:EditBox id="editboxChargeFrom" runat="server" LabelText="Charged on" Bind="persist.ChargeDateTimeStart" />
	Rate <Welririx:EditBox id="ebRate" runat="server" LabelText="Rate" Bind="persist.Rate" />
	<Welririx:EditBox id="ebSourceBudgetNo" runat="server" Visible="false" /> <Welririx:EditBox id="ebDestBudgetNo" runat="server" Visible="false" />
	<Welririx:Label id="lblSourceBudgetNum" runat="server" Text="Source budget" /> <Welririx:UserControlContainer id="uccSourceBudgetNum" runat="server" />
	<Welririx:Label id="lblDestBudgetNum" runat="server" Text="Destination budget" /> <Welririx:UserControlContainer id="uccDestBudgetNum" runat="server" />
	<%-- The window's Add button adds the cost. --%>
	<Welririx:Button id="buttonAddSelected" runat="server" Text="Add" Visible="false" /> <Welririx:Label id="textButtonAddSelected" runat="server" Visible="false" />
</Welririx:GroupBox>
<Welririx:GroupBox id="gbAdditionalInfo" runat="server" GroupingText="Transaction">
	Issued by <Welririx:EditBox id="ebEmployee" runat="server" Bind="IssueTransaction.TransactionBy.EmployeeID" /> Received by <Welririx:EditBox id="ebRecEmployee" runat="server" /> Date <Welririx:EditBox id="ebDate" runat="server" LabelText="Date" Bind="IssueTransaction.TransactionDateTime" /> Where <Welririx:EditBox id="ebTransactionLocation" runat="server" Bind="IssueTransaction.TransactionLocation" />
</Welririx:GroupBox>
<Welririx:GroupBox id="groupCostMaterials2" runat="server" GroupingText="Costs of this kind">
	<Welririx:Grid id="gridMaterialsUsage" runat="server" KeyColumn="gcCostKey" DeleteRule="DeleteMaterialUsageCheckIssues">
		<Columns>
			<Welririx:GridColumn ID="gcCostKey" Caption="Cost" Visible="false" />
			<Welririx:GridColumn ID="gcTransactionNum" Caption="Transaction" />
			<Welririx:GridColumn ID="gcStockArea" Caption="Stock area" />
			<Welririx:GridColumn ID="gcLocation" Caption="Location" />
			<Welririx:GridColumn ID="gcPart" Caption="Part" />
			<Welririx:GridColumn ID="gcQuantityUsed" Caption="Quantity" />
			<Welririx:GridColumn ID="gcUOM" Caption="Unit" />
			<Welririx:GridColumn ID="gcRate" Caption="Rate" />
			<Welririx:GridColumn ID="gcChargeFrom" Caption="Charged on" />
			<Welririx:GridColumn ID="gcSourceBudgetNum" Caption="Source budget" />
			<Welririx:GridColumn ID="gcDestBudgetNum" Caption="Destination budget" />
			<Welririx:GridColumn ID="gcComments" Caption="Comments" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
