<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestStatusPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Status</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				<Welririx:Grid id="gRequestStatus" runat="server" Bind="RequestStatuses" KeyColumn="ServiceRequestOptionsKey" EditRule="OnUpdateStatus">
					<Columns>
						<Welririx:GridColumn ID="gcName" Caption="Status" Bind="OptionsName" />
						<Welririx:GridColumn ID="gcAssigned" Caption="Assigned" Bind="Assigned" />
						<Welririx:GridColumn ID="gcScheduled" Caption="Scheduled" Bind="Scheduled" />
						<Welririx:GridColumn ID="gcResolved" Caption="Resolved" Bind="Resolved" />
					</Columns>
				</Welririx:Grid>
				<Welririx:Tree id="Tree1" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Select" Rule="SelectRecord" />
			<Welririx:Button id="button2" runat="server" Text="New status" Rule="OnAddNewStatus" />
			<Welririx:Button id="btnClear" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
