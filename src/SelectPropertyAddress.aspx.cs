using System;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM {

	/// <summary>
	/// Code-behind for the property address picker popup. It holds only the controls and the Load
	/// wiring, and no logic.
	/// </summary>
	public class SelectPropertyAddress : Page {
		protected	GroupBox		GroupBox1;
		protected	Grid        	gdPropertyAddress;
		protected	Label			Label1;
		protected	Button			button1;
		protected	Button			button2;
		protected	NavigationBar	NavigationBar1;

		private void Page_Load(object sender, System.EventArgs e) {
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The Load handler is attached before base.OnInit runs.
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
