using System;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.Core.UserProfile;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.IO;
using Welririx.Core.Security.Encryption;

namespace Welririx.CRM
{
	/// <summary>
	/// This class is the RequestTypes.aspx class.
	/// </summary>
	public class RequestTypes : Page
	{
		#region enumerations
		#endregion
		#region event variables
		#endregion
		#region variables
		#endregion
		#region controls
		protected Welririx.UI.Web.Controls.Tree trReqTypes;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand1;
		protected Welririx.UI.Web.Controls.MenuCommand menuCommand2;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.EditBox ebSearchContent;
		protected Welririx.UI.Web.Controls.EditBox snafu;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Runs designer setup before the base init, so the title and Load handler are set when
		/// base processing starts.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{ 
			this.HeaderTitle = "Service Request Types";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Empty on purpose; the request type tree on this page is populated by its applet, not by
		/// page code.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
