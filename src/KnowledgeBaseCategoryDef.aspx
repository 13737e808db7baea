<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseCategoryDef" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Knowledge Base Category</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Category">
				Name <Welririx:EditBox id="ebCatName" runat="server" LabelText="Name" Bind="KnowledgeBaseCategory.CategoryName" Required="true" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="OK" Rule="OnSaveCategory" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="CancelPopupWindow" Close="true" />
			<Welririx:Button id="button3" runat="server" Text="Help" Visible="false" />
		</form>
	</body>
</html>
