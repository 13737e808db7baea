/*
 * Code-behind for a user control whose protected fields stand for edit boxes and group boxes,
 * several named for a caller's name, address, phones and email and for a call's date, duration and
 * taker. It reads or writes none of their values, and does nothing beyond attaching an empty Load
 * handler while it initializes.
 */
using System.Web.UI;
using System;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.UI.Web.SmartBus;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.WebApp;

namespace Welririx.CRM
{
public abstract class CRMInfo : System.Web.UI.UserControl
{
    /// <summary>
    /// ASP.NET binds each protected field to the control in the markup whose ID matches its name. A
    /// field with no matching ID stays null.
    /// </summary>
    protected Welririx.UI.Web.Controls.EditBox EditBox1;
    protected Welririx.UI.Web.Controls.EditBox EditBox11;
    protected Welririx.UI.Web.Controls.EditBox EditBox2;
    protected Welririx.UI.Web.Controls.EditBox EditBox3;
    protected Welririx.UI.Web.Controls.EditBox EditBox4;
    protected Welririx.UI.Web.Controls.EditBox EditBox25;
    protected Welririx.UI.Web.Controls.EditBox EditBox5;
    protected Welririx.UI.Web.Controls.EditBox EditBox10;
    protected Welririx.UI.Web.Controls.EditBox EditBox35;
    protected Welririx.UI.Web.Controls.EditBox EditBox36;
    protected Welririx.UI.Web.Controls.EditBox EditBox37;
    protected Welririx.UI.Web.Controls.EditBox EditBox23;
    protected Welririx.UI.Web.Controls.EditBox EditBox27;

    protected GroupBox GroupBox1;
    protected EditBox ebCallerName;
    protected EditBox ebCallDate;
    protected EditBox ebCallerAddr;
    protected EditBox ebCallerDayPhone;
    protected EditBox ebCallerCity;
    protected EditBox ebCallerState;
    protected EditBox ebCallerZip;
    protected EditBox ebCallDuration;
    protected EditBox ebCallerEvePhone;
    protected EditBox ebCallTakenBy;
    protected EditBox ebCallerEmail;
    protected EditBox EditBox6;
    protected GroupBox GroupBox2;

    /// <summary>
    /// Empty, but it runs on every request, postbacks included, because InitializeComponent
    /// attaches it to Load.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
    }

    /// <summary>
    /// InitializeComponent runs before base.OnInit so that the Load handler is already attached
    /// when the load phase starts.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        // 
        // CRMInfo
        // 
        this.Load += new System.EventHandler(this.Page_Load);
    }
}
}
