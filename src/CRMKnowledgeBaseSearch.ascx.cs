/*
 * Code-behind for a knowledge base search user control that declares a keywords box, option and
 * type drop-downs, a result grid and layout controls. It only attaches an empty Load handler
 * during initialization.
 */
using System.Web.UI;
using System;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.UI.Web.SmartBus;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.WebApp;

namespace Welririx.CRM
{
public class CRMKnowledgeBaseSearch : System.Web.UI.UserControl
{
    protected EditBox ebKeywords;
    protected DropDownBox ddbOptions;
    protected Grid gdKnowledgeBase;
    protected EditBox ebGroup;
    protected Welririx.UI.Web.Controls.SearchGridLayout SearchGridLayout1;
    protected DropDownBox cboType;
    protected Welririx.UI.Web.Controls.GroupBox GroupBox1;


    private void Page_Load(object sender, System.EventArgs e)
    {
    }

    protected override void OnInit(EventArgs e)
    {
        InitializeComponent();
        base.OnInit(e);
    }

    private void InitializeComponent()
    {
        this.Load += new System.EventHandler(this.Page_Load);
    }
}
}
