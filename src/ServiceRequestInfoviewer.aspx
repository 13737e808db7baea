<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.ServiceRequestInfoviewer" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Service Request: Info Viewer</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="NavigationBar1" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Service request">
				Number <Welririx:EditBox id="EditBox1" runat="server" LabelText="Number" Bind="ServiceRequest.ServiceRequestNumber" ReadOnly="true" />
				Type <Welririx:EditBox id="EditBox2" runat="server" Bind="ServiceRequest.RequestType.RequestType" ReadOnly="true" />
				<Welririx:EditBox id="EditBox3" runat="server" Bind="ServiceRequest.RequestType.RequestDescription" ReadOnly="true" />
				Initiated <Welririx:EditBox id="EditBox4" runat="server" LabelText="Initiated" Bind="ServiceRequest.InitiatedDateTime" ReadOnly="true" />
				Priority <Welririx:EditBox id="EditBox5" runat="server" Bind="ServiceRequest.Priority.Code" ReadOnly="true" />
				Address <Welririx:EditBox id="ebAddress" runat="server" ReadOnly="true" />
				Taken by <asp:Label id="lbSRTakenbyName" runat="server" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Inspection">
				Inspector <Welririx:EditBox id="EditBox11" runat="server" Bind="ServiceRequest.Inspector.EmployeeID" ReadOnly="true" /> <asp:Label id="lbInspectorName" runat="server" />
				Inspected <Welririx:EditBox id="EditBox23" runat="server" LabelText="Inspected" Bind="ServiceRequest.InspectedDateTime" ReadOnly="true" />
				Resolved <Welririx:EditBox id="EditBox27" runat="server" LabelText="Resolved" Bind="ServiceRequest.ResolvedDateTime" ReadOnly="true" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox5" runat="server" GroupingText="Primary call">
				Caller <Welririx:EditBox id="ebCallerName" runat="server" ReadOnly="true" />
				Day phone <Welririx:EditBox id="ebCallerDayPhone" runat="server" Bind="CustomerCall.Contact.DayPhone" ReadOnly="true" />
				Call date <Welririx:EditBox id="ebCallDate" runat="server" LabelText="Call date" Bind="CustomerCall.CallDateTime" ReadOnly="true" />
				Duration <Welririx:EditBox id="ebCallDuration" runat="server" LabelText="Duration" Bind="CustomerCall.CallDuration" ReadOnly="true" />
				Taken by <asp:Label id="lbCallTakenbyName" runat="server" />
				Comments <Welririx:HTMLComments id="HTMLComments1" runat="server" Bind="CustomerCall.Comments" ReadOnly="true" />
			</Welririx:GroupBox>
		</form>
	</body>
</html>
