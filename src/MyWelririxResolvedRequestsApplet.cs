/*
 * Lists service requests marked resolved (IsResolved = 'Y') in a to-do grid, filtered to the
 * inspector whose employee ID is held in the state value "InspectorID". InitializeToDoListGrid
 * stores the current user's employee ID in that state, runs SearchCheckToDoRequests and builds the
 * columns. UpdateToDoListGrid reruns the same search into an existing GridState. The one action
 * command routes to CheckInRequests, which calls SetServiceRequestNotMobile for each selected
 * request and then reloads the grid. The search reads InspectorID from state, so the ID has to be
 * saved before a search for the filter to apply; CleanUpStateSettings removes it.
 */
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Property;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Navigation;
using System.Collections.Specialized;

namespace Welririx.CRM
{
	public class MyWelririxResolvedRequestsApplet : VisualApplet, IToDoList
	{
        /// <summary>
        /// Component ID that AddComponent registers request components under, and the prefix of
        /// every common ID in the search, e.g. "ServiceRequest.ResolvedDateTime".
        /// </summary>
        private const string m_ServiceRequestCompID = "ServiceRequest";

        /// <summary>
        /// Once InspectorID is cleared, a later search skips the inspector test and returns
        /// resolved requests for all inspectors.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue("InspectorID");
        }

        public override Result InitView()
        {
            Result r = Result.Success;

            return r;
        }

        /// <summary>
        /// Reruns the search with whatever InspectorID is in state and hands the first table to the
        /// grid state. The user and parameter arguments are not used. If the search fails or yields
        /// no pager, the grid state is left as it was and the search result is returned.
        /// </summary>
        public Result UpdateToDoListGrid(string sGridId, GridState oGridState, IAccessUser oUser, StringDictionary oParameters)
        {
            Result r = Result.Success;
            DataSetPager dsp = null;

            r = SearchCheckToDoRequests(out dsp);

            if (r.IsSuccess && dsp != null)
            {
                r = oGridState.AddData(dsp.Tables[0], false);
            }
            return r;
        }

        /// <summary>
        /// The employee ID is saved before searching because SearchCheckToDoRequests reads it back
        /// from state; user.Employee must not be null. On a failed search the grid is not laid out
        /// and the failure is returned.
        /// </summary>
        public Result InitializeToDoListGrid(Grid grid, IAccessUser user, StringDictionary parameters)
        {
            Result r = Result.Success;

            string sInspector = user.Employee.EmployeeID;
            SaveStateValue("InspectorID", sInspector);

            DataSetPager qdsp = null;

            r = SearchCheckToDoRequests(out qdsp);
            if (r.IsSuccess)
            {
                grid.UseBindForId = true;
                // Newest resolutions come first: the grid sorts descending on the same field name
                // the search selects.
                grid.SortColumn = "ServiceRequest.ResolvedDateTime";
                grid.SortAscending = false;
                // The request-number column is numeric with no decimals and is set to zoom through
                // SRInfoViewerChildApplet using its own value.
                GridColumn c0 = new GridColumn("ServiceRequest.ServiceRequestNumber", "Request #", "ServiceRequest.ServiceRequestNumber");
                c0.DataType = DataType.Numeric;
                c0.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
                c0.DecimalPlaces = 0;
                c0.Moniker = "Welririx.CRM.ServiceRequest";
                c0.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                // The request number is the row key that CheckInRequests casts to int for each
                // selected row.
                grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";

                // Each column's field name matches a common ID selected in
                // SearchCheckToDoRequests, so keep the two lists in step when adding or removing a
                // column.
                GridColumn cInspected = new GridColumn("ServiceRequest.ResolvedDateTime", "Resolved", "ServiceRequest.ResolvedDateTime");

                GridColumn cWasInspected = new GridColumn("ServiceRequest.InspectedDateTime", "Completed", "ServiceRequest.InspectedDateTime");

                GridColumn cpriority = new GridColumn("ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code");

                GridColumn cduedate = new GridColumn("ServiceRequest.ResolutionDueDateTime", "Resolution Due", "ServiceRequest.ResolutionDueDateTime");

                GridColumn cOrigDt = new GridColumn("ServiceRequest.InitiatedDateTime", "Request Date", "ServiceRequest.InitiatedDateTime");

                GridColumn cType = new GridColumn("ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType");

                // The address fields come from GetSearchParams in the search, and this column
                // takes its source from the address columns applet in Compact mode.
                GridColumn cAddress = new GridColumn("ServiceRequest.Address", "Address", "ServiceRequest.Address");

                GridColumn cResp = new GridColumn("ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code");

                Grid g = grid;

                if (g != null && c0 != null && cAddress != null && cType != null && cpriority != null &&
                    cResp != null && cInspected != null && cWasInspected != null && cduedate != null && cOrigDt != null)
                {
                    cInspected.Width = 100;
                    cWasInspected.Width = 100;
                    cpriority.Width = 50;
                    cduedate.Width = 100;
                    cType.Width = 70;
                    cOrigDt.Width = 100;
                    cResp.Width = 80;
                    cAddress.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
                    cAddress.SourceMode = "Compact";

                    // Columns are cleared first so a second initialization does not append another
                    // set; the add order sets the column order.
                    g.Columns.Clear();
                    g.Columns.Add(c0);
                    g.Columns.Add(cInspected);
                    g.Columns.Add(cWasInspected);
                    g.Columns.Add(cpriority);
                    g.Columns.Add(cduedate);
                    g.Columns.Add(cOrigDt);
                    g.Columns.Add(cType);
                    g.Columns.Add(cAddress);
                    g.Columns.Add(cResp);

                    // With a null pager the grid keeps its columns but gets no rows, and r stays
                    // the search result.
                    if (qdsp != null)
                        r = g.AddData(qdsp.Tables[0]);
                }
            }

            return r;
        }

