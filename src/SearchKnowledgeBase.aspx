<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SearchKnowledgeBase" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>The Knowledge Base Lookup</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
				Keywords <Welririx:EditBox id="ebKeywords" runat="server" />
				<Welririx:DropDownBox id="ddbOptions" runat="server">
					<asp:ListItem Value="ALL">The phrase</asp:ListItem>
					<asp:ListItem Value="AND">All the words</asp:ListItem>
					<asp:ListItem Value="OR">Any of the words</asp:ListItem>
				</Welririx:DropDownBox>
				<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="OnSearchKB" />
			</Welririx:GroupBox>
			<Welririx:Grid id="gdKnowledgeBase" runat="server" KeyColumn="KBKEY">
				<Columns>
					<Welririx:GridColumn ID="gcDescription" Caption="Description" Bind="KBDESC" />
					<Welririx:GridColumn ID="gcCategory" Caption="Category" Bind="CATEGORY" />
					<Welririx:GridColumn ID="gcViews" Caption="Views" Bind="VIEWCOUNT" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="btnSelect" runat="server" Text="Open" Rule="OnKBSelection" />
		</form>
	</body>
</html>
