/*
 * Fields cover contractor, usage, comment, rate and work and charge from/to edit boxes, an add
 * button, a usage grid and source and destination containers. The only behaviour is hooking an
 * empty Page_Load in OnInit.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewProfessional : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET sets each of these fields from the markup control that shares its ID, so
		/// renaming one side alone leaves it null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox editboxContractor;
		protected Welririx.UI.Web.Controls.EditBox editboxUsage;
		protected Welririx.UI.Web.Controls.EditBox editboxComments;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxProfessional1;
		protected Welririx.UI.Web.Controls.Grid gridProfessionalUsage;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxProfessional2;
		#endregion Controls

		/// <summary>
		/// Empty Load handler, so the rendered control reflects only the markup.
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
			// Required for the Init event to be raised, and placed after the Load subscription.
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
