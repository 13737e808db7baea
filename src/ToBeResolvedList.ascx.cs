using System;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
    /// <summary>
    /// User control of the list of inspected requests to be resolved; its search boxes, grid and
    /// linked-requests check box come from the markup with no logic here.
    /// </summary>
    public class ToBeResolvedList1 : System.Web.UI.UserControl
    {
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Button btnSearch;
        protected Welririx.UI.Web.Controls.Button btnResolve;
        protected Welririx.UI.Web.Controls.SearchGridLayout sglToBeResolvedList;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox ebResResp;
        protected Welririx.UI.Web.Controls.EditBox SearchEdit_ebInspector;
        protected Welririx.UI.Web.Controls.CheckBox SearchCheck_cbShowLinkedRequests;
        protected Welririx.UI.Web.Controls.Grid gdInspectedReq;
    }
}
