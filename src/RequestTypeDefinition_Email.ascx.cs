/*
 * Code-behind for a user control holding the notification settings of a request type: flags for
 * the stages and recipients that trigger a notice, plus a mailing-list grid. ASP.NET fills each
 * protected field from the control of matching ID, and OnInit attaches the empty Page_Load to
 * Load. No value is read or set here.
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
    public class RequestTypeDefinition_Email : System.Web.UI.UserControl
    {
        /// <summary>
        /// The first four flags name request stages; the next three name recipients.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeWhenScheduled;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeWhenAssigned;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeWhenInspected;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeWhenResolved;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeInspector;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeLoggedPerson;
        protected Welririx.UI.Web.Controls.CheckBox cbNoticeCustomer;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox11;
        /// <summary>
        /// The mailing list is shown in a framework Grid, so its rows are bound elsewhere, not in
        /// this class.
        /// </summary>
        protected Welririx.UI.Web.Controls.Grid gdMailingList;
        
        private void Page_Load(object sender, EventArgs e)
        {

        }

        #region Web Form Designer generated code
        /// <summary>
        /// Runs InitializeComponent in Init so the Load subscription exists before Load fires.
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
