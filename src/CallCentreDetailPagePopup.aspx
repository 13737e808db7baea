<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Detail Page</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			Class name <Welririx:EditBox id="ebClassName" runat="server" />
			<Welririx:Button id="btnSelect" runat="server" Text="OK" Rule="OnSelect" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
