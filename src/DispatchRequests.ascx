<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.DispatchRequests1" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="NavigationBar1" runat="server">
	<Welririx:Button id="btnAssign" runat="server" Text="Assign" Rule="OpenAssignToWindow" />
	<Welririx:Button id="btnResp" runat="server" Text="Change responsibility" Rule="OpenChangeRespWindow" />
	<Welririx:Button id="btnPriority" runat="server" Text="Change priority" Rule="OpenChangePriWindow" />
	<Welririx:Button id="btnSchedule" runat="server" Text="Schedule inspection" Rule="OpenSchdInspWindow" />
	<Welririx:Button id="btnLink" runat="server" Text="Link" Rule="OpenLinkWindow" />
	<Welririx:Button id="btnUnlink" runat="server" Text="Unlink" Rule="UnlinkServiceRequest" />
	<Welririx:Button id="btnOpen" runat="server" Text="Open" Rule="OnDoubleClickToDoList" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="sglDispatchRequests" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Unassigned requests">
		Responsibility <Welririx:EditBox id="ebResponsibility" runat="server" Search="ServiceRequest.Responsibility.Code" />
		<Welririx:Button id="Button1" runat="server" Text="Search" Rule="OnSearch" />
		<Welririx:CheckBox id="SearchCheck_cbShowLinkedRequests" runat="server" Text="Show linked requests" Rule="OnLinkedRequestsChange" AutoPostBack="true" />
	</Welririx:GroupBox>
	<Welririx:MapDrawer id="MapDrawer1" runat="server" />
	<Welririx:Grid id="gdDispatchList" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="ServiceRequest.ServiceRequestNumber" MultiSelect="true">
		<Columns>
			<Welririx:GridColumn Caption="Request #" Bind="ServiceRequest.ServiceRequestNumber" Zoom="Welririx.CRM.SRInfoViewerChildApplet" />
			<Welririx:GridColumn Caption="Request Type" Bind="ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn Bind="ServiceRequest.Address.AddressKey" Visible="false" />
			<Welririx:GridColumn Bind="ServiceRequest.Address.StreetNumberSortAs" Visible="false" />
			<Welririx:GridColumn Caption="Street" Bind="ServiceRequest.Address.StreetName" />
			<Welririx:GridColumn Caption="Priority" Bind="ServiceRequest.Priority.Code" />
			<Welririx:GridColumn Caption="Responsibility" Bind="ServiceRequest.Responsibility.Code" />
			<Welririx:GridColumn Caption="Request Date" Bind="ServiceRequest.InitiatedDateTime" />
			<Welririx:GridColumn Caption="Inspection Due" Bind="ServiceRequest.InspectionStartDueDateTime" />
			<Welririx:GridColumn Caption="Resolution Due" Bind="ServiceRequest.ResolutionDueDateTime" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
