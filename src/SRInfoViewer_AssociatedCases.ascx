<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
Linked requests <Welririx:Button id="btnAddLinked" runat="server" Text="Link a request" Rule="AddLinkedServiceRequest" />
<Welririx:Grid id="gdLinkedRequests" runat="server" KeyColumn="SERVNO" DeleteRule="RemoveLinkedServiceRequest">
	<Columns>
		<Welririx:GridColumn ID="SERVNO" Caption="Request" />
		<Welririx:GridColumn ID="PROB" Caption="Type" />
		<Welririx:GridColumn ID="PRIORITY" Caption="Priority" />
		<Welririx:GridColumn ID="RESP" Caption="Responsibility" />
		<Welririx:GridColumn ID="INSPECTOR" Caption="Inspector" />
	</Columns>
</Welririx:Grid>
<Welririx:Grid id="gdCases" runat="server" Bind="Case" KeyColumn="CaseKey" DeleteRule="RemoveAssociatedCase">
	<Columns><Welririx:GridColumn ID="gcCase" Caption="Case" Bind="CaseNumber" /></Columns>
</Welririx:Grid>
<Welririx:Grid id="gdWorkOrders" runat="server" Bind="WorkOrder" KeyColumn="WorkOrderNumber" DeleteRule="OnUnlinkWorkOrder">
	<Columns><Welririx:GridColumn ID="gcWorkOrder" Caption="Work order" Bind="WorkOrderNumber" /></Columns>
</Welririx:Grid>
<Welririx:Grid id="gdAssetInsp" runat="server" Bind="AssetInspection" KeyColumn="CommonInspectionKey" DeleteRule="OnUnlinkAssetInsp">
	<Columns><Welririx:GridColumn ID="gcAssetInsp" Caption="Inspection" Bind="InspectionNumber" /></Columns>
</Welririx:Grid>
<Welririx:Grid id="gdOneOffCharges" runat="server" Bind="OneoffChargeCollection" KeyColumn="OneoffChargeKey" DeleteRule="OnUnlinkOneOffCharge">
	<Columns><Welririx:GridColumn ID="gcCharge" Caption="Charge" Bind="OneoffChargeKey" /></Columns>
</Welririx:Grid>
<Welririx:Grid id="gdLinkedIncidents" runat="server" Bind="Incident" KeyColumn="IncidentKey" DeleteRule="RemoveLinkedIncident">
	<Columns><Welririx:GridColumn ID="gcIncident" Caption="Incident" Bind="IncidentKey" /></Columns>
</Welririx:Grid>
