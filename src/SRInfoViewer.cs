using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// Viewer page for one service request; it derives from InfoViewerPage rather than Page, so the
	/// header and tab behaviour come from that base.
	/// </summary>
	public class SRInfoViewer : InfoViewerPage
	{
		protected Welririx.UI.Web.Controls.TabPane tpSRInfoViewer;

		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebServiceRequest;
		protected Welririx.UI.Web.Controls.EditBox ebRequestDate;
		protected Welririx.UI.Web.Controls.EditBox ebRequestType;
		protected Welririx.UI.Web.Controls.EditBox ebRequestTypeDescription;
		protected Welririx.UI.Web.Controls.Button Button1;
		protected Welririx.UI.Web.Controls.Button btnIntakeInfo;
		protected Welririx.UI.Web.Controls.GroupBox gbMain;
		protected Welririx.UI.Web.Controls.Label lblMobileInfo;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit because it sets HeaderTitle, which the
		/// base class may read during init.
		/// </summary>
		protected override void OnInit(EventArgs e)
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

			HeaderTitle = "Service Request InfoViewer";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
