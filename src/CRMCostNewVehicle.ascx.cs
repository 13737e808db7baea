/*
 * Declares vehicle, operator, quantity, total cost, comment, rate and work and charge from/to edit
 * boxes, an add button, a usage grid and source and destination containers. Its code only attaches
 * an empty Load handler from OnInit.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewVehicle : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// Through ASP.NET each protected field receives the markup control with the same ID.
		/// editBoxTotalCost is declared further down but binds the same way.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebVehicleID;
		protected Welririx.UI.Web.Controls.EditBox editBoxOperator;
		protected Welririx.UI.Web.Controls.EditBox editBoxQuantityUsed;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox groupCostType1;
		protected Welririx.UI.Web.Controls.Grid gridVehicleUsage;
		protected Welririx.UI.Web.Controls.EditBox editBoxTotalCost;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostVeh2;
		#endregion Controls

		/// <summary>
		/// Empty handler for Load, wired in InitializeComponent.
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
			// Must stay, because it raises Init for anything else subscribed to it.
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
