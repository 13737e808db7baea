/*
 * Code-behind for the page titled Submit a Service Request: it declares the page's controls and
 * wires events at init time, and none of its handlers contains any logic. OnInit calls
 * InitializeComponent, which attaches TextChanged handlers to the request type box and the caller
 * comments box, sets the header title and hooks Page_Load. All three attached handlers have empty
 * bodies, so page loads and edits to those two controls do nothing in this class.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.LocalizableStrings;
using Welririx.Core.SystemConfiguration;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.CRM;


namespace Welririx.CRM
{
	/// <summary>
	/// Summary description for RequestInfo.
	/// </summary>
	public class RequestInfo : Welririx.UI.Web.Controls.Page
	{
        /// <summary>
        /// ASP.NET fills each protected field from the markup control whose ID matches the field
        /// name. Renaming one side without the other leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebRequestType;
        protected Welririx.UI.Web.Controls.HTMLComments htmCallerComments;
        protected Welririx.UI.Web.Controls.Button btnReqInfoCancel;
		protected Welririx.UI.Web.Controls.Button btnReqInfoSubmit;
		protected Welririx.UI.Web.Controls.Button btnReqInfoNext;
		protected Welririx.UI.Web.Controls.Button btnReqInfoHome;
		protected Welririx.UI.Web.Controls.NavigationBar nbReqInfo;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand2;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand3;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox4;
		protected Welririx.UI.Web.Controls.UserControlContainer uccContact;
		protected Welririx.UI.Web.Controls.CheckBox cbCustContRequested;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand4;
		protected Welririx.UI.Web.Controls.Button Button1;
        protected Welririx.UI.Web.Controls.MenuCommand menuCommand5;
        protected Welririx.UI.Web.Controls.MapDrawer MapDrawer1;
        protected Welririx.UI.Web.Controls.AttachmentsCtl AttachmentsCtl1;
        protected Welririx.Property.AddressControl addrRequest;
        protected Welririx.UI.Web.Controls.Button btnIntakeInfo;
        protected Welririx.UI.Web.Controls.Label lbRequestDesc;
        protected Welririx.UI.Web.Controls.UCCBindOverride uccBindOverride1;
        protected Welririx.UI.Web.Controls.CheckBox cbEmailNotice;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
        protected Welririx.UI.Web.Controls.UserControlContainer uccAssetControl;
        protected Welririx.UI.Web.Controls.EditBox ebParcelID;
        protected Welririx.UI.Web.Controls.CheckBox cdLocationSet;
        protected Welririx.UI.Web.Controls.EditBox ebAccountNumber;
        protected Welririx.UI.Web.Controls.EditBox ebGPSX;
        protected Welririx.UI.Web.Controls.EditBox ebGPSY;
        protected Welririx.UI.Web.Controls.MenuCommand menuCommand6;
	
		/// <summary>
		/// Empty on every request, including postbacks. The header title is set once in
		/// InitializeComponent rather than here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs before base.OnInit, so the handlers and HeaderTitle are already
        /// in place when the base chain raises Init.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // Hands control to the base OnInit. Leaving this out would skip the base chain's init
            // work, including raising the Init event in System.Web.UI.Control.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            ((System.Web.UI.WebControls.TextBox)this.ebRequestType).TextChanged += new System.EventHandler(this.ebRequestType_TextChanged);
            ((System.Web.UI.WebControls.TextBox)this.htmCallerComments).TextChanged += new System.EventHandler(this.htmCallerComments_TextChanged);
            this.HeaderTitle = "Submit a Service Request";
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

        /// <summary>
        /// Attached through an explicit cast to TextBox, which throws InvalidCastException during
        /// init if ebRequestType is not a TextBox at run time. With an empty body, a text change
        /// raises the event but does nothing here.
        /// </summary>
        private void ebRequestType_TextChanged(object sender, System.EventArgs e)
        {
     	}

        /// <summary>
        /// Attached the same way through a TextBox cast on htmCallerComments, so the same cast rule
        /// holds. Its body is empty too.
        /// </summary>
        private void htmCallerComments_TextChanged(object sender, System.EventArgs e)
        {
      	}

        /// <summary>
        /// Has the same EventHandler signature as the two handlers above and an empty body.
        /// </summary>
        private void ebRequestDesc_TextChanged(object sender, System.EventArgs e)
        {
        }
	}
}
