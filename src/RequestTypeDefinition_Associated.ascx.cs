/*
 * Code-behind for a user control that only declares the form fields of a request type's associated
 * settings: priority, grouping, responsibility, dates, required-information flags,
 * duplicate-request search, inspection, scheduling windows, work-order and asset options. ASP.NET
 * fills each protected field from the control of the same ID when the control is built from its
 * markup. OnInit wires Page_Load to the Load event, and Page_Load does nothing. None of these
 * values is read, set or checked in this code.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Welririx.CRM;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;


namespace Welririx.CRM
{
    /// <summary>
    /// Derives from the plain ASP.NET UserControl rather than the framework Page, so it sets no
    /// header title and, like any user control, renders only inside a hosting page.
    /// </summary>
    public class RequestTypeDefinition_Associated : System.Web.UI.UserControl
    {
        /// <summary>
        /// A field's name must match the control ID exactly, because ASP.NET binds by ID; renaming
        /// one side alone leaves the field null.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebPriority;
        protected Welririx.UI.Web.Controls.EditBox ebRequestTypeGroup;
        protected Welririx.UI.Web.Controls.EditBox ebResponsibility;
        protected Welririx.UI.Web.Controls.EditBox ebStandardResolution;
        protected Welririx.UI.Web.Controls.EditBox ebProject;
        protected Welririx.UI.Web.Controls.EditBox ebEffectiveDate;
        protected Welririx.UI.Web.Controls.EditBox ebExpireDate;
        protected Welririx.UI.Web.Controls.EditBox ebDetailPage;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox2;
        protected Welririx.UI.Web.Controls.CheckBox cbContactInfoRequired;
        protected Welririx.UI.Web.Controls.CheckBox cbAddressLocationRequired;
        protected Welririx.UI.Web.Controls.CheckBox cbCustomerContactRequested;
        protected Welririx.UI.Web.Controls.CheckBox cbPrintUsageHistory;
        protected Welririx.UI.Web.Controls.DropDownBox DropDownBox1;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox3;
        protected Welririx.UI.Web.Controls.CheckBox cbCheckForDuplicateRequest;
        protected Welririx.UI.Web.Controls.EditBox ebSearchRadius;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox4;
        protected Welririx.UI.Web.Controls.EditBox ebInspectorType;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox5;
        protected System.Web.UI.WebControls.Label Label27;
        protected System.Web.UI.WebControls.Label Label28;
        /// <summary>
        /// Each deadline is entered as a pair of boxes, days and hours; the schedule, start,
        /// complete and resolve pairs all follow this pattern.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebScheduleByDays;
        protected Welririx.UI.Web.Controls.EditBox ebScheduleByHours;
        protected Welririx.UI.Web.Controls.EditBox ebStartByDays;
        protected Welririx.UI.Web.Controls.EditBox ebStartByHours;
        protected Welririx.UI.Web.Controls.EditBox ebCompleteByDays;
        protected Welririx.UI.Web.Controls.EditBox ebCompleteByHours;
        protected Welririx.UI.Web.Controls.EditBox ebResolveByDays;
        protected Welririx.UI.Web.Controls.EditBox ebResolveByHours;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox6;
        /// <summary>
        /// Four day-type flags sit together in GroupBox6 beside the deadline pairs.
        /// </summary>
        protected Welririx.UI.Web.Controls.CheckBox cbWeekdays;
        protected Welririx.UI.Web.Controls.CheckBox cbWeekends;
        protected Welririx.UI.Web.Controls.CheckBox cbHolidays;
        protected Welririx.UI.Web.Controls.CheckBox cbFollowedByBusinessDays;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox7;
        /// <summary>
        /// Average inspection duration is split across three boxes: days, hours and minutes.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationDays;
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationHours;
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationMinutes;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox EditBox1;
        protected Welririx.UI.Web.Controls.CheckBox cbAllowWorkOrder;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox8;
        protected Welririx.UI.Web.Controls.CheckBox cbOverrideGlobalSetting;
        protected Welririx.UI.Web.Controls.CheckBox cbSameRequestType;
        protected Welririx.UI.Web.Controls.EditBox ebCreatedInTheLastMin;
        protected Welririx.UI.Web.Controls.DropDownBox ddbServiceRequestAssetType;
        protected Welririx.UI.Web.Controls.CheckBox cbAssetRequired;
        private void Page_Load(object sender, EventArgs e)
        {

        }

        #region Web Form Designer generated code
        /// <summary>
        /// InitializeComponent must run during Init so that Page_Load is attached before the Load
        /// phase fires; base.OnInit then raises Init to any other subscribers.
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
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
