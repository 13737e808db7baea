/*
 * Code-behind for the status list page that RequestStatusApplet opens as a 386 by 386 modal window
 * through PageUrl. The applet loads the statuses, reads the grid selection and handles the add and
 * update commands. OnInit calls InitializeComponent, which only hooks Page_Load, and Page_Load
 * sets the header title on each request.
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
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.SystemConfiguration;
using Welririx.CRM;

namespace Welririx.CRM
{
	/// <summary>
	/// Summary description for RequestStatusPopup.
	/// </summary>
	public class RequestStatusPopup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// ASP.NET fills these fields from markup controls whose IDs match the field names.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Tree Tree1;
		protected Welririx.UI.Web.Controls.MenuCommand mcAddActivityGroup;
		protected Welririx.UI.Web.Controls.MenuCommand mcAddActivityType;
		protected Welririx.UI.Web.Controls.MenuCommand mcAddActivityCategory;
		protected Welririx.UI.Web.Controls.MenuCommand mcAddCategory;
		protected Welririx.UI.Web.Controls.MenuCommand mcSaveCategory;
		protected Welririx.UI.Web.Controls.Button btnClear;
        protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
	
		/// <summary>
		/// Runs on postbacks as well, so the fixed English title is set again each time. The applet
		/// passes its own localized title to OpenModalWindow separately.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
            this.HeaderTitle = "Service Request Status";
		}

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent runs first so that Page_Load is hooked before the Load event is
        /// raised.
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
      }
}		
