<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ScheduleInspection" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Submit a Service Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbSchedule" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Targets">
				<Welririx:EditBox id="ebSchedule" runat="server" ReadOnly="true" Columns="40" />
				<Welririx:EditBox id="ebInspection" runat="server" ReadOnly="true" Columns="40" />
				<Welririx:EditBox id="ebResolution" runat="server" ReadOnly="true" Columns="40" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Schedule">
				Scheduled start <Welririx:EditBox id="ebScheduleDate" runat="server" LabelText="Scheduled start" Bind="ServiceRequest.ScheduledStartDateTime" />
				Inspector <Welririx:EditBox id="ebSchdInspector" runat="server" Bind="ServiceRequest.Inspector.EmployeeID" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Home" Visible="false" />
			<Welririx:Button id="btnSchedulePrev" runat="server" Text="Previous" Rule="GetPreviousPage" />
			<Welririx:Button id="btnScheduleCancel" runat="server" Text="Clear" Rule="DefaultClearRule" Visible="false" />
			<Welririx:Button id="btnScheduleSubmit" runat="server" Text="Submit" Rule="ProcessServiceRequestStep7" />
		</form>
	</body>
</html>
