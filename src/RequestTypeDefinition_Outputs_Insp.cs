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

namespace Welririx.CRM
{
	/// <summary> This class is the code behind for the RequestTypeDefinition_Outputs_Insp.ascx. </summary> 
	public class RequestTypeDefinition_Outputs_Insp : UserControl
	{
		/// <summary>
		/// Bound by ID to the group box in the matching markup. It stays null if no control has
		/// this ID.
		/// </summary>
		protected Welririx.UI.Web.Controls.GroupBox gbInsp;
	
		/// <summary>
		/// Empty Load handler. Nothing runs when this control loads.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}
	
		/// <summary>
		/// Wires Page_Load before the base init completes.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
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
	}
}
