using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Data;using Welririx.Core.Data.Paging;
using Welririx.Property;
using Welririx.Forms;

namespace Welririx.CRM
{
/// <summary>
/// User control that only wires its Load handler; the grid field is bound from markup and is not
/// filled here.
/// </summary>
public abstract class ContractorUsage : System.Web.UI.UserControl
{
	protected Welririx.UI.Web.Controls.Grid gdContractorUsage;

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
		// InitializeComponent runs before base.OnInit so the Load handler is attached before any
		// Load event can fire.
		base.OnInit(e);
	}
		
	/// <summary>
	///		Required method for Designer support - do not modify
	///		the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{    
		this.Load += new System.EventHandler(Page_Load);
	}
	#endregion

}
}
