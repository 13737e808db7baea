<%@ Control Language="c#" AutoEventWireup="false" Inherits="Welririx.CRM.RequestTypeDefinition_Details" %>
<%@ Register TagPrefix="Welririx" Namespace="Welririx.UI.Web.Controls" Assembly="WelririxWebSvrControls" %>
<Welririx:Grid id="detailListGrid" runat="server" KeyColumn="gridDetailKey" DeleteRule="OnDeleteDetailPage" EditRule="OnUpdateDetailPage">
	<Columns>
		<Welririx:GridColumn ID="gridClassName" Caption="Page" />
		<Welririx:GridColumn ID="gridClassDesc" Caption="Description" />
		<Welririx:GridColumn ID="gridEffDate" Caption="Effective" />
		<Welririx:GridColumn ID="gridExpDate" Caption="Expires" />
		<Welririx:GridColumn ID="gridDispOrder" Caption="Order" />
	</Columns>
</Welririx:Grid>
