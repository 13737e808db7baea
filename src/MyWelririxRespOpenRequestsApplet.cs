/*
 * Fills a to-do list grid with service requests that are unresolved and whose responsibility
 * matches one assigned to the current employee. InitializeToDoListGrid saves the user's employee
 * ID under the "InspectorID" state key, runs SearchCheckToDoRequests, and lays out the grid
 * columns before binding rows. UpdateToDoListGrid reruns the same search and adds the rows to the
 * given grid state. The search builds the selected columns, a free-form join filter on the stored
 * ID, an unresolved test and a schema, then selects one table. CleanUpStateSettings drops the
 * stored ID; without it only the unresolved test applies.
 */
using System;
using System.Web;
using System.Collections.Specialized;
using System.Web.Mail;
using System.Web.Caching;
using System.Web.UI;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Resources;
using Welririx.Core.Data;
using Welririx.Core.Data.Conversion;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;
using Welririx.Core.Business.Statistics;
using Welririx.Core.AccessControl;
using Welririx.Core.Business.DualCalendarSupport;
using Welririx.Property;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Controls.API;
using DictStrings = Welririx.Core.Strings;


namespace Welririx.CRM
{
    #region MyWelririxRespOpenRequestsApplet

    /// <summary>
    /// This applet shows requests not resolved where the current employee is a responsibility member
    /// </summary>
    public class MyWelririxRespOpenRequestsApplet : VisualApplet, IToDoList
    {
        /// <summary>
        /// Common-ID root for the service request; joined with ".Field" it names columns such as
        /// ServiceRequest.Priority.Code.
        /// </summary>
        private const string m_ServiceRequestCompID = "ServiceRequest";

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Removes the employee ID saved by InitializeToDoListGrid so a later search cannot
            // filter on a stale employee.
            ClearStateValue("InspectorID");
        }

        public override Result InitView()
        {
            Result result = Result.Success;

            return result;
        }

        #region IToDoList members

        public Result UpdateToDoListGrid(string sGridId, GridState oGridState, IAccessUser oUser, StringDictionary oParameters)
        {
            Result result = Result.Success;
            DataSetPager dsp = null;

            // The search reads the employee ID stored earlier; rows are added only when it
            // succeeds and yields a pager.
            result = SearchCheckToDoRequests(out dsp);
            if ((result.IsSuccess) && (dsp != null))
            {
                result = oGridState.AddData(dsp.Tables[0], false);
            }

            return result;
        }

        public Result InitializeToDoListGrid(Grid grid, IAccessUser user, StringDictionary parameters)
        {
            Result result = Result.Success;
            string strInspectorID = user.Employee.EmployeeID;

            // Saved before the search because SearchCheckToDoRequests reads the ID from state, not
            // from a parameter.
            SaveStateValue("InspectorID", strInspectorID);

            DataSetPager dsp = null;
            result = SearchCheckToDoRequests(out dsp);

            // Don't bind data unless grid columns are set correctly
            if (result.IsSuccess)
            {
                // Rows bind by the request number key column and start sorted by request date,
                // oldest first.
                grid.UseBindForId = true;
                grid.SortColumn = "ServiceRequest.InitiatedDateTime";
                grid.SortAscending = true;

                // Column IDs repeat the common IDs selected in SearchCheckToDoRequests.
                GridColumn gc1 = new GridColumn("ServiceRequest.ServiceRequestNumber", "Request #", "ServiceRequest.ServiceRequestNumber");
                gc1.DataType = DataType.Number;
                gc1.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
                gc1.DecimalPlaces = 0;
                gc1.Moniker = "Welririx.CRM.ServiceRequest";
                // Zooming on a request number opens SRInfoViewerChildApplet for the service
                // request component.
                gc1.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";
                GridColumn gc11 = new GridColumn("ServiceRequest.InitiatedDateTime", "Request Date", "ServiceRequest.InitiatedDateTime");
                GridColumn gc12 = new GridColumn("ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code");
                GridColumn gc13 = new GridColumn("ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType");
                GridColumn gc14 = new GridColumn("ServiceRequest.Address", "Address", "ServiceRequest.Address");
                GridColumn gc15 = new GridColumn("ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code");
                GridColumn gc16 = new GridColumn("ServiceRequest.InspectedDateTime", "Completed", "ServiceRequest.InspectedDateTime");
                GridColumn gc17 = new GridColumn("ServiceRequest.ResolutionDueDateTime", "Resolution Due", "ServiceRequest.ResolutionDueDateTime");

                Grid grdRequests = grid;
                if ((grdRequests != null) &&
                    (gc1 != null) &&
                    (gc14 != null) &&
                    (gc13 != null) &&
                    (gc12 != null) &&
                    (gc15 != null) &&
                    (gc16 != null) &&
                    (gc17 != null) &&
                    (gc11 != null))
                {
                    // Set width of columns
                    gc16.Width = Unit.Pixel(100);
                    gc12.Width = Unit.Pixel(50);
                    gc17.Width = Unit.Pixel(100);
                    gc13.Width = Unit.Pixel(70);
                    gc11.Width = Unit.Pixel(100);
                    gc15.Width = Unit.Pixel(80);

                    // The address cell is drawn by the address columns applet in compact mode,
                    // from the address columns the search adds.
                    gc14.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
                    gc14.SourceMode = "Compact";

                    // Existing columns are removed so repeated initialization does not duplicate
                    // them.
                    grdRequests.Columns.Clear();
                    // Add columns

                    grdRequests.Columns.Add(gc1);
                    grdRequests.Columns.Add(gc11);
                    grdRequests.Columns.Add(gc12);
                    grdRequests.Columns.Add(gc13);
                    grdRequests.Columns.Add(gc14);
                    grdRequests.Columns.Add(gc15);
                    grdRequests.Columns.Add(gc16);
                    grdRequests.Columns.Add(gc17);
                    // A null pager leaves the grid with its columns and no rows; a failed search
                    // skipped this whole block and returns its failure.
                    if (dsp != null)
                    {
                        result = grdRequests.AddData(dsp.Tables[0]);
                    }
                }
            }
            return result;
        }

