<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.SRInfoViewer_Inspection" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Inspection">
	Scheduled <Welririx:EditBox id="ebScheduledDate" runat="server" LabelText="Scheduled" Bind="ServiceRequest.ScheduledStartDateTime" /> due <Welririx:EditBox id="ebScheduledDueByDate" runat="server" LabelText="Scheduled due" Bind="ServiceRequest.ScheduledDueDateTime" />
	<Welririx:Button id="btnSchedule" runat="server" Text="Schedule" Rule="OnAddAssignSchedules" />
	Started <Welririx:EditBox id="ebStartedDate" runat="server" LabelText="Started" Bind="ServiceRequest.StartDateTime" /> due <Welririx:EditBox id="ebStartedDueByDate" runat="server" LabelText="Started due" Bind="ServiceRequest.InspectionStartDueDateTime" />
	Completed <Welririx:EditBox id="ebCompletedDate" runat="server" LabelText="Completed" Bind="ServiceRequest.InspectedDateTime" /> due <Welririx:EditBox id="ebCompletedDueByDate" runat="server" LabelText="Completed due" Bind="ServiceRequest.InspCompDueDateTime" />
	Resolved <Welririx:EditBox id="ebResolvedDate" runat="server" LabelText="Resolved" Bind="ServiceRequest.ResolvedDateTime" ReadOnly="true" /> due <Welririx:EditBox id="ebResolvedDueByDate" runat="server" LabelText="Resolved due" Bind="ServiceRequest.ResolutionDueDateTime" />
	Inspector <Welririx:EditBox id="ebInspector" runat="server" Bind="ServiceRequest.Inspector.EmployeeID" /> <Welririx:EditBox id="ebInspectorName" runat="server" ReadOnly="true" />
	Resolution <Welririx:EditBox id="ebResolution" runat="server" Bind="ServiceRequest.Resolution.Code" ReadOnly="true" /> <Welririx:EditBox id="ebResolutionDesc" runat="server" ReadOnly="true" />
</Welririx:GroupBox>
Earlier inspections
<Welririx:Grid id="gdServiceRequestInspection" runat="server" Bind="ServiceRequestInspection" KeyColumn="ServiceRequestInspectionKey">
	<Columns>
		<Welririx:GridColumn ID="gcStart" Caption="Started" Bind="StartDateTime" />
		<Welririx:GridColumn ID="gcComplete" Caption="Completed" Bind="CompleteDateTime" />
		<Welririx:GridColumn ID="gcInspector" Caption="Inspector" Bind="Inspector.EmployeeID" />
		<Welririx:GridColumn ID="gcResp" Caption="Responsibility" Bind="Responsibility.Code" />
	</Columns>
</Welririx:Grid>
