<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.CRMInfo" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Service request">
	Number <Welririx:EditBox id="EditBox1" runat="server" LabelText="Number" Bind="ServiceRequest.ServiceRequestNumber" ReadOnly="true" />
	Type <Welririx:EditBox id="EditBox2" runat="server" Bind="ServiceRequest.RequestType.RequestType" ReadOnly="true" />
	<Welririx:EditBox id="EditBox3" runat="server" Bind="ServiceRequest.RequestType.RequestDescription" ReadOnly="true" />
	Initiated <Welririx:EditBox id="EditBox4" runat="server" LabelText="Initiated" Bind="ServiceRequest.InitiatedDateTime" ReadOnly="true" />
	Priority <Welririx:EditBox id="EditBox5" runat="server" Bind="ServiceRequest.Priority.Code" ReadOnly="true" />
	Responsibility <Welririx:EditBox id="EditBox6" runat="server" Bind="ServiceRequest.Responsibility.Code" ReadOnly="true" />
	Address <Welririx:EditBox id="ebStreetNumber" runat="server" Bind="ServiceRequest.Address.StreetNumber" ReadOnly="true" Columns="6" /> <Welririx:EditBox id="EditBox10" runat="server" Bind="ServiceRequest.Address.StreetName" ReadOnly="true" />
	Inspector <Welririx:EditBox id="EditBox11" runat="server" Bind="ServiceRequest.Inspector.EmployeeID" ReadOnly="true" />
	Scheduled <Welririx:EditBox id="EditBox23" runat="server" LabelText="Scheduled" Bind="ServiceRequest.ScheduledStartDateTime" ReadOnly="true" />
	Inspected <Welririx:EditBox id="EditBox25" runat="server" LabelText="Inspected" Bind="ServiceRequest.InspectedDateTime" ReadOnly="true" />
	Resolved <Welririx:EditBox id="EditBox27" runat="server" LabelText="Resolved" Bind="ServiceRequest.ResolvedDateTime" ReadOnly="true" />
	Resolution <Welririx:EditBox id="EditBox35" runat="server" Bind="ServiceRequest.Resolution.Code" ReadOnly="true" />
	Calls <Welririx:EditBox id="EditBox36" runat="server" LabelText="Calls" Bind="ServiceRequest.NumberOfCallsReceived" ReadOnly="true" />
	Comments <Welririx:EditBox id="EditBox37" runat="server" Bind="ServiceRequest.Comments" ReadOnly="true" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Primary caller">
	Name <Welririx:EditBox id="ebCallerFirstName" runat="server" Bind="CustomerCall.Contact.FirstName" ReadOnly="true" /> <Welririx:EditBox id="ebCallerName" runat="server" Bind="CustomerCall.Contact.LastName" ReadOnly="true" />
	Address <Welririx:EditBox id="ebCallerAddr" runat="server" Bind="CustomerCall.Contact.AddressLine1" ReadOnly="true" />
	City <Welririx:EditBox id="ebCallerCity" runat="server" Bind="CustomerCall.Contact.City" ReadOnly="true" />
	State <Welririx:EditBox id="ebCallerState" runat="server" Bind="CustomerCall.Contact.State" ReadOnly="true" />
	Zip <Welririx:EditBox id="ebCallerZip" runat="server" Bind="CustomerCall.Contact.PostalCode" ReadOnly="true" />
	Day phone <Welririx:EditBox id="ebCallerDayPhone" runat="server" Bind="CustomerCall.Contact.DayPhone" ReadOnly="true" />
	Evening phone <Welririx:EditBox id="ebCallerEvePhone" runat="server" Bind="CustomerCall.Contact.EveningPhone" ReadOnly="true" />
	E-mail <Welririx:EditBox id="ebCallerEmail" runat="server" Bind="CustomerCall.Contact.EMailAddress" ReadOnly="true" />
	Call date <Welririx:EditBox id="ebCallDate" runat="server" LabelText="Call date" Bind="CustomerCall.CallDateTime" ReadOnly="true" />
	Duration <Welririx:EditBox id="ebCallDuration" runat="server" LabelText="Duration" Bind="CustomerCall.CallDuration" ReadOnly="true" />
	Taken by <Welririx:EditBox id="ebCallTakenBy" runat="server" Bind="CustomerCall.TakenBy.EmployeeID" ReadOnly="true" />
</Welririx:GroupBox>