        public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
        {
            // Empty Implementation
            return Result.Success;
        }

        public Result OnValidate()
        {
            // Empty Implementation
            return Result.Success;
        }
        #endregion

        private Result SearchCheckToDoRequests(out DataSetPager dsp)
        {
            Result result = Result.Success;
            dsp = null;
            // A null or empty ID skips the employee join filter, so every unresolved request
            // matches.
            string strInspectorID = (string)GetStateValue("InspectorID");

            #region Requests
            // Preselect Query to select only Requests not resolved where
            // the current employee is a responsibility member

            string requestTablePrefix = "CRM";
            string requestCompID = m_ServiceRequestCompID;

            DBOperativeCollection dbReqOpCol = new DBOperativeCollection();
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".ServiceRequestNumber"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".InitiatedDateTime"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".Priority.Code"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".RequestType.RequestType"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".Responsibility.Code"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".InspectedDateTime"));
            dbReqOpCol.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".ResolutionDueDateTime"));
            // Selecting an employee responsibility column brings that table into the query so the
            // free-form join below can refer to it.
            dbReqOpCol.Add(new IDOperativeByCommonID("Resources", "EmployeeResponsibility.Responsibility.Code"));


            IAddress oAdd = (IAddress)NewComponent("Welririx.Property.Address");
            // The address component appends its own search columns under ServiceRequest.Address.
            oAdd.GetSearchParams(requestTablePrefix, requestCompID + ".Address", dbReqOpCol, null, null, false, false);

            DBOperativeCollection dbReqOpColFilter = new DBOperativeCollection();
            if ((strInspectorID != null) && (strInspectorID != ""))
            {
                // On Oracle both responsibility codes are compared in upper case; other vendors
                // compare them as stored.
                if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Oracle)
                {
                    dbReqOpColFilter.Add(new IDOpFreeForm("UPPER(CUSTPROB.RESP) = UPPER(EMPRESP.RESP)"));
                }
                else
                {
                    dbReqOpColFilter.Add(new IDOpFreeForm("CUSTPROB.RESP = EMPRESP.RESP"));
                }
                // Single quotes in the ID are doubled inside the literal; the fragment carries its
                // own AND. Example: ab'c becomes 'ab''c'.
                dbReqOpColFilter.Add(new IDOpFreeForm(string.Format("AND EMPRESP.EMPID = '{0}'", strInspectorID.Replace("'", "''"))));
            }

            DBOperativeCollection dbReqOpNotResolved = new DBOperativeCollection();
            dbReqOpNotResolved.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".IsResolved", ComparisonOperator.wotEqual, "N"));
            dbReqOpNotResolved.Add(new IDOperativeByCommonID(requestTablePrefix, requestCompID + ".IsResolved", ComparisonOperator.wotIsNull, "null"));
            // The two IsResolved tests are grouped with OR, so a request with no resolution flag
            // also counts as unresolved.
            dbReqOpColFilter.Add(new IDOpNestCollection(dbReqOpNotResolved, Concatinator.opOr, Concatinator.opNone));

            DataSource dsSrch = new DataSource();

            if (dsSrch != null)
            {
                SchemaLoader schLoader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());
                CDBSchema schMain = null;
                // The schema starts from Priority and adds the responsibility, employee
                // responsibility, request type and address tables. Each step runs only after the
                // previous one succeeded.
                result = schLoader.GenerateSchemaByCommonID(requestTablePrefix, requestCompID + ".Priority", out schMain);
                if (result.IsSuccess)
                {
                    result = schLoader.AddToSchemaByCommonID(requestTablePrefix, requestCompID + ".Responsibility", ref schMain);
                }
                if (result.IsSuccess)
                {
                    result = schLoader.AddToSchemaByCommonID("Resources", "EmployeeResponsibility", ref schMain);
                }
                if (result.IsSuccess)
                {
                    result = schLoader.AddToSchemaByCommonID("Resources", "EmployeeResponsibility.Responsibility", ref schMain);
                }
                if (result.IsSuccess)
                {
                    result = schLoader.AddToSchemaByCommonID(requestTablePrefix, requestCompID + ".RequestType", ref schMain);
                }
                if (result.IsSuccess)
                {
                    result = oAdd.AddTablesToSchema(schLoader, requestTablePrefix, requestCompID + ".Address", ref schMain);
                }
                if (result.IsSuccess)
                {
                    result = dsSrch.Init(schMain, CurrentUser.GetProvider());
                }
                if (result.IsSuccess)
                {
                    // Returns all matching rows as one table through the out pager.
                    result = dsSrch.Select_AsSingleTable(dbReqOpCol, dbReqOpColFilter, null, out dsp);
                }
            }
            #endregion

            // The first failing step's Result is returned, with dsp left null.
            return result;
        }
    }

    #endregion
}
