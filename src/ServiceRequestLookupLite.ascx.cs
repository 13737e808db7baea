using System;
using System.ComponentModel;
using System.Web.UI;

using Welririx.UI.Web.Controls;

namespace Welririx.CRM 
{
	/// <summary>
	/// Code-behind for the reduced search control, which offers name, request type and address
	/// search; abstract for the same markup-binding reason.
	/// </summary>
	public abstract class ServiceRequestLookupLite : System.Web.UI.UserControl
	{

		protected Welririx.UI.Web.Controls.Label Label1;
		/// <summary>
		/// The address search is hosted through a container rather than declared here, so its
		/// fields are not reachable from this class.
		/// </summary>
		protected Welririx.UI.Web.Controls.UserControlContainer uccAddress;

		protected Welririx.UI.Web.Controls.EditBox ebLastName;
		protected Welririx.UI.Web.Controls.EditBox ebFirstName;
		protected Welririx.UI.Web.Controls.EditBox ebRequestType;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.SearchGridLayout SRSearchGridLayoutLite;
		protected Welririx.UI.Web.Controls.NavigationBar nbServReqLookup;
		protected Welririx.UI.Web.Controls.Button button1;
		protected Welririx.UI.Web.Controls.Grid gdSearch;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent is called before base.OnInit so that Page_Load is subscribed before
		/// the load stage.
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
