<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.InspectionLogInline" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbAddInspectionLog" runat="server" GroupingText="Add a log entry">
	Log type <Welririx:EditBox id="ebLogType" runat="server" LabelText="Log type" Bind="ServiceRequestLog.LogType.Code" Rule="OnChangeCreateLogMode" AutoPostBack="true" />
	By <Welririx:EditBox id="ebLogBy" runat="server" Bind="ServiceRequestLog.LogBy.EmployeeID" />
	From <Welririx:EditBox id="ebLogStartDate" runat="server" LabelText="From" Bind="ServiceRequestLog.FromDateTime" />
	to <Welririx:EditBox id="ebLogToDate" runat="server" LabelText="To" Bind="ServiceRequestLog.ToDateTime" />
	<Welririx:Label id="lbComments" runat="server" Text="Comments" />
	<Welririx:HTMLComments id="hcLogComments" runat="server" Rows="3" Bind="ServiceRequestLog.Comments" />
	<Welririx:Button id="btnAddAnotherLog" runat="server" Text="Add the entry" Rule="OnAddAnotherLog" />
</Welririx:GroupBox>
<Welririx:Grid id="gdInspectionLog" runat="server" Visible="false">
	<Columns>
		<Welririx:GridColumn ID="gdCustLogKey" Caption="Log" />
		<Welririx:GridColumn ID="gdLogType" Caption="Type" />
		<Welririx:GridColumn ID="gdLogBy" Caption="By" />
		<Welririx:GridColumn ID="gdFromDate" Caption="From" />
		<Welririx:GridColumn ID="gdToDate" Caption="To" />
		<Welririx:GridColumn ID="gdComments" Caption="Comments" />
	</Columns>
</Welririx:Grid>
