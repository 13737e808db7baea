<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SelectPropertyAddress" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Select Property Address</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				<Welririx:Label id="Label1" runat="server" Text="The Property has several addresses: tick one." />
				<Welririx:Grid id="gdPropertyAddress" runat="server" KeyColumn="AddressKey">
					<Columns>
						<Welririx:GridColumn ID="Address" Caption="Address" />
					</Columns>
				</Welririx:Grid>
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Continue" Rule="OnSelectPropertyAddressContinue" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="ClosePopupNoAction" />
		</form>
	</body>
</html>
