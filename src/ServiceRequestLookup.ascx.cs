/*
 * Code-behind for a search user control that declares protected fields for its child controls,
 * which ASP.NET assigns from the markup by ID. The child controls include a grid, search ranges,
 * edit boxes, check boxes and navigation bars. OnInit calls InitializeComponent before the base
 * OnInit. InitializeComponent subscribes empty handlers to the TextChanged events of ebReqType and
 * ebResp and to the control's Load event. Every handler body is empty, so the control has no
 * behaviour of its own here.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM 
{
	/// <summary>
	/// Because the class is abstract, only a derived class built from the control's markup can be
	/// created.
	/// </summary>
	public abstract class ServiceRequestLookup : System.Web.UI.UserControl
	{
		protected Grid gdSearch;

		protected GroupBox GroupBox1;
		protected CheckBox CheckBox1;

		protected CheckBox CheckBox3;
		protected CheckBox CheckBox4;
		protected GridColumn gridColumn1;
		protected GridColumn gridColumn2;

		protected SearchRange SearchRange1;
		protected SearchRange Searchrange2;
		protected SearchRange Searchrange3;
		protected SearchRange Searchrange4;
		protected EditBox ebReqType;
		protected EditBox ebProject;
		protected EditBox ebResCode;
		protected EditBox ebResp;
		protected EditBox ebSubarea;
		protected EditBox ebArea;
		protected EditBox ebMap;
		protected EditBox ebTakenby;
	
		protected EditBox ebInspector;
		protected EditBox ebSource;
		protected EditBox ebPriority;
		protected Button button1;
		protected NavigationBar nbServReqLookup;
		protected EditBox ebSRNum;
		protected Label lblAddress;
		protected MenuCommand mcDelete;

		protected Welririx.UI.Web.Controls.SearchGridLayout sglSRSearch;
		protected Welririx.UI.Web.Controls.UserControlContainer uccSearchAddress;
		protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
		protected Welririx.UI.Web.Controls.CheckBox cbShowLinkedRequests;
		protected Welririx.UI.Web.Controls.GridMapCoordinatorControl GridMapCoordinatorControl1;
		protected Welririx.UI.Web.Controls.EditBox ebAccountNumber;
		protected Welririx.UI.Web.Controls.EditBox ebReferenceNumber;
		protected Welririx.UI.Web.Controls.SearchRange Searchrange6;
		protected Welririx.UI.Web.Controls.EditBox ebEmployee;
		protected Welririx.UI.Web.Controls.Button button2;
		protected Welririx.UI.Web.Controls.CheckBox cbUnresolved;
		protected Welririx.UI.Web.Controls.SearchRange Searchrange5;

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
			// InitializeComponent must run first, because it dereferences ebReqType and ebResp.
			// Those fields have to be assigned by this point, or the subscription throws.
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.ebReqType.TextChanged += new System.EventHandler(this.EditBox5_TextChanged);
			this.ebResp.TextChanged += new System.EventHandler(this.EditBox8_TextChanged);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		private void DropDownBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		private void Editbox17_TextChanged(object sender, System.EventArgs e)
		{
		}

		private void Editbox15_TextChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent attaches this to ebReqType.TextChanged. The body is empty, so a
		/// change to that box runs no code here.
		/// </summary>
		private void EditBox5_TextChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// InitializeComponent attaches this to ebResp.TextChanged. Like the other handler, it does
		/// nothing when the text changes.
		/// </summary>
		private void EditBox8_TextChanged(object sender, System.EventArgs e)
		{
		}
	}
}
