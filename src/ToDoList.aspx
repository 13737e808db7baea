<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.StandIns.ToDoListPage" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Work list</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbToDoList" runat="server" />
			<asp:PlaceHolder id="phCommands" runat="server" />
			<Welririx:Grid id="gdToDoList" runat="server" />
		</form>
	</body>
</html>
