<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.AutoResConfirmationInfoViewer" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Auto Resolution Confirmation</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				<Welririx:Label id="Label1" runat="server" Text="Resolve this request now?" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Yes" Rule="OnAutoResolveConfirmYes" />
			<Welririx:Button id="button2" runat="server" Text="No" Rule="OnAutoResolveConfirmNo" />
		</form>
	</body>
</html>
