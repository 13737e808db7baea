<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.InspectionLog" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Inspection Log</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server">
				<Welririx:Button id="button1" runat="server" Text="Save" Rule="UpdateInspectionLog" />
				<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="CloseLogWindow" />
			</Welririx:NavigationBar>
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Log type <Welririx:EditBox id="ebLogType" runat="server" LabelText="Log type" Bind="ServiceRequestLog.LogType.Code" Required="true" />
				<Welririx:Button id="button3" runat="server" Text="..." Rule="OnGenericPopupSelected" />
				By <Welririx:EditBox id="ebLogBy" runat="server" Bind="ServiceRequestLog.LogBy.EmployeeID" />
				From <Welririx:EditBox id="ebLogStartDate" runat="server" LabelText="From" Bind="ServiceRequestLog.FromDateTime" />
				to <Welririx:EditBox id="ebLogToDate" runat="server" LabelText="To" Bind="ServiceRequestLog.ToDateTime" />
				<Welririx:Label id="lbComments" runat="server" Text="Comments" />
				<Welririx:HTMLComments id="HTMLComments1" runat="server" Rows="4" Bind="ServiceRequestLog.Comments" />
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
		</form>
	</body>
</html>
