/*
 * Holds operator, equipment type, quantity, comment, rate and work and charge from/to edit boxes,
 * an add button, a usage grid and source and destination containers as protected fields. OnInit
 * only hooks an empty Load handler.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewPlantEquipmentType : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET maps these fields to markup controls by ID, so changing one name without the
		/// other leaves a null field.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox editBoxOperator;
		protected Welririx.UI.Web.Controls.EditBox editBoxEquipmentType;
		protected Welririx.UI.Web.Controls.EditBox editBoxQuantityUsed;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox groupCostPlantEqType1;
		protected Welririx.UI.Web.Controls.Grid gridPlantEqTypeUsage;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostPlantEqType2;
		#endregion Controls

		/// <summary>
		/// No work is done on load, whether on a first request or a postback.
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
			// Runs after InitializeComponent, and without it Init handlers elsewhere would not
			// run.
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
