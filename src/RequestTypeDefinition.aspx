<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Request Type</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="gbRequestType" runat="server" GroupingText="Request type">
				Code <Welririx:EditBox id="ebRequestType" runat="server" LabelText="Code" Bind="ServiceRequestType.RequestType" Required="true" />
				Description <Welririx:EditBox id="ebRequestDescription" runat="server" LabelText="Description" Bind="ServiceRequestType.RequestDescription" Required="true" Columns="50" />
				Category <Welririx:EditBox id="ebCategory" runat="server" Bind="ServiceRequestType.Category.CategoryName" ReadOnly="true" />
			</Welririx:GroupBox>
			<Welririx:TabPane id="tpRequestTypeDefinition" runat="server">
				<Welririx:TabPage id="tabPage1" runat="server" Caption="Associated" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapAssociated" />
				<Welririx:TabPage id="tabPage2" runat="server" Caption="Outputs" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapOutputs" />
				<Welririx:TabPage id="tabPage3" runat="server" Caption="Detail pages" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapDetails" />
				<Welririx:TabPage id="tabPage4" runat="server" Caption="E-mail" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapEmail" />
				<Welririx:TabPage id="tabPage5" runat="server" Caption="SOP" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapSOP" />
				<Welririx:TabPage id="tabPage6" runat="server" Caption="Impacts and severities" Moniker="Welririx.CRM.RequestTypeApplet" Method="SwapImpactsSeverities" />
			</Welririx:TabPane>
			<Welririx:Button id="btnDetailPage" runat="server" Text="Detail page..." Rule="OnPage" />
			<Welririx:Button id="btnOK" runat="server" Text="OK" Rule="OnSaveRequestType" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CancelPopupWindow" Close="true" />
		</form>
	</body>
</html>
