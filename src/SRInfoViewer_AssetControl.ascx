<%@ Control Language="c#" AutoEventWireup="false" Inherits="CRMApplet.SRInfoViewer_AssetControl" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:AssetControl id="ACAssetParam" runat="server" />
