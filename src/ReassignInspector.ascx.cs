namespace Welririx.CRM
{
	using System;
	using System.Web;
	using Welririx.CRM;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Extensions;
	using Welririx.Property;
	using Welririx.Search;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Extensions;
	using Welririx.UI.Web.Utilities;

	/// <summary>
	/// Code-behind for ReassignInspector.ascx. The control IDs declared here, such as
	/// ebResponsibility, cbShowLinkedRequests and gdReassignList, are the names ReassignApplet
	/// looks up, so renaming one breaks that applet.
	/// </summary>
	public class ReassignInspector1 : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.EditBox ebResponsibility;
		protected Welririx.UI.Web.Controls.MapDrawer MapDrawer1;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.SearchGridLayout sglReassignInspector;
		protected Welririx.UI.Web.Controls.Button Button1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}
		#region Web Form Designer generated code

		/// <summary>
		/// InitializeComponent must run before base.OnInit so that the Load handler is attached
		/// before the control loads.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		protected Welririx.UI.Web.Controls.CheckBox cbShowLinkedRequests;
		protected Welririx.UI.Web.Controls.Grid gdReassignList;
	}
}
