<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.AssociatedCases" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Cases of the Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server">
				<Welririx:Button id="button1" runat="server" Text="Add a case" Rule="AddAssociatedCase" />
				<Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseModalView" />
			</Welririx:NavigationBar>
			<Welririx:Grid id="gdCases" runat="server" KeyColumn="APCASEKEY" DeleteRule="RemoveAssociatedCase">
				<Columns>
					<Welririx:GridColumn ID="APCASEKEY" Caption="Case" />
				</Columns>
			</Welririx:Grid>
		</form>
	</body>
</html>
