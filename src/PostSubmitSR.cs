/*
 * Page titled "Submit a Service Request" that declares its navigation bar, summary box, labels and
 * group box controls. Initialization sets that title and hooks an empty Load handler.
 */
namespace Welririx.CRM
{
    using Welririx.Core;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;

	public class PostSubmitSR : UI.Web.Controls.Page
	{
		#region controls
		protected UI.Web.Controls.NavigationBar NavigationBar1;
		protected UI.Web.Controls.SubProcessBox SummarySubProcessBox;
		protected UI.Web.Controls.Label Label1;
		protected UI.Web.Controls.Label lbServiceRequestNumber;
		protected UI.Web.Controls.Label lbStatusMessage;
		protected UI.Web.Controls.GroupBox GroupBox1;
		#endregion

		#region user
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(System.EventArgs e)
		{
			// InitializeComponent runs before base.OnInit, so the title and handler are set before
			// the base page initializes.
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{    
			this.HeaderTitle = "Submit a Service Request";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
