<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.DetailPanePage" %>
<html>
	<head runat="server"><title>Details</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:PlaceHolder id="detail" runat="server" />
		</form>
	</body>
</html>
