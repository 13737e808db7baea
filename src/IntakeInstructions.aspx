<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.IntakeInstructions" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Standard Operating Procedures</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server"><Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseModalView" /></Welririx:NavigationBar>
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Intake Instructions">
				<Welririx:HTMLComments id="HTMLComments1" runat="server" ReadOnly="true" Bind="ServiceRequest.RequestType.IntakeInstructions" />
			</Welririx:GroupBox>
		</form>
	</body>
</html>
