/*
 * Runs a dispatch screen that lists service requests that are unassigned, uninspected and
 * unresolved, and lets the user assign, reschedule, reprioritise, re-own, link or unlink them in
 * bulk. The targets come either from ticked rows in the search grid or from a component list
 * handed in by a map drawer. Each Open…Window method records which of the two is the source and
 * the current page in session state, then opens a modal popup. The popup handler validates its
 * input and closes with an action name and arguments for UpdateServiceRequest.
 * UpdateServiceRequest reads that same state to build the list of request numbers, calls the
 * matching ServiceRequest operation and reloads the grid.
 */
using System;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using static Welririx.Core.Context;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Prefs;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Property;
using Welririx.Config;
using Welririx.Search;


namespace Welririx.CRM
{
    public class DispatchApplet : SearchApplet
    {
        /// <summary>
        /// Component-list ID of the ServiceRequest that SetDefaultValues adds and the update and
        /// link methods look up; when it is missing, they handle the call as an expired session.
        /// </summary>
        private const string m_SERVREQ = "ServiceRequest";
        /// <summary>
        /// Control ID of the search grid whose selected rows are the targets when no map-drawer
        /// source is recorded.
        /// </summary>
        private const string m_Search_Grid_ID = "gdDispatchList";
        /// <summary>
        /// State key holding the ComponentList passed in by a map-drawer action, read back by
        /// UpdateServiceRequest.
        /// </summary>
        private const string m_MAPDRAWERLIST = "MapDrawerList";
        private const string m_MAPDRAWER = "MapDrawer";
        /// <summary>
        /// State key recording where the open popup came from; it holds m_MAPDRAWER for drawer
        /// actions and is cleared for grid actions, and UpdateServiceRequest uses it to choose the
        /// target list.
        /// </summary>
        private const string m_CHANGEWINDOWSOURCE = "ChangeWindowSource";


        #region overridden methods
        protected override string PageUrl
        {
            get { return base.PagePath + "/DispatchRequests.ascx"; }
        }

        /// <summary>
        /// The component list is cleared and rebuilt with one ServiceRequest whose responsibility
        /// code is seeded from the "Responsibility" state value, or "" when none is saved. Each
        /// step runs only if the previous one succeeded.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result result = Result.Success;

            result = base.SetDefaultValues();
            if (result.IsSuccess)
            {
                result = this.CompList.Clear();
            }

            // serviceRequest (add to component list)
            if (result.IsSuccess && this.CompList.GetByID(m_SERVREQ) == null)
            {
                IServiceRequest serviceRequest = (IServiceRequest)base.NewComponent("Welririx.CRM.ServiceRequest", base.CurrentUser);
                if (serviceRequest != null)
                {
                    string responsibility = "";
                    if (this.GetStateValue("Responsibility") != null)
                    {
                        responsibility = this.GetStateValue("Responsibility") as string;
                    }
                    serviceRequest.Responsibility.Code = responsibility;
                    this.CompList.Add(serviceRequest, m_SERVREQ);
                }
            }

            return result;
        }

