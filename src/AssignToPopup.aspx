<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.AssignToPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Assign Inspector</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Inspector <Welririx:EditBox id="ebAssignTo" runat="server" />
				Schedule on <Welririx:EditBox id="ebScheduleOn" runat="server" LabelText="Schedule on" DataType="Date" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Assign" Rule="OnAssignTo" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="ClosePopupNoAction" />
			<Welririx:Button id="button3" runat="server" Text="Help" PredefinedType="Help" />
		</form>
	</body>
</html>
