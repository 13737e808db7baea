/*
 * Code-behind for a page titled Duplicate Request whose fields hold radio buttons, buttons, a grid
 * with its columns, a map drawer and a navigation bar. Initialization sets the header title and
 * attaches an empty load handler. No handler here reads or changes the declared controls.
 */
namespace Welririx.CRM
{
    using System;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web;
    using static Welririx.Core.ServerApplication;
    using System.Xml.XPath;
    using Welririx.Core;
    using Welririx.Core.Net.Server;
    using Welririx.Action;
    using Welririx.Workflow;
    using Welririx.Core.BusinessContract;
    using Welririx.Core.Metadata;
    using Welririx.Core.Cataloging;
    using Welririx.Util;
    using Welririx.Core.Framework;
    using Welririx.Core.Business.BusinessObject;
	using Welririx.Metadata.Business;
    using Welririx.Core.Business.BusinessRule;
    using Welririx.Core.QueryEngine;
    using Welririx.UI.Web.Controls.OperationStrip;
    using Welririx.Core.Security;
    using Welririx.Core.Security.Authentication;
    using Welririx.Security.Authorization;
    using Welririx.Core.Portal;
   

    /// <summary>
    /// Summary description for DuplicateRequests.
    /// </summary>
    public class DuplicateRequests : Welririx.UI.Web.Controls.Page
    {
        #region Controls

        /// <summary>
        /// Each protected control field is bound by ASP.NET to the control with the same ID, so
        /// field names must stay in step with those IDs.
        /// </summary>
        protected System.Web.UI.WebControls.Label Label1;
        protected Welririx.UI.Web.Controls.RadioButton rbCreateReq;
        protected Welririx.UI.Web.Controls.RadioButton rbAddCall;
        protected Welririx.UI.Web.Controls.Button btnDupReqPrev;
        protected GridColumn gridColumn1;
        protected GridColumn gridColumn2;
        protected GridColumn gridColumn3;
        protected GridColumn gridColumn4;
        protected GridColumn gridColumn5;
        protected Welririx.UI.Web.Controls.Button button1;
        protected GridColumn DupReqAddr;
        protected Grid gdDuplication;
        protected MapDrawer idDupRequests;
        protected NavigationBar nbDupReq;
        protected Welririx.UI.Web.Controls.Button button2;

        #endregion



        private void Page_Load(object sender, System.EventArgs e)
        {
            
        }

        protected override void OnInit(System.EventArgs e)
        {

            // This runs before base.OnInit, so the title is set and the Load handler is attached
            // before the Init event is raised and well before the Load phase.
            InitializeComponent();
            base.OnInit(e);

        }

        private void InitializeComponent()

        {
            this.HeaderTitle = "Duplicate Request";
            this.Load += new System.EventHandler(this.Page_Load);
        }





    }
}
