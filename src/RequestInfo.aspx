<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestInfo" %>
<%@ Register TagPrefix="Property" Namespace="Welririx.Property" Assembly="WelririxWebSvrControls" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Submit a Service Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbReqInfo" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Caller">
				<Welririx:UserControlContainer id="uccContact" runat="server" Moniker="Welririx.Resources.ContactControlApplet" />
				<Welririx:CheckBox id="cbCustContRequested" runat="server" Text="Contact the customer" Bind="ServiceRequest.IsContactRequested" />
				<Welririx:CheckBox id="cbEmailNotice" runat="server" Text="E-mail notices" Bind="ServiceRequest.EmailNotice" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Location">
				<Property:AddressControl id="addrRequest" runat="server" />
				Parcel <Welririx:EditBox id="ebParcelID" runat="server" Bind="ServiceRequest.Parcel.ParcelID" />
				Location <Welririx:EditBox id="ebLocation" runat="server" Bind="ServiceRequest.Location" />
				X <Welririx:EditBox id="ebGPSX" runat="server" LabelText="X" Bind="ServiceRequest.XCoordinate" /> Y <Welririx:EditBox id="ebGPSY" runat="server" LabelText="Y" Bind="ServiceRequest.YCoordinate" />
				<Welririx:CheckBox id="cdLocationSet" runat="server" Text="Location set on the map" Enabled="false" />
				<Welririx:MapDrawer id="MapDrawer1" runat="server" />
				<Welririx:UserControlContainer id="uccAssetControl" runat="server" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox3" runat="server" GroupingText="Request">
				Request type <Welririx:EditBox id="ebRequestType" runat="server" Bind="ServiceRequest.RequestType.RequestType" Rule="OnRequestTypeChange" AutoPostBack="true" />
				<Welririx:Button id="Button1" runat="server" Text="..." Rule="OpenReqTypeLookupWin" />
				<Welririx:Label id="lbRequestDesc" runat="server" />
				<Welririx:Button id="btnIntakeInfo" runat="server" Text="Intake instructions" Rule="OpenIntakeInstructions" />
				Account <Welririx:EditBox id="ebAccountNumber" runat="server" LabelText="Account" Bind="ServiceRequest.Account.Number" Rule="OnAccountNumberChange" />
				<Welririx:Button id="btnAccountLookup" runat="server" Text="..." Rule="OnAccountNumberPopup" />
				<Welririx:Button id="btnOpenAccount" runat="server" Text="Open account" Rule="OnClickOpenAccount" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox4" runat="server" GroupingText="Comments">
				<Welririx:HTMLComments id="htmCallerComments" runat="server" Rows="4" Bind="CustomerCall.Comments" />
				<Welririx:AttachmentsCtl id="AttachmentsCtl1" runat="server" />
				<Welririx:UCCBindOverride id="uccBindOverride1" runat="server" />
			</Welririx:GroupBox>
			<Welririx:Button id="btnReqInfoHome" runat="server" Text="Home" Visible="false" />
			<Welririx:Button id="btnReqInfoCancel" runat="server" Text="Clear" Rule="DefaultClearRule" />
			<Welririx:Button id="btnReqInfoSubmit" runat="server" Text="Submit" Rule="ProcessServiceRequest" />
			<Welririx:Button id="btnReqInfoNext" runat="server" Text="Next" Rule="ProcessServiceRequest" />
		</form>
	</body>
</html>
