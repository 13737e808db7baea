<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SchedulePopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Schedule On</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Schedule on <Welririx:EditBox id="ebScheduleOn" runat="server" LabelText="Schedule on" DataType="Date" />
			</Welririx:GroupBox>
			<Welririx:Button id="btnOK" runat="server" Text="OK" Rule="OnSchedule" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="ClosePopupNoAction" />
		</form>
	</body>
</html>
