<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ServiceRequestLookupLite" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="nbServReqLookup" runat="server">
	<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" PredefinedType="Search" />
	<Welririx:Button id="button1" runat="server" Text="Select" Rule="SelectRecord" PredefinedType="Select" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="SRSearchGridLayoutLite" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
		<Welririx:Label id="Label1" runat="server" Text="Find requests by type, caller or street." />
		Type <Welririx:EditBox id="ebRequestType" runat="server" Search="CustomerCall.ServiceRequest.RequestType.RequestType" />
		Last name <Welririx:EditBox id="ebLastName" runat="server" Search="CustomerCall.Contact.LastName" />
		First name <Welririx:EditBox id="ebFirstName" runat="server" Search="CustomerCall.Contact.FirstName" />
		Street <Welririx:EditBox id="ebStreet" runat="server" Search="CustomerCall.ServiceRequest.Address.StreetName" />
		<Welririx:UserControlContainer id="uccAddress" runat="server" />
	</Welririx:GroupBox>
	<Welririx:Grid id="gdSearch" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="CustomerCall.ServiceRequest.ServiceRequestNumber" MultiSelect="true">
		<Columns>
			<Welririx:GridColumn ID="gcNumber" Caption="Number" Bind="CustomerCall.ServiceRequest.ServiceRequestNumber" />
			<Welririx:GridColumn ID="gcType" Caption="Type" Bind="CustomerCall.ServiceRequest.RequestType.RequestType" />
			<Welririx:GridColumn ID="gcInitiated" Caption="Initiated" Bind="CustomerCall.ServiceRequest.InitiatedDateTime" />
			<Welririx:GridColumn ID="gcStreet" Caption="Street" Bind="CustomerCall.ServiceRequest.Address.StreetName" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
