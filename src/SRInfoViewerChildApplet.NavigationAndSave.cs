/*
 * Runs the service-request info viewer's record navigation, its full reload of tabs and grids,
 * entry to edit mode and the save workflow with its popups. Most methods work on one shared
 * service request component, fetched from CompList by m_ServiceRequest, so a number set in one
 * method is the record that the next one loads or saves. ProcessServiceRequest validates the
 * address, the contact and the child applets in turn, keeping its progress in state values
 * (m_STATE_ProcessFlag bits and a search override) so that a later pass can resume. It then either
 * opens a parcel picker, asks before clearing schedules, auto-resolves, opens a confirmation
 * window, or calls UpdateServiceRequest. The popup handlers at the end close their modal views
 * with the name of the step to run next: "UpdateServiceRequest" or "AutoResolveRequest".
 */
#region Using Directives

using System;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Business.Search;
using Welririx.UI.Web.Controls;
using Welririx.Core.Server.DataAccess;
using Welririx.UI.Web.Events;
using Welririx.ResourcesManager.Scheduling;

#endregion

namespace Welririx.CRM
{
    public partial class SRInfoViewerChildApplet : InfoViewerApplet
    {
        #region VisualComponent Overrides

        /// <summary>
        /// Moves the viewer to the record whose number arrives in val. An empty or null val shows a
        /// last-record message instead. Otherwise the number goes onto the shared request,
        /// RefreshServiceRequest reloads every tab, the session gets the new address and account,
        /// and only then does the base class run its own navigation. Results are combined with +=
        /// until the base call, which replaces them.
        /// </summary>
        public override Result InfoNextButtonClicked(object val, bool windowClosed)
        {
            // Starts as Success, so the refresh below always runs on the first pass through this
            // branch.
            Result result = Result.Success;

            // A null val, or one whose string form is empty, goes to the else branch and its "Last
            // Record" message.
            if (val != null && val.ToString() != "")
            {
                // This is the same component instance that RefreshServiceRequest and
                // LoadServiceRequest read, so setting its number here picks the record that they
                // load.
                IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                string str = val.ToString();
                if (str.CompareTo("") != 0)
                {
                    // The raw val is kept in state under "ServiceRequestNumber".
                    // RefreshServiceRequest overwrites it with the converted number when that
                    // number is positive.
                    SaveStateValue("ServiceRequestNumber", val);
                    // If the converted number is zero or negative, RefreshServiceRequest skips
                    // every load and returns Success.
                    sr.ServiceRequestNumber = Converter.CastToInt(str);
                    
                    if (result.IsSuccess)
                    {
                        result += RefreshServiceRequest();
                    }

                    // Written after the refresh, so the session holds the address key of the
                    // record just loaded rather than the one being left.
                    VContext.Session[SessionAddressKey] = sr.Address.AddressKey;
                    // The account number is shared through the session only when the user has
                    // access right 17415. Otherwise an empty string is written, so the previous
                    // record's account number is not left behind in the session.
                    if (CurrentUser.HasAccess(17415))
                    {
                        VContext.Session[SessionAccountNumber] = sr.Account.Number;
                    }
                    else
                    {
                        VContext.Session[SessionAccountNumber] = "";
                    }

                    if (result.IsSuccess)
                    {
                        // The base navigation runs only once this viewer's own reload has
                        // succeeded, and its result replaces the accumulated one.
                        result = base.InfoNextButtonClicked(val, windowClosed);
                        if (result.IsSuccess)
                        {
                            // Each child delegate whose moniker is the full address applet gets
                            // "Rule_AddrPanelDropdown", called in a new VisualContext. That
                            // context carries this instance id and page, plus the child's own
                            // applet id and moniker.
                            foreach (VisualDelegate item in ChildDelegates)
                            {
                                if (item.Moniker.Equals("Welririx.Property.AddressFullApplet"))
                                {
                                    result += CallEventProc(
                         new VisualContext(((Welririx.Core.Context)VContext).InstanceId, VContext.Page, null, item.AppletID, item.Moniker, null, null)
                         , "Rule_AddrPanelDropdown");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Reached for a null or empty val. No reload happens and the message box result is
                // what is returned.
                result = OpenMessageBox("Last Record\nNo Next Record For The Lookup");
            }
            return result;
        }

        /// <summary>
        /// Reloads every tab and grid for the number on the shared request, in a fixed chain. Most
        /// steps run only if the result is still a success, and most assign the result rather than
        /// adding to it, so a later step's outcome replaces an earlier one. License-gated grids
        /// reload only when the matching server license was bought, and then get their add and
        /// delete access from the request type's Allow flags. Nothing happens when the number is
        /// zero or less.
        /// </summary>
        public Result RefreshServiceRequest()
        {
            Result result = Result.Success;
            // IsRoadAssetType is read from the component before LoadServiceRequest runs below. It
            // therefore reflects the asset type already on the component when this method is
            // entered.
            bool IsRoadAssetType = false;
            IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (sr.Asset.AssetType.AssetType == (int)HreTreatment.AssetTypes.Road)
            {
                IsRoadAssetType = true;
            }

            // A number of zero or less skips the whole chain, and the method returns Success
            // untouched.
            if (sr.ServiceRequestNumber > 0)
            {
                // Stored again as an int, so state matches the number actually loaded, even when
                // the caller stored a raw string.
                SaveStateValue("ServiceRequestNumber", sr.ServiceRequestNumber);
                // The main load happens first. Every later step is gated on its outcome or on the
                // outcome of the steps after it.
                result = LoadServiceRequest();

                if (result.IsSuccess)
                {
                    result = SwitchSOPButton();
                }

                // The resolve button is disabled exactly when the loaded request is already
                // resolved.
                if ((object)sr != null)
                {
                    Page.AddCommand(new CmdSetInternalButtonDisabled("btnResolve", sr.IsResolved));
                }

                // The work order grid loads only with the m_licWorkMgmt license. Its add and
                // delete access then follows the type's AllowWorkOrder flag, using the m_AddNewWO
                // and m_DeleteWO ids.
                if (result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licWorkMgmt))
                {
                    result = LoadWorkOrderCollection();
                    // Added with += so a failure from the grid access call is kept together with
                    // the load result.
                    result += SetGridAccess(m_WorkOrdersGrid, sr.RequestType.AllowWorkOrder,
                        m_AddNewWO, m_DeleteWO);
                }

                if (result.IsSuccess)
                {
                    result = HandleSubmittalQuestionnairePage();
                }

                if (result.IsSuccess)
                {
                    result = LoadCustomerCall();
                }

                if (result.IsSuccess)
                {
                    result = ReloadServiceRequestInspectionCollection();
                }

                if (result.IsSuccess)
                {
                    result = ReloadIncidentServiceRequestCollection();
                }

                if (result.IsSuccess)
                {
                    result = ReloadInformationTabDetail();
                }

                if (result.IsSuccess)
                {
                    result = ReloadPrimaryCallTabDetail();
                }

                if (result.IsSuccess)
                {
                    result = ReloadInspectionTabDetail();
                }

                if (result.IsSuccess)
                {
                    result = LoadInspectionLogGrid();
                }
                if (result.IsSuccess)
                {
                    result = LoadLinkedServiceRequestsToGrid();
                }

                if (result.IsSuccess)
                {
                    result = ReloadUsageReadingsTabDetail();
                }

                // The case grid needs two licenses at once: the literal "CDR" one and
                // m_licCDRCodeEnforcement. Its access then follows the type's AllowCase flag.
                if (result.IsSuccess && CurrentUser.HasPurchasedServerLicense("CDR") &&
                      CurrentUser.HasPurchasedServerLicense(m_licCDRCodeEnforcement))
                {
                    result = ReloadApplicationServiceRequestCollection();
                    result += SetGridAccess(m_Case_Grid_ID, sr.RequestType.AllowCase,
                        m_AddNewCase, m_DeleteCase);
                }

                if (result.IsSuccess)
                {
                    // Unlike most steps, the schedules grid result is added to the running result
                    // instead of replacing it.
                    result += LoadSchedulesGrids();
                }

                if (result.IsSuccess)
                {
                    // For road assets the "tpRoadwayHistory" tab is removed from the decorated
                    // "tpSRInfoViewer" tab panel before AddRoadwayHistoryTab runs. For other asset
                    // types only the add runs.
                    if (IsRoadAssetType)
                    {
                        result += Page.AddCommand(new CmdRemoveTab(GetDecoratedName("tpSRInfoViewer"),
                             "tpRoadwayHistory"));
                    }            
                    result += AddRoadwayHistoryTab();
                   
                }

                // The asset inspection grid needs m_licAssetInsp. Its access follows the type's
                // AllowAssetInsp flag.
                if (result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
                {
                    result = ReloadAssetInspServiceRequestCollection();
                    result += SetGridAccess(m_AssetInspGrid, sr.RequestType.AllowAssetInsp,
                        m_AddNewAssetInsp, m_DeleteAssetInsp);
                }

                // The one-off charge grid needs m_licOneOffCharge. It passes -1 where the other
                // grids pass an add-button id, and m_DeleteOneOffCharge for delete.
                if (result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licOneOffCharge))
                {
                    result = ReloadOOCServiceRequestCollection();
                    result += SetGridAccess(m_OneOffChargeGrid, sr.RequestType.AllowOOC,
                        -1, m_DeleteOneOffCharge);
                }

                if (result.IsSuccess)
                {
                    // Action button access is set last among the gated steps, after every grid has
                    // been reloaded.
                    result = SetAccessActionButtonItems();
                }

                // This loop is not gated on result, so every costs applet child gets
                // "LoadResourceUsage" even when an earlier step failed. Its result is added with
                // +=.
                foreach (VisualDelegate item in ChildDelegates)
                {
                    if (item.Moniker.Equals("Welririx.CRM.CRMCostsApplet"))
                    {
                        result += CallEventProc(
                             new VisualContext(((Welririx.Core.Context)VContext).InstanceId, VContext.Page, null, item.AppletID, item.Moniker, null, null),
                             "LoadResourceUsage",
                             null,
                             true);
                    }
                }
            }
            // When the number was zero or less, this is still the initial Success.
            return result;
        }

        /// <summary>
        /// Enters edit mode. EditMode is set before the action buttons are recomputed, so
        /// SetAccessActionButtonItems sees the viewer as editing. It gets a new six-element array,
        /// which starts all false in C#. The base edit handler runs after that, and its result is
        /// added.
        /// </summary>
        public override Result InfoEditButtonClicked(string editID)
        {
            Result result = Result.Success;

            EditMode = true;
            bool[] bEnableButton = new bool[6];
            // The result of the button setup is replaced here, not combined with the initial
            // Success.
            result = SetAccessActionButtonItems(bEnableButton);

            result += base.InfoEditButtonClicked(editID);

            return result;
        }

        #endregion VisualComponent Overrides

        #region Event Handlers

        /// <summary>
        /// Opens the resolve-request child applet for the current request. It passes a list holding
        /// the request number and true, and registers ReturnFromResolveServiceRequest as the
        /// callback for when the child returns. If the shared request is missing, nothing opens and
        /// Success is returned.
        /// </summary>
        public Result CallResolveRequestApplet()
        {
            Result result = Result.Success;

            IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if ((object)sr != null)
            {
                System.Collections.ArrayList parameters = new System.Collections.ArrayList();
                parameters.Add(sr.ServiceRequestNumber);
                parameters.Add(true);
                result = CallChildApplet("Welririx.CRM.ResolveRequestApplet",
                                                new EventDelegate(ReturnFromResolveServiceRequest), parameters, true);
            }

            return result;
        }

        /// <summary>
        /// Callback from the resolve applet. When the first parameter is a non-null request, the
        /// shared request is reloaded from storage by its key and all tabs are refreshed, so the
        /// viewer shows the resolved state. The returned request is used only as a sign that
        /// something was resolved; its values are not copied. No parameters, or a null first one,
        /// leaves everything as it was.
        /// </summary>
        public Result ReturnFromResolveServiceRequest(params object[] parameters)
        {
            Result result = Result.Success;

            // GetUpperBound(0) >= 0 means the array has at least one element. For an empty array
            // the upper bound is -1.
            if (parameters != null && parameters.GetUpperBound(0) >= 0)
            {
                IServiceRequest resolveSR = null;

                if (parameters[0] != null)
                {
                    resolveSR = (IServiceRequest)parameters[0];
                }

                IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                if ((object)sr != null && (object)resolveSR != null)
                {
                    // Reloading the shared instance by key discards any unsaved edits on it in
                    // favour of what the resolve applet stored.
                    result = sr.LoadByKey();
                    if (result.IsSuccess)
                    {
                        // The refresh runs only when the reload succeeded, and its result is added
                        // to the load result.
                        result += RefreshServiceRequest();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Yes on the auto-resolve confirmation. The modal view is closed naming
        /// "AutoResolveRequest" as the next step.
        /// </summary>
        public Result OnAutoResolveConfirmYes()
        {
            Result result = Result.Success;

            result = CloseModalView("AutoResolveRequest");

            return result;
        }

        /// <summary>
        /// No on the auto-resolve confirmation. The modal view is closed naming
        /// "UpdateServiceRequest" as the next step, so the save goes ahead without resolving.
        /// </summary>
        public Result OnAutoResolveConfirmNo()
        {
            Result result = Result.Success;

            result = CloseModalView("UpdateServiceRequest");

            return result;
        }

        /// <summary>
        /// Save workflow. It runs in stages, and each stage can stop the pass and record in state
        /// what still needs searching. A later call with a false first argument keeps those records
        /// instead of clearing them. After the validations it reads the address and contact keys,
        /// applies the request type's rules, and then takes one outcome: the parcel picker, a
        /// schedule-clearing prompt, auto-resolve, the auto-resolve confirmation window, or
        /// UpdateServiceRequest. LoadScheduleImage runs at the end on every path, including when
        /// page validation fails.
        /// </summary>
        public Result ProcessServiceRequest(params object[] isFirstCall)
        {
            Result result = Result.Success;
            bool bExistingWO = false;
            bool bInvalidChangeSchedule = false;
            bool bShowMapPickerDialog = false;
            bool searchForConAndAdd = false;
            bool bAutoResolve = false;

            if (ValidatePageControls())
            {
                // The state is reset when there are no arguments, when the first argument is not a
                // bool, or when it is true. For example, ProcessServiceRequest(false) keeps the
                // flag bits and the search override saved by an earlier pass.
                if (isFirstCall == null || isFirstCall.Length == 0 ||
                    !(isFirstCall[0] is bool) || (bool)isFirstCall[0]) // first call to the function is when isFirstCall.Length == 0
                {
                    // reset the flag
                    SaveStateValue(m_STATE_ProcessFlag, 0);

                    // reset the info viewer that needs to be searched for
                    SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");
                }

                // This flag gates each later stage. Once any check clears it, the rest of the pass
                // is skipped.
                bool searchForSrAndAdd = true;

                result = ValidateAddress();

                // Any severity other than Success stops the pass here, warnings included, not only
                // failures.
                if (result.Severity != ResultSeverity.Success)
                {
                    // The address-search bit is ORed into the stored flag, so bits from earlier
                    // passes stay. For example, a flag already holding the contact bit ends up
                    // holding both bits.
                    SaveStateValue(m_STATE_ProcessFlag,
                        ((int)(GetStateValue(m_STATE_ProcessFlag)) | FLAG_SEARCH_SERVICE_ADDRESS));
                    searchForSrAndAdd = false;
                }

                if (searchForSrAndAdd)
                {
                    // Contact validation runs only after the address check passed, so one pass
                    // records at most one of the two search bits.
                    result = ValidateContact();

                    if (result.Severity != ResultSeverity.Success)
                    {
                        SaveStateValue(m_STATE_ProcessFlag,
                            ((int)(GetStateValue(m_STATE_ProcessFlag)) | FLAG_SEARCH_CUSTOMER_CONTACT));
                        searchForSrAndAdd = false;
                    }
                }

                // If searchForCustomer flag = true then go ahead performing validations on the applets used to search for customer contact
                if (searchForSrAndAdd)
                {
                    // This is the component name saved by an earlier pass whose child-applet
                    // validation failed, or an empty string after a reset.
                    string infoViewerForSearchOverride =
                        (string)GetStateValue(m_STATE_SearchWelririxComponentForVisualDelegate);

                    result = ValidateChildApplets(ref infoViewerForSearchOverride, out searchForConAndAdd,
                                                                addressAppletAdapter.Moniker, contactAppletAdapter.Moniker);

                    // Both IsSuccess and a Success severity are required, so a successful result
                    // that carries a warning still counts as a failed validation here.
                    if (result.IsSuccess && result.Severity == ResultSeverity.Success)
                    {
                        IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                        ICustomerCall cc = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                        // If either the request or the customer call component is missing, the
                        // else branch handles it as an expired session.
                        if ((object)sr != null && (object)cc != null)
                        {
                            // Both keys start at CompositeDataKey. The checks below treat only
                            // values greater than it as a key that was actually found.
                            int addrKey = Welririx.Core.Constants.App.CompositeDataKey;

                            result = GetAddressKey(out addrKey);


                            if (result.IsSuccess)
                            {
                                // AssignAddressKey reports through bShowMapPickerDialog whether
                                // the parcel picker has to open before anything is saved.
                                result = AssignAddressKey(addrKey, out bShowMapPickerDialog);
                            }

                            int ContKey = Welririx.Core.Constants.App.CompositeDataKey;

                            if (result.IsSuccess)
                            {
                                result = GetContactKey(out ContKey);
                            }

                            if (result.IsSuccess)
                            {
                                cc.Contact.ContactKey = ContKey;
                            }

                            // The bits are read before being cleared, so the checks below can
                            // still see which searches earlier passes asked for.
                            int ProcessFlag = (int)(GetStateValue(m_STATE_ProcessFlag));
                            bool processAddressFlag = (ProcessFlag & FLAG_SEARCH_SERVICE_ADDRESS) == FLAG_SEARCH_SERVICE_ADDRESS;
                            // For example, a stored flag holding only FLAG_SEARCH_SERVICE_ADDRESS
                            // gives processAddressFlag true and processContactFlag false.
                            bool processContactFlag = (ProcessFlag & FLAG_SEARCH_CUSTOMER_CONTACT) == FLAG_SEARCH_CUSTOMER_CONTACT;

                            // Both state values are cleared before the outcome is known. The next
                            // save therefore starts without earlier search bits, whatever happens
                            // below.
                            SaveStateValue(m_STATE_ProcessFlag, 0);
                            SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");

                            // A key has to be a real key greater than CompositeDataKey only when
                            // its search bit was set. With only the address bit set, addrKey must
                            // exceed CompositeDataKey, while ContKey may still equal it.
                            if (result.IsSuccess
                                && (ContKey > Welririx.Core.Constants.App.CompositeDataKey
                                        || !processContactFlag)
                                && (addrKey > Welririx.Core.Constants.App.CompositeDataKey
                                          || !processAddressFlag))
                            {
                                // When ValidateChildApplets did not ask for a contact and address
                                // search, nothing more is loaded or saved on this pass.
                                if (searchForConAndAdd)
                                {
                                    cc.Contact.ContactKey = ContKey;
                                    // The call's contact is loaded by the key just set. A
                                    // successful load that finds no row produces the
                                    // "ContactNotFound" error box.
                                    result = cc.Contact.LoadByKey();
                                    if (result.IsSuccess)
                                    {
                                        if (result.IsNoDataFound)
                                        {
                                            result = OpenMessageBox(LoadLocalString("ContactNotFound"),
                                                                                 CmdShowMessageBox.MessageBoxType.ERROR);
                                        }
                                        else
                                        {
                                            // The request type is reloaded by its id, so the type
                                            // rules below use stored settings. If no row is found,
                                            // the "SRTypeNotFound" error box is shown.
                                            result = sr.RequestType.LoadByID();
                                            if (result.IsSuccess)
                                            {
                                                if (result.IsNoDataFound)
                                                {
                                                    result = OpenMessageBox(LoadLocalString("SRTypeNotFound"),
                                                                                  CmdShowMessageBox.MessageBoxType.ERROR);
                                                }
                                                else
                                                {
                                                    // A location that the request type does not accept
                                                    // shows the "SRTypeLocationReq" message, and
                                                    // clearing the flag skips every later check and the
                                                    // save.
                                                    if (!sr.LocationValidForRequestType())
                                                    {
                                                        OpenMessageBox(LoadLocalString("SRTypeLocationReq"));
                                                        searchForSrAndAdd = false;
                                                    }
                                                    // When the type requires caller info and ContKey is
                                                    // still CompositeDataKey, meaning no contact was
                                                    // found, the user is told and the save is skipped.
                                                    if (searchForSrAndAdd && sr.RequestType.IsCallerInfoRequired
                                                        && ContKey == Welririx.Core.Constants.App.CompositeDataKey)
                                                    {
                                                        OpenMessageBox(LoadLocalString("SRTypeCustomerContactReq"));
                                                        searchForSrAndAdd = false;
                                                    }
                                                    // The account check applies only when the type
                                                    // requires an account, the user has
                                                    // WACrmAccountInquire access, and the account edit
                                                    // box is blank after trimming.
                                                    if (searchForSrAndAdd && GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER) != null)
                                                    {
                                                        string strAN = Converter.CastToString(GetControlValue(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NUMBER)));

                                                        if (sr.RequestType.IsAccountRequired
                                                            && CurrentUser.HasAccess(WACrmAccountInquire)
                                                            && strAN.Trim() == "")
                                                        {
                                                            result = OpenMessageBox(LoadLocalString("SRTypeAccountReq"));
                                                            searchForSrAndAdd = false;
                                                        }
                                                    }

                                                    if (searchForSrAndAdd)
                                                    {

                                                        object isRequestChanged = GetStateValue(m_STATE_RequestTypeChanged);

                                                        if (!IsNewData() && isRequestChanged != null && (bool)isRequestChanged)
                                                        {
                                                            // Auto-resolve is considered only for requests that
                                                            // are not yet resolved, and only when the type
                                                            // auto-resolves either directly or after
                                                            // confirmation.
                                                            if (!sr.IsResolved)
                                                            {
                                                                // Auto-resolution, or its confirmation, takes the
                                                                // place of the update below, after the parcel
                                                                // picker and the schedule checks.
                                                                bAutoResolve = sr.RequestType.IsAutoResolve() ||
                                                                    sr.RequestType.IsAutoResolveAfterConfirmation();
                                                            }

                                                            // When the parcel picker opens, nothing else happens
                                                            // on this pass. OnSelectParcelAddressContinue later
                                                            // sets the chosen address key and closes the picker
                                                            // naming "UpdateServiceRequest".
                                                            if (bShowMapPickerDialog)
                                                            {
                                                                SaveStateValue("CurrentPage", Global.SELECT_PARCEL_ADDRESS_INFOVIEWER);
                                                                result = OpenModalWindow(PagePath + "/" +
                                                                   Global.SELECT_PARCEL_ADDRESS_INFOVIEWER,
                                                                     800, 636, LoadLocalString("SelectParcelAddress"));
                                                            }
                                                            if (!bShowMapPickerDialog)
                                                            {
                                                                // IsAssigned becomes true only for a non-null
                                                                // inspector whose employee id is neither blank nor
                                                                // "1".
                                                                if (sr.Inspector != null &&
                                                                    sr.Inspector.EmployeeID.Trim() != "" &&
                                                                    sr.Inspector.EmployeeID != "1")    //Default inspector
                                                                {
                                                                    sr.IsAssigned = true;
                                                                }
                                                                else
                                                                {
                                                                    sr.IsAssigned = false;
                                                                }

                                                                // new DateTime(1, 1, 1) equals DateTime.MinValue. An
                                                                // InspectedDateTime still at that value means the
                                                                // request has no inspection date, so WasInspected is
                                                                // false.
                                                                DateTime minDateTime = new DateTime(1, 1, 1);
                                                                DateTime data = sr.InspectedDateTime;
                                                                if (data.CompareTo(minDateTime) == 0)
                                                                {
                                                                    sr.WasInspected = false;
                                                                }
                                                                else
                                                                {
                                                                    sr.WasInspected = true;
                                                                }

                                                                // A non-blank resolution code on an unresolved
                                                                // request marks it resolved. The next check then
                                                                // stamps the current server date if no resolved date
                                                                // was set.
                                                                if (sr.IsResolved == false &&
                                                                    sr.Resolution != null
                                                                    && sr.Resolution.Code.Trim() != "")
                                                                {
                                                                    sr.IsResolved = true;
                                                                }
                                                                if (sr.IsResolved && sr.ResolvedDateTime == DateTime.MinValue)
                                                                {
                                                                    sr.ResolvedDateTime = ServerApplication.GetDateNow();
                                                                }

                                                                // A fresh component loaded by the same number gives
                                                                // the stored version, so the edits on the shared
                                                                // request can be compared with what is saved.
                                                                IServiceRequest orgSr = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest");
                                                                orgSr.ServiceRequestNumber = sr.ServiceRequestNumber;
                                                                result = orgSr.LoadByKey();
                                                                if (result.IsSuccess)
                                                                {
                                                                    // Schedules are checked only when the edit moves the
                                                                    // start later, moves the due date earlier, or
                                                                    // changes the inspector. The stored inspector id is
                                                                    // trimmed before the comparison; the edited one is
                                                                    // not.
                                                                    if (orgSr.ScheduledStartDateTime <
                                                                        sr.ScheduledStartDateTime
                                                                        || orgSr.ScheduledDueDateTime >
                                                                        sr.ScheduledDueDateTime
                                                                        || orgSr.Inspector.EmployeeID.Trim() !=
                                                                        sr.Inspector.EmployeeID)
                                                                    {
                                                                        // An inspector change takes precedence over any date
                                                                        // change. Existing assignments are looked up only
                                                                        // when the stored inspector id is not blank.
                                                                        if (orgSr.Inspector.EmployeeID.Trim() !=
                                                                             sr.Inspector.EmployeeID)
                                                                        {
                                                                            if (orgSr.Inspector.EmployeeID.Trim() !=
                                                                                   string.Empty)
                                                                            {
                                                                                // True when employee schedule rows exist for the
                                                                                // previous inspector on this request number.
                                                                                bExistingWO =
                                                                                CheckAssignedToSchedule(
                                                                                  orgSr.Inspector.EmployeeID);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // The range to check runs from the later of the two
                                                                            // starts to the earlier of the two due dates. For
                                                                            // example, stored days 1 to 10 and edited days 3 to
                                                                            // 12 give a range from day 3 to day 10.
                                                                            DateTime startDate =
                                                                              sr.ScheduledStartDateTime;
                                                                            DateTime endDate =
                                                                              sr.ScheduledDueDateTime;
                                                                            if (orgSr.ScheduledStartDateTime >
                                                                                sr.ScheduledStartDateTime)
                                                                            {
                                                                                startDate =
                                                                                  orgSr.ScheduledStartDateTime;
                                                                            }
                                                                            if (orgSr.ScheduledDueDateTime <
                                                                                sr.ScheduledDueDateTime)
                                                                            {
                                                                                endDate =
                                                                                  orgSr.ScheduledDueDateTime;
                                                                            }
                                                                            // True when any employee, fleet, plant equipment or
                                                                            // vehicle schedule check on the request reports a
                                                                            // match for that range.
                                                                            bInvalidChangeSchedule =
                                                                              CheckSchedule(
                                                                                  startDate,
                                                                                  endDate);
                                                                        }
                                                                    }
                                                                }

                                                                // Prompts are tried in order: existing inspector
                                                                // assignments, then out-of-range schedules, then
                                                                // auto-resolve. Only one of them opens, and the
                                                                // YES/NO box's callback takes the save forward from
                                                                // there.
                                                                if (bExistingWO)
                                                                {
                                                                    string text =
                                                                        "There are existing assigned employee schedule. Would you like to remove the existing employee schedule?";
                                                                    // The text is passed by ref, so the localized string
                                                                    // under "ConfirmEmpScheduleUpdate" can replace the
                                                                    // English text before it is shown. The result held
                                                                    // afterwards is this lookup's result, not the
                                                                    // message box's.
                                                                    result = LoadLocalString(ref text, "ConfirmEmpScheduleUpdate");
                                                                    OpenMessageBox(text,
                                                                      CmdShowMessageBox.MessageBoxType.YESNO,
                                                                      ReturnFromEmpScheduleUpdate,
                                                                      CmdShowMessageBox.MessageBoxButton.YES | CmdShowMessageBox.MessageBoxButton.NO);
                                                                }
                                                                else if (bInvalidChangeSchedule)
                                                                {
                                                                    string text =
                                                                        "There are scheduled assignment(s) out of the new schedule range. Would you like to remove all scheduled assignments?";
                                                                    result = LoadLocalString(ref text, "ConfirmChangeScheduleUpdate");
                                                                    OpenMessageBox(text,
                                                                                    CmdShowMessageBox.MessageBoxType.YESNO,
                                                                                    ReturnFromScheduleUpdate,
                                                                                    CmdShowMessageBox.MessageBoxButton.YES | CmdShowMessageBox.MessageBoxButton.NO);
                                                                }
                                                                else if (bAutoResolve && sr.RequestType.IsAutoResolve())
                                                                {
                                                                    result = AutoResolveRequest();
                                                                }
                                                                else if (bAutoResolve)
                                                                {
                                                                    // For types that need confirmation, the confirmation
                                                                    // window opens instead. Its Yes and No handlers
                                                                    // close it naming "AutoResolveRequest" or
                                                                    // "UpdateServiceRequest".
                                                                    SaveStateValue("CurrentPage", "AutoResConfirmation.aspx");
                                                                    result = OpenModalWindow(PagePath +
                                                                           "/AutoResConfirmationInfoViewer.aspx", 400, 236,
                                                                           LoadLocalString("AutoResConfirmation"));
                                                                }
                                                                else
                                                                {
                                                                    // In this branch the request type was changed, so
                                                                    // after saving, each licensed grid gets its add and
                                                                    // delete access again from the new type's Allow
                                                                    // flags.
                                                                    result = UpdateServiceRequest();

                                                                    if (CurrentUser.HasPurchasedServerLicense(m_licWorkMgmt))
                                                                    {
                                                                        result += SetGridAccess(m_WorkOrdersGrid, sr.RequestType.AllowWorkOrder,
                                                                            m_AddNewWO, m_DeleteWO);
                                                                    }

                                                                    // Same two-license rule as RefreshServiceRequest,
                                                                    // but here the CDR license name comes from
                                                                    // Strings.StringLicenses.CDR.
                                                                    if (CurrentUser.HasPurchasedServerLicense(Strings.StringLicenses.CDR) &&
                                                                        CurrentUser.HasPurchasedServerLicense(m_licCDRCodeEnforcement))
                                                                    {
                                                                        result += SetGridAccess(m_Case_Grid_ID, sr.RequestType.AllowCase,
                                                                            m_AddNewCase, m_DeleteCase);
                                                                    }

                                                                    if (CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
                                                                    {
                                                                        result += SetGridAccess(m_AssetInspGrid, sr.RequestType.AllowAssetInsp
                                                                            , m_AddNewAssetInsp, m_DeleteAssetInsp);
                                                                    }

                                                                    if (CurrentUser.HasPurchasedServerLicense(m_licOneOffCharge))
                                                                    {
                                                                        result += SetGridAccess(m_OneOffChargeGrid, sr.RequestType.AllowOOC,
                                                                            -1, m_DeleteOneOffCharge);
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // New records and records with an unchanged type use
                                                            // this branch. It has the same picker and schedule
                                                            // checks as above, but no resolution-code stamping,
                                                            // no auto-resolve and no grid access update after
                                                            // the save.
                                                            if (bShowMapPickerDialog)
                                                            {
                                                                SaveStateValue("CurrentPage", Global.SELECT_PARCEL_ADDRESS_INFOVIEWER);
                                                                result = OpenModalWindow(PagePath + "/" +
                                                                   Global.SELECT_PARCEL_ADDRESS_INFOVIEWER,
                                                                     800, 636, LoadLocalString("SelectParcelAddress"));
                                                            }
                                                            else
                                                            {
                                                                if (sr.Inspector != null &&
                                                                 sr.Inspector.EmployeeID.Trim() != "" &&
                                                                 sr.Inspector.EmployeeID != "1")    //Default inspector
                                                                {
                                                                    sr.IsAssigned = true;
                                                                }
                                                                else
                                                                {
                                                                    sr.IsAssigned = false;
                                                                }
                                                                DateTime minDateTime = new DateTime(1, 1, 1);
                                                                DateTime data = sr.InspectedDateTime;
                                                                if (data.CompareTo(minDateTime) == 0)
                                                                {
                                                                    sr.WasInspected = false;
                                                                }
                                                                else
                                                                {
                                                                    sr.WasInspected = true;
                                                                }

                                                                IServiceRequest orgSr = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest");
                                                                orgSr.ServiceRequestNumber = sr.ServiceRequestNumber;
                                                                result = orgSr.LoadByKey();
                                                                if (result.IsSuccess)
                                                                {
                                                                    if (orgSr.ScheduledStartDateTime <
                                                                        sr.ScheduledStartDateTime
                                                                        || orgSr.ScheduledDueDateTime >
                                                                        sr.ScheduledDueDateTime
                                                                        || orgSr.Inspector.EmployeeID.Trim() !=
                                                                        sr.Inspector.EmployeeID)
                                                                    {
                                                                        if (orgSr.Inspector.EmployeeID.Trim() !=
                                                                             sr.Inspector.EmployeeID)
                                                                        {
                                                                            if (orgSr.Inspector.EmployeeID.Trim() !=
                                                                                   string.Empty)
                                                                            {
                                                                                bExistingWO =
                                                                                  CheckAssignedToSchedule(
                                                                                  orgSr.Inspector.EmployeeID);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            DateTime startDate =
                                                                              sr.ScheduledStartDateTime;
                                                                            DateTime endDate =
                                                                              sr.ScheduledDueDateTime;
                                                                            if (orgSr.ScheduledStartDateTime >
                                                                                sr.ScheduledStartDateTime)
                                                                            {
                                                                                startDate =
                                                                                  orgSr.ScheduledStartDateTime;
                                                                            }
                                                                            if (orgSr.ScheduledDueDateTime <
                                                                                sr.ScheduledDueDateTime)
                                                                            {
                                                                                endDate =
                                                                                  orgSr.ScheduledDueDateTime;
                                                                            }
                                                                            bInvalidChangeSchedule =
                                                                              CheckSchedule(
                                                                                  startDate,
                                                                                  endDate);
                                                                        }
                                                                    }
                                                                }

                                                                if (bExistingWO)
                                                                {
                                                                    string text =
                                                                        "There are scheduled employee out of the schedule range. Would you like to remove the scheduled employee assignment?";
                                                                    result = LoadLocalString(ref text, "ConfirmEmpScheduleUpdate");
                                                                    OpenMessageBox(text,
                                                                      CmdShowMessageBox.MessageBoxType.YESNO,
                                                                      ReturnFromEmpScheduleUpdate,
                                                                      CmdShowMessageBox.MessageBoxButton.YES | CmdShowMessageBox.MessageBoxButton.NO);
                                                                }
                                                                else if (bInvalidChangeSchedule)
                                                                {
                                                                    string text =
                                                                        "There are scheduled assignment(s) out of the new schedule range. Would you like to remove all scheduled assignments?";
                                                                    result = LoadLocalString(ref text, "ConfirmChangeScheduleUpdate");
                                                                    OpenMessageBox(text,
                                                                                    CmdShowMessageBox.MessageBoxType.YESNO,
                                                                                    ReturnFromScheduleUpdate,
                                                                                    CmdShowMessageBox.MessageBoxButton.YES | CmdShowMessageBox.MessageBoxButton.NO);
                                                                }
                                                                else
                                                                {
                                                                    // Reached only when no picker and no schedule prompt
                                                                    // were needed, so the save runs straight away.
                                                                    result = UpdateServiceRequest();
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Reached when the shared request or customer call component is no
                            // longer in CompList.
                            result = HandleSessionExpiration();
                        }
                    }
                    else
                    {
                        //Return control to service request info viewer
                        SaveStateValue(m_STATE_ProcessFlag,
                         ((int)(GetStateValue(m_STATE_ProcessFlag)) | m_FLAG_SearchWelririxComponent));

                        SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, infoViewerForSearchOverride);
                    }
                }
                else
                {
                    // The address or contact check failed. The override is cleared, while the
                    // search bit set above stays in the flag.
                    SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");
                }
            }

            // new schedule
            result += LoadScheduleImage();
            // Combined with += above, so the schedule image result is added to whatever outcome
            // the workflow produced.
            return result;
        }

        /// <summary>
        /// Returns true as soon as one resource check finds a match for the range, trying employee,
        /// fleet, plant equipment and vehicle schedules in that order. Later checks are not run
        /// once one matches. A missing shared request gives false.
        /// </summary>
        private bool CheckSchedule(DateTime dtStartDate, DateTime dtEndDate)
        {
            IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if ((object)sr != null)
            {
                if (sr.CheckEmpSchedule(dtStartDate, dtEndDate))
                {
                    return true;
                }
                else if (sr.CheckFleetSchedule(dtStartDate, dtEndDate))
                {
                    return true;
                }
                else if (sr.CheckPlantEquipSchedule(dtStartDate, dtEndDate))
                {
                    return true;
                }
                else if (sr.CheckVehicleSchedule(dtStartDate, dtEndDate))
                {
                    return true;
                }
                return false;
            }
            return false;
        }
        
        /// <summary>
        /// Loads the employee schedules filtered by this employee id and the current request
        /// number. It returns true only when the load succeeds and yields at least one row, so a
        /// failed load reads as no assignments.
        /// </summary>
        private bool CheckAssignedToSchedule(string sEmpId)
        {
            Result result = Result.Success;
            IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            // A new collection component is created for each call, so each check loads fresh from
            // storage.
            IEmployeeScheduleCollection esc = (IEmployeeScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection");
            esc.Employee = sEmpId;
            esc.ServiceRequestNumber = sr.ServiceRequestNumber;
            result = esc.Load();

            if (result.IsSuccess && esc.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// With no standard resolution code on the type, the user must choose one in a popup, which
        /// then closes with "UpdateServiceRequest". Otherwise the request is resolved now with the
        /// type's standard code and the update runs directly.
        /// </summary>
        public Result AutoResolveRequest()
        {
            // The result is replaced below by whichever branch runs.
            Result result = Result.Success;

            IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if ((object)sr != null)
            {
                // A null standard code, or one with an empty Code, opens the resolution popup.
                // CurrentPage is set first so the page state names the popup.
                if (sr.RequestType.StandardResolutionCode == null
                    || sr.RequestType.StandardResolutionCode.Code == "")
                {
                    SaveStateValue("CurrentPage", "ResolutionPopup.aspx");
                    // OnResolutionPopupOk closes this popup naming "UpdateServiceRequest" once its
                    // controls validate.
                    result = OpenModalWindow(PagePath + "/ResolutionPopup.aspx", 350, 236,
                                                                            "Resolution Code");
                }
                else
                {
                    // The resolved date, the resolved flag and the type's standard code are all
                    // set on the shared request before UpdateServiceRequest saves it.
                    sr.ResolvedDateTime = ServerApplication.GetDateNow();
                    sr.IsResolved = true;
                    sr.Resolution.Code = sr.RequestType.StandardResolutionCode.Code;
                    result = UpdateServiceRequest();
                }
            }
            else
            {
                // Reached when the shared request is no longer in CompList.
                result = HandleSessionExpiration();
            }

            return result;
        }

        /// <summary>
        /// Continue handler of the parcel picker. The selected row of "gdParcelAddress" becomes the
        /// request's address key, CurrentPage goes back to "SRInfoviewer.aspx", and the picker
        /// closes naming "UpdateServiceRequest". With no row selected the picker stays open and
        /// Success is returned. A null grid state does nothing.
        /// </summary>
        public Result OnSelectParcelAddressContinue()
        {
            Result result = Result.Success;

            GridState selectedState = (GridState)GetControlValue("gdParcelAddress");
            if ((object)selectedState != null)
            {
                IServiceRequest sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if ((object)sr != null)
                {
                    if ((object)selectedState.SelectedKey != null)
                    {
                        SaveStateValue("CurrentPage", "SRInfoviewer.aspx");
                        // The selected key is converted to an int before being set, because
                        // AddressKey holds an int.
                        sr.Address.AddressKey = Converter.CastToInt(selectedState.SelectedKey);
                        result = CloseModalView("UpdateServiceRequest");
                    }
                }
                else
                {
                    // The selection was made, but the shared request is gone, so it is handled as
                    // an expired session.
                    result = HandleSessionExpiration();
                }
            }

            return result;
        }

        /// <summary>
        /// OK handler of the resolution popup. The popup closes naming "UpdateServiceRequest" only
        /// when the page controls validate; otherwise it stays open and Success is returned.
        /// </summary>
        public Result OnResolutionPopupOk()
        {
            Result result = Result.Success;

            if (ValidatePageControls())
            {
                result = CloseModalView("UpdateServiceRequest");
            }
            return result;
        }

        /// <summary>
        /// Same close as OnAutoResolveConfirmYes, but the Result of CloseModalView is discarded
        /// because this method returns void.
        /// </summary>
        public void OnConfirmYes()
        {
            CloseModalView("AutoResolveRequest");
        }

        /// <summary>
        /// Same close as OnAutoResolveConfirmNo, with the Result discarded.
        /// </summary>
        public void OnConfirmNo()
        {
            CloseModalView("UpdateServiceRequest");
        }

        #endregion
    }
}
