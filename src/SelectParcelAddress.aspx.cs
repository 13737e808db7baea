using System;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM {

	/// <summary>
	/// Code-behind for the parcel address picker popup. It declares the controls and wires
	/// Page_Load, and has no logic of its own.
	/// </summary>
	public class SelectParcelAddress : Page {

		protected GroupBox GroupBox1;
		protected Grid gdParcelAddress;
		protected Label Label1;
		protected Button button1;
		protected Button button2;
		protected NavigationBar NavigationBar1;

		private void Page_Load(object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so Page_Load is hooked up before the base
		/// page initialises.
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
