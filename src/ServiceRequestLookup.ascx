<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ServiceRequestLookup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="nbServReqLookup" runat="server">
	<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" PredefinedType="Search" />
	<Welririx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" PredefinedType="Select" />
	<Welririx:Button id="btnDelete" runat="server" Text="Delete" Rule="OnDeleteServiceRequest" PredefinedType="Delete" />
	<Welririx:Button id="btnCheckIn" runat="server" Text="Check in" Rule="CheckInSR" />
	<Welririx:Button id="button1" runat="server" Text="Cases" Rule="AssociateCase" />
	<Welririx:Button id="button2" runat="server" Text="New case" Rule="OpenNewCase" />
</Welririx:NavigationBar>
<Welririx:NavigationBar id="NavigationBar1" runat="server" Visible="false" />
<Welririx:SearchGridLayout id="sglSRSearch" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
		Number <Welririx:EditBox id="SearchEdit_ebSRNum" runat="server" Search="ServiceRequest.ServiceRequestNumber" />
		Type <Welririx:EditBox id="ebReqType" runat="server" Search="ServiceRequest.RequestType.RequestType" /> <Welririx:Button id="btnReqType" runat="server" Text="..." Rule="OpenReqTypeLookupWin" />
		Priority <Welririx:EditBox id="ebPriority" runat="server" Search="ServiceRequest.Priority.Code" />
		Responsibility <Welririx:EditBox id="ebResp" runat="server" Search="ServiceRequest.Responsibility.Code" />
		Project <Welririx:EditBox id="ebProject" runat="server" Search="ServiceRequest.Project.Code" />
		Resolution <Welririx:EditBox id="ebResCode" runat="server" Search="ServiceRequest.Resolution.Code" />
		Taken by <Welririx:EditBox id="ebTakenby" runat="server" Search="ServiceRequest.TakenBy.EmployeeID" />
		Inspector <Welririx:EditBox id="ebInspector" runat="server" Search="ServiceRequest.Inspector.EmployeeID" />
		Employee <Welririx:EditBox id="ebEmployee" runat="server" Search="ServiceRequest.TakenBy.EmployeeID" />
		Source <Welririx:EditBox id="ebSource" runat="server" Search="ServiceRequest.Source" />
		Area <Welririx:EditBox id="ebArea" runat="server" Search="ServiceRequest.Area" />
		Sub-area <Welririx:EditBox id="ebSubarea" runat="server" Search="ServiceRequest.SubArea" />
		Map <Welririx:EditBox id="ebMap" runat="server" Search="ServiceRequest.MapNumber" />
		Account <Welririx:EditBox id="ebAccountNumber" runat="server" Search="ServiceRequest.Account.Number" /> <Welririx:Button id="btnAccount" runat="server" Text="..." Rule="OnAccountNumberPopup" />
		Reference <Welririx:EditBox id="ebReferenceNumber" runat="server" Search="ServiceRequest.Comments" />
		Street <Welririx:EditBox id="ebStreet" runat="server" Search="ServiceRequest.Address.StreetName" />
		<Welririx:Label id="lblAddress" runat="server" />
		<Welririx:UserControlContainer id="uccSearchAddress" runat="server" />
		<Welririx:SearchRange id="SearchRange1" runat="server">Initiated from <Welririx:EditBox id="ebInitFrom" runat="server" Search="ServiceRequest.InitiatedDateTime" Compare="GreaterThanEqual" /> to <Welririx:EditBox id="ebInitTo" runat="server" Search="ServiceRequest.InitiatedDateTime" Compare="LessThanOrEqual" /></Welririx:SearchRange>
		<Welririx:SearchRange id="Searchrange2" runat="server" /><Welririx:SearchRange id="Searchrange3" runat="server" /><Welririx:SearchRange id="Searchrange4" runat="server" /><Welririx:SearchRange id="Searchrange5" runat="server" /><Welririx:SearchRange id="Searchrange6" runat="server" />
	</Welririx:GroupBox>
	<div>
		Status <Welririx:EditBox id="ebRequestStatus" runat="server" Rule="RequestStatusChanged" AutoPostBack="true" /> <Welririx:Button id="btnStatus" runat="server" Text="..." Rule="RequestStatusPopup" />
		Assigned <Welririx:DropDownBox id="ddbAssigned" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Scheduled <Welririx:DropDownBox id="ddbScheduled" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Started <Welririx:DropDownBox id="ddbStarted" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Completed <Welririx:DropDownBox id="ddbCompleted" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Resolved <Welririx:DropDownBox id="ddbResolved" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Overdue <Welririx:DropDownBox id="ddbDue" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox> Mobile <Welririx:DropDownBox id="ddbMobile" runat="server"><asp:ListItem>BOTH</asp:ListItem><asp:ListItem>YES</asp:ListItem><asp:ListItem>NO</asp:ListItem></Welririx:DropDownBox>
		<Welririx:CheckBox id="SearchCheck_cbShowLinkedRequests" runat="server" Text="Show linked requests" Rule="OnLinkedRequestsChange" AutoPostBack="true" />
		<Welririx:CheckBox id="CheckBox1" runat="server" Visible="false" /><Welririx:CheckBox id="CheckBox3" runat="server" Visible="false" /><Welririx:CheckBox id="CheckBox4" runat="server" Visible="false" /><Welririx:CheckBox id="cbUnresolved" runat="server" Visible="false" />
	</div>
	<Welririx:Grid id="gdSearch" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="ServiceRequest.ServiceRequestNumber">
		<Columns>
			<Welririx:GridColumn ID="gridColumn1" Caption="Number" Bind="ServiceRequest.ServiceRequestNumber" Zoom="Welririx.CRM.SRInfoViewerChildApplet" />
			<Welririx:GridColumn ID="gridColumn2" Caption="Type" Bind="ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn ID="gcDescription" Caption="Description" Bind="ServiceRequest.RequestType.RequestDescription" />
			<Welririx:GridColumn ID="gcInitiated" Caption="Initiated" Bind="ServiceRequest.InitiatedDateTime" />
			<Welririx:GridColumn ID="gcStreet" Caption="Street" Bind="ServiceRequest.Address.StreetName" />
			<Welririx:GridColumn ID="gcPriority" Caption="Priority" Bind="ServiceRequest.Priority.Code" />
			<Welririx:GridColumn ID="gcResp" Caption="Responsibility" Bind="ServiceRequest.Responsibility.Code" />
			<Welririx:GridColumn ID="gcLinked" Caption="Linked to" Bind="ServiceRequest.LinkedServiceRequest.ServiceRequestNumber" />
		</Columns>
	</Welririx:Grid>
	<Welririx:GridMapCoordinatorControl id="GridMapCoordinatorControl1" runat="server" />
</Welririx:SearchGridLayout>
