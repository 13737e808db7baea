<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Type Details</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:RadioButtonArray id="rbaCreateDetailPageOption" runat="server">
				<asp:ListItem Value="1">Create a new detail page</asp:ListItem>
				<asp:ListItem Value="2">Edit the detail page</asp:ListItem>
				<asp:ListItem Value="3">Use an existing detail page</asp:ListItem>
				<asp:ListItem Value="4">Remove the detail page</asp:ListItem>
			</Welririx:RadioButtonArray>
			<Welririx:Button id="btnNext" runat="server" Text="Next" Rule="OnNext" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
