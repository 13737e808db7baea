/*
 * Code-behind for a user control that declares protected fields for its child controls, with no
 * behaviour beyond wiring up an empty load handler. The child controls are edit boxes, a grid and
 * a button. OnInit runs InitializeComponent, which attaches Page_Load to Load, and then calls the
 * base OnInit.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{
	/// <summary>
	/// Because the class is abstract, only a derived class built from the control's markup can be
	/// created.
	/// </summary>
	public abstract class SRInfoViewer_Inspection : System.Web.UI.UserControl
	{
		protected Welririx.UI.Web.Controls.EditBox EditBox1;
		protected Welririx.UI.Web.Controls.EditBox EditBox2;
		protected Welririx.UI.Web.Controls.EditBox EditBox3;
		protected Welririx.UI.Web.Controls.EditBox EditBox4;
		protected Welririx.UI.Web.Controls.EditBox EditBox5;
		protected Welririx.UI.Web.Controls.EditBox EditBox6;
		protected Welririx.UI.Web.Controls.EditBox EditBox7;
		protected Welririx.UI.Web.Controls.EditBox ebScheduledDate;
		protected Welririx.UI.Web.Controls.EditBox ebScheduledDueByDate;
		protected Welririx.UI.Web.Controls.EditBox ebStartedDate;
		protected Welririx.UI.Web.Controls.EditBox ebStartedDueByDate;
		protected Welririx.UI.Web.Controls.EditBox ebCompletedDate;
		protected Welririx.UI.Web.Controls.EditBox ebCompletedDueByDate;
		protected Welririx.UI.Web.Controls.EditBox ebResolvedDate;
		protected Welririx.UI.Web.Controls.EditBox ebResolvedDueByDate;
		protected Welririx.UI.Web.Controls.EditBox ebInspector;
		protected Welririx.UI.Web.Controls.EditBox ebResolution;
		protected Welririx.UI.Web.Controls.EditBox ebResolutionDesc;
		protected Welririx.UI.Web.Controls.Grid gdServiceRequestInspection;
		protected Welririx.UI.Web.Controls.EditBox ebInspectorName;
		protected Welririx.UI.Web.Controls.Button btnSchedule;
		protected Welririx.UI.Web.Controls.EditBox EditBox8;
	
		/// <summary>
		/// This is the Load handler attached in InitializeComponent. It is empty, so none of the
		/// declared controls is filled or changed here.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// The handler is attached before the base Init completes, so it is in place when Load
			// fires.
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
