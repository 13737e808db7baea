<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.DuplicateRequests" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Duplicate Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbDupReq" runat="server" />
			<asp:Label id="Label1" runat="server" Text="Requests at this location may be the same as this one. Tick one to add this call to it, or create a new request." />
			<Welririx:Grid id="gdDuplication" runat="server" KeyColumn="ServReqNo">
				<Columns>
					<Welririx:GridColumn ID="ServReqNo" Caption="Number" />
					<Welririx:GridColumn ID="RequestType" Caption="Type" />
					<Welririx:GridColumn ID="RequestDate" Caption="Date" />
					<Welririx:GridColumn ID="Priority" Caption="Priority" />
					<Welririx:GridColumn ID="Resp" Caption="Responsibility" />
					<Welririx:GridColumn ID="Address" Caption="Address" />
				</Columns>
			</Welririx:Grid>
			<Welririx:RadioButton id="rbCreateReq" runat="server" Visible="false" />
			<Welririx:RadioButton id="rbAddCall" runat="server" Visible="false" />
			<Welririx:MapDrawer id="idDupRequests" runat="server" Visible="false" />
			<Welririx:Button id="btnDupReqPrev" runat="server" Text="Previous" Rule="GetPreviousPage" />
			<Welririx:Button id="button1" runat="server" Text="Add this call to the ticked request" Rule="OnAddANewCall" />
			<Welririx:Button id="button2" runat="server" Text="Create a new request" Rule="ProcessServiceRequestStep3" />
		</form>
	</body>
</html>
