<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Outputs_Case" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbCases" runat="server" GroupingText="Cases">
	<Welririx:RadioButtonArray id="rbaHowToCreateCase" runat="server" RepeatDirection="Horizontal" Rule="OnChangeHowToCreateCase" AutoPostBack="true"><asp:ListItem>None</asp:ListItem><asp:ListItem>Prompt</asp:ListItem><asp:ListItem>Auto</asp:ListItem></Welririx:RadioButtonArray>
	<Welririx:RadioButtonArray id="rbaWhenToCreateCase" runat="server" RepeatDirection="Horizontal"><asp:ListItem>InitialSave</asp:ListItem><asp:ListItem>Inspection</asp:ListItem><asp:ListItem>Resolution</asp:ListItem></Welririx:RadioButtonArray>
	Resolution <Welririx:EditBox id="ebCaseResolution" runat="server" /> Case type <Welririx:EditBox id="ebCaseType" runat="server" />
	<Welririx:CheckBox id="cbInclAddrInCase" runat="server" Text="Address" /><Welririx:CheckBox id="cbInclLocInCase" runat="server" Text="Location" /><Welririx:CheckBox id="cbInclContactInCase" runat="server" Text="Contact" /><Welririx:CheckBox id="cbInclCommentsInCase" runat="server" Text="Comments" />
</Welririx:GroupBox>
