<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.PostSubmitSR" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Submit a Service Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Service request">
				<Welririx:Label id="Label1" runat="server" Text="Service request" />
				<Welririx:Label id="lbServiceRequestNumber" runat="server" InfoViewer="Welririx.CRM.SRInfoViewerChildApplet" InfoViewerEnabled="true" Rule="OpenInfoViewer" />
				<Welririx:Label id="lbStatusMessage" runat="server" />
				<Welririx:SubProcessBox id="SummarySubProcessBox" runat="server" />
			</Welririx:GroupBox>
			<Welririx:Button id="btnNewBlank" runat="server" Text="New request" Rule="RestartProcessBlankServiceRequest" />
			<Welririx:Button id="btnNewCaller" runat="server" Text="New request, same caller" Rule="RestartProcessCaller" />
			<Welririx:Button id="btnNewCallerAddress" runat="server" Text="New request, same caller and address" Rule="RestartProcessCallerAndAddress" />
			<Welririx:Button id="btnNewSame" runat="server" Text="New request, same information" Rule="RestartProcessWithSameInformation" />
			<Welririx:Button id="btnAction" runat="server" Text="Schedule the inspection" Rule="OpenScheduleInspectionWindow" />
			<Welririx:Button id="btnCase" runat="server" Text="Open a case" Rule="OpenNewCase" />
		</form>
	</body>
</html>
