/*
 * Code-behind for the page holding global request type parameters: duplicate-request search
 * settings, customer notification, a grid of detail pages and a correspondence setup box. ASP.NET
 * fills each protected field from the control of matching ID; InitializeComponent sets the page
 * header and attaches the empty Page_Load. No field value is handled here.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.CRM;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
    /// <summary>
    /// Unlike the request type definition user controls, this derives from the framework Page and
    /// so can set HeaderTitle.
    /// </summary>
    public class RequestTypeGlobalDef : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.Label lblDuplicateSearch;
        protected Welririx.UI.Web.Controls.Label lblEmailNotification;
        protected Welririx.UI.Web.Controls.Label lblGlobalDetailPages;

        protected Welririx.UI.Web.Controls.CheckBox cbSearchDuplicateRequest;
        protected Welririx.UI.Web.Controls.CheckBox cbSameRequestType;
        protected Welririx.UI.Web.Controls.EditBox ebSearchRadius;
        protected Welririx.UI.Web.Controls.EditBox ebCreatedInLastXMin;

        protected Welririx.UI.Web.Controls.CheckBox cbNotifyCustomer;

        /// <summary>
        /// The grid that lists global detail pages.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid detailListGridGlobal;
        protected Welririx.UI.Web.Controls.EditBox ebCorrespondenceProcessSetup;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// InitializeComponent sets the header title and the Load subscription before base.OnInit
        /// raises Init.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Request Type Global Parameters";
            this.Load += new System.EventHandler(this.Page_Load);
        }
    }
}
