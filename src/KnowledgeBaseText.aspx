<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseText" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Knowledge Base</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:HTMLComments id="spbKBText" runat="server" ReadOnly="true" />
			<Welririx:Button id="button1" runat="server" Text="Close" Close="true" />
		</form>
	</body>
</html>
