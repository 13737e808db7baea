<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Detail Pages</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:Grid id="gdDetailPages" runat="server" KeyColumn="gridDetailKey">
				<Columns>
					<Welririx:GridColumn ID="gridClassName" Caption="Page" />
					<Welririx:GridColumn ID="gridClassDesc" Caption="Description" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="btnSelect" runat="server" Text="Select" Rule="OnSelect" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
