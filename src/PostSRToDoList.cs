/*
 * Code-behind for the PostSRToDoList page: it declares the page's navigation bar, group box,
 * search layout and grid, and on load sets the header title from the "WindowTitle" string stored
 * for PostSRToDoListApplet.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Data;
using Welririx.Core.Strings;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CRM
{
	/// <summary>
	/// This class is the code behind from the PostSRToDoList page
	/// </summary>
	public class PostSRToDoList : Page
	{
		#region Private INTERNAL Variables
                protected NavigationBar nbPostSRToDoList;
		protected GroupBox GroupBox1;
		protected SearchGridLayout sglPostSRToDoList;
		protected Grid gdPostSRToDoList;
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
                        this.HeaderTitle = ServerApplication.Strings.LoadLocalString("WindowTitle", typeof(PostSRToDoListApplet)); 
		}

		#region Web Form Designer generated code
                override protected void OnInit(EventArgs e)
                {
                    //
                    // CODEGEN: This call is required by the ASP.NET Web Form Designer.
                    //
                    InitializeComponent();
                    // InitializeComponent runs first so Page_Load is attached before the Load
                    // event fires.
                    base.OnInit(e);
                }

		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
