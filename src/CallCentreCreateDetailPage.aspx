<%@ Page Language="c#" AutoEventWireup="false" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<html>
	<head runat="server"><title>Detail Page</title></head>
	<body>
		<form id="Form1" method="post" runat="server">
			Page <Welririx:EditBox id="ebClassName" runat="server" Bind="DetailPage.ClassName" ReadOnly="true" />
			Description <Welririx:EditBox id="ebClassDescription" runat="server" Bind="DetailPage.ClassDescription" />
			Effective <Welririx:EditBox id="ebEffectiveDate" runat="server" LabelText="Effective" Bind="DetailPage.EffectiveDate" />
			Expires <Welririx:EditBox id="ebExpireDate" runat="server" LabelText="Expires" Bind="DetailPage.ExpireDate" />
			Order <Welririx:EditBox id="ebDisplayOrder" runat="server" Bind="DetailPage.DisplayOrder" />
			<Welririx:Button id="btnSave" runat="server" Text="Save" Rule="OnSave" />
			<Welririx:Button id="btnCancel" runat="server" Text="Cancel" Rule="CloseModalView" />
		</form>
	</body>
</html>
