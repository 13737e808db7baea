/*
 * Code-behind for a user control holding the associated-settings form of a request type in a
 * variant that repeats every field of RequestTypeDefinition_Associated and adds Editbox2,
 * Groupbox9, Groupbox10, ebMeterResCode and ebMeterServStat. ASP.NET fills the protected fields
 * from controls whose IDs match their names when the control is built from its markup. OnInit
 * attaches the empty Page_Load to the Load event. No field is read, written or validated here.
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
    /// A separate class rather than a subclass of RequestTypeDefinition_Associated, so a field
    /// added to one form must be declared in the other by hand if both are to expose it.
    /// </summary>
    public class RequestTypeDefinition_Associated_Water : System.Web.UI.UserControl
    {
        /// <summary>
        /// Field names are case-sensitive control IDs; Editbox2 and Groupbox9 differ in case from
        /// EditBox1 and GroupBox1, and each must match its markup ID exactly.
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
        /// Deadlines come as day and hour pairs for schedule, start, complete and resolve.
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
        protected Welririx.UI.Web.Controls.CheckBox cbWeekdays;
        protected Welririx.UI.Web.Controls.CheckBox cbWeekends;
        protected Welririx.UI.Web.Controls.CheckBox cbHolidays;
        protected Welririx.UI.Web.Controls.CheckBox cbFollowedByBusinessDays;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox7;
        /// <summary>
        /// Average inspection duration uses three boxes: days, hours and minutes.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationDays;
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationHours;
        protected Welririx.UI.Web.Controls.EditBox ebAvgInspectionDurationMinutes;
        protected Welririx.UI.Web.Controls.GroupBox GroupBox1;
        protected Welririx.UI.Web.Controls.EditBox EditBox1;
        protected Welririx.UI.Web.Controls.CheckBox cbAllowWorkOrder;
        /// <summary>
        /// Editbox2 and the two lower-case Groupbox fields appear only in this variant.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox Editbox2;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox9;
        protected Welririx.UI.Web.Controls.GroupBox Groupbox10;
        /// <summary>
        /// ebMeterResCode and ebMeterServStat are the other two fields found in this variant alone.
        /// </summary>
        protected Welririx.UI.Web.Controls.EditBox ebMeterResCode;
        protected Welririx.UI.Web.Controls.EditBox ebMeterServStat;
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
        /// InitializeComponent runs inside Init so that Page_Load is subscribed before the Load
        /// phase; base.OnInit follows to raise Init for other handlers.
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
