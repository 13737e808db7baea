<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRInfoViewer_PrimaryCall" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Primary call">
	<Welririx:UserControlContainer id="uccContact" runat="server" Moniker="Welririx.Resources.ContactDisableCanEditApplet" />
	Taken by <Welririx:EditBox id="ebCallTakenBy" runat="server" Bind="CustomerCall.TakenBy.EmployeeID" ReadOnly="true" /> <Welririx:EditBox id="ebCallTakenByName" runat="server" ReadOnly="true" />
	Duration <Welririx:EditBox id="ebCallDuration" runat="server" ReadOnly="true" />
	<Welririx:CheckBox id="cbCustContRequested" runat="server" Text="Contact the customer" Bind="ServiceRequest.IsContactRequested" />
	Comments <Welririx:HTMLComments id="HTMLComments1" runat="server" Bind="CustomerCall.Comments" />
</Welririx:GroupBox>
<Welririx:Button id="btnAddCall" runat="server" Text="Add a call" Rule="AddCustomerCall" />
<Welririx:Grid id="gdOtherCalls" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="CustomerCall.CustomerCallKey" EditRule="EditCustomerCall" DeleteRule="DeleteCustomerCall">
	<Columns>
		<Welririx:GridColumn ID="gcCallKey" Caption="Call" Bind="CustomerCall.CustomerCallKey" />
		<Welririx:GridColumn ID="gcCallDate" Caption="Date" Bind="CustomerCall.CallDateTime" />
		<Welririx:GridColumn ID="gcCallTakenBy" Caption="Taken by" Bind="CustomerCall.TakenBy.EmployeeID" />
		<Welririx:GridColumn ID="gcFirstName" Caption="First name" Bind="CustomerCall.Contact.Identity.FirstName" />
		<Welririx:GridColumn ID="gcLastName" Caption="Last name" Bind="CustomerCall.Contact.Identity.LastName" />
		<Welririx:GridColumn ID="gcCity" Caption="City" Bind="CustomerCall.Contact.City" />
	</Columns>
</Welririx:Grid>
