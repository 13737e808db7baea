namespace Welririx.CRM
{
	using System;

	using Welririx.Core;	

	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Controls;
	
	/// <summary>
	/// Code-behind for the schedule popup page; the page logic is in SRSchedulePopApplet.
	/// </summary>
	public class SRSchedulePopup : Welririx.UI.Web.Controls.Page
	{
		/// <summary>
		/// Despite the "btn" names, these are edit boxes holding the schedule start and end.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox btnScheduleStart;
		protected Welririx.UI.Web.Controls.EditBox btnScheduleEnd;
		protected Welririx.UI.Web.Controls.Label lblMsg;
		
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.GroupArea GroupArea1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent must run before base.OnInit so that Page_Load is attached before the
		/// page loads.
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
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion
	}
}
