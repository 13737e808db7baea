<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CustomerCallPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Customer Call</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Call">
				<Welririx:UserControlContainer id="uccContact" runat="server" Moniker="Welririx.Resources.ContactControlApplet" />
				Taken by <Welririx:EditBox id="ebCallTakenBy" runat="server" Bind="CustomerCall.TakenBy.EmployeeID" />
				Duration <Welririx:EditBox id="ebCallDuration" runat="server" />
				Comments <Welririx:HTMLComments id="htmComments" runat="server" Rows="3" Bind="CustomerCall.Comments" />
				<Welririx:CheckBox id="cbSetAsPrimaryCaller" runat="server" Text="Primary caller" Bind="CustomerCall.IsPrimaryCaller" />
			</Welririx:GroupBox>
			<Welririx:Button id="btnSave" runat="server" Text="Save" Rule="SaveCustomerCall" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
