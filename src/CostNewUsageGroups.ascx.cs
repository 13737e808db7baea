/*
 * Declares two grids, several grid columns, a usage group drop-down with one item field, usage,
 * pay type and work and charge from/to edit boxes, and add-selected and add-all buttons. In OnInit
 * it wires an empty Page_Load to Load.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CostNewUsageGroups : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET sets the protected control fields here from markup controls with matching IDs.
		/// </summary>
		protected Welririx.UI.Web.Controls.Grid gridResourceUsage;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.GridColumn gridColumn18;
		protected Welririx.UI.Web.Controls.Button ButtonAddSelected;
		protected Welririx.UI.Web.Controls.Button ButtonAddAll;
		protected Welririx.UI.Web.Controls.EditBox editboxPayType;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.GridColumn gcType;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox ebUsage;
		protected Welririx.UI.Web.Controls.DropDownBox ddbUsageGroup;
		protected Welririx.UI.Web.Controls.Grid gridUsageGroups;
		protected Welririx.UI.Web.Controls.DropDownItem dropDownItem1;
		protected Welririx.UI.Web.Controls.GridColumn gcJobClass;
		protected Welririx.UI.Web.Controls.GridColumn gcTotalUsage;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		#endregion Controls

		/// <summary>
		/// Empty, so no grid is bound and no drop-down is filled here.
		/// </summary>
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
			// Raises Init once this class has hooked Load.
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
