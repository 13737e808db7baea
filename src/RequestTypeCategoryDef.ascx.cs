using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.CRM;
using Welririx.Core;

namespace Welririx.CRM
{
    /// <summary>
    /// Page code-behind for the request type category form. Its controls are declared here, but
    /// this class adds no behaviour to them.
    /// </summary>
    public class RequestTypeCategoryDef : Welririx.UI.Web.Controls.Page
    {
        protected Welririx.UI.Web.Controls.NavigationBar NavigationBar1;
        protected Welririx.UI.Web.Controls.Button button1;
        protected Welririx.UI.Web.Controls.Button button2;
        protected Welririx.UI.Web.Controls.EditBox ebCatName;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.Button button3;

        private void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// InitializeComponent runs before base.OnInit so the header title and Load handler are set
        /// before the base page initialises.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.HeaderTitle = "Service Request: Request Type Category";
            this.Load += new System.EventHandler(this.Page_Load);
        }

    }
}
