/*
 * Code-behind for the resolve-request page: declares its controls, wires Page_Load during OnInit,
 * and sets the window title from a localized string on each load.
 */
namespace Welririx.CRM
{
	using System;
	using System.Web;
	using System.Web.UI.HtmlControls;
	using Welririx.UI.Web.Controls;
    using Welririx.Core;

	public class ResolveRequest : Page
	{
		protected NavigationBar nbResolveRequest;
		protected Button button1;
		protected Button button2;
		protected Button button3;
		protected Button button4;
		protected GroupBox gbResolveRequest;
		protected Grid gdInspectionLog;
		protected EditBox ebResolvedDateTime;
		protected EditBox ebResolution;


		private void Page_Load(object sender, System.EventArgs e)
		{
            // The title is looked up under the WindowTitle key with the ResolveRequestApplet type
            // as the string scope.
            HeaderTitle = ServerApplication.Strings.LoadLocalString("WindowTitle", typeof(ResolveRequestApplet));
		}

		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}

		protected override void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
	}
}
