<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.Inspection" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Inspection Results</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="InspectionNavigationBar" runat="server">
				<Welririx:Button id="button1" runat="server" Text="Finish" Rule="OnFinish" />
				<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="CloseView" />
				<Welririx:ActionButton id="btnAction" runat="server" Text="Action" />
			</Welririx:NavigationBar>
			<Welririx:Grid id="gdServiceRequests" runat="server" Bind="SelectedServiceRequests" KeyColumn="ServiceRequestNumber">
				<Columns>
					<Welririx:GridColumn ID="gcNumber" Caption="Request" Bind="ServiceRequestNumber" />
					<Welririx:GridColumn ID="gcType" Caption="Type" Bind="RequestType.RequestType" />
				</Columns>
			</Welririx:Grid>
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Inspection">
				<Welririx:Label id="Label1" runat="server" Text="Started" /> <Welririx:EditBox id="ebStartDate" runat="server" LabelText="Started" Bind="ServiceRequest.StartDateTime" />
				<Welririx:Label id="Label2" runat="server" Text="Completed" /> <Welririx:EditBox id="ebCompDate" runat="server" LabelText="Completed" Bind="ServiceRequest.InspectedDateTime" />
				Inspector <Welririx:EditBox id="ebInspector" runat="server" Bind="ServiceRequest.Inspector.EmployeeID" />
				<Welririx:CheckBox id="cbIsSubmitSRReInsp" runat="server" Text="Send back for re-inspection" Rule="OnToggleSubmitSRReInsp" AutoPostBack="true" />
				responsibility <Welririx:EditBox id="ebResp" runat="server" Bind="ServiceRequest.Responsibility.Code" Enabled="false" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Resolution">
				<Welririx:CheckBox id="cbIsResolveSR" runat="server" Text="Resolve" Rule="OnToggleResolveSR" AutoPostBack="true" />
				Resolution code <Welririx:EditBox id="ebResolutionCode" runat="server" LabelText="Resolution code" Bind="ServiceRequest.Resolution.Code" Enabled="false" />
				Resolved <Welririx:EditBox id="ebResolvedDateTime" runat="server" LabelText="Resolved" Bind="ServiceRequest.ResolvedDateTime" Enabled="false" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox4" runat="server" GroupingText="Due">
				<Welririx:Label id="lbInspection" runat="server" Text="Inspection" /> <Welririx:EditBox id="ebInspection" runat="server" ReadOnly="true" />
				<Welririx:Label id="lbResolution" runat="server" Text="Resolution" /> <Welririx:EditBox id="ebResolution" runat="server" ReadOnly="true" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox3" runat="server" GroupingText="Log">
				<Welririx:Grid id="gdInspectionLog" runat="server" Bind="ServiceRequestLogCollection" KeyColumn="CustomerLogKey" AddRule="AddInspectionLog" EditRule="EditInspectionLog" DeleteRule="DeleteInspectionLog">
					<Columns>
						<Welririx:GridColumn ID="gcLogType" Caption="Type" Bind="LogType.Code" />
						<Welririx:GridColumn ID="gcLogBy" Caption="By" Bind="LogBy.EmployeeID" />
						<Welririx:GridColumn ID="gcFrom" Caption="From" Bind="FromDateTime" />
						<Welririx:GridColumn ID="gcTo" Caption="To" Bind="ToDateTime" />
						<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
					</Columns>
				</Welririx:Grid>
				<Welririx:UserControlContainer id="uccAddInspectionLog" runat="server" Moniker="Welririx.CRM.InspectionLogApplet" Bind="ServiceRequest.ServiceRequestNumber" OnAddLog="LoadInspectionLogGrid" SaveLogToDB="true" />
				<Welririx:AttachmentsCtl id="acInspectionAttachments" runat="server" />
			</Welririx:GroupBox>
			<Welririx:UserControlContainer id="uccCostsGrid" runat="server" Moniker="Welririx.CRM.CRMCostsApplet" />
			<Welririx:TabPane id="tpResourceUsage" runat="server">
				<Welririx:TabPage id="tabPage1" runat="server" Caption="Labour" Method="LoadLaborUsage" />
				<Welririx:TabPage id="tabPage2" runat="server" Caption="Plant equipment" Method="LoadPlantEquipmentUsage" />
				<Welririx:TabPage id="tabPage3" runat="server" Caption="Fleet equipment" Method="LoadFleetEquipmentUsage" />
				<Welririx:TabPage id="tabPage4" runat="server" Caption="Vehicles" Method="LoadVehicleUsage" />
			</Welririx:TabPane>
		</form>
	</body>
</html>
