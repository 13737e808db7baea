<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.DuplicateServiceRequestCopyProgressOptions" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Copy a Service Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<p>Copy these parts of the request:</p>
			<Welririx:CheckBox id="cbInitiatedInformation" runat="server" Text="Initiated information" />
			<Welririx:CheckBox id="cbAssignmentInformation" runat="server" Text="Assignment information" />
			<Welririx:CheckBox id="cbInspectionInformation" runat="server" Text="Inspection information" />
			<Welririx:CheckBox id="cbResolutionInformation" runat="server" Text="Resolution information" />
			<Welririx:Button id="btnContinue" runat="server" Text="Continue" Rule="ProcessServiceRequestCopyOptions" />
		</form>
	</body>
</html>
