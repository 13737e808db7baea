/*
 * Exposes edit boxes for employee, date, quantity, location, part and stock data, an add button, a
 * materials grid and source and destination containers as protected fields. InitializeComponent,
 * called from OnInit, attaches an empty handler to ebLocationName's TextChanged event and an empty
 * Page_Load to Load. Neither handler reads or writes any field.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewMaterialsAutoRecord : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET fills these protected fields from markup controls with matching IDs, and a name
		/// with no match stays null.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials1;
		protected Welririx.UI.Web.Controls.GroupBox gbAdditionalInfo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebRecEmployee;
		protected Welririx.UI.Web.Controls.EditBox ebDate;
		protected Welririx.UI.Web.Controls.EditBox ebQuantity;
		protected Welririx.UI.Web.Controls.EditBox ebTransactionLocation;	
		protected Welririx.UI.Web.Controls.EditBox ebResTransNumber;
		protected Welririx.UI.Web.Controls.EditBox ebUnitOfIssue;
		protected Welririx.UI.Web.Controls.EditBox ebStockArea;
		protected Welririx.UI.Web.Controls.EditBox ebPartDescription;
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.EditBox ebLocationName;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.Grid gridMaterialsUsage;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials2;
		#endregion Controls

		/// <summary>
		/// Empty Load handler, so all displayed state comes from the markup.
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
			// Runs after the subscriptions are made, so Init subscribers still fire.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ebLocationName.TextChanged += new System.EventHandler(this.ebLocationName_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// Subscribed to ebLocationName.TextChanged, and with an empty body a changed location
		/// updates no other field.
		/// </summary>
		private void ebLocationName_TextChanged(object sender, System.EventArgs e)
		{

		}
	}
}
