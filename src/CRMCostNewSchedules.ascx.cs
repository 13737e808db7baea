using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	/// <summary>
	/// User control for costing schedule resources, with a grid of schedules and a grid of resource
	/// usage, and with both Add Selected and Add All.
	/// </summary>
	public class CRMCostNewSchedules : System.Web.UI.UserControl
	{
		#region Controls
		protected Welririx.UI.Web.Controls.Grid gridResourceUsage;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn18;
		protected Welririx.UI.Web.Controls.Button ButtonAddSelected;
		protected Welririx.UI.Web.Controls.Button ButtonAddAll;
		protected Welririx.UI.Web.Controls.EditBox editboxPayType;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.GridColumn gcType;
		protected Welririx.UI.Web.Controls.EditBox ebUsage;
		/// <summary>
		/// Drop-down item declared by itself; the markup binds to this ID.
		/// </summary>
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem1;
		protected Welririx.UI.Web.Controls.GridColumn gcJobClass;
		protected Welririx.UI.Web.Controls.GridColumn gcTotalUsage;
		protected Welririx.UI.Web.Controls.Grid gridSchedules;
		#endregion Controls

		/// <summary>
		/// Empty on purpose; no load logic.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Handler wiring must come before base.OnInit.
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
