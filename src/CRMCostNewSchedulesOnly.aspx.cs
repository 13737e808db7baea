using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;

namespace Welririx.CRM
{
	/// <summary>
	/// Standalone page for schedule costs; it derives from the framework Page, so it has
	/// HeaderTitle.
	/// </summary>
	public class CRMCostNewSchedulesOnly : Welririx.UI.Web.Controls.Page
	{
		#region Controls
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected System.Web.UI.WebControls.Label Label1;
		#endregion Controls

		/// <summary>
		/// Empty on purpose; no load logic.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent sets the header title and Load handler before base.OnInit, so the
		/// base page can see the title.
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
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			HeaderTitle = "Schedule Cost";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
