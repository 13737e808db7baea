<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseLookup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:NavigationBar id="NavigationBar1" runat="server">
	<Welririx:Button id="btnSearch" runat="server" Text="Search" Rule="PerformSearch" PredefinedType="Search" />
</Welririx:NavigationBar>
<Welririx:SearchGridLayout id="SearchGridLayout1" runat="server">
	<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Search">
		Type <Welririx:EditBox id="ebType" runat="server" /> <Welririx:Button id="btnType" runat="server" Text="..." Rule="OnOpenTypePopup" />
		Category <Welririx:EditBox id="ebGroup" runat="server" Search="KnowledgeBase.Category.CategoryName" />
		Keywords <Welririx:EditBox id="ebKeywords" runat="server" />
		<Welririx:DropDownBox id="ddbOptions" runat="server">
			<asp:ListItem Value="ALL">The phrase</asp:ListItem>
			<asp:ListItem Value="AND">All the words</asp:ListItem>
			<asp:ListItem Value="OR">Any of the words</asp:ListItem>
		</Welririx:DropDownBox>
	</Welririx:GroupBox>
	<Welririx:Grid id="gdKnowledgeBase" runat="server" Prefix="CRM" UseBindForId="true" KeyColumn="KnowledgeBase.KnowledgeBaseKey">
		<Columns>
			<Welririx:GridColumn ID="gcDescription" Caption="Description" Bind="KnowledgeBase.Description" />
			<Welririx:GridColumn ID="gcTypeText" Caption="Type" />
			<Welririx:GridColumn ID="gcType" Bind="KnowledgeBase.Type" Visible="false" />
			<Welririx:GridColumn ID="gcCategory" Caption="Category" Bind="KnowledgeBase.Category.CategoryName" />
		</Columns>
	</Welririx:Grid>
</Welririx:SearchGridLayout>
