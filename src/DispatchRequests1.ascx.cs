/*
 * Declares a user control whose fields hold a navigation bar, an edit box, a map drawer, a group
 * box, a search grid layout, a button, a check box and a grid, and attaches an empty load handler
 * during initialization; the control adds no behavior of its own beyond that wiring.
 */
namespace Welririx.CRM
{
    using System;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.Security;
    using Welririx.UI.Web.Controls;
    using static Welririx.Core.ServerApplication;
    using Welririx.Action;
    using Welririx.Util;
    using Welririx.Core.Business.BusinessObject;
    using Welririx.Core.Business.BusinessRule;
    using Welririx.Core;
    using Welririx.Workflow;
    using static Welririx.Core.ServerApplication.Sample;
	using Welririx.Metadata.Business;
    using Welririx.Core.BusinessContract;
    using Welririx.Core.Metadata;
    using Welririx.Core.Security;
    using Welririx.UI.Web.Controls.OperationStrip;
    using Welririx.Core.Net.Server;
    using Welririx.Security.Authorization;
    using Welririx.UI.Web;

    public class DispatchRequests1 : System.Web.UI.UserControl
    {
        #region Controls

        /// <summary>
        /// ASP.NET assigns each protected control field to the child control whose ID matches the
        /// field name, so renaming a field means renaming that control ID too.
        /// </summary>
        protected NavigationBar NavigationBar1;


        protected EditBox ebResponsibility;


        protected MapDrawer MapDrawer1;

        protected GroupBox GroupBox1;

        protected Welririx.UI.Web.Controls.SearchGridLayout sglDispatchRequests;

        protected Button Button1;

        protected CheckBox cbShowLinkedRequests;

        protected Grid gdDispatchList;
        #endregion


        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(System.EventArgs e)
        {
            // Without this subscription Page_Load would never be attached to the Load event.
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
