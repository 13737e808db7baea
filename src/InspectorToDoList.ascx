<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.InspectorToDoList1" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="NavigationBar1" runat="server">
	<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="OnSearch" />
	<Welririx:Button id="btnInspect" runat="server" Text="Inspect" Rule="OnInspect" />
	<Welririx:Button id="btnOpen" runat="server" Text="Open" Rule="OnDoubleClickToDoList" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="sglInspectorToDoList" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Requests to inspect">
		Inspector <Welririx:EditBox id="SearchEdit_ebInspector" runat="server" />
		Responsibility <Welririx:EditBox id="ebRespCode" runat="server" Search="ServiceRequest.Responsibility.Code" />
		<Welririx:CheckBox id="SearchCheck_cbShowLinkedRequests" runat="server" Text="Show linked requests" Rule="OnLinkedRequestsChange" AutoPostBack="true" />
	</Welririx:GroupBox>
	<Welririx:Grid id="gdToDoInspReq" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="ServiceRequest.ServiceRequestNumber" MultiSelect="true">
		<Columns>
			<Welririx:GridColumn Caption="Request #" Bind="ServiceRequest.ServiceRequestNumber" Zoom="Welririx.CRM.SRInfoViewerChildApplet" />
			<Welririx:GridColumn Caption="Request Type" Bind="ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn Bind="ServiceRequest.Address.AddressKey" Visible="false" />
			<Welririx:GridColumn Bind="ServiceRequest.Address.StreetNumberSortAs" Visible="false" />
			<Welririx:GridColumn Caption="Street" Bind="ServiceRequest.Address.StreetName" />
			<Welririx:GridColumn Caption="Priority" Bind="ServiceRequest.Priority.Code" />
			<Welririx:GridColumn Caption="Responsibility" Bind="ServiceRequest.Responsibility.Code" />
			<Welririx:GridColumn Caption="Scheduled On" Bind="ServiceRequest.ScheduledStartDateTime" />
			<Welririx:GridColumn Caption="Inspection Due" Bind="ServiceRequest.InspectionStartDueDateTime" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
