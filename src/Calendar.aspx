<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.StandIns.CalendarPage" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Calendar</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbCalendar" runat="server" />
			From <Welririx:EditBox id="ebFrom" runat="server" /> to <Welririx:EditBox id="ebTo" runat="server" />
			Employees <Welririx:EditBox id="ebEmployees" runat="server" />
			<Welririx:CheckBox id="cbShowCompleted" runat="server" Text="Show completed" />
			<Welririx:CheckBox id="cbShowUnassigned" runat="server" Text="Show unassigned" />
			<Welririx:Button id="btnShow" runat="server" Text="Show" />
			<asp:Literal id="litItems" runat="server" />
		</form>
	</body>
</html>
