<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseSetup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Knowledge Base Setup</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Knowledge base entry">
				Category <Welririx:EditBox id="ebKBGroup" runat="server" Bind="KnowledgeBase.Category.CategoryName" Enabled="false" />
				Description <Welririx:EditBox id="ebKBDesc" runat="server" LabelText="Description" Bind="KnowledgeBase.Description" Required="true" />
				Type <Welririx:DropDownBox id="ddbKBType" runat="server" Bind="KnowledgeBase.Type" Rule="OnTypeChange" AutoPostBack="true">
					<asp:ListItem Value="Document">Document</asp:ListItem>
					<asp:ListItem Value="Html">HTML</asp:ListItem>
					<asp:ListItem Value="Image">Image</asp:ListItem>
					<asp:ListItem Value="Text">Text</asp:ListItem>
				</Welririx:DropDownBox>
				<div>
					Location <Welririx:EditBox id="ebLocation" runat="server" Bind="KnowledgeBase.AttachedData" Rule="OnValidateLocation" AutoPostBack="true" />
					<Welririx:Button id="btnOpenURL" runat="server" Text="Open URL" Rule="OnOpenLocation" />
					<Welririx:Button id="btnOpenFile" runat="server" Text="Open file" Rule="OnOpenLocation" />
					<Welririx:Button id="btnSelectFile" runat="server" Text="Select file" Visible="false" />
				</div>
				<Welririx:HTMLComments id="htmText" runat="server" Bind="KnowledgeBase.Text" />
				<div>
					Viewed <Welririx:EditBox id="EditBox3" runat="server" LabelText="Viewed" Bind="KnowledgeBase.ViewCount" Enabled="false" /> times,
					last on <Welririx:EditBox id="ebLastViewed" runat="server" LabelText="Viewed last on" Bind="KnowledgeBase.LastViewed" Enabled="false" />
				</div>
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Save" Rule="OnSaveKnowledgeBase" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