        /// <summary>
        /// Clears every state key this applet writes so a later visit starts from defaults and not
        /// from a stale drawer list, filter or page marker.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            this.ClearStateValue("Responsibility");
            this.ClearStateValue("DispReqDataTable");
            this.ClearStateValue("CurrentPage");
            this.ClearStateValue(m_CHANGEWINDOWSOURCE);
            this.ClearStateValue(m_MAPDRAWERLIST);
            this.ClearStateValue("ShowLinkedRequests");
        }

        /// <summary>
        /// Marks the current page as the main list, so that InitialLoad configures the grid and
        /// preference controls and not a popup page.
        /// </summary>
        public override Result InitView()
        {
            Result result = Result.Success;

            result = base.InitView(false, PageUrl);
            if (result.IsSuccess)
            {
                this.SaveStateValue("CurrentPage", "DispatchRequests.aspx");
            }

            return result;
        }

        /// <summary>
        /// Grid setup runs only when "CurrentPage" is the main list. Popups opened by
        /// OpenChangeWindow overwrite that value with their own page name, so their loads skip this
        /// block.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = base.InitialLoad();

            if (result.IsSuccess)
            {
            
                this.IsClean = true;
                this.CompList.Add("Welririx.Property.Address", "Address");
                string currentPage = this.GetStateValue("CurrentPage") as string;
                if (currentPage.CompareTo("DispatchRequests.aspx") == 0)
                {
                    CheckBox checkShowLinkedRequests = (CheckBox)this.GetByID("SearchCheck_cbShowLinkedRequests");
                    Grid searchGrid = (Grid)this.GetByID(m_Search_Grid_ID);
                    //Named Prefs
                    if (checkShowLinkedRequests != null && searchGrid != null)
                    {
                        // The per-user "ShowLinkedRequests" preference drives both the checkbox
                        // and the "ShowLinkedRequests" state value. PerformSearch casts that state
                        // value to bool, so it is always set on this path, with false when no
                        // preference exists.
                        object showLinkedServReqPref = CurrentUser.Preferences["DispatchApplet", "ShowLinkedRequests"];
                        if (showLinkedServReqPref == null)
                        {
                            checkShowLinkedRequests.Checked = false;
                            this.SaveStateValue("ShowLinkedRequests", false);
                        }
                        else
                        {
                            checkShowLinkedRequests.Checked = (bool)showLinkedServReqPref;
                            // The "Linked To" column is added only when the preference is true.
                            // HideAlways is therefore false here, and the column zooms to the info
                            // viewer for the linked request.
                            if ((bool)showLinkedServReqPref)
                            {
                                GridColumn linkedColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
                                linkedColumn.HideAlways = !checkShowLinkedRequests.Checked;
                                linkedColumn.Moniker = "Welririx.CRM.ServiceRequest";
                                linkedColumn.ConvertNullRecs = true;
                                linkedColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                                linkedColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
                                linkedColumn.ExcludeFromUniqueId = true;
                                searchGrid.Columns.Add(linkedColumn);
                            }
                            this.SaveStateValue("ShowLinkedRequests", showLinkedServReqPref);

                        }
                    }

                    // Re-saves the responsibility filter, normalising a missing value to "" so
                    // later reads get a string.
                    string responsibility = "";
                    if (this.GetStateValue("Responsibility") != null)
                    {
                        responsibility = this.GetStateValue("Responsibility") as string;
                    }
                    this.SaveStateValue("Responsibility", responsibility);
                }
            }

            return result;
        }
        #endregion

        #region action handling
        /// <summary>
        /// Each map-drawer opener saves the drawer's components before OpenChangeWindow runs with
        /// source m_MAPDRAWER. The popup's eventual update then targets those requests and not the
        /// grid selection.
        /// </summary>
        public Result OpenSchdInspWindowFromMapDrawer(ComponentList complist)
        {
            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            return OpenChangeWindow("SchedulePopup.aspx", null, "Schedule Inspection", m_MAPDRAWER);
        }

        public Result OpenAssignToWindowFromMapDrawer(ComponentList complist)
        {
            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            return OpenChangeWindow("AssignToPopup.aspx", null, "Assign Inspector", m_MAPDRAWER);
        }

        public Result OpenChangeRespWindowFromMapDrawer(ComponentList complist)
        {
            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            return OpenChangeWindow("ChangeRespPopup.aspx", null, "Change Service Request Responsibility", m_MAPDRAWER);
        }

        public Result OpenChangePriWindowFromMapDrawer(ComponentList complist)
        {
            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            return OpenChangeWindow("ChangePriorityPopup.aspx", null, "Change Service Request Priority", m_MAPDRAWER);
        }

        /// <summary>
        /// The link popup URL carries the current linked number as "link" only when it exceeds 1. A
        /// value of 1 is passed to mean no link. For example, 1 gives "LinkSRPopup.aspx?link=",
        /// while 57 gives "LinkSRPopup.aspx?link=57".
        /// </summary>
        public Result OpenLinkWindowFromMapDrawer(ComponentList complist)
        {
            Result result = Result.Success;

            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID(m_SERVREQ);
            if (serviceRequest != null)
            {
                int srnum = serviceRequest.LinkedServiceRequest.ServiceRequestNumber;
                string srnumber = "";
                if (srnum > 1)
                {
                    srnumber = srnum.ToString();
                }

                result = OpenChangeWindow("LinkSRPopup.aspx", "LinkSRPopup.aspx?link=" + srnumber, "Link Service Requests", m_MAPDRAWER);
            }
            else
            {
                // The ServiceRequest component is missing from the list, so the user is told the
                // session expired and the view is closed.
                result = HandleSessionExpiration();
            }

            return result;
        }

        /// <summary>
        /// Unlinks directly without a popup by linking the drawer's requests to number 1.
        /// PerformSearch treats 1 as "no link" when linked requests are hidden.
        /// </summary>
        public Result UnlinkServiceRequestFromMapDrawer(ComponentList complist)
        {
            this.SaveStateValue(m_MAPDRAWERLIST, complist);
            this.SaveStateValue(m_CHANGEWINDOWSOURCE, m_MAPDRAWER);
            object srnum = 1;
            return UpdateServiceRequest(new object[] { "Link", srnum });
        }

        /// <summary>
        /// Grid-based openers pass a null source. OpenChangeWindow then clears any drawer state and
        /// requires at least one ticked grid row.
        /// </summary>
        public Result OpenAssignToWindow()
        {
            return OpenChangeWindow("AssignToPopup.aspx", null, "Assign Inspector", null);
        }

        public Result OpenChangePriWindow()
        {
            return OpenChangeWindow("ChangePriorityPopup.aspx", null, "Change Service Request Priority", null);
        }

        public Result OpenChangeRespWindow()
        {
            return OpenChangeWindow("ChangeRespPopup.aspx", null, "Change Service Request Responsibility", null);
        }

        public Result OpenSchdInspWindow()
        {
            return OpenChangeWindow("SchedulePopup.aspx", null, "Schedule Inspection", null);
        }

        public Result OpenLinkWindow()
        {
            Result result = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID(m_SERVREQ);
            if (serviceRequest != null)
            {
                int srnum = serviceRequest.LinkedServiceRequest.ServiceRequestNumber;
                string srnumber = "";
                if (srnum > 1)
                {
                    srnumber = srnum.ToString();
                }

                result = OpenChangeWindow("LinkSRPopup.aspx", "LinkSRPopup.aspx?link=" + srnumber, "Link Service Requests", null);
            }
            else
            {
                result = HandleSessionExpiration();
            }

            return result;
        }

        /// <summary>
        /// Does nothing and returns success when no grid rows are ticked. Otherwise it links the
        /// selected requests to 1, which is the same unlink value the map-drawer variant uses.
        /// </summary>
        public Result UnlinkServiceRequest()
        {
            Result result = Result.Success;

            GridState gridState = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
            if (gridState != null && gridState.SelectedRows != null && gridState.SelectedRows.Count > 0)
            {
            
                // The ticked rows are the targets, not a drawer list left by an earlier drawer action.
                this.ClearStateValue(m_CHANGEWINDOWSOURCE);
                this.ClearStateValue(m_MAPDRAWERLIST);
                object srnum = 1;
                result = UpdateServiceRequest(new object[] { "Link", srnum });
            }

            return result;
        }

        /// <summary>
        /// Saves the responsibility entered in the search box and reloads the grid. When the box
        /// value is absent, nothing is saved or searched.
        /// </summary>
        public Result OnSearch()
        {
            Result result = Result.Success;

            if (this.GetControlValueContaining("ebResponsibility") != null)
            {
                string responsibilityCode = this.GetControlValueContaining("ebResponsibility") as string;
                this.SaveStateValue("Responsibility", responsibilityCode);
                result = ReloadGridData();
            }

            return result;
        }

        /// <summary>
        /// Called with the action name and arguments built by ClosePopupWithAction, or directly by
        /// the unlink methods. objParams[0] selects the ServiceRequest operation, and the rest are
        /// its arguments.
        /// </summary>
        public Result UpdateServiceRequest(params object[] objParams)
        {
            Result result = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID(m_SERVREQ);
            if (serviceRequest != null)
            {

                ArrayList srList = new ArrayList();
                // A recorded m_MAPDRAWER source means the targets are the saved drawer components;
                // otherwise they are the grid rows ticked at the time of the call.
                string source = this.GetStateValue(m_CHANGEWINDOWSOURCE) as string;
                if (source != null && source == m_MAPDRAWER)
                {
                    ComponentList compList = this.GetStateValue(m_MAPDRAWERLIST) as ComponentList;
                    foreach (DictionaryEntry entry in compList)
                    {
                        IServiceRequest serv = (IServiceRequest)entry.Value;
                        int srnum = serv.ServiceRequestNumber;
                        srList.Add(srnum);
                    }
                }
                else
                {
                    GridState gridState = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
                    foreach (GridState.GridRow row in gridState.SelectedRows)
                    {
                        // The request number is read from the grid's ServiceRequestNumber cell and
                        // converted with Converter.CastToInt.
                        int srnum = Converter.CastToInt(row.Cells["ServiceRequest.ServiceRequestNumber"].Value);
                        srList.Add(srnum);
                    }
                }

                string action = objParams[0].ToString();
                string errorContext = "";

                switch (action)
                {
                    case "Assign":
                        {
                            // objParams[0] - "Assign"
                            // objParams[1] - inspector employee id
                            // objParams[2] - schedule start on 

                            string employeeid = objParams[1].ToString();
                            // An empty schedule field reaches here as the string form of
                            // DateTime(1,1,1), set by OnAssignTo or OnSchedule. It is parsed back
                            // with DateTime.Parse.
                            DateTime scheddate = DateTime.Parse(objParams[2].ToString());
                            result = serviceRequest.AssignInspector(srList, employeeid, scheddate);
                        }
                        break;
                    case "Resp":
                        {
                            // objParams[0] - "Resp"
                            // objParams[1] - new responsibility 

                            string code = objParams[1].ToString();
                            result = serviceRequest.ChangeResponsibility(srList, code);
                        }
                        break;
                    case "Priority":
                        {
                            // objParams[0] - "Priority"
                            // objParams[1] - new priority 

                            string code = objParams[1].ToString();
                            result = serviceRequest.ChangePriority(srList, code);
                        }
                        break;

                    case "Schd":
                        {
                            // objParams[0] - "Schd"
                            // objParams[1] - new schedule start date
                            DateTime scheddate = DateTime.Parse(objParams[1].ToString());
                            result = serviceRequest.ChangeScheduleStartDateTime(srList, scheddate);
                        }
                        break;

                    case "Link":
                        {
                            // objParams[0] - "Link"
                            // objParams[1] - The link to number
                            int srnum = Converter.CastToInt(objParams[1]);
                            // LinkServiceRequest can report a problem through errorContext while
                            // its Result still succeeds. The success branch below therefore also
                            // requires errorContext to be empty.
                            result = serviceRequest.LinkServiceRequest(srList, srnum, ref errorContext);
                        }
                        break;
                    // Unknown action names call no operation. The result stays successful, so the
                    // grid is still reloaded.
                    default:
                        {
                        }
                        break;
                }
                if (result.IsSuccess && errorContext == "")
                {
                    // After a responsibility change, the shared component's responsibility is
                    // reset to the saved search filter and not to the code just applied.
                    if (action == "Resp")
                    {
                        serviceRequest.Responsibility.Code = this.GetStateValue("Responsibility") as string;
                    }

                    ReloadGridData();
                }
                else
                {
                    // When errorContext holds text, a message box is opened and its Result is
                    // combined with the operation's Result.
                    if (errorContext.Trim().Length > 0)
                    {
                        result = result + OpenMessageBox(errorContext);
                    }
                }
                // Restores the main-list page marker that OpenChangeWindow replaced with the
                // popup's page name.
                this.SaveStateValue("CurrentPage", "DispatchRequests.aspx");
            }
            else
            {
                result = HandleSessionExpiration();
            }
            return result;
        }

        /// <summary>
        /// Opens the info viewer child applet for the grid's selected key, converted to a request
        /// number. With no selected key, nothing happens.
        /// </summary>
        public Result OnDoubleClickToDoList()
        {
            Result result = Result.Success;
            // User Clicked on a ServiceRequest
            GridState grdDispatchList = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
            if ((grdDispatchList != null) && (grdDispatchList.SelectedKey != null))
            {
                int serviceRequestNumber = Converter.CastToInt(grdDispatchList.SelectedKey);
                result = this.CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, serviceRequestNumber);
            }

            return result;
        }

        /// <summary>
        /// Runs only when the responsibility box, the checkbox and the grid are all present. It
        /// persists the checkbox as the user preference, mirrors it and the responsibility into
        /// state, then reapplies widths, zoom and visibility to known columns.
        /// </summary>
        public Result OnLinkedRequestsChange()
        {
            Result result = Result.Success;
            object resp = this.GetControlValueContaining("ebResponsibility");
            object chkLinked = this.GetControlValueContaining("cbShowLinkedRequests");
            GridState gridState = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
            if (resp != null && chkLinked != null && gridState != null)
            {
                this.CurrentUser.Preferences["DispatchApplet", "ShowLinkedRequests"] = chkLinked;
                this.CurrentUser.Preferences.Save();
                this.SaveStateValue("ShowLinkedRequests", chkLinked);
                this.SaveStateValue("Responsibility", resp);

                gridState.Columns["ServiceRequest.ServiceRequestNumber"].Width = 75;
                gridState.Columns["ServiceRequest.ServiceRequestNumber"].Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                gridState.Columns["ServiceRequest.ServiceRequestNumber"].ZoomColumn = "ServiceRequest.ServiceRequestNumber";
                gridState.Columns["ServiceRequest.ServiceRequestNumber"].DataType = DataType.Integer;
                gridState.Columns["ServiceRequest.RequestType.RequestType"].Width = 100;
                gridState.Columns["ServiceRequest.Address.AddressKey"].HideAlways = true;
                // Columns 3 and 4 are addressed by position, so these two lines depend on the
                // grid's column order.
                gridState.Columns[3].HideAlways = true;
                gridState.Columns[4].Width = 200;
                gridState.Columns["ServiceRequest.Priority.Code"].Width = 50;
                gridState.Columns["ServiceRequest.InitiatedDateTime"].Width= 80;
                gridState.Columns["ServiceRequest.InspectionStartDueDateTime"].Width= 80;
                gridState.Columns["ServiceRequest.ResolutionDueDateTime"].Width= 80;
                
                // Every column except "Linked To" is copied aside, the grid is cleared and the
                // copies are re-added. The linked column is then appended only when the box is
                // ticked, so it ends last and never appears twice.
                GridColumnCollection columnCollection = new GridColumnCollection();
                foreach (GridColumn column in gridState.Columns)
                {
                    if (column.ID != "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber")
                    {
                        columnCollection.Add(column);
                    }
                }
                result = gridState.ClearColumns();
                if (result.IsSuccess)
                {
                    foreach (GridColumn column in columnCollection)
                    {
                        gridState.AddColumn(column);
                    }

                    // chkLinked is cast to bool, so the checkbox control value must be a boxed
                    // bool here.
                    bool showLinked = (bool)chkLinked;
                    if (showLinked)
                    {
                        GridColumn linkedColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
                        linkedColumn.Moniker = "Welririx.CRM.ServiceRequest";
                        linkedColumn.ConvertNullRecs = true;
                        linkedColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
                        linkedColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
                        linkedColumn.ExcludeFromUniqueId = true;
                        gridState.AddColumn(linkedColumn);
                    }
                    // The search reads the "ShowLinkedRequests" state value saved above, so the
                    // row filter matches the new column layout.
                    result = PerformSearch();
                }
            }

            return result;
        }

        public Result ClosePopupNoAction()
        {
            Result result = Result.Success;

            result = this.CloseModalView(false);

            return result;
        }

        /// <summary>
        /// The chosen inspector is first set on the shared ServiceRequest so property validation
        /// can run. The popup closes only when the page controls validate and that call succeeded
        /// without a fatal severity.
        /// </summary>
        public Result OnAssignTo()
        {
            Result result = Result.Success;
            result = this.SetComponentProperty(m_SERVREQ, "Inspector.EmployeeID", (string)this.GetControlValue("ebAssignTo"));
            if (this.ValidatePageControls() && result.Severity != ResultSeverity.Fatal && result.IsSuccess)
            {
                object inspector = this.GetControlValue("ebAssignTo");
                object schedon = this.GetControlValue("ebScheduleOn");
                // An empty or missing schedule is encoded as the string form of DateTime(1,1,1),
                // so UpdateServiceRequest always has a parseable date to work with.
                if (schedon == null || schedon.ToString() == "")
                {
                    DateTime notime = new DateTime(1, 1, 1);
                    schedon = notime.ToString();
                }
                result = this.ClosePopupWithAction("Assign", inspector, schedon);
            }

            return result;
        }

        public Result OnChangePri()
        {
            Result result = Result.Success;
            result = this.SetComponentProperty(m_SERVREQ, "Priority.Code", (string)this.GetControlValue("ebNewPriority"));
            if (this.ValidatePageControls() && result.Severity != ResultSeverity.Fatal && result.IsSuccess)
            {
                object priority = this.GetControlValue("ebNewPriority");
                result = this.ClosePopupWithAction("Priority", priority);
            }

            return result;
        }

        /// <summary>
        /// Applies the same set-property-then-validate sequence as OnAssignTo, with the new
        /// responsibility code passed on as the "Resp" argument.
        /// </summary>
        public Result OnChangeResp()
        {
            Result result = Result.Success;
            result = this.SetComponentProperty(m_SERVREQ, "Responsibility.Code", (string)this.GetControlValue("ebNewResp"));
            if (this.ValidatePageControls() && result.Severity != ResultSeverity.Fatal && result.IsSuccess)
            {
                object resp = this.GetControlValue("ebNewResp");
                result = this.ClosePopupWithAction("Resp", resp);
            }

            return result;
        }

        public Result OnSchedule()
        {
            Result result = Result.Success;

            if (this.ValidatePageControls())
            {
                object schedon = this.GetControlValue("ebScheduleOn");
                if (schedon == null || schedon.ToString() == "")
                {
                    DateTime notime = new DateTime(1, 1, 1);
                    schedon = notime.ToString();
                }
                result = this.ClosePopupWithAction("Schd", schedon);
            }

            return result;
        }

        /// <summary>
        /// The entered number is checked by loading a fresh ServiceRequest by key. When the number
        /// is valid, the raw control value is passed on as the "Link" argument. When it is not, a
        /// validation message is shown and the popup stays open; for example, 9999 with no match
        /// shows "9999 is not a valid Service Request number".
        /// </summary>
        public Result OnLinkSR()
        {
            Result result = Result.Success;

            if (this.ValidatePageControls())
            {
                int srnum = Converter.CastToInt(this.GetControlValue("ebLinkTo"));

                IServiceRequest service = (IServiceRequest)ServerApplication.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
                service.ServiceRequestNumber = srnum;
                result = service.LoadByKey();

                
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    object num = this.GetControlValue("ebLinkTo");
                    result = this.ClosePopupWithAction("Link", num);
                }
                else
                {
                    result = this.SetValidationMessage("ebLinkTo", srnum.ToString() + " is not a valid Service Request number");
                }
            }

            return result;
        }

        /// <summary>
        /// Closes the popup and names UpdateServiceRequest with args as the action for the close.
        /// args[0] must be one of the action names that UpdateServiceRequest's switch handles.
        /// </summary>
        public Result ClosePopupWithAction(params object[] args)
        {
            return this.CloseModalView("UpdateServiceRequest", args);
        }

        /// <summary>
        /// Opens the lookup child applet, whose result comes back through CallBackDelegate.
        /// </summary>
        public Result OpenServiceRequestLookupLite()
        {
            Result result = Result.Success;
            result = this.CallChildApplet("Welririx.CRM.SRLookupLiteApplet", new EventDelegate(CallBackDelegate));
            return result;
        }

        /// <summary>
        /// Expects the lookup's GridState as the first argument and copies its selected key into
        /// the link-number box. Any other input leaves the box unchanged and returns success.
        /// </summary>
        public Result CallBackDelegate(params object[] info)
        {
            Result result = Result.Success;

            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState gridState = info[0] as GridState;
                if (gridState.SelectedKey != null)
                {
                    string srnum = gridState.SelectedKey.ToString();
                    result = this.SetControlValue("ebLinkTo", srnum);
                }
            }

            return result;
        }
        #endregion

        #region data access helpers
        /// <summary>
        /// Adds fixed filters for unassigned, uninspected and unresolved requests to the base
        /// search. When linked requests are hidden, it also keeps only rows whose linked number
        /// equals 1, which is the value the unlink methods write.
        /// </summary>
        public override Result PerformSearch()
        {
            Result result = Result.Success;
            string commonID = "CRM";
            string dtname = m_SERVREQ;
            // The cast requires "ShowLinkedRequests" to hold a bool. InitialLoad and
            // OnLinkedRequestsChange set it before a search runs.
            bool showLinked = (bool)this.GetStateValue("ShowLinkedRequests");

            DBOperativeCollection whereOps = new DBOperativeCollection();
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".IsAssigned", ComparisonOperator.Equals, "N"));
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".WasInspected", ComparisonOperator.Equals, "N"));
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".IsResolved", ComparisonOperator.Equals, "N"));
            if (!showLinked)
            {
                whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".LinkedServiceRequest.ServiceRequestNumber", ComparisonOperator.Equals, 1));
            }
            result = this.PerformSearchAddingWhereOps(whereOps);

            return result;
        }

        /// <summary>
        /// The selected rows are cleared after the search so the next grid action does not reuse
        /// rows that were ticked before the update.
        /// </summary>
        private Result ReloadGridData(params object[] keys)
        {
            Result result = Result.Success;
            result = this.PerformSearch();
            GridState gridState = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
            if (gridState != null)
            {
                gridState.SelectedRows.Clear();
            }

            return result;
        }

        /// <summary>
        /// Builds its own select list, filter and schema and returns a pager through dsp. It
        /// applies the same three open-status filters as PerformSearch, and it filters by
        /// responsibility only when that state value is non-empty.
        /// </summary>
        private Result SearchDispatchRequests(out DataSetPager dsp)
        {
            Result result = Result.Success;

            dsp = null;
            string responsibility = this.GetStateValue("Responsibility") as string;
            string commonID = "CRM";
            string dtname = m_SERVREQ;
            DBOperativeCollection selectOps = new DBOperativeCollection();
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".ServiceRequestNumber"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".Priority.Code"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".InitiatedDateTime"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".InspectionStartDueDateTime"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".ResolutionDueDateTime"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".RequestType.RequestType"));
            selectOps.Add(new IDOperativeByCommonID(commonID, dtname + ".LinkedServiceRequest.ServiceRequestNumber"));

            // add custom components
            IAddress address = (IAddress)this.NewComponent("Welririx.Property.Address");
            // The Address component appends its own search columns under the
            // ServiceRequest.Address path, so the grid's address fields come from that component.
            address.GetSearchParams(commonID, dtname + ".Address", selectOps, null, null, false, false);

            DBOperativeCollection whereOps = new DBOperativeCollection();
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".IsAssigned", ComparisonOperator.Equals, "N"));
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".WasInspected", ComparisonOperator.Equals, "N"));
            whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".IsResolved", ComparisonOperator.Equals, "N"));
            if (responsibility != null && responsibility != "")
            {
                whereOps.Add(new IDOperativeByCommonID(commonID, dtname + ".Responsibility.Code", ComparisonOperator.Equals, responsibility));
            }

            // set up the data source object
            DataSource dataSource = new DataSource();
            if (dataSource != null)
            {
                SchemaLoader loader = ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());
                CDBSchema schema = null;
                // The schema starts from the Priority table, and the Responsibility,
                // LinkedServiceRequest, RequestType and Address tables are then added. Each step
                // runs only if the previous one succeeded, and on any failure dsp stays null and
                // the failing Result is returned.
                result = loader.GenerateSchemaByCommonID(commonID, dtname + ".Priority", out schema);
                if (result.IsSuccess)
                {
                    result = loader.AddToSchemaByCommonID(commonID, dtname + ".Responsibility", ref schema);
                }

                if (result.IsSuccess)
                {
                    result = loader.AddToSchemaByCommonID(commonID, dtname + ".LinkedServiceRequest", ref schema);
                }

                if (result.IsSuccess)
                {
                    result = loader.AddToSchemaByCommonID(commonID, dtname + ".RequestType", ref schema);
                }


                // add any required tables from custom components
                if (result.IsSuccess)
                {
                    result = address.AddTablesToSchema(loader, commonID, dtname + ".Address", ref schema);
                }


                if (result.IsSuccess)
                {
                    result = dataSource.Init(schema, this.CurrentUser.GetProvider());
                }
                if (result.IsSuccess)
                {
                    // restrict the result set to avoid overloading the browser
                    dataSource.MaxRecords = 200;

                    result = dataSource.Select_AsSingleTable(selectOps, whereOps, null, out dsp);
                }
            }

            return result;
        }

        #endregion

        #region helper methods

        /// <summary>
        /// A null OpenSource marks a grid action. In that case the drawer state is cleared and the
        /// popup opens only when at least one grid row is ticked; otherwise a prompt is shown and
        /// success is returned.
        /// </summary>
        private Result OpenChangeWindow(string AspxFile, string CurrentPage, string PageTitle, string OpenSource)
        {
            Result result = Result.Success;
            bool doAction = true;
            // The source is saved first, so a drawer action keeps m_MAPDRAWER. For grid actions
            // the clear below removes it again.
            this.SaveStateValue(m_CHANGEWINDOWSOURCE, OpenSource);

            if (OpenSource == null)
            {
                this.ClearStateValue(m_CHANGEWINDOWSOURCE);
                this.ClearStateValue(m_MAPDRAWERLIST);
                GridState grdDispatchList = this.GetControlValueContaining(m_Search_Grid_ID) as GridState;
                if (grdDispatchList == null || grdDispatchList.SelectedRows == null || grdDispatchList.SelectedRows.Count == 0)
                {
                    doAction = false;
                    base.OpenMessageBox("Select at least one service request to action.");
                }
            }

            if (doAction)
            {
                // "CurrentPage" is set to the popup's URL, or to its file name when no URL is
                // given, so InitialLoad skips grid setup while the popup loads. The popup opens at
                // 350 by 306.
                this.SaveStateValue("CurrentPage", CurrentPage != null ? CurrentPage : AspxFile);
                result = this.OpenModalWindow(PagePath + "/" + AspxFile, 350, 306, PageTitle);
            }
            return result;
        }

        /// <summary>
        /// Closes the view only when the expiry message opened successfully; otherwise the
        /// message's failing Result is returned.
        /// </summary>
        protected Result HandleSessionExpiration()
        {
            Result result = Result.Success;
            result = this.OpenMessageBox("Your session has expired.");
            if (result.IsSuccess)
            {
                result = this.CloseView();
            }

            return result;
        }

        #endregion
    }
}
