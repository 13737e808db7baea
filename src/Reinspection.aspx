<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.Reinspection" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Re-inspection</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server">
				<Welririx:Button runat="server" Text="Save" Rule="UpdateServiceRequest" />
				<Welririx:Button runat="server" Text="Cancel" Rule="CloseView" />
			</Welririx:NavigationBar>
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="The inspection kept">
				Request <Welririx:EditBox id="EditBox1" runat="server" LabelText="Request" Bind="ServiceRequest.ServiceRequestNumber" ReadOnly="true" />
				Started <Welririx:EditBox id="EditBox3" runat="server" LabelText="Started" Bind="ServiceRequestInspection.StartDateTime" ReadOnly="true" />
				Completed <Welririx:EditBox id="EditBox4" runat="server" LabelText="Completed" Bind="ServiceRequestInspection.CompleteDateTime" ReadOnly="true" />
				Inspector <Welririx:EditBox id="EditBox5" runat="server" Bind="ServiceRequestInspection.Inspector.EmployeeID" ReadOnly="true" />
				Responsibility <Welririx:EditBox id="EditBox6" runat="server" Bind="ServiceRequestInspection.Responsibility.Code" ReadOnly="true" />
				Request type for the re-inspection <Welririx:EditBox id="ebRequestTypeforReinsp" runat="server" Bind="ServiceRequest.RequestType.RequestType" Rule="OpenReqTypeLookupWin" AutoPostBack="true" />
			</Welririx:GroupBox>
		</form>
	</body>
</html>
