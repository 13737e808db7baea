<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.AdditionalInfo" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Submit a Service Request</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			<Welririx:NavigationBar id="vbAdditionalInfo" runat="server" />
			<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Assignment">
				Priority <Welririx:EditBox id="ebPriority" runat="server" Bind="ServiceRequest.Priority.Code" />
				Responsibility <Welririx:EditBox id="ebResponsibility" runat="server" Bind="ServiceRequest.Responsibility.Code" />
				Project <Welririx:EditBox id="ebProject" runat="server" Bind="ServiceRequest.Project.Code" />
				Source <Welririx:EditBox id="ebSource" runat="server" Bind="ServiceRequest.Source" />
				Area <Welririx:EditBox id="ebArea" runat="server" Bind="ServiceRequest.Area" />
				Sub-area <Welririx:EditBox id="ebSubArea" runat="server" Bind="ServiceRequest.SubArea" />
				District <Welririx:EditBox id="ebDistrict" runat="server" Bind="ServiceRequest.District" />
				Map no. <Welririx:EditBox id="ebMapNo" runat="server" Bind="ServiceRequest.MapNumber" />
			</Welririx:GroupBox>
			<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Call">
				Call date <Welririx:EditBox id="ebCallDate" runat="server" LabelText="Call date" Bind="CustomerCall.CallDateTime" ReadOnly="true" />
				Taken by <Welririx:EditBox id="ebTakenBy" runat="server" Bind="CustomerCall.TakenBy.EmployeeID" ReadOnly="true" />
				Incident date <Welririx:EditBox id="ebIncidentDate" runat="server" LabelText="Incident date" Bind="ServiceRequest.IncidentDateTime" />
				Caller comments <Welririx:HTMLComments id="HTMLComments1" runat="server" Rows="3" Bind="CustomerCall.Comments" />
				Request comments <Welririx:HTMLComments id="htmReqComments" runat="server" Rows="3" Bind="ServiceRequest.Comments" />
			</Welririx:GroupBox>
			<Welririx:Button id="button1" runat="server" Text="Set as primary call" Rule="SetAsPrimaryCall" Visible="false" />
			<Welririx:Button id="btnAddInfoCancel" runat="server" Text="Previous" Rule="GetPreviousPage" />
			<Welririx:Button id="btnAddInfoSubmit" runat="server" Text="Submit" Rule="SaveServiceRequestFromAdditionalInfoPage" />
			<Welririx:Button id="btnAddInfoNext" runat="server" Text="Next" Rule="ProcessServiceRequestStep6" />
		</form>
	</body>
</html>
