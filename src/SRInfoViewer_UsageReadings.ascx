<%@ Control Language="c#" AutoEventWireup="false" CodeBehind="SRInfoViewer_CostsGrid.ascx.cs" Inherits="Welririx.CRM.SRInfoViewer_UsageReadings" TargetSchema="http://schemas.microsoft.com/intellisense/ie5" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<HTML>
	<HEAD>
		<title>SRInfoViewer_UsageReadings</title>
		<meta http-equiv="Expires" content="-1">
		<meta name="ProgId" content="VisualStudio.HTML">
		<meta name="Originator" content="Microsoft Visual Studio 7.0">
	</HEAD>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:UserControlContainer id="uccUsageReadingsGrid" runat="server"></Welririx:UserControlContainer>
		</form>
	</body>
</HTML>
