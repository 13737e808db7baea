<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Outputs" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:CheckBox id="cbNoticeWhenScheduled" runat="server" Text="When scheduled" />
<Welririx:CheckBox id="cbNoticeWhenAssigned" runat="server" Text="When assigned" />
<Welririx:CheckBox id="cbNoticeWhenInspected" runat="server" Text="When inspected" />
<Welririx:CheckBox id="cbNoticeWhenResolved" runat="server" Text="When resolved" />
<Welririx:CheckBox id="cbNoticeInspector" runat="server" Text="Inspector" />
<Welririx:CheckBox id="cbNoticeLoggedPerson" runat="server" Text="Person who logged it" />
<Welririx:GroupBox id="gbWorkOrders" runat="server" GroupingText="Outputs">
	<Welririx:RadioButtonArray id="rbHowToCreateWO" runat="server" Visible="false" />
	<asp:PlaceHolder id="uccWorkOrders" runat="server" />
	<asp:PlaceHolder id="uccCases" runat="server" />
	<asp:PlaceHolder id="uccInsp" runat="server" />
	<asp:PlaceHolder id="uccOOC" runat="server" />
</Welririx:GroupBox>
