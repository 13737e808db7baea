//
// ReInspection Page
//

namespace Welririx.CRM
{
	using System;
	using Welririx.Core;
	using Welririx.UI.Web.Controls;

	/// <summary>
	/// Re-inspection user interface page class.
	/// </summary>
	public class Reinspection : Page
	{
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected EditBox EditBox1;
		protected EditBox EditBox3;
		protected EditBox EditBox4;
		protected EditBox EditBox5;
		protected EditBox EditBox6;
		protected EditBox ebRequestTypeforReinsp;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;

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
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderTitle = "Service Request: Re-inspection";

			this.Load += new System.EventHandler(this.Page_Load);


		}
		#endregion
	}
}
