using System;

using Welririx.CRM;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// Code-behind for the knowledge-base search page. The search and selection logic sits in
	/// SearchKnowledgeBaseApplet, which opens this page.
	/// </summary>
	public class SearchKnowledgeBase : Page
	{
		protected GroupBox GroupBox1;
		protected EditBox ebKeywords;
		protected DropDownBox ddbOptions;
		protected Grid gdKnowledgeBase;
		protected Button btnSelect;
		protected NavigationBar NavigationBar1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The designer wiring runs before base.OnInit, so the header title is set before the base
		/// page initialises.
		/// </summary>
		override protected void OnInit(EventArgs e)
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
			this.HeaderTitle = "The Knowledge Base Lookup";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
