<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Associated" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="GroupBox1" runat="server" GroupingText="Request type">
	Priority <Welririx:EditBox id="ebPriority" runat="server" Bind="ServiceRequestType.Priority.Code" />
	Group <Welririx:EditBox id="ebRequestTypeGroup" runat="server" />
	Responsibility <Welririx:EditBox id="ebResponsibility" runat="server" Bind="ServiceRequestType.Responsibility.Code" />
	Standard resolution <Welririx:EditBox id="ebStandardResolution" runat="server" Bind="ServiceRequestType.StandardResolutionCode.Code" />
	Project <Welririx:EditBox id="ebProject" runat="server" Bind="ServiceRequestType.Project.Code" />
	Effective <Welririx:EditBox id="ebEffectiveDate" runat="server" LabelText="Effective" Bind="ServiceRequestType.EffectiveDate" />
	Expires <Welririx:EditBox id="ebExpireDate" runat="server" LabelText="Expires" Bind="ServiceRequestType.ExpireDate" />
	Detail page <Welririx:EditBox id="ebDetailPage" runat="server" Bind="ServiceRequestType.DetailPage" ReadOnly="true" />
	Other <Welririx:EditBox id="EditBox1" runat="server" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox2" runat="server" GroupingText="Intake">
	<Welririx:CheckBox id="cbContactInfoRequired" runat="server" Text="Contact information required" Bind="ServiceRequestType.IsCallerInfoRequired" />
	<Welririx:CheckBox id="cbAddressLocationRequired" runat="server" Text="Address or location required" Bind="ServiceRequestType.IsAddressRequired" />
	<Welririx:CheckBox id="cbCustomerContactRequested" runat="server" Text="Customer contact requested" Bind="ServiceRequestType.IsContactRequested" />
	<Welririx:CheckBox id="cbPrintUsageHistory" runat="server" Text="Print usage history" Bind="ServiceRequestType.ShowUsageDetails" />
	<Welririx:CheckBox id="cbAssetRequired" runat="server" Text="Asset required" Bind="ServiceRequestType.IsAssetRequired" />
	<Welririx:CheckBox id="cbAccountRequired" runat="server" Text="Account required" Bind="ServiceRequestType.IsAccountRequired" />
	<Welririx:DropDownBox id="DropDownBox1" runat="server" />
	Asset type <Welririx:DropDownBox id="ddbServiceRequestAssetType" runat="server" Bind="ServiceRequestType.ServiceRequestAssetType" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox3" runat="server" GroupingText="Duplicate search">
	<Welririx:CheckBox id="cbOverrideGlobalSetting" runat="server" Text="Override the global parameters" Bind="ServiceRequestType.OverrideGlobalSetting" Rule="OnOverrideGlobalSettingChanged" AutoPostBack="true" />
	<Welririx:CheckBox id="cbCheckForDuplicateRequest" runat="server" Text="Check for duplicate requests" Bind="ServiceRequestType.CheckDuplicateRequest" Rule="OnOverrideGlobalSettingChanged" AutoPostBack="true" />
	<Welririx:CheckBox id="cbSameRequestType" runat="server" Text="Same request type" Bind="ServiceRequestType.SameRequestType" />
	Radius <Welririx:EditBox id="ebSearchRadius" runat="server" LabelText="Radius" Bind="ServiceRequestType.SearchRadius" />
	Created in the last (min) <Welririx:EditBox id="ebCreatedInTheLastMin" runat="server" LabelText="Created in the last (min)" Bind="ServiceRequestType.CreatedInLastXMin" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox4" runat="server" GroupingText="Inspection">
	Inspector type <Welririx:EditBox id="ebInspectorType" runat="server" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox5" runat="server" GroupingText="Targets">
	<asp:Label id="Label27" runat="server" Text="Days" /> <asp:Label id="Label28" runat="server" Text="Hours" />
	Schedule by <Welririx:EditBox id="ebScheduleByDays" runat="server" LabelText="Schedule by (days)" Bind="ServiceRequestType.ScheduleByDays" /><Welririx:EditBox id="ebScheduleByHours" runat="server" LabelText="Schedule by (hours)" Bind="ServiceRequestType.ScheduleByHours" />
	Start by <Welririx:EditBox id="ebStartByDays" runat="server" LabelText="Start by (days)" Bind="ServiceRequestType.StartByDays" /><Welririx:EditBox id="ebStartByHours" runat="server" LabelText="Start by (hours)" Bind="ServiceRequestType.StartByHours" />
	Complete by <Welririx:EditBox id="ebCompleteByDays" runat="server" LabelText="Complete by (days)" Bind="ServiceRequestType.CompleteByDays" /><Welririx:EditBox id="ebCompleteByHours" runat="server" LabelText="Complete by (hours)" Bind="ServiceRequestType.CompleteByHours" />
	Resolve by <Welririx:EditBox id="ebResolveByDays" runat="server" LabelText="Resolve by (days)" Bind="ServiceRequestType.ResolveByDays" /><Welririx:EditBox id="ebResolveByHours" runat="server" LabelText="Resolve by (hours)" Bind="ServiceRequestType.ResolveByHours" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox6" runat="server" GroupingText="Valid on">
	<Welririx:CheckBox id="cbWeekdays" runat="server" Text="Weekdays" Bind="ServiceRequestType.ValidOnWeekday" />
	<Welririx:CheckBox id="cbWeekends" runat="server" Text="Weekends" Bind="ServiceRequestType.ValidOnWeekend" />
	<Welririx:CheckBox id="cbHolidays" runat="server" Text="Holidays" />
	<Welririx:CheckBox id="cbFollowedByBusinessDays" runat="server" Text="Followed by business days" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox7" runat="server" GroupingText="Average inspection">
	<Welririx:EditBox id="ebAvgInspectionDurationDays" runat="server" /><Welririx:EditBox id="ebAvgInspectionDurationHours" runat="server" /><Welririx:EditBox id="ebAvgInspectionDurationMinutes" runat="server" />
</Welririx:GroupBox>
<Welririx:GroupBox id="GroupBox8" runat="server" GroupingText="Work orders">
	<Welririx:CheckBox id="cbAllowWorkOrder" runat="server" Text="Allow work orders" Bind="ServiceRequestType.AllowWorkOrder" />
</Welririx:GroupBox>

