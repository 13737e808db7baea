<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Outputs_WO" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:GroupBox id="gbWorkOrders" runat="server" GroupingText="Work orders">
	<Welririx:RadioButtonArray id="rbaHowToCreateWO" runat="server" RepeatDirection="Horizontal" Rule="OnChangeHowToCreateWO" AutoPostBack="true"><asp:ListItem>None</asp:ListItem><asp:ListItem>Prompt</asp:ListItem><asp:ListItem>Auto</asp:ListItem></Welririx:RadioButtonArray>
	<Welririx:RadioButtonArray id="rbaWhenToCreateWO" runat="server" RepeatDirection="Horizontal"><asp:ListItem>InitialSave</asp:ListItem><asp:ListItem>Inspection</asp:ListItem><asp:ListItem>Resolution</asp:ListItem></Welririx:RadioButtonArray>
	Resolution <Welririx:EditBox id="ebWOResolution" runat="server" />
	Activity <Welririx:EditBox id="ebActivity" runat="server" /> <Welririx:Button id="btnActivity" runat="server" Text="..." Rule="ActivityDefnPopupSearch" />
	Standard work order <Welririx:EditBox id="ebStandardWorkOrder" runat="server" /> <Welririx:Button id="btnSWO" runat="server" Text="..." Rule="OnStandardWorkOrderPopup" />
	<Welririx:CheckBox id="cbInclAddrInWO" runat="server" Text="Address" /><Welririx:CheckBox id="cbInclLocInWO" runat="server" Text="Location" /><Welririx:CheckBox id="cbInclAssetInWO" runat="server" Text="Asset" /><Welririx:CheckBox id="cbInclContactInWO" runat="server" Text="Contact" /><Welririx:CheckBox id="cbInclCommentsInWO" runat="server" Text="Comments" />
</Welririx:GroupBox>
