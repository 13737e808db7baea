/*
 * Lists service requests that were inspected but not yet resolved, filtered by responsibility
 * code, inspector and whether linked requests are shown. The filter values travel through saved
 * state. InitialLoad seeds them from the user's preference and the current employee, OnSearch and
 * OnLinkedRequestsChange copy them from the page controls, and PerformSearch reads them back to
 * build the where clauses. Selected grid rows open a child applet that resolves them, with
 * ReloadGridData handed over as its callback. A double click opens a viewer for a single request.
 * InitView must store the current page name first, because InitialLoad searches only when that
 * name matches.
 */
using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Search;
using Welririx.Core.Data.Dynamic;
using Welririx.Core;
using Welririx.Property;

namespace Welririx.CRM
{
    /// <summary>
    /// Applet that sets up the basics for the Resolution inspections
    /// </summary>
    public class ResolutionApplet : SearchApplet
    {
        /// <summary>
        /// Common ID prefix for every field path the searches build, such as
        /// ServiceRequest.WasInspected and ServiceRequest.Inspector.EmployeeID.
        /// </summary>
        private const string m_SERVREQ = "ServiceRequest";
        private const string m_Search_Grid_ID = "gdInspectedReq";

        #region Properties

        /// <summary>
        /// Set the Page to be loaded
        /// </summary>
        protected override string PageUrl
        {
            // Points to the list user control under the applet's page path; InitView passes this
            // URL to the base view setup.
            get { return this.PagePath + "/ToBeResolvedList.ascx"; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// SetDefault values for the control
        /// </summary>
        /// <returns></returns>
        protected override Welririx.Core.Result SetDefaultValues()
        {
            Result result = Result.Success;

            // The base defaults run first, and CompList is cleared only when they succeed, so a
            // failed base result is returned unchanged.
            result = base.SetDefaultValues();

            if (result.IsSuccess == true)
            {
                // Clean CompList in case not closed that way
                result = CompList.Clear();
            }

            return result;
        }

        /// <summary>
        /// Clears the four values this applet keeps in state after the base cleanup, so a reopened
        /// applet falls back to the InitialLoad defaults instead of the last search's filters.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("CurrentPage");
            ClearStateValue("Responsibility");
            ClearStateValue("InspectorID");
            ClearStateValue("ShowLinkedRequests");
        }

        /// <summary>
        /// Initialize the view
        /// </summary>
        /// <returns></returns>
        public override Result InitView()
        {
            Result result = Result.Success;

            result = InitView(false, PageUrl);

            if (result.IsSuccess == true)
            {
                // InitialLoad compares the state against this exact string before it searches, so
                // the two literals must stay identical. The name is stored only when the view
                // initialized successfully.
                SaveStateValue("CurrentPage", "ToBeResolvedList.aspx");
            }

            return result;
        }

        /// <summary>
        /// On first load, perform a search and bind the results to the grid
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = base.InitialLoad();

            if (result.IsSuccess == true)
            {
                this.IsClean = true;

                string currentPage = GetStateValue("CurrentPage") as string;
                if (currentPage.CompareTo("ToBeResolvedList.aspx") == 0)
                {
                    // The preference is applied only when both the checkbox and the grid are
                    // found; if either lookup returns null, the checkbox and the
                    // ShowLinkedRequests state are left as they were.
                    CheckBox cbLinks = (CheckBox)GetByID("SearchCheck_cbShowLinkedRequests");
                    Grid gdInspectionReq = (Grid)GetByID("gdInspectedReq");
                    if (cbLinks != null && gdInspectionReq != null)
                    {
                        //Get user preference for Show Linked Requests
                        object objShowLinkPref = CurrentUser.Preferences["ResolutionApplet", "ShowLinkedRequests"];
                        // With no saved preference, linked requests default to hidden, and the
                        // state is set to false explicitly because PerformSearch casts it straight
                        // to bool.
                        if (objShowLinkPref == null)
                        {
                            cbLinks.Checked = false;
                            SaveStateValue("ShowLinkedRequests", false);
                        }
                        else
                        {
                            cbLinks.Checked = (bool)objShowLinkPref;

                            if ((bool)objShowLinkPref == true)
                            {
                                // The Linked To column is added before the first search only when
                                // the preference is true; OnLinkedRequestsChange rebuilds the same
                                // column when the checkbox changes later.
                                GridColumn linkedColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
                                linkedColumn.Moniker = "Welririx.CRM.ServiceRequest";
                                linkedColumn.ConvertNullRecs = true;
                                linkedColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                                linkedColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
                                gdInspectionReq.Columns.Add(linkedColumn);
                         }

                            //save the Ajax state value
                            SaveStateValue("ShowLinkedRequests", objShowLinkPref);
                        }
                    }

                    //get the Resolution responsibility
                    string responsibility = "";
                    // A responsibility already in state from an earlier search wins; otherwise the
                    // state becomes the empty string, which PerformSearch treats as no filter.
                    if (GetStateValue("Responsibility") != null)
                        responsibility = GetStateValue("Responsibility") as string;

                    SaveStateValue("Responsibility", responsibility);

                    //Pre-set current employee as inspector.
                    string employeeId = CurrentUser.Employee.EmployeeID;

                    // The current employee's ID is the default inspector filter and is replaced by
                    // any InspectorID already in state, so on a first load the list shows that
                    // employee's requests.
                    if (GetStateValue("InspectorID") != null)
                        employeeId = GetStateValue("InspectorID") as string;

                    SaveStateValue("InspectorID", employeeId);

                    //If current employee is an inspecotr, update the textbox directly via javascript as well as the hidden textbox.
                    if (result.IsSuccess == true && CurrentUser.Employee.IsInspector == true)
                    {
                        // Only inspectors see their ID written into the search edit box; the
                        // InspectorID state above is saved either way.
                        EditBox InspectorText = (EditBox)GetByID("SearchEdit_ebInspector");

                        if (InspectorText != null)
                            InspectorText.Text = employeeId;
                    }

                    // The search reads the Responsibility, InspectorID and ShowLinkedRequests
                    // state saved above, so it must run after those saves.
                    result = PerformSearch();

                    Page.IsClean = true;
                }
            }

            return result;
        }

