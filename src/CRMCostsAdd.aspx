<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMCostsAdd" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Add Costs</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server">
				<Welririx:Button id="AddButton" runat="server" Text="Add" Rule="RuleAddResource" />
				<Welririx:Button id="AddAllButton" runat="server" Text="Add all" Rule="RuleAddAll" Visible="false" />
				<Welririx:Button id="btnClear" runat="server" Text="Clear" Rule="OnClear" />
				<Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseView" />
			</Welririx:NavigationBar>
			<Welririx:GroupBox id="gbSelection" runat="server" GroupingText="Kind of cost">
				<Welririx:DropDownBox id="DropDownBoxCostType" runat="server" Rule="RuleDropdownSelect" AutoPostBack="true" />
				<Welririx:Tree id="treeActivities" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:UserControlContainer id="UserControlContainer1" runat="server" />
		</form>
	</body>
</html>
