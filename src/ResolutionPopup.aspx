<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ResolutionPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Resolution Code</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Resolution code <Welririx:EditBox id="EditBox1" runat="server" Bind="ServiceRequest.Resolution.Code" />
			</Welririx:GroupBox>
			<Welririx:Button id="btnOK" runat="server" Text="OK" Rule="OnResolutionPopupOk" />
		</form>
	</body>
</html>