        /// <summary>
        /// The OnSearch event handler for the toolbar
        /// </summary>
        /// <returns></returns>
        public Result OnSearch()
        {
            Result result = Result.Success;

            // The partial IDs match the prefixed search controls such as SearchEdit_ebInspector;
            // the values overwrite the state that PerformSearch reads.
            string responsibility = GetControlValueContaining("ebResResp") as string;
            SaveStateValue("Responsibility", responsibility);

            string inspector = GetControlValueContaining("ebInspector") as string;
            SaveStateValue("InspectorID", inspector);

            // Reloading runs the search with the new state and clears any row selection in the
            // grid.
            result = ReloadGridData();

            return result;
        }

        public Result CallResolveRequestApplet()
        {
            Result result = Result.Success;

            GridState gsInspectedReq = GetControlValueContaining("gdInspectedReq") as GridState;
            ArrayList ServiceReqNumParam = null;

            // With no grid state or no selected rows, no child applet opens and Success is
            // returned.
            if (gsInspectedReq != null && gsInspectedReq.SelectedRows.Count > 0)
            {
                ServiceReqNumParam = new ArrayList();
                foreach (GridState.GridRow row in gsInspectedReq.SelectedRows)
                {
                    // Each selected row adds its request number, converted to int, in the order
                    // the rows appear in SelectedRows.
                    int ServicReqNum = Converter.CastToInt(row.Cells["ServiceRequest.ServiceRequestNumber"].Value);
                    ServiceReqNumParam.Add(ServicReqNum);
                }

                // The flag goes after the numbers in the same list, so for selected rows 101 and
                // 102 the child applet receives 101, 102, true.
                ServiceReqNumParam.Add(true); //Enable moniker
                // ReloadGridData is passed as the event delegate for the child applet, so the list
                // can be searched again and its selection cleared from there.
                result = CallChildApplet("Welririx.CRM.ResolveRequestApplet", new EventDelegate(ReloadGridData), ServiceReqNumParam);
            }

            return result;
        }

