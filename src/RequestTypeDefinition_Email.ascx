<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Email" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox11" runat="server" GroupingText="E-mail notices">
	<Welririx:CheckBox id="cbNoticeWhenScheduled" runat="server" Text="When scheduled" />
	<Welririx:CheckBox id="cbNoticeWhenAssigned" runat="server" Text="When assigned" />
	<Welririx:CheckBox id="cbNoticeWhenInspected" runat="server" Text="When inspected" />
	<Welririx:CheckBox id="cbNoticeWhenResolved" runat="server" Text="When resolved" />
	<Welririx:CheckBox id="cbNoticeInspector" runat="server" Text="Inspector" />
	<Welririx:CheckBox id="cbNoticeLoggedPerson" runat="server" Text="Person who logged it" />
	<Welririx:CheckBox id="cbNoticeCustomer" runat="server" Text="Customer" Bind="ServiceRequestType.NotifyCustomerForSRProgress" />
	Correspondence setup <Welririx:EditBox id="ebCorrespondenceSetup" runat="server" Bind="ServiceRequestType.CorrespondenceProcessSetup.Name" />
</Welririx:GroupBox>
<Welririx:Grid id="gdMailingList" runat="server" Bind="ServiceRequestType.MailingList" KeyColumn="ServiceRequestTypeMailingListKey" AllowAdd="true" DeleteRule="OnDeleteRow">
	<Columns>
		<Welririx:GridColumn ID="gcEmployeeID" Caption="Employee" Bind="Employee.EmployeeID" />
		<Welririx:GridColumn ID="gcServiceRequestTypeMailingListKey" Caption="Key" Bind="ServiceRequestTypeMailingListKey" />
	</Columns>
</Welririx:Grid>
