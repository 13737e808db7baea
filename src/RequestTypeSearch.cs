using System;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.UserProfile;

namespace Welririx.CRM
{
	/// <summary>
	/// This class is the RequestTypeSearch.aspx class.
	/// </summary>
	public class RequestTypeSearch : Page
	{
		#region enumerations
		#endregion
		#region event variables
		#endregion
		#region variables
		#endregion
		#region controls
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.Tree trReqTypes;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.Button button3;
		protected Welririx.UI.Web.Controls.Button button4;
		protected Welririx.UI.Web.Controls.DropDownBox ddbSearchBy;
		protected Welririx.UI.Web.Controls.EditBox ebSearchContent;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem1;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem2;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem3;
		protected Welririx.UI.Web.Controls.EditBox snafu;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		#endregion

		#region Web Form Designer generated code
		/// <summary>
		/// Initializes designer-declared settings and wires Page_Load before the base class runs
		/// its own init, so the header title is in place when the base page builds its output.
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
			this.HeaderTitle = "Request Type Popup";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Empty on purpose for this page; the tree, search box and buttons are driven by the
		/// lookup applet that opens this popup, not by page code.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	}
}
