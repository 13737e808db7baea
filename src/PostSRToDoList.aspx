<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.PostSRToDoList" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Follow-up Items</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="nbPostSRToDoList" runat="server">
				<Welririx:Button id="btnClose" runat="server" Text="Close" Rule="CloseView" />
			</Welririx:NavigationBar>
			<Welririx:Label id="lblPrompt" runat="server" />
			<Welririx:SearchGridLayout id="sglPostSRToDoList" runat="server">
				<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Items to make for the saved requests">
					<Welririx:Grid id="gdPostSRToDoList" runat="server" KeyColumn="gcServiceRequestNumber">
						<Columns>
							<Welririx:GridColumn ID="gcServiceRequestNumber" Caption="Request" />
							<Welririx:GridColumn ID="gcServiceRequestType" Caption="Type" />
							<Welririx:GridColumn ID="gcWasInspected" Caption="Inspected" />
							<Welririx:GridColumn ID="gcIsResolved" Caption="Resolved" />
							<Welririx:GridColumn ID="gcCreateWO" Caption="Work order" Rule="OnAddWorkOrder" />
							<Welririx:GridColumn ID="gcCreateCase" Caption="Case" Rule="OnAddCase" />
							<Welririx:GridColumn ID="gcCreateAssetInsp" Caption="Asset inspection" Rule="OnAddAssetInsp" />
							<Welririx:GridColumn ID="gcCreateOOC" Caption="One-off charge" Rule="OnAddOOC" />
						</Columns>
					</Welririx:Grid>
				</Welririx:GroupBox>
			</Welririx:SearchGridLayout>
		</form>
	</body>
</html>
