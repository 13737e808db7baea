using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// Primary call tab, which shows the first call on the request, while gdOtherCalls lists the
	/// rest.
	/// </summary>
	public abstract class SRInfoViewer_PrimaryCall : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox ebCallDuration;

		/// <summary>
		/// Contact details are hosted in a container, so their controls are not fields here.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccContact;
		protected Welririx.UI.Web.Controls.HTMLComments HTMLComments1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebCallTakenBy;
		protected Welririx.UI.Web.Controls.EditBox ebCallTakenByName;
		protected Welririx.UI.Web.Controls.CheckBox cbCustContRequested;
		protected Welririx.UI.Web.Controls.Grid gdOtherCalls;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent wires Page_Load and must run before base.OnInit.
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
