namespace Welririx.CRM
{
	using System;
	using System.Web;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Controls;

	/// <summary>
	///		Popup page for the service request resolution code.
	/// </summary>
	public class ResolutionPopup : Page
	{
		protected NavigationBar NavigationBar1;
		protected GroupBox GroupBox1;
		protected EditBox EditBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Sets the popup's header title and wires Page_Load, which has no statements.
		/// </summary>
		private void InitializeComponent()
		{
            HeaderTitle = "Service Request: Resolution Code";
            this.Load += new System.EventHandler(this.Page_Load);

		}

		/// <summary>
		/// InitializeComponent runs before base.OnInit so the title and Load handler are in place
		/// before base initialisation.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
	}
}
