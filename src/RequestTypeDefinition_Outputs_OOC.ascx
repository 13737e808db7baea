<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Outputs_OOC" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbOOC" runat="server" GroupingText="One-off charges">
	<Welririx:RadioButtonArray id="rbaHowToCreateOOC" runat="server" RepeatDirection="Horizontal" Rule="OnChangeHowToCreateOOC" AutoPostBack="true"><asp:ListItem>None</asp:ListItem><asp:ListItem>Prompt</asp:ListItem><asp:ListItem>Auto</asp:ListItem></Welririx:RadioButtonArray>
	<Welririx:RadioButtonArray id="rbaWhenToCreateOOC" runat="server" RepeatDirection="Horizontal"><asp:ListItem>InitialSave</asp:ListItem><asp:ListItem>Inspection</asp:ListItem><asp:ListItem>Resolution</asp:ListItem></Welririx:RadioButtonArray>
	Resolution <Welririx:EditBox id="ebOOCResolution" runat="server" /> Charge <Welririx:EditBox id="ebOOCType" runat="server" /> <Welririx:Button id="btnOOCType" runat="server" Text="..." Rule="OnLineItemPopUp" />
	<Welririx:CheckBox id="cbInclAcctNumInOOC" runat="server" Text="Account number" /><Welririx:CheckBox id="cbInclCommentsInOOC" runat="server" Text="Comments" />
</Welririx:GroupBox>
