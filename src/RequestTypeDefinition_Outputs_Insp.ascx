<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Outputs_Insp" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbInsp" runat="server" GroupingText="Inspections">
	<Welririx:RadioButtonArray id="rbaAssetInsp" runat="server" RepeatDirection="Horizontal" Rule="OnChangeHowToCreateInsp" AutoPostBack="true"><asp:ListItem>None</asp:ListItem><asp:ListItem>Prompt</asp:ListItem><asp:ListItem>Auto</asp:ListItem></Welririx:RadioButtonArray>
	<Welririx:RadioButtonArray id="rbaWhenToCreateInsp" runat="server" RepeatDirection="Horizontal"><asp:ListItem>InitialSave</asp:ListItem><asp:ListItem>Inspection</asp:ListItem><asp:ListItem>Resolution</asp:ListItem></Welririx:RadioButtonArray>
	Resolution <Welririx:EditBox id="ebInspResolution" runat="server" />
	Asset type <Welririx:DropDownBox id="ddbAssetType" runat="server" Rule="OnSelectAssetType" AutoPostBack="true" /> Inspection type <Welririx:DropDownBox id="ddbInspType" runat="server" />
	<Welririx:CheckBox id="cbInclAssetInInsp" runat="server" Text="Asset" /><Welririx:CheckBox id="cbInclCommentsInInsp" runat="server" Text="Comments" />
</Welririx:GroupBox>
