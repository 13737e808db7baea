/*
 * Declares equipment, operator, quantity, total cost, comment, rate and work and charge from/to
 * edit boxes, an add button, a usage grid and source and destination containers, and in OnInit
 * attaches an empty Page_Load to Load.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewPlantEquipment : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET assigns each field from the markup control whose ID matches, so renaming only
		/// the field breaks that link.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebEquipment;
		protected Welririx.UI.Web.Controls.EditBox editBoxOperator;
		protected Welririx.UI.Web.Controls.EditBox editBoxQuantityUsed;
		protected Welririx.UI.Web.Controls.EditBox editBoxTotalCost;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox groupCostPlantEq1;
		protected Welririx.UI.Web.Controls.Grid gridPlantEqUsage;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostPlantEq2;
		#endregion Controls

		/// <summary>
		/// Wired in InitializeComponent, and its empty body means no field is populated on load.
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
			// base.OnInit raises Init, and it comes after InitializeComponent so the Load wiring
			// is already done.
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
