using System;
using System.ComponentModel;

using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// Code-behind for the "Schedule On" popup. It declares the page controls and sets the header
	/// title, and has no other behaviour.
	/// </summary>
	public class SchedulePopup : Page
	{
		protected NavigationBar NavigationBar1;
		protected EditBox ebScheduleOn;
		protected GroupBox GroupBox1;

		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// The header title and Load handler are set in InitializeComponent before base.OnInit
		/// runs.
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
			this.HeaderTitle = "Service Request: Schedule On";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
