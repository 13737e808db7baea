<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.ContainedPage" %>
<html>
	<head runat="server"><title>Customer Relationship Management</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:PlaceHolder id="holder" runat="server" />
			<p><a href="Default.aspx">Back to the start page</a></p>
		</form>
	</body>
</html>
