/*
 * Lists service requests that were inspected but are not resolved (WasInspected 'Y', IsResolved
 * 'N' or null) for the inspector in state "InspectorID", and applies bulk changes to the selected
 * rows. Grid setup and refresh work like the resolved list, but sort by inspection date. Each
 * popup handler validates its page, then closes the modal view through ClosePopupWithAction,
 * passing an action code and its values for UpdateServiceRequest. UpdateServiceRequest reads the
 * grid ID saved under "CRMTODOListGridID" and the component registered as "ServiceRequest". This
 * class writes neither, so both must exist before the call. It then applies the action to each
 * selected request number and reloads the grid.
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
using System;
using System.Collections;
using System.Collections.Specialized;

namespace Welririx.CRM
{
    public class MyWelririxUnresolvedRequestsApplet : VisualApplet, IToDoList
    {
        /// <summary>
        /// Component ID that UpdateServiceRequest looks up in CompList, and the prefix of every
        /// common ID in the search.
        /// </summary>
        private const string m_ServiceRequestCompID = "ServiceRequest";

        /// <summary>
        /// With InspectorID cleared, later searches no longer filter by inspector and return
        /// matching requests for all inspectors.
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
        /// Reruns the search with the InspectorID in state and loads its first table into the given
        /// grid state. The user and parameters are unused. On failure or a null pager, the grid
        /// state is left as it was and the search result is returned.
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
        /// The user's employee ID is saved before the first search because the search reads it from
        /// state; user.Employee must not be null. Columns are built only after a successful search.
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
                // Most recently inspected requests come first.
                grid.SortColumn = "ServiceRequest.InspectedDateTime";
                grid.SortAscending = false;
                // Request number is numeric with no decimals, zooms to the request info viewer and
                // also serves as the row key. It must stay the first column, because
                // UpdateServiceRequest reads request numbers from cell 0.
                GridColumn c0 = new GridColumn("ServiceRequest.ServiceRequestNumber", "Request #", "ServiceRequest.ServiceRequestNumber");
                c0.DataType = DataType.Numeric;
                c0.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
                c0.DecimalPlaces = 0;
                c0.Moniker = "Welririx.CRM.ServiceRequest";
                c0.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";

                // Field names must match the common IDs selected in SearchCheckToDoRequests. There
                // is no resolved-date column because that field is not selected here.
                GridColumn cInspected = new GridColumn("ServiceRequest.InspectedDateTime", "Completed", "ServiceRequest.InspectedDateTime");

                GridColumn cpriority = new GridColumn("ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code");

                GridColumn cduedate = new GridColumn("ServiceRequest.ResolutionDueDateTime", "Resolution Due", "ServiceRequest.ResolutionDueDateTime");

                GridColumn cOrigDt = new GridColumn("ServiceRequest.InitiatedDateTime", "Request Date", "ServiceRequest.InitiatedDateTime");

                GridColumn cType = new GridColumn("ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType");

                GridColumn cAddress = new GridColumn("ServiceRequest.Address", "Address", "ServiceRequest.Address");

                GridColumn cResp = new GridColumn("ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code");

                Grid g = grid;

                if (g != null && c0 != null && cAddress != null && cType != null && cpriority != null && cResp != null && cInspected != null && cduedate != null && cOrigDt != null)
                {
                    cInspected.Width = 100;
                    cpriority.Width = 50;
                    cduedate.Width = 100;
                    cType.Width = 70;
                    cOrigDt.Width = 100;
                    cResp.Width = 80;
                    cAddress.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
                    cAddress.SourceMode = "Compact";

                    // Clearing first keeps a second initialization from appending another set; the
                    // add order sets the column order.
                    g.Columns.Clear();
                    g.Columns.Add(c0);
                    g.Columns.Add(cInspected);
                    g.Columns.Add(cpriority);
                    g.Columns.Add(cduedate);
                    g.Columns.Add(cOrigDt);
                    g.Columns.Add(cType);
                    g.Columns.Add(cAddress);
                    g.Columns.Add(cResp);

                    // With a null pager the grid keeps its columns and no rows are added.
                    if (qdsp != null)
                        r = g.AddData(qdsp.Tables[0]);
                }
            }

            return r;
        }

        /// <summary>
        /// Adds no commands; the changes here come in through the popup handlers and
        /// UpdateServiceRequest.
        /// </summary>
        public Result PopulateToDoListActionCommands(MenuCommandCollection commands)
        {
            return Result.Success;
        }

        public Result OnValidate()
        {
            return Result.Success;
        }

        /// <summary>
        /// objParams[0] is the action code and the rest are its values: "Assign" takes an inspector
        /// and a schedule start, "Resp" a responsibility, "Priority" a priority, "Schd" a schedule
        /// start, and "Link" a request number to link to. An unknown code changes nothing but still
        /// reloads the grid. If no component is registered, the grid is also reloaded without
        /// changes.
        /// </summary>
        public Result UpdateServiceRequest(params object[] objParams)
        {
            Result rslt = Result.Success;

            //get param
            string sBaseGridID = GetStateValue("CRMTODOListGridID") as string;

            // The saved ID must resolve to a GridState, because gs.SelectedRows is read below
            // without a null check whenever the component exists.
            GridState gs = GetControlValue(sBaseGridID) as GridState;

            IServiceRequest cptServReq = (IServiceRequest)CompList.GetByID(m_ServiceRequestCompID);

            if (cptServReq != null)
            {
                ArrayList arrSRNum = new ArrayList();

                foreach (GridState.GridRow gdRow in gs.SelectedRows)
                {
                    // Request numbers come from the first cell of each row, not from the row key
                    // as in check-in. Reordering the grid columns would feed the wrong values
                    // here.
                    int num = Converter.CastToInt(gdRow.Cells[0].Value);
                    arrSRNum.Add(num);
                }

                // objParams needs at least one element. Every action reads index 1, and "Assign"
                // also reads index 2.
                string action = objParams[0].ToString();
                string sRepair = "";

                if (action == "Assign")
                {
                    string sInspector = objParams[1].ToString();
                    // The schedule start arrives as text and is parsed with the current culture.
                    // An empty control is sent as the text of DateTime(1, 1, 1), which parses back
                    // to the same value.
                    DateTime dSchedStrt = DateTime.Parse(objParams[2].ToString());
                    rslt = cptServReq.AssignInspector(arrSRNum, sInspector, dSchedStrt);
                }
                else if (action == "Resp")
                {
                    string sResp = objParams[1].ToString();
                    rslt = cptServReq.ChangeResponsibility(arrSRNum, sResp);
                }
                else if (action == "Priority")
                {
                    string sPriority = objParams[1].ToString();
                    rslt = cptServReq.ChangePriority(arrSRNum, sPriority);
                }
                else if (action == "Schd")
                {
                    DateTime dSchedStrt = DateTime.Parse(objParams[1].ToString());
                    rslt = cptServReq.ChangeScheduleStartDateTime(arrSRNum, dSchedStrt);
                }
                else if (action == "Link")
                {
                    int iLinkSrv = Converter.CastToInt(objParams[1]);
                    // Only LinkServiceRequest can fill sRepair; any non-empty text there is
                    // treated as a message to show.
                    rslt = cptServReq.LinkServiceRequest(arrSRNum, iLinkSrv, ref sRepair);
                }

                // A failed call or a message from linking opens a message box with sRepair and
                // adds its result to rslt. If the call fails without a message, the box text is
                // empty.
                if (rslt.IsSuccess && sRepair == "")
                {
                    // refreash service inspector if applicable
                    if (action == "Assign")
                    {
                        // After an assignment, the component's inspector is set back to the list's
                        // own inspector from state.
                        cptServReq.Inspector.EmployeeID = GetStateValue("InspectorID") as string;
                    }
                }
                else
                {
                    rslt += OpenMessageBox(sRepair);
                }
            }
            // The grid is reloaded only while rslt is still a success. The reload's own result is
            // not returned.
            if (rslt.IsSuccess)
            {
                //Update Grid
                UpdateToDoListGrid(sBaseGridID, gs, CurrentUser, null);
            }

            return rslt;
        }

        /// <summary>
        /// Closes the popup with false and names no method to run, unlike ClosePopupWithAction.
        /// </summary>
        public Result ClosePopupNoAction()
        {
            Result rslt = Result.Success;
            rslt = CloseModalView(false);
            return rslt;
        }

        /// <summary>
        /// Passes the inspector and schedule start under code "Assign". An empty schedule control
        /// becomes the string of new DateTime(1, 1, 1), which equals DateTime.MinValue, so
        /// UpdateServiceRequest always gets text it can parse.
        /// </summary>
        public Result OnAssignTo()
        {
            Result rslt = Result.Success;

            // If validation fails, the popup stays open and Success is returned.
            if (ValidatePageControls()) // Validate page controls
            {
                object oInspector = GetControlValue("ebAssignTo");
                object dSchedStrt = GetControlValue("ebScheduleOn");
                if (dSchedStrt == null || dSchedStrt.ToString() == "")
                {
                    DateTime dSchd = new DateTime(1, 1, 1);
                    dSchedStrt = dSchd.ToString();
                }
                rslt = ClosePopupWithAction("Assign", oInspector, dSchedStrt);
            }
            return rslt;
        }

        /// <summary>
        /// Passes the new responsibility under code "Resp"; failed validation leaves the popup
        /// open.
        /// </summary>
        public Result OnChangeResp()
        {
            Result rslt = Result.Success;

            if (ValidatePageControls()) // Validate page controls
            {
                object oResp = GetControlValue("ebNewResp");
                rslt = ClosePopupWithAction("Resp", oResp);
            }

            return rslt;
        }

        public Result OnLinkSR() // This method closes the popup and sends information back to the server
        {
            Result rslt = Result.Success;

            if (ValidatePageControls()) // Validate page controls
            {
                // ebLinkTo may hold a key copied from a picked grid row by CallBackDelegate.
                object oSrv = GetControlValue("ebLinkTo");
                rslt = ClosePopupWithAction("Link", oSrv);
            }

            return rslt;
        }

        public Result OnSchedule() // This method closes the popup and sends information back to the server
        {
            Result rslt = Result.Success;

            // Unlike OnAssignTo, this returns early, with the same result: Success and an open
            // popup.
            if (!ValidatePageControls()) // Validate page controls
                return rslt;

            object dSchedStrt = GetControlValue("ebScheduleOn");

            // Same empty-date replacement as assignment, after the page controls are validated.
            if (dSchedStrt == null || dSchedStrt.ToString() == "")
            {
                DateTime dSchd = new DateTime(1, 1, 1);
                dSchedStrt = dSchd.ToString();
            }
            rslt = ClosePopupWithAction("Schd", dSchedStrt);
            return rslt;
        }
        public Result ClosePopupWithAction(params object[] args) // This method closes the popup and sends information back to the server
        {
            // Names UpdateServiceRequest together with args. Every handler puts the action code
            // first, matching objParams[0] there.
            return CloseModalView("UpdateServiceRequest", args);
        }
        /// <summary>
        /// Copies the selected key of a picked grid into ebLinkTo. A first argument that is not a
        /// GridState, or a grid with no selection, is ignored and Success is returned.
        /// </summary>
        public Result CallBackDelegate(params object[] info)
        {
            Result r = Result.Success;

            if (info != null && info.Length > 0 && (info[0] is GridState))
            {
                GridState g = info[0] as GridState;
                if (g.SelectedKey != null)
                {
                    string sFMIS = g.SelectedKey.ToString();
                    SetControlValue("ebLinkTo", sFMIS);
                }
            }

            return r;
        }

        /// <summary>
        /// The select list is the same as the resolved list's but without ResolvedDateTime. The
        /// filter has three parts: WasInspected 'Y', IsResolved 'N' or null, and optionally the
        /// inspector. Schema steps run in order and stop at the first failure, which is returned
        /// with dsp left null.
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
            // Only inspected requests match; the group holds this single test.
            criteria2.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".WasInspected", ComparisonOperator.Equal, "Y"));
           
            search.Add(new IDOpNestCollection(criteria2, Concatinator.Or, Concatinator.And));

            DBOperativeCollection criteria3 = new DBOperativeCollection();
            criteria3.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".IsResolved", ComparisonOperator.Equal, "N"));
            // A request with no IsResolved value counts as unresolved, so a null test using the Is
            // operator sits in the same group as the 'N' test, and the group's Or argument joins
            // the two.
            criteria3.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".IsResolved", ComparisonOperator.Is, "null"));

            search.Add(new IDOpNestCollection(criteria3, Concatinator.Or, Concatinator.And));

            // With no inspector in state, matching requests for all inspectors are returned.
            if (sInspector != null && sInspector != "")
            {
                search.Add(new IDOperativeByCommonID(scomponentName, sComponentID + ".Inspector.EmployeeID", ComparisonOperator.Equal, sInspector));
            }

            DataSource _DataSource = new DataSource();
            if (_DataSource != null)
            {
                SchemaLoader loader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());

                CDBSchema schema = null;
                // Inspector is added to the schema for the Inspector.EmployeeID filter, even
                // though no inspector field is selected.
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
