<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRInfoViewer" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request InfoViewer</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server">
				<Welririx:Button id="btnPrevious" runat="server" Text="Previous" Rule="InfoPrevious" />
				<Welririx:Button id="btnNext" runat="server" Text="Next" Rule="InfoNext" />
				<Welririx:Button id="btnEdit" runat="server" Text="Edit" Rule="InfoEditButtonClicked" />
				<Welririx:Button id="btnSave" runat="server" Text="Save" Rule="ProcessServiceRequest" />
				<Welririx:Button id="btnResolve" runat="server" Text="Resolve" Rule="CallResolveRequestApplet" />
				<Welririx:Button id="btnInformation" runat="server" Text="Intake instructions" Rule="OpenIntakeInstructions" />
				<Welririx:ActionButton id="btnAction" runat="server" Text="Action">
					<ContextMenu>
						<Welririx:MenuCommand CommandId="ActionCmdAddNewWO" />
						<Welririx:MenuCommand CommandId="ActionCmdAddNewCase" />
						<Welririx:MenuCommand CommandId="ActionCmdAddNewAssetInsp" />
						<Welririx:MenuCommand CommandId="ActionCmdAddNewOneOffCharge" />
						<Welririx:MenuCommand CommandId="ActionCmdAddNewIncident" />
						<Welririx:MenuCommand CommandId="ActionCmdDuplicateServiceRequest" Text="Duplicate the request" Rule="OnDuplicateServiceRequest" />
					</ContextMenu>
				</Welririx:ActionButton>
				<Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseInfoViewer" />
			</Welririx:NavigationBar>
			<Welririx:GroupBox id="gbMain" runat="server" GroupingText="Service request">
				Number <Welririx:EditBox id="ebServiceRequest" runat="server" LabelText="Number" Bind="ServiceRequest.ServiceRequestNumber" ReadOnly="true" />
				Date <Welririx:EditBox id="ebRequestDate" runat="server" LabelText="Date" Bind="ServiceRequest.InitiatedDateTime" ReadOnly="true" />
				Type <Welririx:EditBox id="ebRequestType" runat="server" Bind="ServiceRequest.RequestType.RequestType" Rule="OnRequestTypeChange" AutoPostBack="true" />
				<Welririx:Button id="Button1" runat="server" Text="..." Rule="OpenReqTypeLookupWin" />
				<Welririx:EditBox id="ebRequestTypeDescription" runat="server" Bind="ServiceRequest.RequestType.RequestDescription" ReadOnly="true" />
				<Welririx:Label id="lblMobileInfo" runat="server" />
			</Welririx:GroupBox>
			<Welririx:TabPane id="tpSRInfoViewer" runat="server">
				<Welririx:TabPage id="tabPage1" runat="server" Caption="Information" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Information" />
				<Welririx:TabPage id="tabPage2" runat="server" Caption="Primary call" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_PrimaryCall" />
				<Welririx:TabPage id="tabPage3" runat="server" Caption="Inspection" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Inspection" />
				<Welririx:TabPage id="tabPage4" runat="server" Caption="Costs" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="FillCostSummaryTab" />
				<Welririx:TabPage id="tabPage5" runat="server" Caption="Log" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Log" />
				<Welririx:TabPage id="tabPage6" runat="server" Caption="Attachments" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Attachments" />
				<Welririx:TabPage id="tabPage7" runat="server" Caption="Related" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_AssociatedCases" />
				<Welririx:TabPage id="tabPage8" runat="server" Caption="Questionnaire" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_SubmittalQuestionnaire" />
				<Welririx:TabPage id="tabPage9" runat="server" Caption="Schedules" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Schedules" />
				<Welririx:TabPage id="tpUsage" runat="server" Caption="Usage" Moniker="Welririx.CRM.SRInfoViewerChildApplet" Method="SwapTab_Usage" />
			</Welririx:TabPane>
		</form>
	</body>
</html>
