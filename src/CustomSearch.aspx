<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.Search.CustomSearch" %>
<html>
	<head runat="server"><title>Search</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<asp:PlaceHolder id="searchControl" runat="server" />
		</form>
	</body>
</html>
