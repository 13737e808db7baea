<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SelectParcelAddressInfoviewer" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Select Parcel Address</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				<Welririx:Label id="Label1" runat="server" Text="The parcel has several addresses: tick one." />
				<Welririx:Grid id="gdParcelAddress" runat="server" KeyColumn="AddressKey">
					<Columns>
						<Welririx:GridColumn ID="Address" Caption="Address" />
					</Columns>
				</Welririx:Grid>
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Continue" Rule="OnSelectParcelAddressContinue" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Rule="ClosePopupNoAction" />
		</form>
	</body>
</html>
