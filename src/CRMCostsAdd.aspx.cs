using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Resources;
using Welririx.UI.Web.Controls;
using Welririx.BusinessObject;

namespace Welririx.CRM
{
	/// <summary>
	/// Summary description for CRMCostsAdd.
	/// </summary>
	public class CRMCostsAdd : Welririx.UI.Web.Controls.Page
	{
		#region Controls
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.DropDownBox DropDownBoxCostType;
		protected Welririx.UI.Web.Controls.GroupBox gbSelection;
		protected Welririx.UI.Web.Controls.Tree treeActivities;
		/// <summary>
		/// Container that holds the cost entry control for the chosen type.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer UserControlContainer1;
		#endregion Controls

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit so Page_Load is subscribed for this page.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