        /// <summary>
        /// Double click view event on the InspectedReq grid.
        /// </summary>
        /// <returns></returns>
        public Result OnDoubleClickToDoList()
        {
            Result result = Result.Success;
            GridState gsInspectionReq = GetControlValueContaining("gdInspectedReq") as GridState;

            // A double click with no selected key does nothing and returns Success.
            if (gsInspectionReq != null && gsInspectionReq.SelectedKey != null)
            {

                // The selected key is read as the request number and passed alone, with no
                // callback, to the viewer applet.
                int srnum = Converter.CastToInt(gsInspectionReq.SelectedKey);

                //Finally, call the up arrow'ed applet
                result = CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, srnum);
            }
            return result;
        }

        /// <summary>
        /// Handles Show Linked Request checkbox change
        /// </summary>
        /// <returns></returns>
        public Result OnLinkedRequestsChange()
        {
            Result result = Result.Success;
            object objInspectorId = GetControlValueContaining("ebInspector");
            object objResp = GetControlValueContaining("ebResResp");
            object objShowLinkedSR = GetControlValueContaining("cbShowLinkedRequests");
            GridState gsInspectionReq = (GridState)GetControlValueContaining("gdInspectedReq");

            // The preference and state change only when both the checkbox value and the grid state
            // are present; otherwise nothing is saved and no search runs.
            if (objShowLinkedSR != null && gsInspectionReq != null)
            {
                //Save user preference for Show Linked Requests
                CurrentUser.Preferences["ResolutionApplet", "ShowLinkedRequests"] = objShowLinkedSR;
                // Saving persists the choice, so InitialLoad sets the checkbox and the column from
                // it on the next visit.
                CurrentUser.Preferences.Save();

                //Save the Ajax state value
                SaveStateValue("ShowLinkedRequests", objShowLinkedSR);
                // The inspector and responsibility are also saved from the current edit boxes, so
                // the new search uses the filters on screen even without pressing Search.
                SaveStateValue("InspectorID", objInspectorId);
                SaveStateValue("Responsibility", objResp);

                //When ShowLinked checkbox is checked, there is a linked request column
                //and there is no zoom information in the regular SR column.
                gsInspectionReq.Columns["ServiceRequest.ServiceRequestNumber"].Width = 75;
                // The regular request number column keeps its own zoom to the viewer applet,
                // separate from the zoom on the linked column.
                gsInspectionReq.Columns["ServiceRequest.ServiceRequestNumber"].Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                gsInspectionReq.Columns["ServiceRequest.ServiceRequestNumber"].ZoomColumn = "ServiceRequest.ServiceRequestNumber";
                gsInspectionReq.Columns["ServiceRequest.ServiceRequestNumber"].DataType = DataType.INT;
                gsInspectionReq.Columns["ServiceRequest.RequestType.RequestType"].Width = 100;
                gsInspectionReq.Columns["ServiceRequest.Address.AddressKey"].HideAlways = true;
                // Positions 3 and 4 are addressed by index, so these two settings depend on the
                // grid's current column order.
                gsInspectionReq.Columns[3].HideAlways = true;
                gsInspectionReq.Columns[4].Width = 230;
                gsInspectionReq.Columns["ServiceRequest.Priority.Code"].Width = 50;
                gsInspectionReq.Columns["ServiceRequest.Inspector.EmployeeID"].Width = 130;
                gsInspectionReq.Columns["ServiceRequest.InspectedDateTime"].Width = 110;
                gsInspectionReq.Columns["ServiceRequest.ResolutionDueDateTime"].Width = 110;

                //now, redo all of the columns in the grid
                //first, make a copy of all of the columns
                GridColumnCollection tempCol = new GridColumnCollection();
                // Every column except the linked one is copied, so the linked column is dropped
                // whether or not it was present and is added back only when wanted, leaving at
                // most one copy.
                foreach (GridColumn c in gsInspectionReq.Columns)
                {
                    if (c.ID != "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber")
                        tempCol.Add(c);
                }

                //now, get rid of all the columns in the UI
                result = gsInspectionReq.ClearColumns();

                //Re-Add all of the columns that we copied
                if (result.IsSuccess == true)
                {
                    // The copied columns go back in their original order, and the linked column,
                    // when shown, is added after them as the last column.
                    foreach (GridColumn c in tempCol)
                        gsInspectionReq.AddColumn(c);

                    //If the user wants to see the linked request column then add that.
                    bool ShowLinkedRequestColumn = (bool)objShowLinkedSR;
                    if (ShowLinkedRequestColumn == true)
                    {
                        GridColumn linkedColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
                        linkedColumn.Moniker = "Welririx.CRM.ServiceRequest";
                        linkedColumn.ConvertNullRecs = true;
                        linkedColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                        linkedColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
                        // This column is marked ExcludeFromUniqueId; the column built in
                        // InitialLoad does not set this.
                        linkedColumn.ExcludeFromUniqueId = true;
                        gsInspectionReq.AddColumn(linkedColumn);
                    }

                    //Redo search with the where ops set
                    result = PerformSearch();


                }

            }
            return result;
        }

