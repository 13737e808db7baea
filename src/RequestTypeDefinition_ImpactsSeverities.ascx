<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbImpacts" runat="server" GroupingText="Impacts">
	<Welririx:Grid id="gdImpacts" runat="server" Bind="ServiceRequestType.Impacts" KeyColumn="ImpactKey" AllowAdd="true" DeleteRule="SaveGridData">
		<Columns>
			<Welririx:GridColumn ID="gcImpactCode" Caption="Code" Bind="Code" />
			<Welririx:GridColumn ID="gcImpactDescription" Caption="Description" Bind="Description" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
<Welririx:GroupBox id="gbSeverity" runat="server" GroupingText="Severities">
	<Welririx:Grid id="gdSeverity" runat="server" Bind="ServiceRequestType.Severities" KeyColumn="SeverityKey" AllowAdd="true" DeleteRule="SaveGridData">
		<Columns>
			<Welririx:GridColumn ID="gcSeverityCode" Caption="Code" Bind="Code" />
			<Welririx:GridColumn ID="gcSeverityDescription" Caption="Description" Bind="Description" />
		</Columns>
	</Welririx:Grid>
</Welririx:GroupBox>
