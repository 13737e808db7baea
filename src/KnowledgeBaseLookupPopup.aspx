<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.KnowledgeBaseLookupPopup" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Knowledge Base Type</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Type">
				<Welririx:Grid id="gdType" runat="server">
					<Columns>
						<Welririx:GridColumn ID="gcType" Caption="Type" />
					</Columns>
				</Welririx:Grid>
			</Welririx:GroupBox>
			<Welririx:Button id="btnSelect" runat="server" Text="Select" Rule="OnTypeSelect" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Close="true" />
		</form>
	</body>
</html>
