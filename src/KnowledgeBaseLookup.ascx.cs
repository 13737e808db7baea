using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Data;
using Welririx.Threading;
using Welririx.Core.Diagnostics;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Interfaces;
using Welririx.Search;

namespace Welririx.CRM
{	
	/// <summary>
	///	Summary description for LookUp.
	/// </summary>
	public class KnowledgeBaseLookup : System.Web.UI.UserControl
	{			
		protected	Welririx.UI.Web.Controls.SearchGridLayout		SearchGridLayout1;
		protected	Welririx.UI.Web.Controls.GroupBox	GroupBox1;
		/// <summary>
		/// KnowledgeBaseLookupApplet refers to this grid by the ID gdKnowledgeBase, so the name
		/// must stay in step with it.
		/// </summary>
		protected	Welririx.UI.Web.Controls.Grid		gdKnowledgeBase;
		/// <summary>
		/// ebType, ebGroup, ebKeywords and ddbOptions are read by ID in
		/// KnowledgeBaseLookupApplet.PerformSearch.
		/// </summary>
		protected	Welririx.UI.Web.Controls.EditBox	ebType;
		protected	Welririx.UI.Web.Controls.EditBox	ebGroup;
		protected	Welririx.UI.Web.Controls.EditBox	ebKeywords;
		protected	Welririx.UI.Web.Controls.DropDownBox	ddbOptions;
		protected	Welririx.UI.Web.Controls.NavigationBar	NavigationBar1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// Wiring is done before base.OnInit so Page_Load is attached before the base control
			// initializes.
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
