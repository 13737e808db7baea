<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Type Detail Pages</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:Grid id="DetailTypeGrid" runat="server" UseBindForId="true">
				<Columns>
					<Welririx:GridColumn ID="gcRequestDescription" Caption="Request type" Bind="ServiceRequestType.RequestDescription" />
					<Welririx:GridColumn ID="gcDetailPage" Caption="Detail page" Bind="ServiceRequestType.DetailPage" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
