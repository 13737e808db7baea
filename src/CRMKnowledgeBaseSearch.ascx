<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMKnowledgeBaseSearch" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" PredefinedType="Search" />
<Welririx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
		Keywords <Welririx:EditBox id="ebKeywords" runat="server" />
		<Welririx:DropDownBox id="ddbOptions" runat="server">
			<asp:ListItem Value="ExactMatch">Exact match</asp:ListItem>
			<asp:ListItem Value="AnyMatch">Any of the words</asp:ListItem>
			<asp:ListItem Value="NotContain">None of the words</asp:ListItem>
		</Welririx:DropDownBox>
		Category <Welririx:EditBox id="ebGroup" runat="server" Search="KnowledgeBase.Category.CategoryName" />
		Type <Welririx:DropDownBox id="cboType" runat="server" Search="KnowledgeBase.Type">
			<asp:ListItem Value=""></asp:ListItem>
			<asp:ListItem Value="1">Document</asp:ListItem>
			<asp:ListItem Value="2">HTML</asp:ListItem>
			<asp:ListItem Value="3">Image</asp:ListItem>
			<asp:ListItem Value="4">Text</asp:ListItem>
		</Welririx:DropDownBox>
	</Welririx:GroupBox>
	<Welririx:Grid id="gdKnowledgeBase" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="KnowledgeBase.KnowledgeBaseKey">
		<Columns>
			<Welririx:GridColumn ID="gcDescription" Caption="Description" Bind="KnowledgeBase.Description" />
			<Welririx:GridColumn ID="gcCategory" Caption="Category" Bind="KnowledgeBase.Category.CategoryName" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
