<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypes" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Types</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
				<Welririx:EditBox id="ebSearchContent" runat="server" />
				<Welririx:Button id="button1" runat="server" Text="Search" Rule="OnSearch" />
				<Welririx:Button id="button2" runat="server" Text="Global parameters" Rule="OnEditGlobalSetting" />
				<Welririx:EditBox id="snafu" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:Tree id="trReqTypes" runat="server" RootId="Root" RootText="Service Request Types" Rule="GetChildNodes" />
		</form>
	</body>
</html>
