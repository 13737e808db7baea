/*
 * Declares employee, date, quantity, unit, location, part, rate and comment edit boxes, an add
 * button, a materials grid and source and destination containers, and in OnInit attaches an empty
 * Page_Load to Load. Beside the containers it also declares separate ebSourceBudgetNo and
 * ebDestBudgetNo edit boxes.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewMaterialsCheckIssues : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET fills each field from the markup control with the same ID, so IDs and field
		/// names must stay in step.
		/// </summary>
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;
		protected Welririx.UI.Web.Controls.EditBox ebSourceBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebDestBudgetNo;
		protected Welririx.UI.Web.Controls.EditBox ebResTransNumber;
		protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;		
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials1;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.Grid gridMaterialsUsage;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials2;
		#endregion Controls

		/// <summary>
		/// Subscribed in InitializeComponent, and being empty it reads nothing from the fields and
		/// writes nothing to them.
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
			// The base OnInit raises Init for other subscribers, and it runs once
			// InitializeComponent has attached Load.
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
