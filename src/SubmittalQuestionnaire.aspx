<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SubmittalQuestionnaire" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Questionnaire</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbCustomerInfo" runat="server" />
			<Welririx:Button id="button1" runat="server" Text="Previous" Rule="GetPreviousPage" />
			<Welririx:Button id="button2" runat="server" Text="Next" Rule="ProcessServiceRequestStep4" />
			<Welririx:Button id="button3" runat="server" Text="Clear" Visible="false" />
			<Welririx:Button id="button4" runat="server" Text="Home" Visible="false" />
		</form>
	</body>
</html>
