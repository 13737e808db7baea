using System;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Resources;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{

	/// <summary>
	///		User control listing the inspector's to-do requests.
	/// </summary>
	public class InspectorToDoList1 : System.Web.UI.UserControl
	{
		/// <summary>
		/// These fields must keep the IDs used in the user control's markup so the framework can
		/// assign them.
		/// </summary>
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebInspector;
		protected Welririx.UI.Web.Controls.EditBox ebRespCode;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.SearchGridLayout sglInspectorToDoList;
		protected Welririx.UI.Web.Controls.CheckBox cbShowLinkedRequests;
		protected Welririx.UI.Web.Controls.Grid gdToDoInspReq;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Designer wiring runs before the base OnInit so the Load handler is attached before
			// the control starts its life cycle.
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
