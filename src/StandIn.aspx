<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.StandIns.StandInPage" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Stand-in</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<p><Welririx:Label id="lblPrompt" runat="server" /></p>
			<Welririx:EditBox id="ebValue" runat="server" />
			<Welririx:Grid id="gdRows" runat="server" KeyColumn="Key">
				<Columns>
					<Welririx:GridColumn ID="Key" Caption="Key" />
					<Welririx:GridColumn ID="Text" Caption="Text" />
				</Columns>
			</Welririx:Grid>
			<Welririx:Button id="btnOK" runat="server" Text="OK" Rule="OnOK" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="OnCancel" />
		</form>
	</body>
</html>
