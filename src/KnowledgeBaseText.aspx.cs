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
using Welririx.Core.Security;
using System.Web.UI;

namespace Welririx.CRM
{	
	/// <summary>
	/// Represent the KnowledgeBaseText class.
	/// </summary>
	public class KnowledgeBaseText : Welririx.UI.Web.Controls.Page
	{			
		/// <summary>
		/// Unlike the other control fields this one is public, so code outside the page can reach
		/// the text editor.
		/// </summary>
		public	Welririx.UI.Web.Controls.HTMLComments	spbKBText;
		protected	Welririx.UI.Web.Controls.Button		button1;
		protected	Welririx.UI.Web.Controls.NavigationBar	NavigationBar1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs first so the header title and the Load handler are set
			// before base initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			HeaderTitle = "Knowledge Base";
			this.Load += new System.EventHandler(this.Page_Load);
		}

	}
}
