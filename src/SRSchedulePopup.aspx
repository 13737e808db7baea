<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRSchedulePopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Schedule Date Range</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupArea id="GroupArea1" runat="server">
				<Welririx:Label id="lblMsg" runat="server" />
				From <Welririx:EditBox id="btnScheduleStart" runat="server" LabelText="From" Bind="ServiceRequest.ScheduledStartDateTime" />
				To <Welririx:EditBox id="btnScheduleEnd" runat="server" LabelText="To" Bind="ServiceRequest.ScheduledDueDateTime" />
			</Welririx:GroupArea>
			<Welririx:Button id="btnUpdate" runat="server" Text="Update" Rule="UpdateSRSchedule" />
			<Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseSRSchedule" />
		</form>
	</body>
</html>
