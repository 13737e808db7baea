/*
 * Code-behind for a user control that holds no logic of its own. It exposes the markup's edit
 * boxes, add button, grid, labels and source and destination containers as protected fields, and
 * during OnInit subscribes an empty Page_Load to Load.
 */
using System;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;
namespace Welririx.CRM
{
	/// <summary>
	///		Summary description for CRMCostNewLabor.
	/// </summary>
	public class CRMCostNewLabor : System.Web.UI.UserControl
	{
		#region Controls
		/// <summary>
		/// ASP.NET binds each protected field to the markup control with the same ID, so a field
		/// renamed here but not in the markup stays null.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox editboxEmployee;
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
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxLabor1;
		protected Welririx.UI.Web.Controls.Grid gridLaborUsage;
		protected Welririx.UI.Web.Controls.Label Label1;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox GroupBoxLabor2;
		#endregion Controls

		/// <summary>
		/// Runs on every request, postbacks included, and its empty body leaves what is shown
		/// entirely to the markup.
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
			// The base OnInit raises the Init event, so leaving this call out would keep any Init
			// subscribers from running.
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
