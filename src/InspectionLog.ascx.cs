using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.Strings;
using Welririx.Property;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Security.ResourceManagement;
using Welririx.Workflow;
using Welririx.CDR;
using Welririx.Core.Data.Paging;

namespace Welririx.CRM
{
    /// <summary>
    ///	This class is the code behind from the InspectionLog control
    /// </summary>
    public class InspectionLogInline : System.Web.UI.UserControl
    {
        #region Private INTERNAL Variables
        protected Button btnAddAnotherLog;
        protected GridColumn gdLogType;
        protected GridColumn gdLogBy;
        protected GridColumn gdFromDate;
        protected GridColumn gdToDate;
        protected GridColumn gdComments;

        protected EditBox ebLogType;
        protected EditBox ebLogBy;
        protected Grid gdInspectionLog;
        protected GridColumn gdCustLogKey;
        protected EditBox ebLogStartDate;
        protected EditBox ebLogToDate;
        protected HTMLComments hcLogComments;
        protected Label lbComments;
        protected GroupBox gbAddInspectionLog;
        #endregion

        /// <summary>
        /// Nothing runs on load; the inline log controls are declared for the markup.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run before base.OnInit so the Load handler is attached before
        /// the load stage.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// This method has the designer code.
        ///		Don't modify it using the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
