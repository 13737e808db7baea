<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ResolveRequest" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Resolve</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbResolveRequest" runat="server">
				<Welririx:Button id="button1" runat="server" Text="Resolve" Rule="UpdateServiceRequest" />
				<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="CloseView" />
				<Welririx:ActionButton id="btnAction" runat="server" Text="Action" />
			</Welririx:NavigationBar>
			<Welririx:Grid id="gdServiceRequests" runat="server" Bind="SelectedServiceRequests" KeyColumn="ServiceRequestNumber">
				<Columns>
					<Welririx:GridColumn ID="gcNumber" Caption="Request" Bind="ServiceRequestNumber" />
					<Welririx:GridColumn ID="gcType" Caption="Type" Bind="RequestType.RequestType" />
				</Columns>
			</Welririx:Grid>
			<Welririx:GroupBox id="gbResolveRequest" runat="server" GroupingText="Resolution">
				Resolved <Welririx:EditBox id="ebResolvedDateTime" runat="server" LabelText="Resolved" Bind="ServiceRequest.ResolvedDateTime" />
				Resolution code <Welririx:EditBox id="ebResolution" runat="server" LabelText="Resolution code" Bind="ServiceRequest.Resolution.Code" Required="true" />
			</Welririx:GroupBox>
			<Welririx:Grid id="gdInspectionLog" runat="server" Bind="ServiceRequestLogCollection" KeyColumn="CustomerLogKey" EditRule="EditInspectionLog">
				<Columns>
					<Welririx:GridColumn ID="gcLogType" Caption="Type" Bind="LogType.Code" />
					<Welririx:GridColumn ID="gcLogBy" Caption="By" Bind="LogBy.EmployeeID" />
					<Welririx:GridColumn ID="gcFrom" Caption="From" Bind="FromDateTime" />
					<Welririx:GridColumn ID="gcTo" Caption="To" Bind="ToDateTime" />
					<Welririx:GridColumn ID="gcComments" Caption="Comments" Bind="Comments" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="button3" runat="server" Text="Add a log entry" Rule="AddInspectionLog" />
			<Welririx:Button id="button4" runat="server" Text="Delete the marked entries" Rule="DeleteInspectionLog" />
			<Welririx:UserControlContainer id="uccAddInspectionLog" runat="server" Moniker="Welririx.CRM.InspectionLogApplet" Bind="ServiceRequest.ServiceRequestNumber" OnAddLog="LoadInspectionLogGrid" SaveLogToDB="true" />
		</form>
	</body>
</html>
