/*
 * Handles the service request viewer's events for saving the request, its customer calls, log
 * entries, tabs, and linked cases and requests. Most handlers fetch the shared service request,
 * customer call or collection from CompList by a stored ID, and read the request number from
 * viewer state under "ServiceRequestNumber". Add and edit actions open a child applet and pass a
 * delegate that the popup calls back, usually to reload the matching grid. Remove actions take
 * only the first key marked deleted in the grid's GridState. UpdateServiceRequest is the central
 * save path, called directly and by the call-count helpers, and it runs each follow-up step only
 * while the previous Result succeeded.
 */
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.CRM;
using Welririx.Inspection;
using Welririx.Licence;
using Welririx.OneOffCharge;
using Welririx.Property;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Welririx.CRM
{
    public partial class SRInfoViewerChildApplet : InfoViewerApplet
    {

        #region Public methods
        /// <summary>
        /// Copies the scheduled start and due dates into the cached request when the argument is a
        /// ServiceRequest, and saves through UpdateServiceRequest only in that case. The schedule
        /// grids and grid states are reloaded after every call, including calls with no arguments
        /// or with no cached request.
        /// </summary>
        public Result UpdateScheduleDates(params object[] args)
        {
            Result res = Result.Success;

            string strExpectedType = "Welririx.CRM.ServiceRequest";
            bool blnUpdateUpdate = false;

            // A fresh component is created up front. The type-matching branch replaces it with the
            // argument, and the other branch uses it only for a key lookup.
            IServiceRequest requestFromInspDialog = (IServiceRequest)NewComponent(strExpectedType);
            IServiceRequest serviceReq = (IServiceRequest) CompList.GetByID(m_ServiceRequest);

            if (serviceReq != null)
            {// this is a popup InfoViewer 
                // The dates are copied only when the first argument's runtime type name is exactly
                // "Welririx.CRM.ServiceRequest"; any other argument, or none, leaves the request
                // unchanged and only the schedule grids are reloaded.
                if (args.Length > 0 && args[0].GetType().ToString() == strExpectedType)
                {// this is a popup-InfoViewer and we got the Start&Due dates set by "inspection dialog"
                    if (args[0].GetType().ToString() == strExpectedType)
                    {
                        requestFromInspDialog = (IServiceRequest)args[0];
                        serviceReq.ScheduledStartDateTime = requestFromInspDialog.ScheduledStartDateTime;
                        serviceReq.ScheduledDueDateTime = requestFromInspDialog.ScheduledDueDateTime;
                        blnUpdateUpdate = true;
                    }
                    else
                    {// this may not be reachable, since it has strong-typed param
                        // The argument's text is taken as a request number (for example "1042"
                        // becomes 1042), and that request is loaded so its dates can be copied.
                        // blnUpdateUpdate stays false on this path, so nothing is saved.
                        int requestNumber = Converter.CastToInt(args[0].ToString());

                        requestFromInspDialog.ServiceRequestNumber = requestNumber;
                        res = requestFromInspDialog.LoadByKey();
                        if (res.IsSuccess)
                        {
                            serviceReq.ScheduledStartDateTime = requestFromInspDialog.ScheduledStartDateTime;
                            serviceReq.ScheduledDueDateTime = requestFromInspDialog.ScheduledDueDateTime;
                        }
                    }
                }
                // A call that carries no dates only refreshes the grids and does not write the
                // request.
                if (blnUpdateUpdate)
                { // only when we got Start&Due dates set by "inspection dialog" throught arg
                    this.UpdateServiceRequest();
                }
            }
            // The grids are reloaded even when the save above failed, and the two results are
            // combined with +=.
            res += LoadSchedulesGrids();
            this.UpdateGridStates();
            return res;
        }

        #region AssociatedItems
        /// <summary>
        /// Decides how to present associated items collected during a save. GetItemsToDisplay
        /// returns a count and also fills iTargets, which is passed on to the single prompt. A
        /// count of 0 does nothing and 1 opens a single prompt. Any other value, for example 3,
        /// sends the whole ItemsHash to the to-do list applet.
        /// </summary>
        private Result ProcessAssociatedItems(AssociatedItemsHandler itemsHandler)
        {
            Result res = Result.Success;
            // An empty hash skips the prompt logic and returns success.
            if (itemsHandler.ItemsHash.Count > 0)
            {
                int iTargets = 0;
                int nProcess = itemsHandler.GetItemsToDisplay(out iTargets);

                switch (nProcess)
                {
                    case 0: // don't process this
                        break;
                    case 1: // single prompt
                        res = itemsHandler.ShowSinglePrompt(nProcess, iTargets, null);
                        break;
                    default: // multiple choices -- go to "To Do List"
                        // The false flag travels with the hash as the applet's second argument. No
                        // callback delegate is given, so nothing here reloads when the to-do list
                        // closes.
                        res = CallChildApplet("Welririx.CRM.PostSRToDoListApplet", null, new object[] { itemsHandler.ItemsHash, false });
                        break;
                }
            }


            return res;
        }
        #endregion AssociatedItems

        /// <summary>
        /// Saves the cached service request together with the cached customer call. On success it
        /// leaves edit mode, queues the success command, reloads the inspection tab, reloads the
        /// viewer if asked, refreshes the action buttons and processes associated items, each step
        /// only if the one before succeeded. If either cached object is missing, nothing runs and
        /// success is returned.
        /// </summary>
        public Result UpdateServiceRequest()
        {
            Result res = Result.Success;

            IServiceRequest serviceReq = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall cstmrCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);//Bug 39929.Use Updated CustomerCall.
            AssociatedItemsHandler itemsHandler = new AssociatedItemsHandler(this.VContext);

            if (serviceReq != null && cstmrCall != null && itemsHandler != null)
            {
                // Requires a bool stored under "RefreshInfoviewer"; unboxing a missing value would
                // throw.
                bool blnRefreshInfoviewer = (bool)this.GetStateValue("RefreshInfoviewer");

                // Check if ReqType or Asset have changed.
                if (serviceReq.IsDataChanged("RequestType") || serviceReq.IsDataChanged("Asset"))
                    blnRefreshInfoviewer = true;

                if (res.IsSuccess)
                {
                    List<AssociatedItems> associatedItems = new List<AssociatedItems>();
                    int nSrv_Req_Num = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
                    // The stored copy of the request is loaded by the number held in state, so its
                    // parcel and property can be compared with the edited ones.
                    IServiceRequest oriSR = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                    oriSR.ServiceRequestNumber = nSrv_Req_Num;
                    res = oriSR.Load();

                    // When the edited parcel key is 1 or less but the stored one is above 1 (say 0
                    // against 57), the parcel reference is set to null before saving. Property
                    // keys get the same test below.
                    if (serviceReq.Parcel.ParcelKey <= 1 && oriSR.Parcel.ParcelKey > 1)
                    {
                        serviceReq.Parcel = null;
                    }
                    if (serviceReq.PropertyKey.PropertyKey <= 1 && oriSR.PropertyKey.PropertyKey > 1)
                    {
                        serviceReq.PropertyKey = null;
                    }

                    // Writes the request and the customer call together and fills associatedItems
                    // by reference. Those items feed the handler's transaction matrix, and the
                    // same handler instance is later passed to ProcessAssociatedItems.
                    res = serviceReq.SaveSubmittedRequestAndCustCall(cstmrCall, ref associatedItems);                    

                    if (res.IsSuccess) // only after request is successfully saved, and 
                    { // associated EUDF are saved
                        // Save claim for associted items
                        res = itemsHandler.SetSRTxGenMatrix(associatedItems);

                    }
                }
                // Bug 2462: UpdateServiceRequest method was refreshing the Left-Pane, even when called though applet-event (just becuase "Update" button was named "btnUpdateRecordSuccess")
                // Now the success action can be set independently from method
                if (res.IsSuccess)
                {
                    this.EditMode = false;
                    res = Page.AddCommand(new CmdUpdateRecordSuccess());
                }
                else
                {
                    // Month-End Bug 34275
                    string strErrorMessageReason = ".";
                    bool blnValidErrorMessage = true;
                    // Only three result codes open a message box, each with its own reason suffix.
                    // For example, code 1225000 shows "Failed to update the service request due to
                    // invalid customer contact." Any other failure returns without a message.
                    if (res.Code == 1053001)
                    {
                        strErrorMessageReason = " due to invalid address.";
                    }
                    else if (res.Code == 1225000)
                    {
                        strErrorMessageReason = " due to invalid customer contact.";
                    }
                    else if (res.Code == 1053000)
                    {
                        strErrorMessageReason = " due to invalid account.";
                    }
                    else
                    {
                        blnValidErrorMessage = false;
                    }
                    if (blnValidErrorMessage)
                        res += OpenMessageBox("Failed to update the service request" + strErrorMessageReason);
                }


                if (res.IsSuccess)
                {
                    // The inspection tab is refreshed only after a successful save, so it reflects
                    // the dates and type just written.
                    res = ReloadInspectionTabDetail();
                }

                //Bug 23124. The InfoViewer will not reload when Request Type is changed.
                if (res.IsSuccess)
                {
                    if (blnRefreshInfoviewer)
                    {
                        // The flag is cleared before reloading, so the next save reloads the
                        // viewer again only if the state flag is set anew or the request type or
                        // asset changes.
                        this.SaveStateValue("RefreshInfoviewer", false);
                        res = InfoNextButtonClicked(serviceReq.ServiceRequestNumber);
                    }
                }

                if (res.IsSuccess)
                {
                    res = SetAccessActionButtonItems();
                }


                if (res.IsSuccess)
                {
                    // Runs last, after the buttons are refreshed. It may open a prompt or the
                    // to-do list for items the save collected.
                    res = ProcessAssociatedItems(itemsHandler);
                }

                // The resolve button's disabled state follows IsResolved after every attempt where
                // both cached objects exist, even a failed one. The result of this command is not
                // checked.
                Page.AddCommand(new CmdSetInternalButtonDisabled("btnResolve", serviceReq.IsResolved));
            }
            return res;
        }
        /// <summary>
        /// Finds the posted control whose key ends with EB_RequestType and opens the request type
        /// lookup with that control's current value. The chosen type comes back through
        /// OnRequestTypeChange. If several keys match, the last one enumerated is used.
        /// </summary>
        public Result OpenReqTypeLookupWin()
        {
            Result res = Result.Success;

            IDictionaryEnumerator ienum = VContext.ControlValues.GetEnumerator();
            string key = "";

            while (ienum.MoveNext())
            {
                if (ienum.Key.ToString().EndsWith(EB_RequestType) == true)
                {
                    key = ienum.Key.ToString();
                }
            }

            object oReqTypeValue = GetControlValue(key);

            if (oReqTypeValue != null)
            {
                res = CallChildApplet("Welririx.CRM.RequestTypeLookupApplet",
                    new EventDelegate(OnRequestTypeChange),
                    new object[] { oReqTypeValue.ToString() });
            }

            return res;
        }

        /// <summary>
        /// When request type control changes, the right panel should be reloaded
        /// so the master detail grids are reconfigured to show the correct inspections and inspection 
        /// types for the right Service request type key. 
        /// 
        /// Private properties such as ServiceRequest.Inspections.ApplicationKey should properly be set.
        /// </summary>
        public Result OnRequestTypeChange(params object[] keys)
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (serviceRequest != null)
            {
                // A separate type component is loaded, so the request's own RequestType object is
                // changed only after the lookup succeeds.
                IServiceRequestType requestTypeObj = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);

                if (requestTypeObj != null)
                {
                    // With no keys, the request's current type is reloaded, which refreshes the
                    // type-derived settings. Otherwise the first key, trimmed, selects the new
                    // type.
                    if (keys.Length == 0)
                    {
                        requestTypeObj.RequestType = serviceRequest.RequestType.RequestType;
                    }
                    else
                    {
                        requestTypeObj.RequestType = keys[0].ToString().Trim();
                    }

                    res = requestTypeObj.LoadByID();

                    // Priority, responsibility, project and due dates are copied only when the
                    // request itself still loads from storage. The asset type settings below are
                    // copied whenever the type loads.
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        IServiceRequest oriSR = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                        if (oriSR != null)
                        {
                            oriSR.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;
                            res = oriSR.LoadByKey();
                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                serviceRequest.RequestType.RequestType = requestTypeObj.RequestType;
                                serviceRequest.RequestType.RequestDescription = requestTypeObj.RequestDescription;
                                serviceRequest.Priority = requestTypeObj.Priority;
                                serviceRequest.Responsibility = requestTypeObj.Responsibility;
                                serviceRequest.Project = requestTypeObj.Project;

                                // Because the due date will be set in the "LoadServiceRequestDetails" function in the pre operation,
                                // this call to calculate the Due-date dates should be invoked prior to the 
                                // invocation of the "LoadServiceRequestDetails" function. 
                                res = serviceRequest.CalculateDueDates();

                                // Records under "RequestTypeChanged" that the type-derived fields
                                // and due dates were just replaced.
                                this.SaveStateValue("RequestTypeChanged", true);

                            }
                        }
                        serviceRequest.RequestType.ServiceRequestAssetType = requestTypeObj.ServiceRequestAssetType;
                        serviceRequest.RequestType.IsAssetRequired = requestTypeObj.IsAssetRequired;

                        // Passing false after a successful type load and true when the type was
                        // not found lets SetAssetTypesToControl react to the lookup outcome.
                        res += SetAssetTypesToControl(false, serviceRequest);

                    }
                    else
                    {
                        res += SetAssetTypesToControl(true, serviceRequest);
                    }
                }

                // The account number box is marked required only when the type requires an account
                // and the user also has access right 17415.
                if (GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER) != null)
                    SetControlAttribute(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER), "Required", (requestTypeObj.IsAccountRequired && CurrentUser.HasAccess(17415)));
            }
            else
            {
                // A missing cached request is handled as an expired session.
                res = HandleSessionExpiration();
            }

            return res;
        }

        /// <summary>
        /// Shows the expiry message and closes the view only if opening the message box succeeded.
        /// </summary>
        protected Result HandleSessionExpiration()
        {
            Result res = Result.Success;
            res = OpenMessageBox("Your session has expired.");
            if (res.IsSuccess)
                res = CloseView();
            return res;
        }
        public Result CloseInfoViewer()
        {
            return this.CloseView();
        }
        #endregion Public methods

        #region Customer Call Details
        /// <summary>
        /// Opens the customer call popup with a two-item list holding the request number and a call
        /// key. Add passes 0 as the key, while EditCustomerCall passes keys[0]. Both reload through
        /// ReloadCustomerCallDelegate when the popup returns.
        /// </summary>
        public Result AddCustomerCall()
        {
            Result res = Result.Success;

            int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            int customerCallKey = 0;
            ArrayList strList = new ArrayList();
            strList.Add(serviceRequestNumber);
            strList.Add(customerCallKey);

            res = CallChildApplet("Welririx.CRM.CustomerCallPopupApplet",
                new EventDelegate(ReloadCustomerCallDelegate), new object[] { strList });

            return res;
        }

        public Result EditCustomerCall(params object[] keys)
        {
            Result res = Result.Success;

            int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            // keys must hold at least one element. Its text is converted to the call key, so "15"
            // becomes 15.
            int customerCallKey = Converter.CastToInt(keys[0]);
            ArrayList strList = new ArrayList();
            strList.Add(serviceRequestNumber);
            strList.Add(customerCallKey);

            res = CallChildApplet("Welririx.CRM.CustomerCallPopupApplet",
                new EventDelegate(ReloadCustomerCallDelegate), new object[] { strList });

            return res;
        }

        /// <summary>
        /// Takes the call key from the other-calls grid's GridState rather than from keys. After a
        /// successful delete, the other-calls grid is queried again and the call count is
        /// decremented and saved.
        /// </summary>
        public Result DeleteCustomerCall(params object[] keys)
        {
            Result res = Result.Success;

            String key = this.GetControlName(m_OtherCalls_Grid_ID);

            if (key != null && key.Length > 0)
            {

                GridState gridState = this.GetControlValue(key) as GridState;
                if (gridState != null && gridState.DeletedKeys.Count > 0)
                {
                    // Only the first deleted key in the grid state is acted on; nothing is deleted
                    // when no key is marked.
                    int customerCallKey = Converter.CastToInt(gridState.DeletedKeys[0]);
                    ICustomerCall customerCall = (ICustomerCall)NewComponent("Welririx.CRM.CustomerCall", CurrentUser);

                    if (customerCall != null)
                    {
                        customerCall.CustomerCallKey = customerCallKey;
                        res = customerCall.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            res = customerCall.Delete();
                            if (res.IsSuccess)
                            {
                                int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
                                DataSetPager dbPager = null;
                                // Queries the remaining calls for this request and rebinds the
                                // first table of the pager to the other-calls grid.
                                res = SearchOtherCustomerCall(serviceRequestNumber, out dbPager);
                                if (res.IsSuccess && dbPager != null)
                                {
                                    res = LoadDataTableToGrid(dbPager.Tables[0], m_OtherCalls_Grid_ID);
                                }
                            }
                            // Runs only when the delete and the grid reload both succeeded.
                            if (res.IsSuccess)
                            {
                                res = SubtractNumberOfCalls();
                            }
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Popup callback. When the popup returns an ICustomerCall, it is stored in CompList under
        /// m_CustomerCall, which UpdateServiceRequest later saves. Then the request is reloaded,
        /// the call count is saved, the call is reloaded and the primary call tab is refreshed,
        /// stopping at the first failure.
        /// </summary>
        public Result ReloadCustomerCallDelegate(params object[] objParams)
        {
            Result res = Result.Success;

            if (objParams.Length > 0 && objParams[0] is ICustomerCall)
            {
                CompList.Add((ICustomerCall)objParams[0], m_CustomerCall);
            }

            // The request is reloaded before counting, so CustomerCalls includes the call the
            // popup just added or changed.
            res = LoadServiceRequest();
            if (res.IsSuccess)
            {
                res = UpdateNumberOfCalls();
            }
            if (res.IsSuccess)
            {
                res = LoadCustomerCall();
            }
            if (res.IsSuccess)
            {
                res = ReloadPrimaryCallTabDetail();
            }

            return res;
        }

        /// <summary>
        /// Increment Number of Calls and save Service Request
        /// </summary>
        private Result UpdateNumberOfCalls()
        {
            Result res = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (serviceRequest != null)
            {
                // The count is set from the size of the request's call collection rather than
                // adding one, so 4 loaded calls give 4. The string round trip converts the int to
                // short.
                serviceRequest.NumberOfCallsReceived = short.Parse(serviceRequest.CustomerCalls.Count.ToString());
                // Saving here runs the full UpdateServiceRequest path, including the inspection
                // tab reload and the associated item processing.
                res = UpdateServiceRequest();
            }

            return res;
        }

        /// <summary>
        /// Subtract Number of Calls and save Service Request
        /// </summary>
        private Result SubtractNumberOfCalls()
        {
            Result res = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            // The count never drops below zero: a request already at 0 is neither changed nor
            // saved.
            if (serviceRequest != null && serviceRequest.NumberOfCallsReceived > 0)
            {
                serviceRequest.NumberOfCallsReceived -= 1;
                res = UpdateServiceRequest();
            }

            return res;
        }
        #endregion Customer Call Details

        #region tabs
        /// <summary>
        /// Each SwapTab handler loads its user control into the tab named by keys[0] and then fills
        /// that tab's data. keys must not be empty, and a non-string key becomes null through the
        /// as cast.
        /// </summary>
        public Result SwapTab_Inspection(params object[] keys)
        {
            Result res = Result.Success;

            res = FillTab(VContext.SourceID, keys[0] as string, this.PagePath + "/SRInfoViewer_Inspection.ascx");

            if (res.IsSuccess)
            {
                res = LoadInspectionTabDetail();
            }
            if (res.IsSuccess)
            {
                // The inspection collection is reloaded only after the tab's detail loads, and
                // both run only if the control was placed.
                res = ReloadServiceRequestInspectionCollection();
            }

            return res;
        }

        public Result SwapTab_ResourceUsage(params object[] keys)
        {
            Result res = Result.Success;

            res = FillTab(VContext.SourceID, keys[0] as string, this.PagePath + "/SRInfoViewer_ResourceUsage.ascx");

            if (res.IsSuccess)
            {
                res = LoadResourceUsage();
            }

            return res;
        }

        public Result SwapTab_Log(params object[] keys)
        {
            Result res = Result.Success;

            res = FillTab(VContext.SourceID, keys[0] as string, this.PagePath + "/SRInfoViewer_Log.ascx");

            if (res.IsSuccess)
            {
                res = LoadInspectionLogGrid();
            }
            return res;
        }

        public Result SwapTab_Attachments(params object[] keys)
        {
            Result res = Result.Success;

            // The attachments tab needs no data load here; placing the control is the whole step.
            res = FillTab(VContext.SourceID, keys[0] as string, this.PagePath + "/SRInfoViewer_Attachments.ascx");

            return res;
        }

        /// <summary>
        /// Fills the associated cases tab. Linked requests load first. Each licensed section
        /// (cases, work orders, asset inspections, incidents, one-off charges) then loads its
        /// collection, and most also set grid access from the request type's Allow flag. A section
        /// without a licence has its grid disabled and hidden. Each section runs only if every
        /// earlier step succeeded.
        /// </summary>
        public Result SwapTab_AssociatedCases(params object[] keys)
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            res = FillTab(VContext.SourceID, keys[0] as string, this.PagePath + "/SRInfoViewer_AssociatedCases.ascx");

            //linked applicant request.
            if (res.IsSuccess)
            {
                res = LoadLinkedServiceRequestsToGrid();
            }

            //Code Enforcement
            if (res.IsSuccess)
            {
                // Cases need both the CDR licence and the code enforcement licence.
                if (CurrentUser.HasPurchasedServerLicense("CDR") && CurrentUser.HasPurchasedServerLicense(m_licCDRCodeEnforcement))
                {
                    res = ReloadApplicationServiceRequestCollection();
                    res += SetGridAccess(m_Case_Grid_ID, serviceRequest.RequestType.AllowCase,
                        m_AddNewCase, m_DeleteCase);
                }
                else
                {
                    Grid gdApps = (Grid)FindControl(m_Case_Grid_ID);
                    if (gdApps != null)
                    {
                        gdApps.Enabled = false;
                        gdApps.Visible = false;
                    }
                }
            }


            //Work Order
            if (res.IsSuccess)
            {
                if (CurrentUser.HasPurchasedServerLicense(m_licWorkMgmt))
                {
                    res = LoadWorkOrderCollection();
                    res += SetGridAccess(m_WorkOrdersGrid, serviceRequest.RequestType.AllowWorkOrder,
                        m_AddNewWO, m_DeleteWO);
                }
                else
                {
                    Grid gdWOs = (Grid)FindControl(m_WorkOrdersGrid);
                    if (gdWOs != null)
                    {
                        gdWOs.Enabled = false;
                        gdWOs.Visible = false;
                    }
                }
            }

            //Asset Insp
            if (res.IsSuccess)
            {
                if (CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
                {
                    res = ReloadAssetInspServiceRequestCollection();
                    res += SetGridAccess(m_AssetInspGrid, serviceRequest.RequestType.AllowAssetInsp,
                        m_AddNewAssetInsp, m_DeleteAssetInsp);
                }
                else
                {
                    Grid gdAssetInsp = (Grid)FindControl(m_AssetInspGrid);
                    if (gdAssetInsp != null)
                    {
                        gdAssetInsp.Enabled = false;
                        gdAssetInsp.Visible = false;
                    }
                }
            }

            //Incident
            if (res.IsSuccess)
            {
                if (CurrentUser.HasPurchasedServerLicense("Incident"))
                {
                    res = ReloadIncidentServiceRequestCollection();
                }
                else
                {
                    Grid gdIncident = (Grid)FindControl(m_IncidentGrid);
                    if (gdIncident != null)
                    {
                        gdIncident.Enabled = false;
                        gdIncident.Visible = false;
                    }
                }
            }

            //One-Off Charge
            if (res.IsSuccess)
            {
                if (CurrentUser.HasPurchasedServerLicense(m_licOneOffCharge))
                {
                    res = ReloadOOCServiceRequestCollection();
                    // The one-off charge grid passes -1 where the other sections pass an
                    // add-button field.
                    res += SetGridAccess(m_OneOffChargeGrid, serviceRequest.RequestType.AllowOOC,
                        -1, m_DeleteOneOffCharge);
                }
                else
                {
                    Grid gdOOC = (Grid)FindControl(m_OneOffChargeGrid);
                    if (gdOOC != null)
                    {
                        gdOOC.Enabled = false;
                        gdOOC.Visible = false;
                    }
                }
            }
            return res;
        }
        #endregion  tabs

        #region Logs & Comments
        public Result AddInspectionLog()
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (serviceRequest != null)
            {
                // The log applet receives "ADD-" plus the request number, for example "ADD-1042",
                // while EditInspectionLog sends "EDIT-" plus the log key. Both reload the log grid
                // when the applet returns.
                string key = "ADD-" + serviceRequest.ServiceRequestNumber.ToString();
                res = CallChildApplet("Welririx.CRM.InspectionLogApplet",
                    new EventDelegate(LoadInspectionLogGrid), key);
            }
            else
            {
                res = HandleSessionExpiration();
            }
            return res;
        }

        /// <summary>
        /// Deletes the first log entry marked deleted in the log grid and then reloads the grid.
        /// With no marked key, it returns success and changes nothing.
        /// </summary>
        public Result DeleteInspectionLog()
        {
            Result res = Result.Success;

            String key = this.GetControlName(m_InspectionLog_Grid_ID);

            if (key != null && key.Length > 0)
            {

                GridState gridState = this.GetControlValue(key) as GridState;
                if (gridState != null && gridState.DeletedKeys.Count > 0)
                {
                    int customerLogKey = Converter.CastToInt(gridState.DeletedKeys[0]);

                    IServiceRequestLog serviceRequestLog = (IServiceRequestLog)NewComponent("Welririx.CRM.ServiceRequestLog", CurrentUser);
                    if (serviceRequestLog != null)
                    {
                        serviceRequestLog.CustomerLogKey = customerLogKey;
                        res = serviceRequestLog.LoadByKey();
                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            res = serviceRequestLog.Delete();
                            if (res.IsSuccess)
                            {
                                res = LoadInspectionLogGrid();
                            }
                        }
                    }
                }
            }
            return res;
        }

        public Result EditInspectionLog(params object[] keys)
        {
            Result res = Result.Success;
            string key = "EDIT-" + keys[0].ToString();
            res = CallChildApplet("Welririx.CRM.InspectionLogApplet",
                new EventDelegate(LoadInspectionLogGrid), key);
            return res;
        }

        /// <summary>
        /// Serves as both the tab loader and the popup callback, and ignores keys either way. It
        /// clears the cached log collection, loads it again for the request number in state, and
        /// then updates the grid state property.
        /// </summary>
        public Result LoadInspectionLogGrid(params object[] keys)
        {
            Result res = Result.Success;
            IServiceRequestLogCollection inspectionLogs =
                (IServiceRequestLogCollection)CompList.GetByID(m_ServiceRequestLog);
            if (inspectionLogs != null)
            {
                res = inspectionLogs.Clear();
                if (res.IsSuccess)
                {
                    // Clearing comes first, so entries from an earlier load or another request are
                    // not kept alongside the new ones.
                    inspectionLogs.ServiceRequest = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));
                    res = inspectionLogs.Load();
                }
                if (res.IsSuccess)
                {
                    res = SetInspectionLogGridStateProperty();
                }
            }
            else
            {
                res = HandleSessionExpiration();
            }
            return res;
        }

        #endregion Logs & Comments

        #region Applications
        /// <summary>
        /// Rebuilds the case grid from the cached application/service request collection and the
        /// case collection. It is also the callback for both case popups, so the grid refreshes
        /// after a create or a lookup.
        /// </summary>
        public Result ReloadApplicationServiceRequestCollection(params object[] keys)
        {
            Result res = Result.Success;
            res = ReloadComponentServiceRequestCollection(m_ApplicationServiceRequestCollection, m_CaseCollection, m_Case_Grid_ID);
            return res;
        }
        public Result OnAddCase()
        {
            Result res = Result.Success;
            int nSrvReqNum = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            // Creates a new case linked to this request; the false flag is passed to the create
            // applet as its second argument.
            res = CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", new EventDelegate(ReloadApplicationServiceRequestCollection),
                  new object[] { nSrvReqNum, false });
            return res;
        }
        public Result AddAssociatedCase()
        {
            Result res = Result.Success;
            int nSrvReqNum = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            // Looks up an existing case to associate, passing the request number and two flags.
            // The same reload callback refreshes the case grid.
            res = CallChildApplet("Welririx.CDR.CodeEnforcement.LookupCodeEnforcementApplet", new EventDelegate(ReloadApplicationServiceRequestCollection),
                new object[] { nSrvReqNum, true, false });
            return res;
        }

        /// <summary>
        /// Unlinks one case from this request. It loads the case for the first deleted key above 1,
        /// then finds the cached link item whose request number matches state and whose application
        /// key matches the case's application. It removes the stored link, removes the item from
        /// both cached collections, and stops after the first match.
        /// </summary>
        public Result RemoveAssociatedCase()
        {
            Result res = Result.Success;
            string key = GetControlName(m_Case_Grid_ID);

            if (key != null && key.Length > 0)
            {

                GridState gridState = this.GetControlValue(key) as GridState;
                if (gridState != null && gridState.DeletedKeys.Count > 0)
                {
                    int caseKey = Converter.CastToInt(gridState.DeletedKeys[0]);
                    // Keys of 1 or less are ignored, but the grid state is still refreshed below.
                    if (caseKey > 1)
                    {

                        ICase caseObj = (ICase)NewComponent("Welririx.CDR.CodeEnforcement.Case", CurrentUser);
                        if (caseObj != null)
                        {
                            caseObj.CaseKey = caseKey;
                            res = caseObj.LoadByKey();
                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                int caseCdrKey = caseObj.Application.ApplicationKey;

                                int nSrvReqNum = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
                                IApplicationServiceRequestCollection appSRCol = (IApplicationServiceRequestCollection)CompList.GetByID(m_ApplicationServiceRequestCollection);
                                if (appSRCol != null)
                                {
                                    foreach (IApplicationServiceRequest item in appSRCol)
                                    {
                                        IServiceRequest serviceRequest = item.ServiceRequest;
                                        // A link item matches only when both its request number
                                        // and its application key agree with this request and the
                                        // case's application.
                                        if (serviceRequest.ServiceRequestNumber == nSrvReqNum && item.Application.ApplicationKey == caseCdrKey)
                                        {
                                            IApplicationServiceRequest appSvcReq = (IApplicationServiceRequest)NewComponent("Welririx.CDR.ApplicationServiceRequest", CurrentUser);
                                            // Any failure inside the match leaves the loop with
                                            // that Result. The loop is also left right after the
                                            // removals, so enumeration never resumes over the
                                            // changed collection.
                                            if (appSvcReq == null) break;
                                            res = appSvcReq.RemoveExistingLink(item.ServiceRequestApplicationKey);
                                            if (!res.IsSuccess) break;
                                            res = appSRCol.Remove(item);
                                            if (!res.IsSuccess) break;
                                            ICaseCollection caseObjs = (ICaseCollection)CompList.GetByID(m_CaseCollection);
                                            if (caseObjs != null)
                                            {
                                                foreach (ICase aCase in caseObjs)
                                                {
                                                    if (aCase.CaseKey == caseKey)
                                                    {
                                                        // Only the first case with the matching key is
                                                        // removed from the cached case collection.
                                                        res = caseObjs.Remove(aCase);
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                res = HandleSessionExpiration();
                                            }

                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    res = HandleSessionExpiration();
                                }
                            }
                        }
                    }
                    // The grid state is refreshed whenever a deleted key was present, whether or
                    // not a link was actually removed.
                    gridState.Refresh(true);
                }
            }
            return res;
        }

        /// <summary>
        /// Returns true when the cached case collection holds a case with the given key. A missing
        /// collection is handled as an expired session and yields false, and the result of
        /// HandleSessionExpiration is discarded.
        /// </summary>
        private bool HasLinkRelationship(int nCaseKey)
        {
            bool blnHasLink = false;
            ICaseCollection caseObjs = (ICaseCollection)CompList.GetByID(m_CaseCollection);
            if (caseObjs != null)
            {
                foreach (ICase aCase in caseObjs)
                {
                    if (nCaseKey == aCase.CaseKey)
                    {
                        blnHasLink = true;
                        break;
                    }
                }
            }
            else
            {
                HandleSessionExpiration();
            }
            return blnHasLink;

        }
        #endregion Applications

        #region Linked Requests

        /// <summary>
        /// Opens the link popup. SaveLinkedServiceRequest receives the popup's result when it
        /// closes.
        /// </summary>
        public Result AddLinkedServiceRequest()
        {
            Result res = Result.Success;
            res = CallChildApplet("Welririx.CRM.LinkSRPopupApplet",
                new EventDelegate(SaveLinkedServiceRequest));
            return res;
        }

        /// <summary>
        /// Passes the selected request number to that same request's LinkServiceRequest with 1 as
        /// the second argument, then reloads the linked grid on success. Only the first marked key
        /// is used, and numbers of 1 or less are skipped.
        /// </summary>
        public Result RemoveLinkedServiceRequest()
        {
            Result res = Result.Success;
            String key = this.GetControlName(m_LinkedRequest_Grid_ID);
            if (key != null && key.Length > 0)
            {
                GridState gridState = this.GetControlValue(key) as GridState;
                if (gridState != null && gridState.DeletedKeys.Count > 0)
                {
                    int serviceRequestNumber = Converter.CastToInt(gridState.DeletedKeys[0]);
                    if (serviceRequestNumber > 1)
                    {
                        IServiceRequest serviceRequest =
                            (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                        if (serviceRequest != null)
                        {
                            serviceRequest.ServiceRequestNumber = serviceRequestNumber;
                            // The request must exist in storage; a missing record ends the method
                            // with the load result and no grid reload.
                            res = serviceRequest.LoadByKey();
                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                String errorMessage = "";
                                ArrayList requestList = new ArrayList();
                                requestList.Add(serviceRequestNumber);
                                res = serviceRequest.LinkServiceRequest(
                                    requestList, 1, ref errorMessage);
                                if (res.IsSuccess)
                                {
                                    res = LoadLinkedServiceRequestsToGrid();
                                }
                            }
                        }
                    }
                }
            }
            return res;
        }

        #endregion Linked Requests
    }
}
