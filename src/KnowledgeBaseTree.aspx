<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseTree" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Build Knowledge Base</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
				<Welririx:DropDownBox id="ddbSearchBy" runat="server">
					<asp:ListItem Value="All">All</asp:ListItem>
					<asp:ListItem Value="Category">Category</asp:ListItem>
					<asp:ListItem Value="Description">Description</asp:ListItem>
				</Welririx:DropDownBox>
				<Welririx:EditBox id="ebSearchContent" runat="server" />
				<Welririx:Button id="button1" runat="server" Text="Search" Rule="OnSearch" />
				<Welririx:Button id="button2" runat="server" Visible="false" />
				<Welririx:Button id="button3" runat="server" Visible="false" />
				<Welririx:EditBox id="snafu" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:Tree id="trKBGroups" runat="server" RootId="Root" RootText="Knowledge Base" Rule="GetChildNodes">
				<RootMenu>
					<Welririx:MenuCommand Text="Create Category" Rule="OnAddCategory" />
					<Welririx:MenuCommand Text="Create Knowledge Base Entry" Rule="OnCreateNewKB" />
				</RootMenu>
			</Welririx:Tree>
		</form>
	</body>
</html>
