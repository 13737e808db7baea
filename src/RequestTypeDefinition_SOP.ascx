<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbSOP" runat="server" GroupingText="Standard operating procedure: the call taker's intake instructions">
	<Welririx:HTMLComments id="htmIntakeInstructions" runat="server" Bind="ServiceRequestType.IntakeInstructions" />
</Welririx:GroupBox>
