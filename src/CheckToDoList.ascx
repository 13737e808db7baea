<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CheckToDoList" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="NavigationBar1" runat="server">
	<Welririx:Button id="btnInspect" runat="server" Text="Inspect" Rule="CallInspectionApplet" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnResolve" runat="server" Text="Resolve" Rule="CallResolveRequestApplet" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnAssign" runat="server" Text="Assign" Rule="OpenAssignToWindow" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnResp" runat="server" Text="Change responsibility" Rule="OpenChangeRespWindow" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnSchedule" runat="server" Text="Schedule inspection" Rule="OpenSchdInspWindow" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnLink" runat="server" Text="Link" Rule="OpenLinkWindow" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnUnlink" runat="server" Text="Unlink" Rule="UnlinkServiceRequest" Argument="gdCheckToDoList" />
	<Welririx:Button id="btnOpen" runat="server" Text="Open" Rule="OnDoubleClickToDoList" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="sglCheckToDoList" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Requests to inspect">
		Inspector <Welririx:EditBox id="SearchEdit_ebInspector" runat="server" />
		<Welririx:Button id="Button1" runat="server" Text="Search" Rule="OnSearch" />
		<Welririx:CheckBox id="SearchCheck_cbShowLinkedRequests" runat="server" Text="Show linked requests" Rule="OnLinkedRequestsChange" AutoPostBack="true" />
	</Welririx:GroupBox>
	<Welririx:MapDrawer id="idCheckTODOList" runat="server" />
	<Welririx:Grid id="gdCheckToDoList" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="ServiceRequest.ServiceRequestNumber" MultiSelect="true">
		<Columns>
			<Welririx:GridColumn Caption="Request #" Bind="ServiceRequest.ServiceRequestNumber" Zoom="Welririx.CRM.SRInfoViewerChildApplet" />
			<Welririx:GridColumn Caption="Priority" Bind="ServiceRequest.Priority.Code" />
			<Welririx:GridColumn Caption="Responsibility" Bind="ServiceRequest.Responsibility.Code" />
			<Welririx:GridColumn Caption="Scheduled On" Bind="ServiceRequest.ScheduledStartDateTime" />
			<Welririx:GridColumn Caption="Inspection Due" Bind="ServiceRequest.InspectionStartDueDateTime" />
			<Welririx:GridColumn Caption="Request Type" Bind="ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn Caption="Street" Bind="ServiceRequest.Address.StreetName" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
