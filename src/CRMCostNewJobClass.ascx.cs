/*
 * Its only code declares job classification, hours, comment, pay type, rate and work and charge
 * from/to edit boxes, an add button, a usage grid and source and destination containers, and
 * attaches an empty Load handler from OnInit.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	public class CRMCostNewJobClass : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET populates these fields from markup controls by matching ID, and a mismatch
		/// leaves the field null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox editboxJobClassification;
		protected Welririx.UI.Web.Controls.EditBox editboxHoursWorked;
		protected Welririx.UI.Web.Controls.EditBox editboxComments;
		protected Welririx.UI.Web.Controls.EditBox editboxPayType;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxJobClass1;
		protected Welririx.UI.Web.Controls.Grid gridJobClassUsage;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxJobClass2;
		#endregion Controls

		/// <summary>
		/// Empty body, so the control's appearance is set by the markup alone.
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
			// Keeps Init raised for other subscribers once this class's own wiring is done.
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