        public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
        {
            // The second argument names CheckInRequests, the handler for the selected rows.
            commands.Add(new MenuCommand("Check In Selected Items", "CheckInRequests"));

            return Result.Success;
        }

        public Result OnValidate()
        {
            return Result.Success;
        }

        /// <summary>
        /// The grid is found by a control ID containing sGridID, and that ID is saved as
        /// "CRMTODOListGridID" before any change. Row results are combined with +=, so every
        /// selected row is still processed after a failure, but any failure skips the reload. With
        /// no selection, nothing changes and Success is returned.
        /// </summary>
        public Result CheckInRequests(string sGridID)
        {
            Result r = Result.Success;

            GridState g = GetControlValueContaining(sGridID) as GridState;

            if (g != null && g.SelectedRows != null && g.SelectedRows.Count > 0)
            {
                SaveStateValue("CRMTODOListGridID", sGridID);
                foreach (GridState.GridRow gdRow in g.SelectedRows)
                {
                    // A new component is created per row and registered under the same component
                    // ID each time. The row key must be a boxed int, because the unboxing cast
                    // throws otherwise.
                    IServiceRequest cptServReq = NewComponent("Welririx.CRM.ServiceRequest", CurrentUser) as IServiceRequest;
                    cptServReq.ServiceRequestNumber = (int)gdRow.Key;
                    AddComponent(cptServReq, m_ServiceRequestCompID);
                    r += cptServReq.SetServiceRequestNotMobile();
                }

                if (r.IsSuccess)
                {
                    // The reload's result is not added to r, so the method returns the check-in
                    // result even if the reload fails.
                    UpdateToDoListGrid(sGridID, g, CurrentUser, null);
                }
            }

            return r;
        }

        /// <summary>
        /// ops is the select list: eight request fields plus the address fields that
        /// GetSearchParams appends. search is the filter. Each schema step runs only if the
        /// previous one succeeded, the first failing Result is returned, and dsp stays null when
        /// any step before the select fails.
        /// </summary>
        private Result SearchCheckToDoRequests(out DataSetPager dsp)
        {
            Result rslt = Result.Success;
            dsp = null;

            string sInspector = GetStateValue("InspectorID") as string;

            // Get our DataSource
            string scomponentName = "CRM";
            string sComponentID = m_ServiceRequestCompID;

            DBOperativeCollection ops = new DBOperativeCollection();
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".ServiceRequestNumber"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".ResolvedDateTime"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".InspectedDateTime"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".Priority.Code"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".ResolutionDueDateTime"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".InitiatedDateTime"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".RequestType.RequestType"));
            ops.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".Responsibility.Code"));

            IAddress addrComp = (IAddress)NewComponent("Welririx.Property.Address");


            addrComp.GetSearchParams(scomponentName, sComponentID + ".Address", ops, null, null, false, false);

            DBOperativeCollection search = new DBOperativeCollection();
            DBOperativeCollection criteria2 = new DBOperativeCollection();
            // Only requests whose IsResolved equals 'Y' match; the nested collection holds this
            // single test.
            criteria2.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".IsResolved", ComparisonOperator.Equal, "Y"));
            search.Add(new IDOpNestCollection(criteria2, Concatinator.Or, Concatinator.And));

            // A missing or empty InspectorID drops the inspector test.
            if (sInspector != null && sInspector != "")
            {
                search.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".Inspector.EmployeeID", ComparisonOperator.Equal, sInspector));
            }

            DataSource _DataSource = new DataSource();
            if (_DataSource != null)
            {
                SchemaLoader loader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());

                CDBSchema schema = null;
                // The schema starts from the Priority common ID and then adds Responsibility,
                // Inspector, RequestType and the address tables. Inspector is needed for the
                // Inspector.EmployeeID filter even though no inspector field is selected.
                rslt = loader.GenerateSchemaByCommonID(scomponentName, sComponentID + ".Priority", out schema);
                if (rslt.IsSuccess)
                    rslt = loader.AddToSchemaByCommonID(scomponentName, sComponentID + ".Responsibility", ref schema);
                if (rslt.IsSuccess)
                    rslt = loader.AddToSchemaByCommonID(scomponentName, sComponentID + ".Inspector", ref schema);
                if (rslt.IsSuccess)
                    rslt = loader.AddToSchemaByCommonID(scomponentName, sComponentID + ".RequestType", ref schema);

                if (rslt.IsSuccess)
                    rslt = addrComp.AddTablesToSchema(loader, scomponentName, sComponentID + ".Address", ref schema);

                if (rslt.IsSuccess)
                    rslt = _DataSource.Init(schema, CurrentUser.GetProvider());

                if (rslt.IsSuccess)
                    rslt = _DataSource.Select_AsSingleTable(ops, search, null, out dsp);
            }

            return rslt;
        }
    }
}
