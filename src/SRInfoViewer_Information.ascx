<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRInfoViewer_Information" %>
<%@ Register TagPrefix="Property" Namespace="Welririx.Property" Assembly="WelririxWebSvrControls" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Location">
	<Property:AddressControl id="addrRequest" runat="server" />
	Parcel <Welririx:EditBox id="ebParcelID" runat="server" Bind="ServiceRequest.Parcel.ParcelID" ReadOnly="true" />
	Area <Welririx:EditBox id="ebAreaCode" runat="server" Bind="ServiceRequest.Area" /> <Welririx:EditBox id="ebAreaDescription" runat="server" ReadOnly="true" />
	Sub-area <Welririx:EditBox id="ebSubareaCode" runat="server" Bind="ServiceRequest.SubArea" /> <Welririx:EditBox id="ebSubareaDescription" runat="server" ReadOnly="true" />
	District <Welririx:EditBox id="ebDistrictCode" runat="server" Bind="ServiceRequest.District" /> <Welririx:EditBox id="ebDistrictDescription" runat="server" ReadOnly="true" />
	Map <Welririx:EditBox id="ebMapNumber" runat="server" Bind="ServiceRequest.MapNumber" />
	<Welririx:UserControlContainer id="uccAssetControl" runat="server" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Request">
	Calls <Welririx:EditBox id="ebNumberOfCalls" runat="server" LabelText="Calls" Bind="ServiceRequest.NumberOfCallsReceived" ReadOnly="true" />
	Taken by <Welririx:EditBox id="ebTakenBy" runat="server" Bind="ServiceRequest.TakenBy.EmployeeID" ReadOnly="true" /> <Welririx:EditBox id="ebTakenByName" runat="server" ReadOnly="true" />
	Priority <Welririx:EditBox id="ebPriorityCode" runat="server" Bind="ServiceRequest.Priority.Code" /> <Welririx:EditBox id="ebPriorityDescription" runat="server" ReadOnly="true" />
	Responsibility <Welririx:EditBox id="ebResponsibilityCode" runat="server" Bind="ServiceRequest.Responsibility.Code" /> <Welririx:EditBox id="ebResponsibilityDescription" runat="server" ReadOnly="true" />
	Project <Welririx:EditBox id="ebProjectCode" runat="server" Bind="ServiceRequest.Project.Code" /> <Welririx:EditBox id="ebProjectDescription" runat="server" ReadOnly="true" />
</Welririx:GroupBox>
<Welririx:GroupBox id="Groupbox3" runat="server" GroupingText="Account">
	Account <Welririx:EditBox id="ebAccountNumber" runat="server" LabelText="Account" Bind="ServiceRequest.Account.Number" Rule="OnAccountNumberChange" />
	Reference <Welririx:EditBox id="ebReferenceNumber" runat="server" Bind="ServiceRequest.Source" />
	Comments <Welririx:HTMLComments id="htmReqComments" runat="server" Bind="ServiceRequest.Comments" />
</Welririx:GroupBox>
