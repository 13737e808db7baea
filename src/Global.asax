<%@ Application Inherits="Welririx.UI.Web.WebApplication" Language="C#" %>
