/*
 * Holds typed references to the controls of a user control: item, quantity, comment, pay type and
 * rate boxes, work and charge date ranges, a usage grid, an add button with its label, and two
 * label and container pairs inside group boxes. During initialization InitializeComponent wires
 * Page_Load to Load, and then the base OnInit runs.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Collections;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.UStatistics;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.DataServices;
using Welririx.Core.Users;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Utility;
using Welririx.Core.Data;

namespace CRMApplet
{
	/// <summary> This class is the code behind for the CRMCostNewExtraItem.ascx. </summary> 
	public class CRMCostNewExtraItem : UserControl
	{
		/// <summary>
		/// ASP.NET assigns these protected fields from the markup controls whose IDs match their
		/// names, so the names and the markup IDs must stay in step.
		/// </summary>
		protected Welririx.UI.Web.Controls.EditBox editBoxExtraItem;
		protected Welririx.UI.Web.Controls.EditBox editBoxQuantityUsed;
		protected Welririx.UI.Web.Controls.EditBox editBoxComments;
		protected Welririx.UI.Web.Controls.EditBox editboxPayType;
		protected Welririx.UI.Web.Controls.EditBox ebRate;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxWorkTo;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeFrom;
		protected Welririx.UI.Web.Controls.EditBox editboxChargeTo;
		protected Welririx.UI.Web.Controls.Button buttonAddSelected;
		protected Welririx.UI.Web.Controls.GroupBox groupCostExtraItem1;
		protected Welririx.UI.Web.Controls.Grid gridExtraItemUsage;
		protected Welririx.UI.Web.Controls.Label textButtonAddSelected;
		protected Welririx.UI.Web.Controls.Label lblSourceBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSourceBudgetNum;
		protected Welririx.UI.Web.Controls.Label lblDestBudgetNum;
		protected Welririx.UI.Web.Controls.UserControlContainer uccDestBudgetNum;
		protected Welririx.UI.Web.Controls.GroupBox groupCostExtraItem2;
	
		/// <summary>
		/// This is the handler that InitializeComponent attaches to Load.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			// Subscribing during Init means the handler is attached before Load fires.
			InitializeComponent();
			// Calling the base method keeps the Init event raised for other subscribers.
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
	}
}
