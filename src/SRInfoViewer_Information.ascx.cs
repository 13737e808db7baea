/*
 * Code-behind for a user control that only declares protected fields for its child controls and
 * has no logic of its own. ASP.NET assigns each field from the markup control with the same ID.
 * OnInit first calls InitializeComponent, which subscribes the empty Page_Load to the Load event,
 * and then calls the base OnInit. Nothing reads or writes the field values here.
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
	/// Because the class is abstract, only a derived class, such as the one ASP.NET builds from the
	/// control's markup, can be created.
	/// </summary>
	public abstract class SRInfoViewer_Information : System.Web.UI.UserControl
	{

		protected Welririx.UI.Web.Controls.EditBox ebAreaCode;
		protected Welririx.UI.Web.Controls.EditBox ebSubareaCode;
		protected Welririx.UI.Web.Controls.EditBox ebSubareaDescription;
		protected Welririx.UI.Web.Controls.EditBox ebDistrictCode;
		protected Welririx.UI.Web.Controls.EditBox ebDistrictDescription;
		protected Welririx.UI.Web.Controls.EditBox ebMapNumber;
		protected Welririx.UI.Web.Controls.EditBox ebNumberOfCalls;
		protected Welririx.UI.Web.Controls.EditBox ebTakenBy;
		protected Welririx.UI.Web.Controls.EditBox ebPriorityCode;
		protected Welririx.UI.Web.Controls.EditBox ebPriorityDescription;
		protected Welririx.UI.Web.Controls.EditBox ebResponsibilityCode;
		protected Welririx.UI.Web.Controls.EditBox ebResponsibilityDescription;
		protected Welririx.UI.Web.Controls.EditBox ebProjectCode;
		protected Welririx.UI.Web.Controls.EditBox ebProjectDescription;
		protected Welririx.Property.AddressControl addrRequest;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
		protected Welririx.UI.Web.Controls.EditBox ebTakenByName;
		protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
		protected Welririx.UI.Web.Controls.UserControlContainer uccAssetControl;
		protected Welririx.UI.Web.Controls.EditBox ebParcelID;
		protected Welririx.UI.Web.Controls.HTMLComments htmReqComments;
		protected Welririx.UI.Web.Controls.GroupBox Groupbox3;
		protected Welririx.UI.Web.Controls.EditBox ebAccountNumber;
		protected Welririx.UI.Web.Controls.EditBox ebReferenceNumber;
		protected Welririx.UI.Web.Controls.EditBox ebAreaDescription;
	
		/// <summary>
		/// This is the Load handler attached in InitializeComponent. Its body is empty, so loading
		/// leaves every field as the markup set it.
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
			// InitializeComponent runs before the base OnInit, so the Load handler is already
			// attached when the Load event later fires.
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
