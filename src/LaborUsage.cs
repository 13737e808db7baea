using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.LogAndTrace;
using Welririx.Core.Business;
using Welririx.Core.Diagnostics;
using Welririx.Threading;
using Welririx.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Report;

namespace Welririx.CRM
{	
	/// <summary>
	/// Summary description for LaborUsage.
	/// </summary>
	public abstract class LaborUsage : System.Web.UI.UserControl
	{		
		/// <summary>
		/// The class is abstract; ASP.NET instantiates the class it generates from the .ascx, which
		/// derives from this one. gdLaborUsage must match the grid ID there.
		/// </summary>
		protected	Welririx.UI.Web.Controls.Grid		      gdLaborUsage;
 

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Wiring is done before base.OnInit so Page_Load is attached in time.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
