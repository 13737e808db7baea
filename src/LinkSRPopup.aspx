<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.LinkSRPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Link To Parent Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Parent request <Welririx:EditBox id="ebLinkTo" runat="server" />
				<Welririx:Button id="button3" runat="server" Text="..." Rule="OpenServiceRequestLookupLite" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Link" Rule="OnLinkSR" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="ClosePopupNoAction" />
		</form>
	</body>
</html>
