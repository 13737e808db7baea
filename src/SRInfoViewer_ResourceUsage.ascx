<%@ Control Language="c#" AutoEventWireup="false" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:UserControlContainer id="uccCostsGrid" runat="server" Moniker="Welririx.CRM.CRMCostsApplet" Bind="ServiceRequest" />
