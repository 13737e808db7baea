<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Grid id="gdRoadwayHistory" runat="server">
	<Columns>
		<Welririx:GridColumn ID="gcEffective" Caption="Effective" />
		<Welririx:GridColumn ID="gcExpire" Caption="Expires" />
		<Welririx:GridColumn ID="gcAssetID" Caption="Roadway" />
		<Welririx:GridColumn ID="gcDescription" Caption="Description" />
		<Welririx:GridColumn ID="gcPercent" Caption="Percent" />
		<Welririx:GridColumn ID="gcKey" Caption="Key" Visible="false" />
	</Columns>
</Welririx:Grid>
