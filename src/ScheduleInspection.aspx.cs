using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Utility;
using Welririx.CRM.UtilityFunctions;
using Welririx.CRM;
using Welririx.Utility.Attractors;

namespace Welririx.CRM
{
	/// <summary>
	/// Code-behind for the schedule-inspection popup. It only holds the page controls and sets the
	/// header title; the page itself has no logic here.
	/// </summary>
	public class ScheduleInspection : Page
	{
		protected NavigationBar nbSchedule;
		protected Button btnScheduleCancel;
		protected Button btnScheduleSubmit;
		protected EditBox ebScheduleDate;
		protected EditBox ebSchdInspector;
		protected Button btnSchedulePrev;
		protected GroupBox GroupBox1;
		protected GroupBox GroupBox2;
		protected EditBox ebSchedule;
		protected EditBox ebInspection;
		protected EditBox ebResolution;
		protected Button button1;
		
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the handlers and the header title are in
		/// place before the base page starts its own initialisation.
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
			this.ebScheduleDate.TextChanged += new System.EventHandler(this.ebScheduleDate_TextChanged);
			this.HeaderTitle = "Submit a Service Request";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// This handler is wired to the schedule date box but does nothing, so a date change causes
		/// no server-side action.
		/// </summary>
		private void ebScheduleDate_TextChanged(object sender, System.EventArgs e)
		{
		}
	}
}
