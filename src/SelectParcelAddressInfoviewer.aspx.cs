using System;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Utility;
using Welririx.Utility.Attractors;

namespace Welririx.CRM {

	/// <summary>
	/// Info-viewer version of the parcel address picker. It only declares the grid, label and
	/// navigation controls and has no behaviour of its own.
	/// </summary>
	public class SelectParcelAddressInfoviewer : InfoViewerPage {

		protected NavigationBar NavigationBar1;
		protected Grid gdParcelAddress;
		protected Label Label1;
		protected GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The designer wiring is done before base.OnInit, in line with the other pages.
		/// </summary>
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
