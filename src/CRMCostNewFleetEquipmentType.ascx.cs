/*
 * User control code-behind that exposes operator, equipment type, quantity, comment, rate and work
 * and charge from/to edit boxes, an add button, a usage grid and source and destination containers
 * as fields, and wires only an empty Load handler.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewFleetEquipmentType : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET resolves each protected field against a markup control with an identical ID, so
		/// the two must be renamed together.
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
		protected Welririx.UI.Web.Controls.GroupBox groupCostFleetEqType1;
		protected Welririx.UI.Web.Controls.Grid gridFleetEqTypeUsage;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostFleetEqType2;
		#endregion Controls

		/// <summary>
		/// Called on each request through the Load event, and nothing happens here.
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
			// Skipping this base call would keep the Init event from reaching its subscribers.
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
