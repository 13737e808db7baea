<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Button id="btnAddLog" runat="server" Text="Add a log entry" Rule="AddInspectionLog" />
<Welririx:Grid id="gdInspectionLog" runat="server" Bind="ServiceRequestLogs" KeyColumn="CustomerLogKey" EditRule="EditInspectionLog" DeleteRule="DeleteInspectionLog">
	<Columns>
		<Welririx:GridColumn ID="gdLogType" Caption="Type" Bind="LogType.Code" />
		<Welririx:GridColumn ID="gdLogBy" Caption="By" Bind="LogBy.EmployeeID" />
		<Welririx:GridColumn ID="gdFromDate" Caption="From" Bind="FromDateTime" />
		<Welririx:GridColumn ID="gdToDate" Caption="To" Bind="ToDateTime" />
		<Welririx:GridColumn ID="gdComments" Caption="Comments" Bind="Comments" />
	</Columns>
</Welririx:Grid>