        /// <summary>
        /// DB Search
        /// </summary>
        /// <returns></returns>
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            //For Search Grid
            string provider = "CRM";
            string serviceRequest = m_SERVREQ;

            string responsibility = GetStateValue("Responsibility") as string;
            string inspectorID = GetStateValue("InspectorID") as string;
            // The value is cast directly, so a search needs ShowLinkedRequests set first;
            // InitialLoad and OnLinkedRequestsChange are the places where it is set.
            bool showLinkedReq = (bool)GetStateValue("ShowLinkedRequests");

            DBOperativeCollection DBOpsAndCol = new DBOperativeCollection();
            // Every search requires WasInspected to be Y, and each filter below is added to this
            // same collection.
            DBOpsAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".WasInspected", ComparisonOperator.EQ, "Y"));

            DBOperativeCollection DBOpsSubAndCol = new DBOperativeCollection();
            DBOpsSubAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".IsResolved", ComparisonOperator.EQ, "N"));
            DBOpsSubAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".IsResolved", ComparisonOperator.IS, "null"));
            // The two IsResolved tests form one nested group with the OR and AND joiners, so a
            // request counts as unresolved when the flag is N or null.
            DBOpsAndCol.Add(new IDOpNestCollection(DBOpsSubAndCol, Concatinator.OR, Concatinator.AND));

            // A null, empty or whitespace-only responsibility adds no filter; any other value must
            // equal the Responsibility code.
            if (responsibility != null && responsibility.Trim() != "")
                DBOpsAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Responsibility.Code", ComparisonOperator.EQ, responsibility));

            // The inspector ID is trimmed before the empty check, so a blank entry of spaces
            // applies no inspector filter, as for the responsibility above.
            if (inspectorID != null && inspectorID.Trim() != "")
                DBOpsAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Inspector.EmployeeID", ComparisonOperator.EQ, inspectorID));

            //when showLinkedReq is false, Do not show the ones with linked SR
            if (!showLinkedReq)
                DBOpsAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".LinkedServiceRequest.ServiceRequestNumber", ComparisonOperator.EQ, 1));

            //Search for SMQ
            result = PerformSearchAddingWhereOps(DBOpsAndCol);

            return result;
        }

        /// <summary>
        /// Any keys passed by the callback are ignored; the search reuses the filters in state, and
        /// the selection is cleared afterwards so rows picked before the reload do not stay
        /// selected.
        /// </summary>
        public Result ReloadGridData(params object[] keys)
        {
            Result result = Result.Success;

            result = PerformSearch();
            GridState gsInspectionReq = GetControlValueContaining("gdInspectedReq") as GridState;
            if (gsInspectionReq != null && gsInspectionReq.SelectedRows.Count > 0)
            {
                gsInspectionReq.SelectedRows.Clear();
            }


            return result;
        }

        /// <summary>
        /// Search for inspected requests
        /// </summary>
        /// <param name="dsp"></param>
        /// <returns></returns>
        private Result SearchInspectedRequest(out DataSetPager dsp)
        {
            // Builds and runs its own query into a paged data set. It uses the display columns
            // below and the same inspected and unresolved conditions, but its responsibility and
            // inspector checks do not trim, and it has no linked-request condition.
            Result result = Result.Success;
            dsp = null;

            string responsibility = GetStateValue("Responsibility") as string;
            string inspectorId = GetStateValue("InspectorID") as string;

            string provider = "CRM";
            string serviceRequest = m_SERVREQ;

            #region Build Display Fields

            DBOperativeCollection displayFields = new DBOperativeCollection();
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".ServiceRequestNumber"));
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Priority.Code"));
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".InspectedDateTime"));
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".ResolutionDueDateTime"));
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Inspector.EmployeeID"));
            displayFields.Add(new IDOperativeByCommonID(provider, serviceRequest + ".RequestType.RequestType"));

            // The same address component first adds its display fields under the
            // ServiceRequest.Address path and later adds its tables to the schema, so one instance
            // serves both steps.
            IAddress address = (IAddress)NewComponent("Welririx.Property.Address");
            address.GetSearchParams(provider, serviceRequest + ".Address", displayFields, null, null, false, false);
            #endregion

            #region Build Displayed Where Ops

            DBOperativeCollection dboAndCol = new DBOperativeCollection();
            dboAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".WasInspected", ComparisonOperator.EQ, "Y"));

            DBOperativeCollection dboSubAndCol = new DBOperativeCollection();
            dboSubAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".IsResolved", ComparisonOperator.EQ, "N"));
            dboSubAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".IsResolved", ComparisonOperator.IS, "null"));
            dboAndCol.Add(new IDOpNestCollection(dboSubAndCol, Concatinator.AND, Concatinator.OR));

            if (responsibility != null && responsibility != "")
                dboAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Responsibility.Code", ComparisonOperator.EQ, responsibility));

            if (inspectorId != null && inspectorId != "")
                dboAndCol.Add(new IDOperativeByCommonID(provider, serviceRequest + ".Inspector.EmployeeID", ComparisonOperator.EQ, inspectorId));

            #endregion

            //Build Search Schema
            DataSource ds = new DataSource();

            if (ds != null)
            {
                CDBSchema schema = null;
                // The schema starts from the Priority table, and each later table is added only
                // while every earlier step succeeded; the first failing result stops the chain and
                // is returned.
                SchemaLoader sl = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());

                #region Add code tables for display fields

                result = sl.GenerateSchemaByCommonID(provider, serviceRequest + ".Priority", ref schema);

                if (result.IsSuccess == true)
                    result = sl.AddToSchemaByCommonID(provider, serviceRequest + ".Inspector", ref schema);

                if (result.IsSuccess == true)
                    result = sl.AddToSchemaByCommonID(provider, serviceRequest + ".RequestType", ref schema);

                if (result.IsSuccess == true)
                    result = address.AddTablesToSchema(sl, provider, serviceRequest + ".Address", ref schema);

                if (result.IsSuccess == true)
                    result = sl.AddToSchemaByCommonID(provider, serviceRequest + ".Responsibility", ref schema);
                #endregion

                if (result.IsSuccess == true)
                    result = ds.Init(schema, CurrentUser.GetProvider());

                if (result.IsSuccess == true)
                {
                    // At most 200 records are selected into dsp; dsp stays null when any earlier
                    // step failed.
                    ds.MaxRecords = 200;
                    result = ds.Select_AsSingleTable(displayFields, dboAndCol, null, ref dsp);
                }


            }
            return result;
        }
        #endregion
        #region WUIs

        /// <summary>
        /// Finds the to-be-resolved list user control that is being shown.
        /// </summary>
        /// <returns>The ToBeResolvedList1 control if it is on the form.  NULL if it is not.</returns>
        private Control GetUserControl()
        {
            // Returns the first ToBeResolvedList1 among the direct children of the page's first
            // HtmlForm, or null when there is none. Any exception, including one from a page that
            // is not a CustomSearch, is shown in an error box, and null is returned.
            Control cont = null;
            try
            {
                CustomSearch p = Page as CustomSearch;

                //look in each top level control for the form
                foreach (Control c in p.Controls)
                {
                    //the first control that is an html form is where we want to look for the user control
                    if (c is System.Web.UI.HtmlControls.HtmlForm)
                    {
                        //if the control is a particular user control, then stop looking
                        foreach (Control u in c.Controls)
                              if (u is ToBeResolvedList1)
                            {
                                cont = u;
                                // This break leaves only the inner loop; the break after it ends
                                // the search of the top-level controls.
                                break;
                            }

                        //there can't ever be another form, so leave
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return cont;
        }

        /// <summary>
        /// Method to handle session expiration
        /// </summary>
        /// <returns></returns>
        protected Result HandleSessionExpiration()
        {
            Result result = Result.Success;
            // The view closes only when the message box opened successfully; otherwise the message
            // box's failure is returned.
            result = OpenMessageBox("Your session has expired.");
            if (result.IsSuccess == true)
            {
                result = CloseView();
            }
            return result;
        }

        #endregion
    }
}
