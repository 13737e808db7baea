/*
 * Code-behind for an inspection page whose fields hold date and text edit boxes, group boxes, tab
 * pages, an inspection log grid, labels, an attachments control and a navigation bar.
 * Initialization attaches Page_Load to the Load event, and Page_Load sets the header title from a
 * localized string resource. No code here reads or changes the declared controls.
 */
namespace Welririx.CRM {
    using System;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web;
    using Welririx.Core;
    using System.Xml.XPath;
    using static Welririx.Core.ServerApplication;
    using static Welririx.Core.ServerApplication.Sample;
	using Welririx.Metadata.Business;
    using Welririx.Core.BusinessContract;
    using Welririx.Core.Framework;
    using Welririx.Core.Cataloging;
    using Welririx.Core.Business.BusinessObject;
    using Welririx.Core.Business.BusinessRule;
    using Welririx.Core.QueryEngine;
    using Welririx.Security.Authorization;
    using Welririx.UI.Web.Controls.OperationStrip;
    using Welririx.Util;
    using Welririx.Action;
    using Welririx.Workflow;

    /// <summary>
    /// Summary description for InspectionPage.
    /// </summary>
    public class Inspection : Welririx.UI.Web.Controls.Page {
		/// <summary>
		/// ASP.NET assigns each of these protected fields to the control whose ID matches its name.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebStartDate;
		protected Welririx.UI.Web.Controls.EditBox ebCompDate;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.NavigationBar InspectionNavigationBar;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Grid gdInspectionLog;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.Label Label2;
		protected Welririx.UI.Web.Controls.TabPage tabPage1;
		protected Welririx.UI.Web.Controls.TabPage tabPage2;
		protected Welririx.UI.Web.Controls.TabPage tabPage3;
		protected Welririx.UI.Web.Controls.TabPage tabPage4;
		protected Welririx.UI.Web.Controls.TabPane tpResourceUsage;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox4;				
		protected Welririx.UI.Web.Controls.Label lbInspection;		
		protected Welririx.UI.Web.Controls.Label lbResolution;
		protected Welririx.UI.Web.Controls.AttachmentsCtl acInspectionAttachments;
		protected Welririx.UI.Web.Controls.EditBox ebInspection;
		protected Welririx.UI.Web.Controls.EditBox ebResolution;
		protected Welririx.UI.Web.Controls.EditBox ebInspector;
        

        private void Page_Load(object sender, System.EventArgs e) {            
			// Load window title from resource file
            HeaderTitle = Strings.LoadLocalString("WindowTitle", typeof(InspectionApplet));
        }

        protected override void OnInit(System.EventArgs e) {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            // base.OnInit raises the Init event, which happens only after the Load handler has
            // been attached.
            base.OnInit(e);
        }
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {    
			  this.Load += new System.EventHandler(this.Page_Load);
        }		
    }
}
