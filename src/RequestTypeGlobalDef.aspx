<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeGlobalDef" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Request Type Global Parameters</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:Label id="lblDuplicateSearch" runat="server" Text="Duplicate search" />
			<div>
				<Welririx:CheckBox id="cbSearchDuplicateRequest" runat="server" Text="Search for duplicate requests" Rule="OnSelectCheckDuplicateRequest" AutoPostBack="true" />
				<Welririx:CheckBox id="cbSameRequestType" runat="server" Text="Same request type" />
				<Welririx:CheckBox id="cbLocalSearch" runat="server" Text="Local search only" />
				Radius <Welririx:EditBox id="ebSearchRadius" runat="server" LabelText="Radius" DataType="Number" />
				Created in the last (min) <Welririx:EditBox id="ebCreatedInLastXMin" runat="server" LabelText="Created in the last (min)" DataType="Number" />
			</div>
			<Welririx:Label id="lblEmailNotification" runat="server" Text="Notification" />
			<div>
				<Welririx:CheckBox id="cbNotifyCustomer" runat="server" Text="Notify the customer of the request's progress" />
				Correspondence setup <Welririx:EditBox id="ebGlobalCorrespondenceSetup" runat="server" />
				<Welririx:Button id="btnCorrespondence" runat="server" Text="..." Rule="OnGlobalCorrespondenceProcessSetupPopup" />
			</div>
			<Welririx:Label id="lblGlobalDetailPages" runat="server" Text="Global detail pages" />
			<Welririx:Grid id="detailListGridGlobal" runat="server" KeyColumn="gridDetailKey" DeleteRule="OnDeleteGlobalDetailPage" EditRule="OnUpdateGlobalDetailPage">
				<Columns>
					<Welririx:GridColumn ID="gridClassName" Caption="Page" />
					<Welririx:GridColumn ID="gridClassDesc" Caption="Description" />
					<Welririx:GridColumn ID="gridEffDate" Caption="Effective" />
					<Welririx:GridColumn ID="gridExpDate" Caption="Expires" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="btnAddDetailPage" runat="server" Text="Add detail page" Rule="OnAddGlobalDetailPage" />
			<Welririx:Button id="btnSave" runat="server" Text="Save" Rule="OnSaveGlobalSetting" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="SaveGlobalSetting" Close="true" />
		</form>
	</body>
</html>
