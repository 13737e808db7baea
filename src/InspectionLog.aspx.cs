using System;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// Page hosting the service request inspection log.
	/// </summary>
	public class InspectionLog : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// These fields match the control IDs in the markup and are filled by the page framework,
		/// so renaming one breaks that binding.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.GridColumn gdLogType;
		protected Welririx.UI.Web.Controls.GridColumn gdLogBy;
		protected Welririx.UI.Web.Controls.GridColumn gdFromDate;
		protected Welririx.UI.Web.Controls.GridColumn gdToDate;
		protected Welririx.UI.Web.Controls.GridColumn gdComments;
		protected Welririx.UI.Web.Controls.EditBox ebLogType;
		protected Welririx.UI.Web.Controls.EditBox ebLogBy;
		protected Welririx.UI.Web.Controls.Grid gdInspectionLog;
		protected Welririx.UI.Web.Controls.GridColumn gdCustLogKey;
		protected Welririx.UI.Web.Controls.EditBox ebLogStartDate;
		protected Welririx.UI.Web.Controls.EditBox ebLogToDate;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments1;
		protected Welririx.UI.Web.Controls.Label lbComments;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit so the header title and the Load handler
			// are in place before the base page initialises.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.HeaderTitle = "Service Request: Inspection Log";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
