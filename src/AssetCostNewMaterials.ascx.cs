/*
 * Declares this user control's part number, quantity, rate, pay type and comment edit boxes, an
 * add button, a usage grid and source and destination containers, and wires an empty Load handler
 * in OnInit.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewMaterials : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// Field names must equal the IDs in the .ascx markup, because ASP.NET fills these
		/// protected fields by name.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox ebPartNumber;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox editboxPayType;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials1;
		protected Welririx.UI.Web.Controls.Grid gridMaterialsUsage;
		protected Welririx.UI.Web.Controls.EditBox ebBQuantityUsed;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostMaterials2;
		#endregion Controls

		/// <summary>
		/// Empty, so every request, postback or not, renders only the state the markup gives.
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
			// Keep this after InitializeComponent, so the handler is attached first and the base
			// then raises Init.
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
