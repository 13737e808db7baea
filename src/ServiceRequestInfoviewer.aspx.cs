/*
 * Code-behind for the service request info viewer page. Its protected fields bind to the page's
 * controls, and on every load the caller name, the address and three staff names are taken from
 * the query string.
 */
using System;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Utility;
using Welririx.Core.Business;
using Welririx.Utility.Attractors;
using Welririx.CRM;

namespace Welririx.CRM
{
	public class ServiceRequestInfoviewer : InfoViewerPage
	{
		/// <summary>
		/// The field names match the control ids in the page markup, and ASP.NET uses those ids to
		/// assign each field.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox TextBox1;
		protected NavigationBar NavigationBar1;
		protected Button button1;
		protected Button button2;
		protected Button button3;
		protected EditBox EditBox5;
		protected EditBox EditBox25;
		protected EditBox EditBox4;
		protected EditBox EditBox3;
		protected EditBox EditBox2;
		protected EditBox EditBox1;
		protected EditBox EditBox24;
		protected EditBox EditBox18;
		protected EditBox EditBox15;
		protected EditBox EditBox14;
		protected EditBox EditBox17;
		protected EditBox EditBox16;
		protected EditBox EditBox19;
		protected EditBox EditBox20;
		protected EditBox EditBox21;
		protected GroupBox GroupBox1;
		protected GroupBox GroupBox2;
		protected GroupBox GroupBox3;
		protected System.Web.UI.WebControls.Label lbInspectorName;
		protected EditBox EditBox28;
		protected EditBox EditBox29;
		protected AttachmentsCtl AttachmentsCtl1;
		protected EditBox EditBox33;
		protected EditBox EditBox34;
		protected EditBox EditBox35;
		protected EditBox EditBox36;
		protected EditBox EditBox37;
		protected EditBox ebAddress;
		protected Button button4;
		protected Button button5;
		protected Button button6;
		protected Grid gdInspectionLog;
		protected EditBox EditBox23;
		protected EditBox EditBox27;
		protected EditBox EditBox11;
		protected EditBox ebCallerName;
		protected System.Web.UI.WebControls.Label lbSRTakenbyName;
		protected System.Web.UI.WebControls.Label lbCallTakenbyName;
		protected TabPane tpResourceUsage;
		protected GroupBox GroupBox4;
		protected HTMLComments HTMLComments1;
		protected GroupBox GroupBox5;
		protected EditBox ebCallDate;
		protected EditBox ebCallerAddr;
		protected EditBox ebCallerCity;
		protected EditBox ebCallerState;
		protected EditBox ebCallDuration;
		protected EditBox ebCallerEmail;
		protected EditBox ebCallerEvePhone;
		protected EditBox ebCallerDayPhone;
		protected EditBox ebCallerZip;
		protected EditBox ebCallTakenBy;
		protected EditBox EditBox10;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A missing query key gives null from QueryString. The three name labels are
			// HTML-encoded before display, while the caller name and address go into edit boxes as
			// given.
			ebCallerName.Text = Request.QueryString["Caller"];
			lbSRTakenbyName.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["SRTakenby"]);
			lbCallTakenbyName.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["CallTakenby"]);
			lbInspectorName.Text = System.Web.HttpUtility.HtmlEncode(Request.QueryString["Inspector"]);
			ebAddress.Text = Request.QueryString["Addr"];
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so the Load handler and header title
			// are set before the base page initializes.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    

			this.ebCallerDayPhone.TextChanged += new System.EventHandler(this.EditBox9_TextChanged);
			this.ebCallDuration.TextChanged += new System.EventHandler(this.EditBox38_TextChanged);
			this.HeaderTitle = "Service Request: Info Viewer";
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion

		/// <summary>
		/// The TextChanged handlers for the call duration and day phone boxes are attached in
		/// InitializeComponent and do nothing when raised.
		/// </summary>
		private void EditBox38_TextChanged(object sender, System.EventArgs e)
		{
		
		}
		
		private void EditBox9_TextChanged(object sender, System.EventArgs e)
		{
		
		}
}
}
