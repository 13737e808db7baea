<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestStatusSettings" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request Status</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server">
				Name <Welririx:EditBox id="ebRequestStatus" runat="server" LabelText="Name" Bind="RequestStatus.OptionsName" Required="true" />
				Assigned <Welririx:DropDownBox id="ddbAssigned" runat="server" Bind="RequestStatus.Assigned"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox> Scheduled <Welririx:DropDownBox id="ddbScheduled" runat="server" Bind="RequestStatus.Scheduled"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox> Started <Welririx:DropDownBox id="ddbStarted" runat="server" Bind="RequestStatus.Started"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox> Completed <Welririx:DropDownBox id="ddbCompleted" runat="server" Bind="RequestStatus.Completed"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox> Resolved <Welririx:DropDownBox id="ddbResolved" runat="server" Bind="RequestStatus.Resolved"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox> Overdue <Welririx:DropDownBox id="ddbOverdue" runat="server" Bind="RequestStatus.Overdue"><asp:ListItem>Both</asp:ListItem><asp:ListItem>Yes</asp:ListItem><asp:ListItem>No</asp:ListItem></Welririx:DropDownBox>
				<Welririx:Tree id="Tree1" runat="server" Visible="false" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Save" Rule="SaveRequestStatus" />
			<Welririx:Button id="button2" runat="server" Text="Cancel" Close="true" />
			<Welririx:Button id="btnClear" runat="server" Text="Clear" Visible="false" />
		</form>
	</body>
</html>
