<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.AppletLauncher" %>
