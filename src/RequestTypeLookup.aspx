<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeSearch" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Request Type Popup</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
				<Welririx:DropDownBox id="ddbSearchBy" runat="server">
					<asp:ListItem Value="All">All</asp:ListItem>
					<asp:ListItem Value="Category">Category</asp:ListItem>
					<asp:ListItem Value="Description">Description</asp:ListItem>
					<asp:ListItem Value="Type">Type</asp:ListItem>
				</Welririx:DropDownBox>
				<Welririx:EditBox id="ebSearchContent" runat="server" />
				<Welririx:Button id="button1" runat="server" Text="Search" Rule="OnSearch" />
				<Welririx:EditBox id="snafu" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Request types">
				<Welririx:Tree id="trReqTypes" runat="server" RootId="Root" RootText="Service Request Types" Rule="GetChildNodes" />
			</Welririx:GroupBox>
			<Welririx:Button id="button2" runat="server" Text="Select" Rule="OnSelect" />
			<Welririx:Button id="button3" runat="server" Text="Cancel" Rule="OnCloseChildWin" />
			<Welririx:Button id="button4" runat="server" Text="Help" Visible="false" />
		</form>
	</body>
</html>
