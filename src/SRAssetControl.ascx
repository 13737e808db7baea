<%@ Control Language="c#" AutoEventWireup="false" Inherits="CRMApplet.SRAssetControl" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:AssetControl id="ACAssetParam" runat="server" />
