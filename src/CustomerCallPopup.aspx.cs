using System.Web.UI;
using System;
using Welririx.Core;
using Welririx.UI.Web.SmartBus;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.WebApp;

namespace Welririx.CRM
{
/// <summary>
/// Popup page for adding or editing a customer call. Its behaviour is driven by
/// CustomerCallPopupApplet.
/// </summary>
public class CustomerCallPopup : Welririx.UI.Web.Controls.Page
{
    protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
    protected EditBox ebCallDuration;
    protected EditBox ebCallTakenBy;
    protected Welririx.UI.Web.Controls.UserControlContainer uccContact;
    protected Welririx.UI.Web.Controls.CheckBox cbSetAsPrimaryCaller;
    protected Welririx.UI.Web.Controls.GroupBox GroupBox1;


    private void Page_Load(object sender, System.EventArgs e)
    {
    }

    #region Web Form Designer generated code
    /// <summary>
    /// InitializeComponent attaches Page_Load, so it has to run before base.OnInit raises any
    /// events.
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
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        // 
        // CustomerCallPopup
        // 
        this.Load += new System.EventHandler(this.Page_Load);
    }
    #endregion
}
}
