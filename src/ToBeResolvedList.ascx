<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ToBeResolvedList1" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="NavigationBar1" runat="server">
	<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="OnSearch" PredefinedType="Search" />
	<Welririx:Button id="btnResolve" runat="server" Text="Resolve the ticked requests" Rule="CallResolveRequestApplet" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="sglToBeResolvedList" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Inspected requests to be resolved">
		Responsibility <Welririx:EditBox id="ebResResp" runat="server" />
		Inspector <Welririx:EditBox id="SearchEdit_ebInspector" runat="server" />
		<Welririx:CheckBox id="SearchCheck_cbShowLinkedRequests" runat="server" Text="Show linked requests" Rule="OnLinkedRequestsChange" AutoPostBack="true" />
	</Welririx:GroupBox>
	<Welririx:Grid id="gdInspectedReq" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="ServiceRequest.ServiceRequestNumber">
		<Columns>
			<Welririx:GridColumn ID="gcNumber" Caption="Request" Bind="ServiceRequest.ServiceRequestNumber" Rule="OnDoubleClickToDoList" />
			<Welririx:GridColumn ID="gcType" Caption="Type" Bind="ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn ID="gcStreetNumber" Caption="Number" Bind="ServiceRequest.Address.StreetNumber" />
			<Welririx:GridColumn ID="gcAddress" Caption="Address" Bind="ServiceRequest.Address.AddressKey" Visible="false" />
			<Welririx:GridColumn ID="gcStreet" Caption="Street" Bind="ServiceRequest.Address.StreetName" />
			<Welririx:GridColumn ID="gcPriority" Caption="Priority" Bind="ServiceRequest.Priority.Code" />
			<Welririx:GridColumn ID="gcInspector" Caption="Inspector" Bind="ServiceRequest.Inspector.EmployeeID" />
			<Welririx:GridColumn ID="gcInspected" Caption="Inspected" Bind="ServiceRequest.InspectedDateTime" />
			<Welririx:GridColumn ID="gcResolutionDue" Caption="Resolution due" Bind="ServiceRequest.ResolutionDueDateTime" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
