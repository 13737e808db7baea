/*
 * Drives the call-taking flow that creates or updates a service request together with the customer
 * call that reported it. The request and the call sit in CompList under fixed keys, and per-call
 * progress sits in state values, so handlers look them up again on each postback instead of
 * holding references. The InitView overloads seed the request from an address, parcel, property,
 * asset, account, incident, map point or another request, then open RequestInfo.aspx.
 * ProcessServiceRequest validates the child applets and resolves keys. ProcessServiceRequestStep2
 * through Step7 each either hand off to a page or popup or call the next step, and
 * SaveServiceRequest ends the chain by saving and routing the user.
 */
namespace Welririx.CRM
{
    using Welririx.AssetManagement;
    using Welririx.Billing;
    using Welririx.Core;
    using Welririx.Core.AccessControl;
    using Welririx.Core.BaseType;
    using Welririx.Core.Business;
    using Welririx.Core.BusinessRule;
    using Welririx.GIS;
    using Welririx.GISLib;
    using Welririx.Incident;
    using Welririx.Property;
    using Welririx.Resources;
    using Welririx.UI.Web;
    using Welririx.UI.Web.Controls;
    using Welririx.UI.Web.Events;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// Declares no instance fields, only constants. Everything that must survive between postbacks
    /// goes through CompList, state values and the session. CleanUpStateSettings removes the state
    /// keys written here.
    /// </summary>
    public class TakeACallApplet : CRMApplet
    {
        #region Data Members
        private const string m_SubmitRequest = "SubmitRequest";
        /// <summary>
        /// CompList keys for the request being built, its customer call, a demoted primary call
        /// (m_PrimaryCall) and the global request-type settings (m_RequestTypeGlobal). Every
        /// handler finds these components by these strings.
        /// </summary>
        private const string m_ServiceRequest = "ServiceRequest";
        private const string m_CustomerCall = "CustomerCall";
        /// <summary>
        /// State key for the call start time. The InitView overloads set it, and SaveServiceRequest
        /// subtracts it from the current time to get the call duration.
        /// </summary>
        private const string m_CallStartTime = "CallStart";
        private const string m_PrimaryCall = "PrimCall";
        // Duplicate request datagrid id
        private const string m_DuplicateRequestGird_ID = "gdDuplication";
        // Duplicate request collection
        private const string m_DuplicateRequestCollection = "DuplicateRequestCol";
        private const string m_RequestTypeGlobal = "RequestTypeGlobal";
        /// <summary>
        /// State key for the key of the incident a request is created from. RequestInfoInitialLoad,
        /// PostSubmitSRInitialLoad and SaveServiceRequest look for it.
        /// </summary>
        private const string m_IncidentNumber = "IncidentNumber";

        /// <summary>
        /// Used as a state key, not as display text. It is true when the request was started from
        /// an account through InitView(object) or InitView(int, int), and false on the other entry
        /// points.
        /// </summary>
        private const string m_beAcctSrvRequest = "Service Request From Account";
        private const string TAB_PAGE_DETAIL = "CallCentreApplet/DetailPage.ascx";

        // States
        private const string m_STATE_CompKeyFromMap = "CompKeyFromMap";
        /// <summary>
        /// Address and asset keys picked on the map are parked under these two keys. The next
        /// InitialLoad applies them to the request and then clears them.
        /// </summary>
        private const string m_STATE_AddrKeyFromMap = "AddrKeyFromMap";
        /// <summary>
        /// Holds the m_FLAG_ bits of the validation stage that failed in the last round.
        /// CheckContinue reads it to decide whether to resume, and ProcessServiceRequest reads it
        /// to decide which keys must now be set.
        /// </summary>
        private const string m_STATE_ProcessFlag = "ProcessFlag";
        /// <summary>
        /// These six flags switch the steps of the submission chain on or off.
        /// ProcessServiceRequest sets all six to true. The auto-resolve paths turn off additional
        /// info and scheduling, so the chain then runs straight through to the save.
        /// </summary>
        private const string m_STATE_ProcessDuplicateRequests = "ProcessDuplicateRequests";
        private const string m_STATE_ProcessQuestionaire = "ProcessQuestionaire";
        private const string m_STATE_ProcessAutoResolve = "ProcessAutoResolve";
        private const string m_STATE_ProcessAdditionalInfo = "ProcessAdditionalInfo";
        private const string m_STATE_ProcessScheduler = "ProcessScheduler";
        private const string m_STATE_ProcessSaveRequest = "ProcessSaveRequest";
        private const string m_STATE_DuplicateRequestDataTable = "DuplicateRequestDataTable";
        /// <summary>
        /// True while the request is new. SaveServiceRequest and OnAddANewCall set it to false when
        /// they work on an existing request, and PostSubmitSRInitialLoad reads it to choose the
        /// status message.
        /// </summary>
        private const string m_STATE_NewRequest = "NewRequest";
        private const string m_STATE_ModifyProcess = "ModifyProcess";
        /// <summary>
        /// Holds the possible duplicates found by CheckDuplicateRequests. This lets the Yes/No
        /// handler still show them after the message box round trip.
        /// </summary>
        private const string m_STATE_oServiceRequestCol = "oServiceRequestCol";
        /// <summary>
        /// Set when the location arrived as map coordinates. InitialLoad copies the value into the
        /// cdLocationSet control.
        /// </summary>
        private const string m_STATE_LocationSet = "LocationSet";

        // Controls
        private const string CONTROL_EDITBOX_ACCOUNT_NO = "ebAccountNumber";
        /// <summary>
        /// Placeholder control that RequestInfoInitialLoad and SetAssetInformation swap for
        /// SRAssetControl.ascx.
        /// </summary>
        private const string UCC_AssetControl = "uccAssetControl";
        private const string AC_AssetControl = "ACAssetParam";
        private const string EB_RequestType = "ebRequestType";
        private const string LBL_RequestDescription = "lbRequestDesc";

        private const string DUPESR_COPY_PROGRESS_OPTIONS_PAGE = "DuplicateServiceRequestCopyProgressOptions.aspx";

        private const string DDL_ACAssetParam = "ACAssetParam_ddl";
        private const string EB_ACAssetParam_SearchEdit_ebID = "ACAssetParam_SearchEdit_ebID";

        /// <summary>
        /// State key holding the moniker of the child applet that failed validation in the last
        /// round. ValidateChildApplets uses it next time to require a key above 1 from that child
        /// before it counts as selected.
        /// </summary>
        private const string m_STATE_SearchWelririxComponentForVisualDelegate = "WelririxComponnentSearchForVisualDelegate";

        // Constants fo ProcessFlag
        private const int m_FLAG_Nil = 0;
        /// <summary>
        /// Bit values OR-ed into the ProcessFlag state, one per validation stage. A single
        /// ProcessServiceRequest call adds at most one bit, because a failing stage stops the
        /// stages after it.
        /// </summary>
        private const int m_FLAG_SearchAddress = 0x1;
        private const int m_FLAG_SearchContact = 0x2;
        private const int m_FLAG_SearchWelririxComponent = 0x4;

        // License references
        private const string m_licWorkMgmt = "Work Management";
        private const string m_licCDR = "CDR";
        private const string m_licCDRCodeEnforcement = "CDR Code Enforcement";
        private const string m_licAssetInsp = "Asset Management";
        /// <summary>
        /// License name checked by OnClickOpenAccount before it opens the billing account viewer.
        /// </summary>
        private const string m_licOneOffCharge = "Billing";

        /// <summary>
        /// State key that is true while the request is a copy of another request. It makes
        /// SaveServiceRequest reset the request number to 0. It also stops OnSelectRequestType from
        /// overwriting the copied priority, responsibility, project and notice values.
        /// </summary>
        private const string _duplicatingSR = "DuplicatingSR";

        #region Information Sections To Copy Checkboxes

        // Client Checkbox IDs
        private const string InitiatedInformationCheckboxID = "cbInitiatedInformation";
        /// <summary>
        /// IDs of the copy option checkboxes. A cleared box makes ProcessServiceRequestCopyOptions
        /// reset that section of the copy. CleanUpStateSettings also clears these IDs as state
        /// keys.
        /// </summary>
        private const string AssignmentInformationCheckboxID = "cbAssignmentInformation";
        private const string InspectionInformationCheckboxID = "cbInspectionInformation";
        private const string ResolutionInformationCheckboxID = "cbResolutionInformation";

        #endregion Information Sections To Copy Checkboxes

        /// <summary>
        /// Session entries published for other pages: the request's address key, and the account
        /// number. The account number is filled only for users with access 17415; other users get
        /// an empty string.
        /// </summary>
        private const string SessionAddressKey = "AddressKey";
        private const string SessionAccountNumber = "AccountNumber";

        protected override string PageUrl
        {
            // RequestInfo.aspx is the entry page of the flow. The InitView overloads register it
            // with AddCurrentPage before opening it.
            get { return PagePath + "/RequestInfo.aspx"; }
        }
        private string CopyProgressOptionsPagePath
        {
            get { return PagePath + "/" + DUPESR_COPY_PROGRESS_OPTIONS_PAGE; }
        }
        #endregion // Data Members

        #region Event Handlers
        /// <summary>
        /// Resets the applet for a new call. The stages run in order, each only if the one before
        /// succeeded: base defaults, emptying CompList, cancelling child applets, then fresh state
        /// plus a new request and call if CompList has none under their keys. A global request-type
        /// settings component is created and added on every successful pass.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;
            res = base.SetDefaultValues();

            if (res.IsSuccess)
            {
                res = CompList.Clear();
            }

            if (res.IsSuccess)
            {
                res = CancelChildApplets();
            }

            if (res.IsSuccess)
            {
                SaveStateValue(m_STATE_NewRequest, true);
                SaveStateValue(m_STATE_ModifyProcess, false);
                SaveStateValue(m_STATE_ProcessFlag, m_FLAG_Nil);
                SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");

                // A new request is built only when none is registered under m_ServiceRequest. It
                // gets its defaults and is registered before its address key goes to the session.
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest == null)
                {
                    oServiceRequest = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                    if (oServiceRequest != null)
                    {
                        SetServiceRequestDefaultValues(oServiceRequest);
                        CompList.Add(oServiceRequest,
                            m_ServiceRequest);

                        VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;

                        // Users granted access 17415 get the request's account number in the
                        // session; all others get an empty string. Every InitView overload that
                        // seeds the session applies the same rule.
                        if (CurrentUser.HasAccess(17415))
                        VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                        else
                        VContext.Session[SessionAccountNumber] = "";

                    }
                }

                ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
                if (oCustomerCall == null)
                {
                    oCustomerCall = (ICustomerCall)NewComponent("Welririx.CRM.CustomerCall", CurrentUser);
                    if (oCustomerCall != null)
                    {
                        SetCustomerCallDefaultValues(oCustomerCall);
                        CompList.Add(oCustomerCall,
                            m_CustomerCall);
                    }
                }

                IServiceRequestTypeGlobalSetting oRequestTypeGlobal = (IServiceRequestTypeGlobalSetting)NewComponent("Welririx.CRM.ServiceRequestTypeGlobalSetting", CurrentUser);
                if (oRequestTypeGlobal != null)
                {
                    // The load result is added to res, but the component is registered in CompList
                    // whether or not the load succeeded.
                    res += oRequestTypeGlobal.LoadGlobalSettingsInstance();
                    CompList.Add(oRequestTypeGlobal, m_RequestTypeGlobal);
                }
            }
            // Cleared even when an earlier stage failed, so a reset never leaves the flow marked
            // as duplicating.
            SaveStateValue(_duplicatingSR, false);

            PageValidationMode = PageValidationMode.SubProcessBox; // Important: Need to set page validation after state settings are cleaned up or it will not set the control validation for the new call process. 
            return res;
        }

        /// <summary>
        /// Defaults for a fresh request: the type is not auto-loaded, one call is received, the
        /// current employee is recorded as taker, the Has flags, WasInspected and IsResolved are
        /// false, and the initiated time is now. ClearButtonSelected applies these again after
        /// clearing the form.
        /// </summary>
        private void SetServiceRequestDefaultValues(IServiceRequest oServiceRequest)
        {
            oServiceRequest.RequestType.AutoLoad = false;
            oServiceRequest.NumberOfCallsReceived = 1;
            oServiceRequest.TakenBy.EmployeeID = (CurrentUser.Employee).EmployeeID;
            oServiceRequest.HasCase = false; 
            oServiceRequest.HasAssetInsp = false;
            oServiceRequest.HasOOC = false;
            oServiceRequest.HasWO = false;
            oServiceRequest.WasInspected = false;
            oServiceRequest.HasIncompleteWork = false;
            oServiceRequest.IsResolved = false;
            oServiceRequest.InitiatedDateTime = ServerApplication.GetDateNow();
        }

        /// <summary>
        /// Defaults for a fresh call: the caller is both the initial and the primary caller.
        /// OnAddANewCall clears both flags when the call joins an existing request, and
        /// SetAsPrimaryCall sets the primary flag again.
        /// </summary>
        private void SetCustomerCallDefaultValues(ICustomerCall oCustomerCall)
        {
            oCustomerCall.AutoLoad = false;
            oCustomerCall.Contact.AutoLoad = false;
            oCustomerCall.TakenBy.EmployeeID = (CurrentUser.Employee).EmployeeID;
            oCustomerCall.CallDateTime = ServerApplication.GetDateNow();
            oCustomerCall.IsInitialCaller = true;
            oCustomerCall.IsPrimaryCaller = true;
        }

        /// <summary>
        /// Removes every state key this class writes, plus the two session entries, so the next
        /// call starts from nothing. A new state key added elsewhere in this class needs a matching
        /// ClearStateValue here.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();

            ClearStateValue(m_CallStartTime);
            ClearStateValue(m_STATE_NewRequest);
            ClearStateValue(m_STATE_ProcessFlag);
            ClearStateValue(m_STATE_SearchWelririxComponentForVisualDelegate);
            ClearStateValue(m_STATE_DuplicateRequestDataTable);
            ClearStateValue(m_STATE_ModifyProcess);
            ClearStateValue(m_beAcctSrvRequest);
            ClearStateValue(m_STATE_CompKeyFromMap);
            ClearStateValue(m_STATE_AddrKeyFromMap);
            ClearStateValue("_OpenNewWindow");
            ClearStateValue(m_STATE_ProcessDuplicateRequests);
            ClearStateValue(m_STATE_ProcessQuestionaire);
            ClearStateValue(m_STATE_ProcessAutoResolve);
            ClearStateValue(m_STATE_ProcessAdditionalInfo);
            ClearStateValue(m_STATE_ProcessScheduler);
            ClearStateValue(m_STATE_ProcessSaveRequest);
            ClearStateValue(m_STATE_oServiceRequestCol);
            ClearStateValue(m_IncidentNumber);
            ClearStateValue(_duplicatingSR);
            ClearStateValue(InitiatedInformationCheckboxID);
            ClearStateValue(AssignmentInformationCheckboxID);
            ClearStateValue(InspectionInformationCheckboxID);
            ClearStateValue(ResolutionInformationCheckboxID);
            ClearStateValue(m_STATE_LocationSet);

            VContext.Session.Remove(SessionAddressKey);
            VContext.Session.Remove(SessionAccountNumber);
        }

        /// <summary>
        /// On SubmittalQuestionnaire.aspx, returns only the extensions whose AppletName equals the
        /// request type's DetailPage, so the questionnaire shows just that type's page. On every
        /// other page the base collection passes through unchanged. Example: extensions for pages A
        /// and B with DetailPage B give a collection holding only B. If no request is registered,
        /// the session is handled as expired.
        /// </summary>
        protected override Result GetAgencyPageExtension(out AgencyPageExtensionColl coll, out string sLinkedPageName)
        {
            Result res = Result.Success;

            coll = null;
            sLinkedPageName = null;


            // get all the page extensions configured
            AgencyPageExtensionColl extensionsColl = null;
            res = base.GetAgencyPageExtension(out extensionsColl, out sLinkedPageName);

            if (res.IsSuccess && extensionsColl != null)
            {
                string currentPage = RetrieveCurrentPage();

                if (currentPage.CompareTo("SubmittalQuestionnaire.aspx") == 0) // show only matched DetailPage
                {
                    IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                    if (serviceRequest != null)
                    {
                        string sDetailPage = serviceRequest.RequestType.DetailPage;

                        coll = new AgencyPageExtensionColl();

                        // The comparison is exact and case-sensitive, because CompareTo returns 0
                        // only for equal strings under the current culture.
                        foreach (AgencyPageExtension obj in extensionsColl)
                        {
                            if (obj.AppletName.CompareTo(sDetailPage) == 0)
                                coll.Add(obj);
                        }
                    }
                    else
                        res = HandleSessionExpiration();
                }
                else
                    coll = extensionsColl;

            }
            return res;
        }

        /// <summary>
        /// Runs OnValidate on each plain child visual delegate that is not in excludedMonikers. It
        /// stops at the first failure or warning and records that child's moniker for the next
        /// round. A child whose PrimaryKey is an int and that has a non-empty Bind gets that key
        /// written into the bound component property. allSelected turns false on a validation
        /// problem, or when the child remembered from the last round still reports a key of 1 or
        /// less.
        /// </summary>
        private Result ValidateChildApplets(ref string appletMonikerForWelririxCompSearch, out bool allSelected, params string[] excludedMonikers)
        {
            Result res = Result.Success;
            allSelected = true;

            // Hashtable.Add throws ArgumentException on a repeated key, so excludedMonikers must
            // not name the same moniker twice.
            Hashtable excludeMonikersHashtable = new Hashtable();
            foreach (string excludedMoniker in excludedMonikers)
            {
                excludeMonikersHashtable.Add(excludedMoniker, null);
            }

            // InChildEnum is true only while the loop runs. It is reset after the loop, including
            // when the loop ends through a break.
            this.InChildEnum = true;
            foreach (VisualDelegate d in ChildDelegates)
            {
                if (!(d is EnhancedVisualDelegate) && !excludeMonikersHashtable.ContainsKey(d.Moniker))
                {
                    // A result with Warning severity stops the loop just like a failure, so a
                    // child that only warns still sends the user back to search.
                    res = VisualApplet.CallEventProc(d.AppletID, d.Moniker, "OnValidate", this.VContext.Data, null, this.VContext.Page, null);
                    if (res.HasFailed || res.Severity == ResultSeverity.Warning)
                    {
                        appletMonikerForWelririxCompSearch = d.Moniker;
                        allSelected = false;
                        break;
                    }

                    // Children whose PrimaryKey is not a boxed int are validated but not bound.
                    object returnValue = GetDelegateProperty(d, "PrimaryKey");

                    if (returnValue != null && returnValue is int)
                    {
                        int value = (int)returnValue;
                        if (d.Bind != null && d.Bind.Length > 0)
                        {
                            // Example: round one failed on child X, so X's moniker was stored. In
                            // round two X validates but still reports key 1, so allSelected stays
                            // false and the loop stops before binding.
                            if (appletMonikerForWelririxCompSearch.Equals(d.Moniker) && value <= 1) // it has been validated and the value is < = 1, so still not selected
                            {
                                allSelected = false;
                                break;
                            }

                            // Binding happens as each child is reached. Children before a failing
                            // child have already written their keys into the component when the
                            // loop stops.
                            SetComponentProperty(d.Bind, value);
                        }
                    }
                }
            }
            this.InChildEnum = false;
            // When every child passed, the remembered moniker is reset to empty so the next round
            // starts without a pending child.
            if (allSelected) // no need to use this anymore
                appletMonikerForWelririxCompSearch = "";
            return res;
        }

        /// <summary>
        /// Entry point with no seed data. Stamps the call start, marks the request as new and not
        /// account-based, turns off the new-window path, and shows RequestInfo.aspx in the current
        /// view.
        /// </summary>
        public override Welririx.Core.Result InitView()
        {
            Result res = Result.Success;

            SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
            SaveStateValue(m_STATE_NewRequest, true);
            SaveStateValue(m_beAcctSrvRequest, false);
            SaveStateValue("_OpenNewWindow", false);
            AddCurrentPage("RequestInfo.aspx");

            res = SetViewPage(PageUrl);

            return res;
        }

        /// <summary>
        /// Seeds the address key, publishes the session values, and opens RequestInfo.aspx in a new
        /// window through InitView(true). If no request is registered, nothing happens and success
        /// is returned.
        /// </summary>
        public Result InitView(IAddress address)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                oServiceRequest.Address.AddressKey = address.AddressKey;

                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                res += InitView(true);
            }

            return res;
        }

        /// <summary>
        /// Works like the address overload but seeds the parcel ID. If no address is picked later,
        /// AssignAddressKey derives one from the parcel's address links.
        /// </summary>
        public Result InitView(IParcel parcel)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                oServiceRequest.Parcel.ParcelID = parcel.ParcelID;

                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                res += InitView(true);
            }

            return res;
        }

        /// <summary>
        /// Works like the address overload but seeds the property key. If no address is picked
        /// later, AssignAddressKey derives one from the property's address links.
        /// </summary>
        public Result InitView(IPropertyInformation property)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                oServiceRequest.PropertyKey.PropertyKey = property.PropertyKey;

                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                res += InitView(true);
            }

            return res;
        }

        /// <summary>
        /// Stores the map coordinates first, and opens the view only if that succeeded.
        /// </summary>
        public Result InitView(double xCoordinate, double yCoordinate)
        {
            Result res = Result.Success;

            res += SetLocationXY(xCoordinate, yCoordinate);

            if (res.IsSuccess)
                res += InitView(true);

            // Saved whether or not the coordinates were stored. InitialLoad copies the value into
            // the cdLocationSet control.
            SaveStateValue(m_STATE_LocationSet, true);
            return res;
        }

        /// <summary>
        /// Starts a copy of an existing request. The source request and its primary call are copied
        /// into the registered components, the flow is marked as duplicating, and the copy options
        /// page opens so the user can choose which sections to keep. A failing step stops the steps
        /// after it.
        /// </summary>
        public Result InitView(IServiceRequest sourceServiceRequest)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res += oServiceRequest.DuplicateFrom(sourceServiceRequest);

                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                if (res.IsSuccess)
                {
                    // A fresh component is passed by ref so GetPrimaryCall can fill or replace it.
                    // If it comes back null, the copy is skipped and the call keeps its defaults.
                    ICustomerCall sourceCall = NewComponent<ICustomerCall>();

                    // get the primary call
                    res += sourceServiceRequest.GetPrimaryCall(ref sourceCall);

                    if (res.IsSuccess)
                    {
                        ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
                        // AutoLoad is switched on for the registered call before copying into it,
                        // unlike the false default set for a new call.
                        oCustomerCall.AutoLoad = true;
                        if (sourceCall != null)
                            res += oCustomerCall.CopyFrom(sourceCall, false, true);

                        if (res.IsSuccess)
                        {
                            SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
                            SaveStateValue(_duplicatingSR, true);
                            // The call start is stamped again here, so the duration of a copied
                            // request counts from the copy, not from the original call.
                            res = OpenProgressOptionsPage(res);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Registers and opens the copy options page.
        /// DuplicateServiceRequestCopyProgressOptionsInitialLoad sets the duplicating flag again
        /// when that page loads.
        /// </summary>
        private Result OpenProgressOptionsPage(Result res)
        {
            AddCurrentPage(DUPESR_COPY_PROGRESS_OPTIONS_PAGE);
            res += OpenWindow(CopyProgressOptionsPagePath);
            return res;
        }

        /// <summary>
        /// Asset entry point; it always opens RequestInfo.aspx in a new window.
        /// </summary>
        public Result InitView(IBaseAsset baseAsset)
        {
            return InitView(baseAsset.AssetKey, true);
        }

        /// <summary>
        /// Assigns and loads the asset only when a request is registered, but opens the view in
        /// either case.
        /// </summary>
        public Result InitView(int iAssetKey, bool bOpenInNewWindow)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                oServiceRequest.Asset.AssetKey = iAssetKey;
                oServiceRequest.Asset.LoadByKey();
            }

            res = InitView(bOpenInNewWindow);
            return res;
        }

        /// <summary>
        /// Common tail of most seeding overloads. The _OpenNewWindow state chosen here later
        /// decides, in SaveServiceRequest, whether a successful save closes the window with a
        /// message or moves on to PostSubmitSR.aspx. The new window is 1000 by 736.
        /// </summary>
        public Result InitView(bool OpenInNewWindow)
        {
            Result res = Result.Success;

            SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
            SaveStateValue(m_STATE_NewRequest, true);
            SaveStateValue(m_beAcctSrvRequest, false);
            SaveStateValue("_OpenNewWindow", OpenInNewWindow);
            AddCurrentPage("RequestInfo.aspx");
            if (OpenInNewWindow)
                res = OpenWindow(PageUrl, 1000, 736);
            else
                res = SetViewPage(PageUrl);

            return res;
        }

        /// <summary>
        /// Starts an account-based request in a modal window. The account is loaded, its address
        /// becomes the request address, and the first BILLTO contact in effect today becomes the
        /// caller. Each load runs only if the one before succeeded, and the window opens only after
        /// the address loads.
        /// </summary>
        public override Result InitView(object oAccountKey)
        {
            Result res = Result.Success;

            SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
            SaveStateValue(m_STATE_NewRequest, true);
            SaveStateValue("_OpenNewWindow", false);
            SaveStateValue(m_beAcctSrvRequest, true);

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                // A string key is parsed with int.Parse, which throws FormatException on text that
                // is not a number. Any other argument must be a boxed int for the cast below.
                if (oAccountKey is string)
                    oAccountKey = int.Parse(oAccountKey as string);
                oServiceRequest.Account.AccountKey = (int)oAccountKey;
                res += oServiceRequest.Account.LoadByKey();

                if (res.IsSuccess)
                {
                    
                    //Service Address has to be in Service Request Information dialog box
                    VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                    if (CurrentUser.HasAccess(17415))
                    VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                    else
                    VContext.Session[SessionAccountNumber] = "";
                    


                    // The account's own address replaces whatever address the request held.
                    oServiceRequest.Address.AddressKey = (oServiceRequest.Account).Address.AddressKey;
                    res += oServiceRequest.Address.LoadByKey();

                    if (res.IsSuccess)
                    {
                        foreach (IAccountContact acctContact in oServiceRequest.Account.Contacts)
                        {
                            // A BILLTO contact is skipped if its start date is set and after
                            // today, or its end date is set and before today; the default date
                            // marks a bound that is not set. Example: today the 10th, from the
                            // 1st, to the 5th: skipped because of the end date. The first contact
                            // that passes wins.
                            if (acctContact.Capacity.Code.CompareTo("BILLTO") == 0)
                            {
                                if ((acctContact.CapacityFromDateTime).CompareTo(Welririx.Core.Business.NullDefault.DateTimeDefault) != 0 && (acctContact.CapacityFromDateTime).CompareTo(System.DateTime.Today) > 0)
                                    continue;
                                if ((acctContact.CapacityToDateTime).CompareTo(Welririx.Core.Business.NullDefault.DateTimeDefault) != 0 && (acctContact.CapacityToDateTime).CompareTo(System.DateTime.Today) < 0)
                                    continue;

                                // Only the key is set here. The contact itself is not loaded by
                                // this overload.
                                oCustomerCall.Contact.ContactKey = acctContact.Contact.ContactKey;
                                break;
                            }
                        }

                        AddCurrentPage("RequestInfo.aspx");
                        res += OpenModalWindow(PageUrl, 1000, 636, "Submit a Service Request");
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Works like the account overload, but the caller is given as a contact key and the
        /// contact is loaded. Session values are published only after the window has opened.
        /// </summary>
        public Result InitView(int accountKey, int contactKey)
        {
            Result res = Result.Success;

            SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
            SaveStateValue(m_STATE_NewRequest, true);
            SaveStateValue(m_beAcctSrvRequest, true);

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                oServiceRequest.Account.AccountKey = accountKey;
                res += oServiceRequest.Account.LoadByKey();

                if (res.IsSuccess)
                {
                    oServiceRequest.Address.AddressKey = (oServiceRequest.Account).Address.AddressKey;
                    res += oServiceRequest.Address.LoadByKey();

                    if (res.IsSuccess)
                    {
                        oCustomerCall.Contact.ContactKey = contactKey;
                        // When the current user has an employee record, it becomes the call's
                        // TakenBy, replacing the default.
                        if (CurrentUser.Employee != null)
                        {
                            oCustomerCall.TakenBy = CurrentUser.Employee;
                        }

                        res += oCustomerCall.Contact.LoadByKey();

                        if (res.IsSuccess)
                        {
                            AddCurrentPage("RequestInfo.aspx");
                            res += OpenModalWindow(PageUrl, 1000, 636, "Submit a Service Request");

                            VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                            if (CurrentUser.HasAccess(17415))
                            VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                            else
                            VContext.Session[SessionAccountNumber] = "";
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Seeds the request type and asset for an asset-based request. If the asset load reports
        /// no data, the request is left unchanged and no window opens.
        /// </summary>
        public Result InitView(string sRequestType, int iAssetKey)
        {
            Result res = Result.Success;
            IAsset oAsset = (IAsset)NewComponent("Welririx.AssetManagement.Asset");
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null && oAsset != null)
            {
                SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
                
                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";

                oAsset.AssetKey = iAssetKey;
                res = oAsset.LoadByKey();

                // IsNoDataFound is checked as well as IsSuccess, because a load that finds nothing
                // still reports success.
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    oServiceRequest.Asset.AssetKey = oAsset.AssetKey;
                    oServiceRequest.Asset.AssetType = oAsset.AssetType;
                    oServiceRequest.RequestType.RequestType = sRequestType;

                    AddCurrentPage("RequestInfo.aspx");
                    res += OpenModalWindow(PageUrl, 1000, 636, "Submit a Service Request");
                }
            }
            return res;
        }

        /// <summary>
        /// Creates a request from an incident: copies the incident's address, location and
        /// comments, then opens RequestInfo.aspx in a modal window.
        /// </summary>
        public Result InitView(IIncident oIncident)
        {
            Result res = Result.Success;

            SaveStateValue(m_beAcctSrvRequest, false);
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                SaveStateValue(m_CallStartTime, ServerApplication.GetDateNow());
                // The incident key is kept in state so RequestInfoInitialLoad can copy the
                // incident data again, and SaveServiceRequest can link the saved request back to
                // the incident.
                SaveStateValue(m_IncidentNumber, oIncident.IncidentKey);

                if (res.IsSuccess && !res.IsNoDataFound)
                {
                    res += PopulateSRFromIncident(oServiceRequest, oIncident);
                    AddCurrentPage("RequestInfo.aspx");
                    res += OpenModalWindow(PageUrl, 1000, 636, "Submit a Service Request");
                }

                VContext.Session[SessionAddressKey] = oServiceRequest.Address.AddressKey;
                if (CurrentUser.HasAccess(17415))
                VContext.Session[SessionAccountNumber] = oServiceRequest.Account.Number;
                else
                VContext.Session[SessionAccountNumber] = "";
            }
            return res;
        }

        /// <summary>
        /// Calls the loader for the current page name, then applies the one-shot state left by map
        /// selections. If no request is registered, the session is handled as expired.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            res = base.InitialLoad();

            if (res.IsSuccess)
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                if (oServiceRequest != null)
                {
                    string sCurrentPage = RetrieveCurrentPage();
                    if (sCurrentPage.CompareTo("RequestInfo.aspx") == 0)
                    {
                        res = RequestInfoInitialLoad(oServiceRequest);
                    }
                    else if (sCurrentPage.CompareTo("DuplicateRequests.aspx") == 0)
                    {
                        res = DuplicateRequestsInitialLoad();
                    }
                    else if (sCurrentPage.CompareTo("SubmittalQuestionnaire.aspx") == 0)
                    {
                        // The questionnaire loader is skipped when the view being rendered is
                        // ResolutionPopup.aspx. That popup is opened by AutoResolveRequest while
                        // the flow is on the questionnaire.
                        if (VContext.Page == null || !VContext.Page.ViewPage.EndsWith("ResolutionPopup.aspx"))
                        {
                            res = SubmittalQuestionnaireInitialLoad(oServiceRequest);
                        }
                    }
                    else if (sCurrentPage.CompareTo("ScheduleInspection.aspx") == 0)
                    {
                        res = ScheduleInspectionInitialLoad(oServiceRequest);
                    }
                    else if (sCurrentPage.CompareTo("PostSubmitSR.aspx") == 0)
                    {
                        res = PostSubmitSRInitialLoad(oServiceRequest);
                    }
                    else if (sCurrentPage.CompareTo(DUPESR_COPY_PROGRESS_OPTIONS_PAGE) == 0)
                    {
                        res = DuplicateServiceRequestCopyProgressOptionsInitialLoad();
                    }

                    // The location flag set by the coordinates entry point is pushed to the page
                    // on every load while it is in state.
                    if (GetStateValue(m_STATE_LocationSet) != null)
                    {
                        SetControlValue("cdLocationSet", GetStateValue(m_STATE_LocationSet));
                    }

                    // Reload comp back to clean up - handling map
                    if (GetStateValue(m_STATE_CompKeyFromMap) != null)
                    {
                        // Each map key is applied and cleared in the same pass, so a map selection
                        // takes effect on one load only.
                        oServiceRequest.Asset.AssetKey = Welririx.Core.Converter.CastToInt(GetStateValue(m_STATE_CompKeyFromMap));
                        this.ClearStateValue(m_STATE_CompKeyFromMap);
                    }

                    // Reload comp back to clean up - handling map
                    if (GetStateValue(m_STATE_AddrKeyFromMap) != null)
                    {
                        oServiceRequest.Address.AddressKey = Welririx.Core.Converter.CastToInt(GetStateValue(m_STATE_AddrKeyFromMap));
                        this.ClearStateValue(m_STATE_AddrKeyFromMap);
                    }
                }
                else
                    res = HandleSessionExpiration();
            }
            return res;
        }

        /// <summary>
        /// Swaps in the asset control. When an incident key above 1 is stored, it reloads that
        /// incident and copies its data into the request. This copy runs on every load of
        /// RequestInfo.aspx, so the incident's address, location and comments replace edits made to
        /// those fields.
        /// </summary>
        private Result RequestInfoInitialLoad(IServiceRequest oServiceRequest)
        {
            Result res = Result.Success;

            res = this.SwapView(UCC_AssetControl, PagePath + "/SRAssetControl.ascx");

            // Handling Incident data being passed in for SR creation
            if (GetStateValue(m_IncidentNumber) != null)
            {
                IIncident oIncident = (IIncident)NewComponent("Welririx.Incident.Incident");
                oIncident.IncidentKey = Welririx.Core.Converter.CastToInt(GetStateValue(m_IncidentNumber));

                if (oIncident.IncidentKey > 1)
                {
                    res += oIncident.LoadByKey();

                    if (res.IsSuccess)
                    {
                        res += PopulateSRFromIncident(oServiceRequest, oIncident);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Binds the table built by PrepareDuplicateRequestsPage to the duplicate grid. The table
        /// is kept in state across the page change.
        /// </summary>
        private Result DuplicateRequestsInitialLoad()
        {
            Welririx.Core.Result res = Result.Success;
            DataTable dataTable = (DataTable)GetStateValue(m_STATE_DuplicateRequestDataTable);
            res = LoadGridData(m_DuplicateRequestGird_ID, dataTable);
            return res;
        }

        /// <summary>
        /// Loads the request type's detail page records, sorts them by DisplayOrder, looks up the
        /// page extensions for their class names and adds them to the form. Data miner failures are
        /// shown in an error box but do not change the returned result.
        /// </summary>
        private Result SubmittalQuestionnaireInitialLoad(IServiceRequest oServiceRequest)
        {
            Result res = Result.Success;

            ArrayList arrClassNames = new ArrayList();
            AgencyPageExtensionColl oCollSRDetailPage = null;

            // get the detail pages
            IDetailPageCollection oDetailPageCollection = (IDetailPageCollection)NewComponent("Welririx.CRM.DetailPageCollection", CurrentUser);
            if (oDetailPageCollection != null)
            {
                IServiceRequest oSRToProcess = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                if (oSRToProcess != null)
                {
                    res += oSRToProcess.GetAllDetailPageRecords(ref oDetailPageCollection);

                    // sort the List according to the Submittal Questionnaire Order
                    oDetailPageCollection.Sort(delegate(IComponent x, IComponent y)
                    {
                        return ((IDetailPage)x).DisplayOrder.CompareTo(((IDetailPage)y).DisplayOrder);
                    });

                    // Example: records with DisplayOrder 3, 1, 2 are read as 1, 2, 3, so the class
                    // names go to GetPageExtensionCollection in display order.
                    foreach (IDetailPage page in oDetailPageCollection)
                    {
                        arrClassNames.Add(page.ClassName);
                    }

                    // The extensions are added to the form only when a collection came back and no
                    // earlier call failed.
                    res += ServerApplication.GetPageExtensionCollection(arrClassNames, out oCollSRDetailPage);

                    if (res.IsSuccess && oCollSRDetailPage != null)
                    {
                        if (res.IsSuccess)
                        {
                            res += ServerControlUtils.AddPageExtensionCollection(oCollSRDetailPage, "SubmittalQuestionnaire.aspx", ((Welririx.UI.Web.Controls.Page)Page).Form);
                        }

                        if (res.IsSuccess)
                        {
                            Welririx.Core.Result res1 = oServiceRequest.ProcessesDataMiners("Welririx.CRM.TakeACallApplet:SubmittalQuestionnaire", "GIS");
                            if (!res1.IsSuccess)
                                OpenErrorBox(res1);
                        }
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Recomputes the due dates, then writes the schedule, inspection and resolution messages
        /// into whichever of the three edit boxes exist. If the calculation fails, the boxes are
        /// left as they were.
        /// </summary>
        private Result ScheduleInspectionInitialLoad(IServiceRequest oServiceRequest)
        {
            Result res = Result.Success;
            res = oServiceRequest.CalculateDueDates();
            if (res.IsSuccess)
            {
                string sScheduleMessage = oServiceRequest.CreateScheduleMessage();
                string sInspectMessage = oServiceRequest.CreateInspectMessage();
                string sResolveMessage = oServiceRequest.CreateResolveMessage();
                EditBox oScheduleEditBox = this.FindControl("ebSchedule") as EditBox;
                EditBox oInspectionEditBox = this.FindControl("ebInspection") as EditBox;
                EditBox oResolutionEditBox = this.FindControl("ebResolution") as EditBox;

                if (oScheduleEditBox != null)
                {
                    oScheduleEditBox.Text = sScheduleMessage;
                }
                if (oInspectionEditBox != null)
                {
                    oInspectionEditBox.Text = sInspectMessage;
                }
                if (oResolutionEditBox != null)
                {
                    oResolutionEditBox.Text = sResolveMessage;
                }

            }
            return res;
        }

        /// <summary>
        /// Fills the confirmation page. The NewRequest state is unboxed directly, so this page
        /// needs that state to have been saved earlier in the flow. For an incident-driven request,
        /// the number label's info viewer and the action button are turned off.
        /// </summary>
        private Result PostSubmitSRInitialLoad(IServiceRequest oServiceRequest)
        {
            Result res = Result.Success;
            bool bNew = (bool)GetStateValue(m_STATE_NewRequest);
            string sStatusMessage = "";

            if (bNew)
            {
                sStatusMessage = ServerApplication.Strings.LoadLocalString("SRSuccessfullyCreated", this);
            }
            else
            {
                // An update uses this fixed English text instead of a localized string.
                sStatusMessage = "was successfully updated. To create another Service Request, press the New Request button.";
            }

            Welririx.UI.Web.Controls.Label lbServiceRequestNumber = this.FindControl("lbServiceRequestNumber") as Welririx.UI.Web.Controls.Label;
            Welririx.UI.Web.Controls.Label lbStatusMessage = this.FindControl("lbStatusMessage") as Welririx.UI.Web.Controls.Label;

            if (lbServiceRequestNumber != null)
            {
                lbServiceRequestNumber.Text = oServiceRequest.ServiceRequestNumber.ToString();
            }
            if (lbStatusMessage != null)
            {
                lbStatusMessage.Text = sStatusMessage;
            }
            string sTemp = "";

            // The summary HTML comes from GetSummaryString and goes into the SubProcessBox only if
            // it was built without error.
            res = GetSummaryString(out sTemp);
            if (res.IsSuccess)
            {
                Welririx.UI.Web.Controls.SubProcessBox SummarySubProcessBox =
                    FindControl("SummarySubProcessBox") as Welririx.UI.Web.Controls.SubProcessBox;
                if (SummarySubProcessBox != null)
                {
                    SummarySubProcessBox.Inner = sTemp;
                }
            }

            if (GetStateValue(m_IncidentNumber) != null)
            {
                Welririx.UI.Web.Controls.Label label = (Welririx.UI.Web.Controls.Label)this.FindControl("lbServiceRequestNumber");
                if (label != null)
                {
                    label.InfoViewer = "";
                    label.InfoViewerEnabled = false;
                }
                Welririx.UI.Web.Controls.Button button = (Welririx.UI.Web.Controls.Button)this.FindControl("btnAction");
                if (button != null)
                {
                    button.Visible = false;
                }
            }
            // Marks the view as clean after the request has been saved.
            IsClean = true;
            return res;
        }

        /// <summary>
        /// Sets the duplicating flag to true on each load of the copy options page.
        /// </summary>
        private Result DuplicateServiceRequestCopyProgressOptionsInitialLoad()
        {
           Result res = Result.Success;
           this.SaveStateValue(_duplicatingSR, true);
           return res;
        }

        /// <summary>
        /// Runs when the copy options are submitted. Each section whose checkbox is cleared gets
        /// its fields reset on the copy, and then RequestInfo.aspx is shown. Example: with only the
        /// resolution box checked, the initiated, assignment and inspection data are reset and the
        /// resolution is kept. A checkbox that cannot be read adds an error, but the other sections
        /// are still processed and the page still changes.
        /// </summary>
        public Result ProcessServiceRequestCopyOptions()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                // Update Call details
                res += UpdateDuplicateServiceRequest(InitiatedInformationCheckboxID, oServiceRequest, oCustomerCall, delegate(IServiceRequest serviceRequest, ICustomerCall call)
                {
                    // Initiated section: the call and the request take the current time and the
                    // current employee, and the incident time becomes DateTime.MinValue.
                    call.CallDateTime = DateTime.Now;
                    serviceRequest.InitiatedDateTime = DateTime.Now;
                    serviceRequest.TakenBy = CurrentUser.Employee;
                    call.TakenBy = CurrentUser.Employee;
                    serviceRequest.IncidentDateTime = DateTime.MinValue;
                });
  
                // Assignment section: the responsibility and the inspector are set to null.
                res += UpdateDuplicateServiceRequest(AssignmentInformationCheckboxID, oServiceRequest, oCustomerCall, delegate(IServiceRequest serviceRequest, ICustomerCall call)
                {
                    serviceRequest.Responsibility = null;
                    serviceRequest.Inspector = null;
                });

                // Inspection section: the scheduled, start and inspected times become
                // DateTime.MinValue and the request is marked as not inspected.
                res += UpdateDuplicateServiceRequest(InspectionInformationCheckboxID, oServiceRequest, oCustomerCall, delegate(IServiceRequest serviceRequest, ICustomerCall call)
                {
                    serviceRequest.ScheduledStartDateTime = DateTime.MinValue;
                    serviceRequest.StartDateTime = DateTime.MinValue;
                    serviceRequest.InspectedDateTime = DateTime.MinValue;
                    serviceRequest.WasInspected = false;
                });

                // Resolution section: the resolved time becomes DateTime.MinValue, the resolution
                // becomes null and the request is marked as unresolved.
                res += UpdateDuplicateServiceRequest(ResolutionInformationCheckboxID, oServiceRequest, oCustomerCall, delegate(IServiceRequest serviceRequest, ICustomerCall call)
                {
                    serviceRequest.ResolvedDateTime = DateTime.MinValue;
                    serviceRequest.Resolution = null;
                    serviceRequest.IsResolved = false;
                });
                AddCurrentPage("RequestInfo.aspx");
                res += SetViewPage(PageUrl, false);
            }
            else
                res += HandleSessionExpiration();

            return res;
        }

        private delegate void UpdateDuplicateServiceRequestDelegate(IServiceRequest serviceRequest, ICustomerCall customerCall);

        /// <summary>
        /// Checks its inputs in this order: checkbox value, request, call, delegate. The first one
        /// that is null returns an error result with code -1 and a localized message.
        /// </summary>
        private Result UpdateDuplicateServiceRequest(string checkBoxId, IServiceRequest serviceRequest,
            ICustomerCall customerCall, UpdateDuplicateServiceRequestDelegate updateDuplicatServiceRequestDelegate)
        {
            Result res = Result.Success;

            object checkBoxValue = GetControlValue(checkBoxId);
            if (checkBoxValue == null)
            {
                string message = LoadLocalString("CannotFindCopyOptionCheckbox", checkBoxId);
                return new Result(-1, ResultSeverity.Error, message);
            }
            if (serviceRequest == null)
            {
                string message = LoadLocalString("CannotFindServiceRequestObject");
                return new Result(-1, ResultSeverity.Error, message);
            }
            if (customerCall == null)
            {
                string message = LoadLocalString("CannotFindCustomerCallObject");
                return new Result(-1, ResultSeverity.Error, message);
            }
            if (updateDuplicatServiceRequestDelegate == null)
            {
                string message = LoadLocalString("CannotFindUpdateDuplicateServiceRequestDelegate");
                return new Result(-1, ResultSeverity.Error, message);
            }

            // The checkbox value is unboxed to bool, so a value that is not a bool throws
            // InvalidCastException. The delegate runs only when the box is not checked.
            if (!(bool)checkBoxValue)
            {
                updateDuplicatServiceRequestDelegate(serviceRequest, customerCall);
            }

            return res;
        }

        /// <summary>
        /// Starts a submission and is also the re-entry point after a search. When the page
        /// controls validate, all six step flags are set, and validation runs in the order address,
        /// contact, other children. A failing stage adds its bit to ProcessFlag and stops the
        /// stages after it. When all stages pass, the address and contact keys are resolved and
        /// checked against the request type before step 2 or an address picker opens.
        /// </summary>
        public Result ProcessServiceRequest(params object[] isFirstCall)
        {
            Result res = Result.Success;

            bool bSelectParcelAddress = false;
            bool bSelectPropertyAddress = false;
            bool bAllSelected = false;

            // If the page controls fail validation, nothing below runs and success is returned.
            if (ValidatePageControls())
            {
                this.SaveStateValue(m_STATE_ProcessDuplicateRequests, true);
                this.SaveStateValue(m_STATE_ProcessQuestionaire, true);
                this.SaveStateValue(m_STATE_ProcessAutoResolve, true);
                this.SaveStateValue(m_STATE_ProcessAdditionalInfo, true);
                this.SaveStateValue(m_STATE_ProcessScheduler, true);
                this.SaveStateValue(m_STATE_ProcessSaveRequest, true);

                // The call counts as a first call unless its first argument is the boolean false.
                // Only a first call clears the flag and the remembered moniker. Example:
                // CheckContinue passes false, so a flag of 0x1 left by the previous round
                // survives.
                if (isFirstCall == null || isFirstCall.Length == 0 || !(isFirstCall[0] is bool) || (bool)isFirstCall[0])
                {
                    this.SaveStateValue(m_STATE_ProcessFlag, m_FLAG_Nil);
                    SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");
                }

                bool bValidateFurther = true;

                res = ValidateAddress();
                if (res.Severity != ResultSeverity.Success)
                {
                    // Example: a flag of 0 combined with a failed address check becomes 0 | 0x1 =
                    // 1.
                    this.SaveStateValue(m_STATE_ProcessFlag, (int)GetStateValue(m_STATE_ProcessFlag) | m_FLAG_SearchAddress);
                    bValidateFurther = false;
                }

                // (2)
                if (bValidateFurther)
                {
                    res = ValidateContact();
                    if (res.Severity != ResultSeverity.Success)
                    {
                        this.SaveStateValue(m_STATE_ProcessFlag, (int)GetStateValue(m_STATE_ProcessFlag) | m_FLAG_SearchContact);
                        bValidateFurther = false;
                    }
                }

                // (3)
                if (bValidateFurther)
                {
                    string appletIdForWelririxCompSearch = (string)GetStateValue(m_STATE_SearchWelririxComponentForVisualDelegate);
                    // The address and contact applets are excluded here because they were already
                    // validated above.
                    res = ValidateChildApplets(ref appletIdForWelririxCompSearch, out bAllSelected, "Welririx.Property.AddressFullApplet", "Welririx.Resources.ContactControlApplet");
                    if (!(res.IsSuccess) || res.Severity != ResultSeverity.Success)
                    {
                        // Both the bit and the failing child's moniker are saved, so the next
                        // round knows which child to check for a selection.
                        this.SaveStateValue(m_STATE_ProcessFlag, (int)GetStateValue(m_STATE_ProcessFlag) | m_FLAG_SearchWelririxComponent);
                        this.SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, appletIdForWelririxCompSearch);
                        bValidateFurther = false;
                    }
                }
                else // important
                    SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");


                if (bValidateFurther)
                {
                    IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                    ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                    if (oServiceRequest != null && oCustomerCall != null)
                    {
                        int nAddressKey = 1;
                        res = GetAddressKey(out nAddressKey);

                        if (res.IsSuccess)
                        {
                            res = AssignAddressKey(nAddressKey, out bSelectParcelAddress, out bSelectPropertyAddress);
                        }

                        int nContactKey = 1;

                        if (res.IsSuccess)
                        {
                            res = GetContactKey(out nContactKey, true);
                        }

                        // On a continue call the flag still holds the bits of the previous round.
                        // Example: the last round was flagged 0x1 for an address search. If the
                        // address key is still 1 now, the check below fails and nothing proceeds,
                        // yet the flag is still reset to 0 on the next lines.
                        int nflag = (int)GetStateValue(m_STATE_ProcessFlag);
                        bool searchAddress = (nflag & m_FLAG_SearchAddress) == m_FLAG_SearchAddress;
                        bool searchContact = (nflag & m_FLAG_SearchContact) == m_FLAG_SearchContact;

                        this.SaveStateValue(m_STATE_ProcessFlag, m_FLAG_Nil);
                        this.SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");

                        // (1''')
                        if (res.IsSuccess && (nContactKey > 1 || !searchContact || nContactKey == -99) && (nAddressKey > 1 || !searchAddress))
                        {
                            // Nothing further happens unless every child applet reported a
                            // selection. A contact key of -99 passes the key check and is then
                            // stored as 1. A key of 1 is the value the caller-required check below
                            // treats as having no contact.
                            if (bAllSelected)
                            {
                                if (nContactKey == -99)
                                    nContactKey = 1;

                                oCustomerCall.Contact.ContactKey = nContactKey;
                                res = oCustomerCall.Contact.LoadByKey();

                                if (res.IsSuccess)
                                {
                                    if (res.IsNoDataFound)
                                    {
                                        res = OpenMessageBox(LoadLocalString("ContactNotFound"), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Show);
                                    }
                                    else
                                    {
                                        // The request type is loaded by its ID before the
                                        // type-based checks. If it finds nothing, the
                                        // SRTypeNotFound message is shown.
                                        res = (oServiceRequest.RequestType).LoadByID();
                                        if (res.IsSuccess)
                                        {
                                            if (res.IsNoDataFound)
                                            {
                                                res = OpenMessageBox(LoadLocalString("SRTypeNotFound"), Welririx.UI.Web.Controls.CmdShowMessageBox.MessageBoxType.Show);
                                            }
                                            else
                                            {
                                                // Each check below runs only if the ones before it
                                                // passed, so a single submit shows at most one of
                                                // these messages.
                                                if (!oServiceRequest.LocationValidForRequestType())
                                                {
                                                    res = OpenMessageBox(ServerApplication.Strings.LoadLocalString("LocationRequired", this));
                                                    bValidateFurther = false;
                                                }
                                                if (bValidateFurther && oServiceRequest.RequestType.IsCallerInfoRequired && nContactKey == 1)
                                                {
                                                    res = OpenMessageBox(ServerApplication.Strings.LoadLocalString("CustomerContactRequired", this));
                                                    bValidateFurther = false;
                                                }

                                                // The account check applies only when the account
                                                // box is on the page, the type requires an account,
                                                // and the user has access 17415.
                                                if (bValidateFurther && GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO) != null)
                                                {
                                                    string accountNumber = Welririx.Core.Converter.CastToString(GetControlValue(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO)));
                                                    if (oServiceRequest.RequestType.IsAccountRequired && CurrentUser.HasAccess(17415) && accountNumber.Trim() == "")
                                                    {
                                                        res = OpenMessageBox("Account Number is required for the selected service request type.");
                                                        bValidateFurther = false;
                                                    }
                                                }
                                                if (bValidateFurther)
                                                {
                                                    // When AssignAddressKey found several possible
                                                    // addresses, a picker opens instead of going on. The
                                                    // picker's Continue handler resumes at step 2.
                                                    if (bSelectParcelAddress)
                                                    {
                                                        res += OpenModalWindow(PagePath + "/SelectParcelAddress.aspx",
                                                            800, 636, "Select Parcel Address");
                                                    }
                                                    else if (bSelectPropertyAddress)
                                                    {
                                                        res += OpenModalWindow(PagePath + "/SelectPropertyAddress.aspx",
                                                            800, 636, "Select Property Address");
                                                    }
                                                    else
                                                    {
                                                        res += ProcessServiceRequestStep2();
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
                        res = HandleSessionExpiration();
                }
            }
            return res;
        }

        /// <summary>
        /// Opens the billing account viewer for the request's account key when it is above 1.
        /// Otherwise it uses the account whose number is typed in the account box, and opens
        /// nothing if that number loads nothing. Users without the billing license get a message
        /// instead.
        /// </summary>
        public Result OnClickOpenAccount()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = ((IServiceRequest)CompList.GetByID(m_ServiceRequest));
            string accountNumber = Welririx.Core.Converter.CastToString(GetControlValue(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO)));

            if (oServiceRequest != null)
            {
                if (CurrentUser.HasLicense(m_licOneOffCharge))
                {
                    if ((oServiceRequest.Account).AccountKey > 1)
                    {
                        res += CallChildApplet("Welririx.Billing.AccountInformationViewerApplet",
                            null, oServiceRequest.Account.AccountKey);
                    }
                    else if (accountNumber != Welririx.Core.Business.NullDefault.StringDefault)
                    {
                        IAccount accountByNumber = NewComponent("Welririx.Billing.Account", CurrentUser) as IAccount;
                        if (accountByNumber != null)
                        {

                            accountByNumber.Number = accountNumber.Trim();
                            res += accountByNumber.LoadByID();
                        }
                        if (res.IsSuccess && accountByNumber.IsLoaded)
                        {
                            res += CallChildApplet("Welririx.Billing.AccountInformationViewerApplet",
                                null, accountByNumber.AccountKey);
                        }
                    }
                }
                else
                    res = OpenMessageBox("User does not have Billing License to add One-Off-Charge");
            }

            return res;
        }

        /// <summary>
        /// Step 2: runs the duplicate search when it is enabled for this request, otherwise goes
        /// straight to step 3.
        /// </summary>
        public Result ProcessServiceRequestStep2()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            bool checkDuplicates = (bool)GetStateValue(m_STATE_ProcessDuplicateRequests);
            IServiceRequestTypeGlobalSetting oRequestTypeGlobal = (IServiceRequestTypeGlobalSetting)CompList.GetByID(m_RequestTypeGlobal);

            if (oServiceRequest != null)
            {
                if (checkDuplicates)
                {
                    // A type that overrides the global settings uses its own CheckDuplicateRequest
                    // flag; otherwise the global flag decides. Example: override on with the type
                    // flag off skips the search even when the global flag is on.
                    if (((oServiceRequest.RequestType).OverrideGlobalSetting && (oServiceRequest.RequestType).CheckDuplicateRequest) ||
                        (!(oServiceRequest.RequestType).OverrideGlobalSetting && oRequestTypeGlobal.CheckDuplicateRequest))
                    {
                        res = CheckDuplicateRequests();
                    }
                    else
                    {
                        res += ProcessServiceRequestStep3();
                    }
                }
                else
                {
                    res += ProcessServiceRequestStep3();
                }
            }
            return res;
        }

        /// <summary>
        /// Step 3: shows SubmittalQuestionnaire.aspx when the request type has any detail page
        /// records. Otherwise, or when this step is turned off, it continues with step 4.
        /// </summary>
        public Result ProcessServiceRequestStep3()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            bool processQuestionaire = (bool)GetStateValue(m_STATE_ProcessQuestionaire);
            if (oServiceRequest != null)
            {
                if (processQuestionaire)
                {
                    // get the detail pages
                    IDetailPageCollection oDetailPageCollection = (IDetailPageCollection)NewComponent("Welririx.CRM.DetailPageCollection", CurrentUser);
                    res += oServiceRequest.GetAllDetailPageRecords(ref oDetailPageCollection);

                    if (res.IsSuccess)
                    {
                        // An empty detail page collection skips the questionnaire page.
                        if (oDetailPageCollection.Count > 0)
                        {
                            AddCurrentPage("SubmittalQuestionnaire.aspx");
                            res = SetViewPage(PagePath + "/SubmittalQuestionnaire.aspx", false);
                        }
                        else
                        {
                            res += ProcessServiceRequestStep4();
                        }
                    }
                }
                else
                {
                    res += ProcessServiceRequestStep4();
                }
            }
            return res;
        }

        /// <summary>
        /// Step 4, auto-resolve. Types that resolve automatically are resolved now. Types that need
        /// confirmation open AutoResConfirmation.aspx, whose Yes and No buttons resume at
        /// AutoResolveRequest or at step 5. All other types go on to step 5.
        /// </summary>
        public Result ProcessServiceRequestStep4()
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            bool processAutoResolve = (bool)GetStateValue(m_STATE_ProcessAutoResolve);

            if (oServiceRequest != null)
            {
                if (processAutoResolve)
                {
                    if (oServiceRequest.RequestType.IsAutoResolve())
                    {
                        res = AutoResolveRequest();
                    }
                    else if (oServiceRequest.RequestType.IsAutoResolveAfterConfirmation())
                    {
                        AddCurrentPage("AutoResConfirmation.aspx");
                        res = OpenModalWindow(PagePath + "/AutoResConfirmation.aspx",
                            400, 236, "Auto Resolution Confirmation");
                    }
                    else
                    {
                        res += ProcessServiceRequestStep5();
                    }
                }
                else
                {
                    res += ProcessServiceRequestStep5();
                }
            }

            return res;
        }

        /// <summary>
        /// Step 5: removes the confirmation page entry from step 4, whether or not it was added,
        /// then shows AdditionalInfo.aspx. When this step is turned off, it goes on to step 6
        /// instead.
        /// </summary>
        public Result ProcessServiceRequestStep5()
        {

            Result res = Result.Success;
            RemoveCurrentPage("AutoResConfirmation.aspx");

            bool processAdditionalInfo = (bool)GetStateValue(m_STATE_ProcessAdditionalInfo);
            if (processAdditionalInfo)
            {
                res += OpenAdditionalInfo();
            }
            else
            {
                res += ProcessServiceRequestStep6();
            }
            return res;
        }

        /// <summary>
        /// Step 6: shows the schedule page when scheduling is on. OpenSchedule does nothing if the
        /// page controls fail validation.
        /// </summary>
        public Result ProcessServiceRequestStep6()
        {

            Result res = Result.Success;
            bool processScheduler = (bool)GetStateValue(m_STATE_ProcessScheduler);
            if (processScheduler)
            {
                res += OpenSchedule();
            }
            else // to process step 7 - save request
            {
                res += ProcessServiceRequestStep7();
            }
            return res;
        }

        /// <summary>
        /// Step 7: saves only when the save flag is on. Otherwise it returns success without
        /// saving.
        /// </summary>
        public Result ProcessServiceRequestStep7()
        {
            Result res = Result.Success;
            bool processSaveRequest = (bool)GetStateValue(m_STATE_ProcessSaveRequest);
            if (processSaveRequest)
            {
                res = SaveServiceRequest();
            }

            return res;
        }

        /// <summary>
        /// Shows the questionnaire when the request type names a non-blank detail page, otherwise
        /// the additional info page.
        /// </summary>
        public Result OpenCustomPage()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                string sDetailPage = oServiceRequest.RequestType.DetailPage;
                if (sDetailPage != null && sDetailPage.Trim() != "")
                {
                    AddCurrentPage("SubmittalQuestionnaire.aspx");
                    res = SetViewPage(PagePath + "/SubmittalQuestionnaire.aspx", false);
                }
                else
                {
                    res = OpenAdditionalInfo();
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Copies the incident's address key when it is above 1, and its location and comments when
        /// they are not empty. Otherwise the request keeps its own values.
        /// </summary>
        public Result PopulateSRFromIncident(IServiceRequest oSR, IIncident oInc)
        {
            Result res = Result.Success;

            // Move Incident Info to the Service Request
            if (oInc.Address.AddressKey > 1)
            {
                oSR.Address.AddressKey = oInc.Address.AddressKey;
            }
            if (oInc.Location.Length > 0)
            {
                oSR.Location = oInc.Location;
            }
            if (oInc.Comments.Length > 0)
            {
                oSR.Comments = oInc.Comments;
            }

            return res;
        }


        public Result OpenAdditionalInfo()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                AddCurrentPage("AdditionalInfo.aspx");
                res = SetViewPage(PagePath + "/AdditionalInfo.aspx", false);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        public Result OpenSchedule()
        {
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                AddCurrentPage("ScheduleInspection.aspx");
                res = SetViewPage(PagePath + "/ScheduleInspection.aspx", false);
            }
            return res;
        }

        public Result OpenIntakeInstructions()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                string instructions = oServiceRequest.RequestType.IntakeInstructions;
                res = CallChildApplet("Welririx.CRM.IntakeInstructionsApplet", null, instructions);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Starts over with a blank request and call, then opens RequestInfo.aspx in the current
        /// view.
        /// </summary>
        public Result RestartProcessBlankServiceRequest()
        {
            Result res = Result.Success;

            res = SetDefaultValues();
            if (res.IsSuccess)
            {
                res = InitView();
            }
            return res;
        }

        /// <summary>
        /// Keeps the caller across a restart. The contact key is read before SetDefaultValues
        /// rebuilds the components, and written back afterwards.
        /// </summary>
        public Result RestartProcessCaller()
        {
            Result res = Result.Success;
            int nContactKey = 1;

            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oCustomerCall != null)
            {
                nContactKey = oCustomerCall.Contact.ContactKey;
            }

            res = SetDefaultValues();
            if (res.IsSuccess)
            {
                // The call is fetched again so the key is written to the component that is now
                // registered.
                oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
                oCustomerCall.Contact.ContactKey = nContactKey;
                res = InitView();
            }
            return res;
        }

        /// <summary>
        /// Works like RestartProcessCaller, but also carries over the request's address key,
        /// location and account key.
        /// </summary>
        public Result RestartProcessCallerAndAddress()
        {
            Result res = Result.Success;
            
            int nContactKey = 1;
            int nAddressKey = 1;
            int nAccountKey = 1;
            string location = null;

            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oCustomerCall != null)
            {
                nContactKey = oCustomerCall.Contact.ContactKey;
            }

            // Service Request Location data
            IServiceRequest oServiceRequest = ((IServiceRequest)CompList.GetByID(m_ServiceRequest));
            if (oServiceRequest != null)
            {
                nAddressKey = oServiceRequest.Address.AddressKey;
                nAccountKey = oServiceRequest.Account.AccountKey;
                location = oServiceRequest.Location;
            }

            res = SetDefaultValues();
            if (res.IsSuccess)
            {
                oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                oServiceRequest.Address.AddressKey = nAddressKey;
                oServiceRequest.Location = location;
                oServiceRequest.Account.AccountKey = nAccountKey;
                oCustomerCall.Contact.ContactKey = nContactKey;

                res = InitView();
            }
            return res;
        }

        /// <summary>
        /// Starts another request with the same data. The current request and call are copied into
        /// new components that replace them in CompList, and the duplicating flag makes the save
        /// create a new request number.
        /// </summary>
        public Result RestartProcessWithSameInformation()
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (oServiceRequest != null)
            {
                IServiceRequest oNewSR = NewComponent<IServiceRequest>();
                oNewSR.AutoLoad = true;

                res += oNewSR.DuplicateFrom(oServiceRequest);

                if (res.IsSuccess)
                {
                    // The new request is registered only after the old one is removed, and child
                    // applets are cancelled in between.
                    res += CompList.Remove(oServiceRequest, m_ServiceRequest);
                    if (res.IsSuccess)
                    {
                        res += CancelChildApplets();
                        CompList.Add(oNewSR, m_ServiceRequest);

                        ICustomerCall oNewCall = NewComponent<ICustomerCall>();
                        ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                        oNewCall.AutoLoad = true;
                        // The call copy passes false and true, the same arguments InitView uses
                        // when copying a source request's primary call.
                        res += oNewCall.CopyFrom(oCustomerCall, false, true);

                        if (res.IsSuccess)
                        {
                            res += CompList.Remove(oCustomerCall, m_CustomerCall);
                            if (res.IsSuccess)
                            {
                                CompList.Add(oNewCall,
                                    m_CustomerCall);

                                // Without this flag, the save would keep the source request's
                                // number.
                                SaveStateValue(_duplicatingSR, true);
                                res = InitView();
                            }
                        }
                    }
                }
            }

            return res;
        }

        public Result OpenInfoviewer()
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res = CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, oServiceRequest.ServiceRequestNumber);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Makes the current call the primary call. The request's previous primary call, if there
        /// is one, is marked as not primary and kept in CompList under the PrimCall key.
        /// </summary>
        public Result SetAsPrimaryCall()
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                ICustomerCall primaryCall = null;
                res = oServiceRequest.GetPrimaryCall(ref primaryCall);
                if (res.IsSuccess && primaryCall != null)
                {
                    primaryCall.IsPrimaryCaller = false;

                    CompList.Add(primaryCall,
                        m_PrimaryCall);
                }

                oCustomerCall.IsPrimaryCaller = true;
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Used when AdditionalInfo.aspx saves directly. The due dates are computed, scheduling is
        /// turned off, and step 6 then falls through to the save in step 7.
        /// </summary>
        public Result SaveServiceRequestFromAdditionalInfoPage()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res = oServiceRequest.CalculateDueDates();

                if (res.IsSuccess)
                {
                    SaveStateValue(m_STATE_ProcessScheduler, false);
                    res += ProcessServiceRequestStep6();
                }
            }

            return res;
        }
        #region Process Associated Items
        /// <summary>
        /// Handles the items returned by the save. One item gets a single prompt, several items
        /// open the to-do list applet with the whole item hash, and none does nothing.
        /// </summary>
        private Result ProcessAssociatedItems(AssociatedItemsHandler itemsHandler)
        {
            Result res = Result.Success;

            if (itemsHandler.ItemsHash.Count > 0)
            {
                int value=0;
                int count = itemsHandler.GetItemsToDisplay(out value);

                switch (count)
                {
                    case 0:
                        break;
                    case 1:

                        // The one item's count and value go to the single prompt, with no further
                        // arguments.
                        res = itemsHandler.ShowSinglePrompt(count, value,  null);
                        break;
                    default:
                    {
                        // open up the dialog
                        res = CallChildApplet("Welririx.CRM.PostSRToDoListApplet", null, itemsHandler.ItemsHash, false);
                        break;

                   }
                }
            }

            return res;
        }

        

        #endregion

        /// <summary>
        /// Saves the request and its call, then routes the user. After a successful save, the
        /// result page opens or the window closes, an incident link is added when the flow came
        /// from an incident, and the associated items are processed. Failures with the address,
        /// contact or account codes get a specific message.
        /// </summary>
        public Result SaveServiceRequest()
        {
            Result res = Result.Success;

            if (ValidatePageControls())
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                if (oServiceRequest != null && oCustomerCall != null)
                {
                    DateTime startTime = (DateTime)GetStateValue(m_CallStartTime);
                    // Ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole
                    // seconds. Example: a start at 10:00:00 and now 10:02:30 give 1,500,000,000
                    // ticks, so the duration is 150.
                    long duration = (((DateTime.Now).Ticks - startTime.Ticks) / 10000000L);
                    oCustomerCall.CallDuration = Welririx.Core.Converter.CastToInt(duration);

                    // A contact key of 0 is stored as 1 before saving.
                    if (oCustomerCall.Contact.ContactKey == 0)
                    {
                        oCustomerCall.Contact.ContactKey = 1;
                    }

                    bool bNewSR = true;
                    // A request number above 1 means an existing request is being updated. For a
                    // new request, the call's taker is also recorded as the request's taker.
                    if (oServiceRequest.ServiceRequestNumber > 1)
                    {
                        bNewSR = false;

                        this.SaveStateValue(m_STATE_NewRequest, false);
                    }
                    else
                    {
                        oServiceRequest.TakenBy.EmployeeID = oCustomerCall.TakenBy.EmployeeID;
                    }

                    // required for WIP processing - due date calculations
                    IServiceRequestType typeToLoad = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
                    typeToLoad.RequestType = oServiceRequest.RequestType.RequestType;
                    res = typeToLoad.LoadByID();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        DateTime schDueDateTime = new DateTime(1, 1, 1);
                        DateTime inspStartDueDateTime = new DateTime(1, 1, 1);
                        DateTime inspComplDueDateTime = new DateTime(1, 1, 1);
                        DateTime resolutionDueDateTime = new DateTime(1, 1, 1);
                        typeToLoad.CalculateScheduleDueDate(startTime, out schDueDateTime);
                        typeToLoad.CalculateInspStartDueDate(startTime, out inspStartDueDateTime);
                        typeToLoad.CalculateInspCompDueDate(startTime, out inspComplDueDateTime);
                        typeToLoad.CalculateResolveDueDate(startTime, out resolutionDueDateTime);
                    }


                    AssociatedItemsHandler itemsHandler = new AssociatedItemsHandler(VContext);
                    List<AssociatedItems> SRTxGenMatrixData = new List<AssociatedItems>();

                    // reset Service Request number if we are duplicating a Service Request
                    bool duplicatingSR = GetStateValue<bool>(_duplicatingSR);
                    // A copied request still carries the source request's number. Setting it to 0
                    // here makes the save create a new request.
                    if (duplicatingSR)
                        oServiceRequest.ServiceRequestNumber = 0;


                    // The save fills SRTxGenMatrixData, which is handed to the items handler after
                    // the incident link step.
                    res = oServiceRequest.SaveSubmittedRequestAndCustCall(oCustomerCall, ref SRTxGenMatrixData);

                    // if the request was processed correctly
                    if (res.IsSuccess)
                    {
                        bool bDisplayTaskDialog = false;
                        string sReturnMessageRef = "";
                        // A successful save with Information severity carries an extra message in
                        // its description. That message is shown to the user after navigation.
                        if (res.Severity == ResultSeverity.Information)
                        {
                            bDisplayTaskDialog = true;
                            sReturnMessageRef = res.Description;
                        }

                        // A null _OpenNewWindow and a false one both lead to PostSubmitSR.aspx.
                        // Only true shows a message box and closes the view with the request
                        // number.
                        if (GetStateValue("_OpenNewWindow") != null)
                        {
                            if ((bool)GetStateValue("_OpenNewWindow"))
                            {
                                IServiceRequest oServiceRequestRef = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                                if (oServiceRequestRef != null)
                                {
                                    string sTemp = "SuccessfullyCreated";
                                    if (bDisplayTaskDialog)
                                        sTemp += " but .... " + sReturnMessageRef;
                                    LoadLocalString(ref sTemp, sTemp, oServiceRequestRef.ServiceRequestNumber.ToString());
                                    OpenMessageBox(sTemp);

                                    this.CloseView(true, oServiceRequestRef.ServiceRequestNumber);
                                }
                            }
                            else
                            {
                                AddCurrentPage("PostSubmitSR.aspx");
                                res = SetViewPage(PagePath + "/PostSubmitSR.aspx", false);

                                if (bDisplayTaskDialog)
                                    OpenMessageBox(sReturnMessageRef);
                            }
                        }
                        else
                        {
                            AddCurrentPage("PostSubmitSR.aspx");
                            res = SetViewPage(PagePath + "/PostSubmitSR.aspx", false);

                            if (bDisplayTaskDialog)
                                OpenMessageBox(sReturnMessageRef);
                        }
                       

                        // The as int? cast gives null when no incident key is stored, or when the
                        // stored value is not an int, and then the link step is skipped.
                        int? incidentKey = GetStateValue(m_IncidentNumber) as int?;

                        if (incidentKey.HasValue)
                        {
                            int iIncidentKey = Welririx.Core.Converter.CastToInt(incidentKey);
                            IIncidentServiceRequest incidentRequest = (IIncidentServiceRequest)NewComponent("Welririx.CRM.IncidentServiceRequest", CurrentUser);
                            if (incidentRequest != null)
                            {
                                incidentRequest.ServiceRequest.ServiceRequestNumber = oServiceRequest.ServiceRequestNumber;
                                incidentRequest.Incident.IncidentKey = iIncidentKey;

                                // add an incidient - service request link record
                                res += incidentRequest.BeginTransaction("AddIncSRLink");

                                // The link record is added inside the transaction named
                                // AddIncSRLink. It is committed when Add succeeds and rolled back
                                // when Add fails.
                                if (res.IsSuccess)
                                {
                                    res += incidentRequest.Add();
                                    if (res.IsSuccess)
                                    {
                                        res += incidentRequest.CommitTransaction("AddIncSRLink");
                                    }
                                    else
                                    {
                                        res += incidentRequest.RollBackTransaction("AddIncSRLink");
                                    }
                                }
                            }
                        }

                        // The items handler gets the matrix data only if the save and the incident
                        // link succeeded.
                        if( res.IsSuccess && res.IsSuccess )
                            res = itemsHandler.SetSRTxGenMatrix( SRTxGenMatrixData );

                        if (res.IsSuccess)
                            res = ProcessAssociatedItems(itemsHandler);
                    }
                    else
                    {
                        // Only the three known failure codes get a message; any other failure
                        // returns its result without one. Example: code 1225000 on a new request
                        // shows "Failed to create a new service request due to invalid customer
                        // contact."
                        string sReason = ".";
                        bool bShowReason = true;
                        if (res.Code == 1053001)
                        {
                            sReason = " due to invalid address.";
                        }
                        else if (res.Code == 1225000)
                        {
                            sReason = " due to invalid customer contact.";
                        }
                        else if (res.Code == 1053000)
                        {
                            sReason = " due to invalid account.";
                        }
                        else
                        {
                            bShowReason = false;
                        }

                        if (bShowReason)
                        {
                            if (bNewSR)
                            {
                                res += OpenMessageBox("Failed to create a new service request" + sReason);
                            }
                            else
                            {
                                res += OpenMessageBox("Failed to update the service request" + sReason);
                            }
                        }
                    }
                }
            }
            return res;
        }

      

        /// <summary>
        /// Marks the flow as modifying, then shows the page returned by RetrievePrevPage.
        /// </summary>
        public Result GetPreviousPage()
        {
            Result res = Result.Success;

            this.SaveStateValue(m_STATE_ModifyProcess, true);

            string sTemp = RetrievePrevPage();
            res = SetViewPage(PagePath + "/" + sTemp, false);
            return res;
        }

        /// <summary>
        /// Opens the request type lookup, using the text typed in the type box as the search term.
        /// The chosen type comes back through OnSelectRequestType.
        /// </summary>
        public Result OpenReqTypeLookupWin()
        {
            Result res = Result.Success;
            string sSearchType = "";

            object oControlValue = GetControlValue(EB_RequestType);
            if (oControlValue != null)
            {
                sSearchType = oControlValue.ToString();
            }

            // OnSelectRequestType is passed as the callback for the lookup.
            res = CallChildApplet("Welririx.CRM.RequestTypeLookupApplet", new EventDelegate(this.OnSelectRequestType), sSearchType);

            return res;
        }

        public Result OpenScheduleInspectionWindow()
        {
            Result res = Result.Success;
            AddCurrentPage("ChangeRespPopup.aspx");
            res = OpenModalWindow(PagePath + "/SchedulePopup.aspx",
                350, 306, "Schedule Inspection");

            return res;
        }

        /// <summary>
        /// Closes the schedule popup with the entered date, after validating the page controls.
        /// </summary>
        public Result OnSchedule()
        {
            Result res = Result.Success;
            if (!ValidatePageControls())
            {
                return res;
            }
            object schedule = GetControlValue("ebScheduleOn");

            // An empty date is replaced by the text of DateTime(1, 1, 1). The value then goes to
            // SaveScheduleInspection, named as a string when the popup closes.
            if (schedule == null || schedule.ToString() == "")
            {
                DateTime schDateTime = new DateTime(1, 1, 1);
                schedule = schDateTime.ToString();
            }

            res = CloseModalView("SaveScheduleInspection", schedule);
            return res;
        }

        /// <summary>
        /// Parses the first argument back into a date with DateTime.Parse, which throws
        /// FormatException on text it cannot parse. The date is applied through a one-element key
        /// list holding this request's number.
        /// </summary>
        public Result SaveScheduleInspection(params object[] objParams)
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                ArrayList keys = new ArrayList();
                DateTime schDateTime = DateTime.Parse(objParams[0].ToString());
                keys.Add(oServiceRequest.ServiceRequestNumber);

                res = oServiceRequest.ChangeScheduleStartDateTime(keys, schDateTime);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Opens code enforcement case creation only for request types that allow cases. Other
        /// types get the CasesNotAllowed message.
        /// </summary>
        public Result OpenNewCase()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                if (oServiceRequest.RequestType.AllowCase)
                {
                    res = CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", null,
                                          oServiceRequest.ServiceRequestNumber);
                }
                else
                {
                    string sMessage = "This Service Request Type does not Allow cases.";
                    ServerApplication.Strings.LoadLocalString(ref sMessage, this, "CasesNotAllowed");
                    res += OpenMessageBox(sMessage);
                }
            }
            return res;
        }

        public Result OpenInfoViewer()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res = CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, oServiceRequest.ServiceRequestNumber);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Asks the user to confirm. ClearButtonSelected receives the name of the button that was
        /// pressed.
        /// </summary>
        public override Result DefaultClearRule()
        {
            Result res = Result.Success;
            res = OpenMessageBox("Are you sure you want to clear this form?",
                ClearButtonSelected, CmdShowMessageBox.MessageBoxButton.Yes, CmdShowMessageBox.MessageBoxButton.No);

            return res;
        }

        /// <summary>
        /// On Yes, empties the request and its agency children, the address and contact applets,
        /// the asset dropdown and every SearchEdit_ control. It then runs OnSelectRequestType with
        /// an empty type and applies the default values again. Any other answer does nothing. Each
        /// call overwrites res, so the returned result is the one from OnSelectRequestType.
        /// </summary>
        public Result ClearButtonSelected(params object[] args)
        {
            Result res = Result.Success;
            string answer = CmdShowMessageBox.MessageBoxButton.Yes.ToString();

            if (answer == (String)args[0])
            {
                IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                res = serviceRequest.Clear();
                serviceRequest.ClearAgencyChildren();

                VisualDelegate addressDelegate = FindChild("Welririx.Property.AddressFullApplet");
                if (addressDelegate != null)
                {
                    res = CallChildApplet(addressDelegate, "ClearAddress");
                }

                ICustomerCall customerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);
                customerCall.Clear();
                customerCall.Contact.Clear();

                VisualDelegate contactDelegate = FindChild("Welririx.Resources.ContactControlApplet");
                if (contactDelegate != null)
                {
                    res = CallChildApplet(contactDelegate, "LoadContact", customerCall.Contact);
                }

                // reset asset control dropdown
                res = SetControlValueContaining(DDL_ACAssetParam, "Welririx.AssetManagement.AssetControl_NULLApplet");

                // Matching keys are collected first and written afterwards, so ControlValues is
                // not changed while it is being enumerated.
                ArrayList removeKeys = new ArrayList();
                IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();

                while (enumerator.MoveNext())
                {
                    if (enumerator.Key.ToString().IndexOf("SearchEdit_") != -1)
                    {
                        removeKeys.Add(enumerator.Key.ToString());
                    }
                }

                foreach (Object key in removeKeys)
                {
                    if (((string)key).IndexOf("SearchEdit_") != -1)
                    {
                        res = SetControlValue((string)key, "");
                    }
                }

                // An empty type code runs OnSelectRequestType again, so the request-type dependent
                // markers and the asset control follow the cleared type.
                res = OnSelectRequestType("");

                SetServiceRequestDefaultValues(serviceRequest);
                SetCustomerCallDefaultValues(customerCall);

            }
            return res;
        }

        /// <summary>
        /// Publishes the typed account number to the session, but only for users with access 17415.
        /// </summary>
        public Result OnAccountNumberChange()
        {
            Result res = Result.Success;
            if (CurrentUser.HasAccess(17415))
            VContext.Session[SessionAccountNumber] = (String)GetControlValContaining(CONTROL_EDITBOX_ACCOUNT_NO);
            return res;
        }

        public Result OnAccountNumberPopup()
        {
            Result res = Result.Success;
            string sSearchTerm = Welririx.Core.Converter.CastToString(GetControlValue(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO)));

            res += CallChildApplet("Welririx.Billing.AccountNumberPopupApplet",
                                       new EventDelegate(this.OnAccountNumberPopupClosed), sSearchTerm);
            return res;
        }

        /// <summary>
        /// Uses the key selected in the returned grid state as the request's account key. An empty
        /// argument list, or no selection, changes nothing.
        /// </summary>
        public Result OnAccountNumberPopupClosed(params object[] p_SelectedAccountInfo)
        {
            Result res = Result.Success;
            GridState gdState = null;
            if (p_SelectedAccountInfo.Length > 0)
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest != null)
                {
                    gdState = (GridState)p_SelectedAccountInfo[0];
                    if (gdState.SelectedKey != null)
                    {
                        string sSelectedAcctKey = Welririx.Core.Converter.CastToString(gdState.SelectedKey);
                        (oServiceRequest.Account).AccountKey = Welririx.Core.Converter.CastToInt(sSelectedAcctKey);
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Sets the request address to the selected key only when that key matches an effective
        /// link of the request's parcel.
        /// </summary>
        public Result OnSelectParcelAddressContinue()
        {
            Result res = Result.Success;
            GridState gdParcelAddrState = (GridState)GetControlValue("gdParcelAddress");
            if (gdParcelAddrState != null)
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest != null)
                {
                    if (gdParcelAddrState.SelectedKey != null)
                    {
                        foreach (IAddressParcelLink link in oServiceRequest.Parcel.AddressParcelLinks)
                        {
                            if (link.Address.AddressKey == Welririx.Core.Converter.CastToInt(gdParcelAddrState.SelectedKey)
                                && link.Address.IsEffective)
                            {
                                (oServiceRequest.Address).AddressKey = Welririx.Core.Converter.CastToInt(gdParcelAddrState.SelectedKey);
                            }
                        }
                        // The picker closes and the flow resumes at step 2 whether or not a link
                        // matched. Without a selection the picker stays open.
                        res = CloseModalView("ProcessServiceRequestStep2");
                    }
                }
                else
                    res = HandleSessionExpiration();
            }
            return res;
        }

        /// <summary>
        /// Works like the parcel picker, but matches the selected key against the effective address
        /// links of the request's property, which is loaded first.
        /// </summary>
        public Result OnSelectPropertyAddressContinue()
        {
            Result res = Result.Success;
            GridState gdPropAddrState = (GridState)GetControlValue("gdPropertyAddress");
            if (gdPropAddrState != null)
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest != null)
                {
                    if (gdPropAddrState.SelectedKey != null)
                    {
                        IPropertyInformation property = (IPropertyInformation)NewComponent("Welririx.Property.PropertyInformation");
                        property.PropertyKey = oServiceRequest.PropertyKey.PropertyKey;

                        res = property.LoadByKey();
                        if (res.IsSuccess)
                        {
                            foreach (IPropertyAddressLink link in property.PropertyAddressLinks)
                            {
                                if (link.AddressKey.AddressKey == Welririx.Core.Converter.CastToInt(gdPropAddrState.SelectedKey)
                                    && link.AddressKey.IsEffective)
                                {
                                    (oServiceRequest.Address).AddressKey = Welririx.Core.Converter.CastToInt(gdPropAddrState.SelectedKey);
                                }
                            }
                        }
                        res = CloseModalView("ProcessServiceRequestStep2");
                    }
                }
                else
                    res = HandleSessionExpiration();
            }
            return res;
        }

        /// <summary>
        /// Yes on the confirmation popup resumes at AutoResolveRequest.
        /// </summary>
        public Result OnAutoResolveConfirmYes()
        {
            Result res = Result.Success;
            res = CloseModalView("AutoResolveRequest");
            return res;
        }

        /// <summary>
        /// No on the confirmation popup resumes at step 5 and leaves the request unresolved.
        /// </summary>
        public Result OnAutoResolveConfirmNo()
        {
            Result res = Result.Success;
            res = CloseModalView("ProcessServiceRequestStep5");
            return res;
        }

        /// <summary>
        /// Accepts the resolution entered in the popup. The request is marked resolved now,
        /// additional info and scheduling are turned off, and the flow resumes at step 5, which
        /// then runs through to the save.
        /// </summary>
        public Result OnResolutionPopupOk()
        {
            Result res = Result.Success;
            if (ValidatePageControls())
            {
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (oServiceRequest != null)
                {
                    oServiceRequest.ResolvedDateTime = ServerApplication.GetDateNow();
                    oServiceRequest.IsResolved = true;
                    this.SaveStateValue(m_STATE_ProcessAdditionalInfo, false);
                    this.SaveStateValue(m_STATE_ProcessScheduler, false);

                    res = CloseModalView("ProcessServiceRequestStep5");
                }
                else
                    res = HandleSessionExpiration();
            }
            return res;
        }

        public Result ClosePopupNoAction()
        {
            Result res = Result.Success;
            res = CloseModalView(false);
            return res;
        }

        public Result SetServiceRequestLocationXY(double X, double Y)
        {
            return SetLocationXY(X, Y);
        }

        /// <summary>
        /// Stores the map coordinates on the request and flags the location as set on the page. If
        /// no request is registered, the session is handled as expired.
        /// </summary>
        public Result SetLocationXY(double X, double Y)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                oServiceRequest.XCoordinate = X;
                oServiceRequest.YCoordinate = Y;
                SetControlValue("cdLocationSet", true);
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Applies a component picked on the map according to its type. An address also goes to
        /// state for the next load and to the address applet. A parcel or property sets its key. An
        /// asset sets its key and type and reloads the asset child. Any other type only sets the
        /// location flag.
        /// </summary>
        public Result SetServiceRequestLocation(IComponent SelectedComp)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null && SelectedComp != null)
            {
                Int32 iCompKey = Welririx.Core.Converter.CastToInt(SelectedComp.PrimaryKey);

                if (SelectedComp is IAddress)
                {
                    oServiceRequest.Address.AddressKey = iCompKey;

                    // Parked for InitialLoad, which writes this key to the request again on the
                    // next load and then clears it.
                    this.SaveStateValue(m_STATE_AddrKeyFromMap, oServiceRequest.Address.AddressKey);

                    VisualDelegate objAddressFull = FindChild("Welririx.Property.AddressFullApplet");
                    if (objAddressFull != null)
                    {
                        res = CallChildApplet
                        (
                            objAddressFull,
                            "LoadPrimaryKey",
                            oServiceRequest.Address.AddressKey
                        );
                    }
                }
                else if (SelectedComp is IParcel)
                {
                    oServiceRequest.Parcel.ParcelKey = iCompKey;

                }
                else if (SelectedComp is IBaseAsset)
                {
                    IBaseAsset oAsset = (IBaseAsset)SelectedComp;
                    oServiceRequest.Asset.AssetKey = oAsset.AssetKey;
                    oServiceRequest.Asset.AssetType.AssetType = oAsset.AssetType.AssetType;

                    VisualDelegate objAsset = FindChild("Welririx.AssetManagement.Asset");
                    if (objAsset != null)
                    {
                        res = CallChildApplet
                        (
                            objAsset,
                            "LoadPrimaryKey",
                            oAsset.AssetKey
                        );
                    }
                }
                else if (SelectedComp is IPropertyInformation)
                {
                    oServiceRequest.PropertyKey.PropertyKey = iCompKey;
                }

                SetControlValue("cdLocationSet", true);
            }

            return res;
        }

        /// <summary>
        /// Sets and loads the asset picked on the map, parks its key for InitialLoad, and shows
        /// RequestInfo.aspx again.
        /// </summary>
        public Result SetAsset(IComponent SelectedComp)
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null && SelectedComp != null && (SelectedComp is IBaseAsset))
            {
                oServiceRequest.Asset.AssetKey = Welririx.Core.Converter.CastToInt(SelectedComp.PrimaryKey);
                res += oServiceRequest.Asset.LoadByKey();

                this.SaveStateValue(m_STATE_CompKeyFromMap, oServiceRequest.Asset.AssetKey);
                res += SetViewPage(PageUrl);
            }

            return res;
        }

        /// <summary>
        /// Applies a request type chosen from the lookup or typed in. A found type sets the
        /// information button, the required markers and the type defaults, then updates the asset
        /// control. A type that is not found, or a request that is not registered, clears those
        /// markers and resets the asset control.
        /// </summary>
        public Result OnSelectRequestType(params object[] keys)
        {
            Result res = Result.Success;

            bool bRequestTypeNotExists = false;
            // Null or empty keys leave bRequestTypeNotExists false, so the call changes nothing
            // and returns success.
            if (keys != null && keys.Length > 0)
            {
                string sRequestType = keys[0].ToString().Trim();
                IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                if (oServiceRequest != null)
                {
                    oServiceRequest.RequestType.RequestType = sRequestType;
                    res = oServiceRequest.RequestType.LoadByID();

                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        string instructions = oServiceRequest.RequestType.IntakeInstructions;
                        if (instructions != null && instructions.Trim() != "")
                        {
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnInformation", false));
                        }
                        else
                        {
                            res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnInformation", true));
                        }

                        VisualDelegate addressDelegate = FindChild("Welririx.Property.AddressFullApplet");
                        if (addressDelegate != null)
                        {
                            res += CallChildApplet(addressDelegate, "SetRequiredAppearance", oServiceRequest.RequestType.IsAddressRequired);
                        }

                        VisualDelegate contactDelegate = FindChild("Welririx.Resources.ContactControlApplet");
                        if (contactDelegate != null)
                        {
                            res += CallChildApplet(contactDelegate, "SetRequired", oServiceRequest.RequestType.IsCallerInfoRequired);
                        }

                        if (GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO) != null)
                        {
                            SetControlAttribute(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO), "Required",
                                ((oServiceRequest.RequestType).IsAccountRequired && CurrentUser.HasAccess(17415)));
                        }

                        // Duplicating a service request, preserve values from copy options panel
                        bool bDuplicateSR = GetStateValue<bool>(_duplicatingSR);
                        // While duplicating, the copied priority, responsibility, project and
                        // notice values are kept instead of taking the type's defaults.
                        if (!(bDuplicateSR))
                        {
                            oServiceRequest.Priority.Code = oServiceRequest.RequestType.Priority.Code;
                            oServiceRequest.Responsibility.Code = oServiceRequest.RequestType.Responsibility.Code;
                            oServiceRequest.Project.Code = oServiceRequest.RequestType.Project.Code;
                            oServiceRequest.IsContactRequested = oServiceRequest.RequestType.IsContactRequested;
                            // The type's own notification setting is used when the type overrides
                            // the global settings. Otherwise the global setting from CompList is
                            // used, if one is registered.
                            if (oServiceRequest.RequestType.OverrideGlobalSetting)
                            {
                                oServiceRequest.EmailNotice = oServiceRequest.RequestType.NotifyCustomerForSRProgress;
                            }
                            else
                            {
                                IServiceRequestTypeGlobalSetting serviceRequestTypeGlobalSetting = (IServiceRequestTypeGlobalSetting)CompList.GetByID(m_RequestTypeGlobal);
                                if (serviceRequestTypeGlobalSetting != null)
                                {
                                    oServiceRequest.EmailNotice = serviceRequestTypeGlobalSetting.NotifyCustomerForSRProgress;
                                }

                            }
                        }
                        // SetAssetInformation is called with false here because the type was
                        // found.
                        res += SetAssetInformation(false, oServiceRequest);
                    }
                    else
                    {
                        res += Page.AddCommand(new CmdSetInternalButtonDisabled("btnInformation", true));
                        bRequestTypeNotExists = true;
                    }
                }
                else
                {
                    res = HandleSessionExpiration();
                    bRequestTypeNotExists = true;
                }
            }

            // Reached when the type was not found or the request was not registered. The address,
            // contact and account markers are set to not required.
            if (bRequestTypeNotExists)
            {
                VisualDelegate addressDelegate = FindChild("Welririx.Property.AddressFullApplet");
                if (addressDelegate != null)
                {
                    res += CallChildApplet(addressDelegate, "SetRequiredAppearance", false);
                }

                VisualDelegate contactDelegate = FindChild("Welririx.Resources.ContactControlApplet");
                if (contactDelegate != null)
                {
                    res += CallChildApplet(contactDelegate, "SetRequired", false);
                }

                if (GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO) != null)
                {
                    res += SetControlAttribute(GetDecoratedName(CONTROL_EDITBOX_ACCOUNT_NO), "Required", false);
                }
                res += SetAssetInformation(true, null);
            }

            return res;
        }

        /// <summary>
        /// Searches for possible duplicates; res is the search result and res1 is a second outcome
        /// returned by the same call. Duplicates found with res1 successful open the duplicates
        /// page. No duplicates with res1 successful continue with step 3. A failed res1 asks a
        /// Yes/No question in both cases. The collection is kept in state for that question's
        /// handler.
        /// </summary>
        public Result CheckDuplicateRequests()
        {
            Result res = Result.Success;
            Result res1 = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                MapApplication oMapApplication = new MapApplication(CurrentUser);
                IServiceRequestCollection oServiceRequestCol = (IServiceRequestCollection)NewComponent("Welririx.CRM.ServiceRequestCollection", CurrentUser);
                res = oServiceRequestCol.GetPossibleDuplicateServiceRequests(out res1, (Welririx.GISLib.IGISMapApplication)(oMapApplication), oServiceRequest);
                this.SaveStateValue(m_STATE_oServiceRequestCol, oServiceRequestCol);

                // This branch returns at once, so the handling below runs only when the search
                // found nothing or failed.
                if (res.IsSuccess && oServiceRequestCol.Count > 0)
                {
                    if (res1.IsSuccess)
                    {
                        res = PrepareDuplicateRequestsPage(oServiceRequestCol);
                    }
                    else
                    {
                        string errorMessage = ServerApplication.Strings.LoadLocalString("DuplicateRequestsCheckFailed", this, res1.Description);
                        res = OpenMessageBox(errorMessage, CmdShowMessageBox.MessageBoxType.Question,
                            new EventDelegate(WhatToDoAfterDuplicateRequestCheckFailure), CmdShowMessageBox.MessageBoxButton.YesNo);
                    }

                    return res;
                }

                // A failed search result skips both branches and is returned as it is.
                if (res.IsSuccess)
                {
                    if (res1.IsSuccess)
                    {
                        res = ProcessServiceRequestStep3();
                    }
                    else
                    {
                        string errorMessage = ServerApplication.Strings.LoadLocalString("DuplicateRequestsCheckFailed", this, res1.Description);
                        res = OpenMessageBox(errorMessage, CmdShowMessageBox.MessageBoxType.Question,
                            new EventDelegate(WhatToDoAfterDuplicateRequestCheckFailure), CmdShowMessageBox.MessageBoxButton.YesNo);
                    }
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Turns the collection into the grid table, keeps the table in state and shows
        /// DuplicateRequests.aspx. An empty collection returns success and does nothing.
        /// </summary>
        private Result PrepareDuplicateRequestsPage(IServiceRequestCollection oServiceRequestCol)
        {
            Result res = Result.Success;

            if (oServiceRequestCol.Count > 0)
            {
                DataTable dtData;
                res = ConvertToDataTable(oServiceRequestCol, out dtData);

                if (res.IsSuccess)
                {
                    this.SaveStateValue(m_STATE_DuplicateRequestDataTable, dtData);
                    AddCurrentPage("DuplicateRequests.aspx");
                    res = SetViewPage(PagePath + "/DuplicateRequests.aspx", false);
                }
            }

            return res;
        }

        /// <summary>
        /// Yes shows the kept duplicates if there are any, otherwise continues with step 3. No
        /// tells the user the new request was not created. args must hold at least one element.
        /// </summary>
        public Result WhatToDoAfterDuplicateRequestCheckFailure(params object[] args)
        {
            Result res;

            if (args[0].ToString().Equals(CmdShowMessageBox.MessageBoxButton.Yes.ToString()))
            {
                IServiceRequestCollection oServiceRequestCol = GetStateValue(m_STATE_oServiceRequestCol) as IServiceRequestCollection;
                if (oServiceRequestCol != null && oServiceRequestCol.Count > 0)
                {
                    res = PrepareDuplicateRequestsPage(oServiceRequestCol);
                }
                else
                {
                    res = ProcessServiceRequestStep3();
                }
            }
            else
            {
                res = OpenMessageBox(ServerApplication.Strings.LoadLocalString("NewServiceRequestCreationFailed", this));
            }
            
            return res;
        }

        /// <summary>
        /// Resolves the request at once when its type has a standard resolution code; otherwise
        /// ResolutionPopup.aspx asks for a code. After resolving, additional info and scheduling
        /// are off, so step 5 passes through step 6 to the save in step 7.
        /// </summary>
        public Result AutoResolveRequest()
        {
            Result res = Result.Success;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                // A null code and a code that is blank after trimming both count as having no
                // standard resolution code.
                if ((oServiceRequest.RequestType.StandardResolutionCode) == null ||
                    oServiceRequest.RequestType.StandardResolutionCode.Code.Trim() == "")
                {
                    res = OpenModalWindow(PagePath + "/ResolutionPopup.aspx",
                        350, 236, "Resolution Code");
                }
                else
                {
                    oServiceRequest.ResolvedDateTime = ServerApplication.GetDateNow();
                    oServiceRequest.IsResolved = true;
                    oServiceRequest.Resolution.Code = oServiceRequest.RequestType.StandardResolutionCode.Code;
                    this.SaveStateValue(m_STATE_ProcessAdditionalInfo, false);
                    this.SaveStateValue(m_STATE_ProcessScheduler, false);

                    res += ProcessServiceRequestStep5();
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        public Result OnRequestTypeChange()
        {
            Result res = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res = OnSelectRequestType(oServiceRequest.RequestType.RequestType);
            }

            return res;
        }

        /// <summary>
        /// Attaches this call to the duplicate selected in the grid. That request is loaded over
        /// the registered one, its call count goes up by one, the call becomes neither initial nor
        /// primary, and NewRequest turns false so the save updates the request. Example: a request
        /// with 2 calls gets 3. Selected keys of 0 or less are ignored.
        /// </summary>
        public Result OnAddANewCall()
        {
            Result res = Result.Success;
            GridState gdState = GetControlValue(m_DuplicateRequestGird_ID) as GridState;
            if (gdState != null && gdState.SelectedKey != null)
            {
                int ServiceRequestNumber = Welririx.Core.Converter.CastToInt(gdState.SelectedKey);
                if (ServiceRequestNumber > 0)
                {
                    IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                    ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

                    if (oServiceRequest != null && oCustomerCall != null)
                    {
                        oServiceRequest.ServiceRequestNumber = ServiceRequestNumber;
                        res = oServiceRequest.LoadByKey();

                        if (res.IsSuccess && !res.IsNoDataFound)
                        {
                            // The count is converted back to short after adding one.
                            oServiceRequest.NumberOfCallsReceived = Welririx.Core.Converter.CastToShort((oServiceRequest.NumberOfCallsReceived + 1));
                            oCustomerCall.IsInitialCaller = false;
                            oCustomerCall.IsPrimaryCaller = false;

                            res = oServiceRequest.RequestType.LoadByKey();

                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                this.SaveStateValue(m_STATE_NewRequest, false);
                                OpenAdditionalInfo();
                            }
                        }
                    }
                    else
                        res = HandleSessionExpiration();
                }
            }
            else
            {
                res = OpenMessageBox("An existing request has to be selected in order to add a new call to it.");
            }

            return res;
        }

        /// <summary>
        /// Resumes ProcessServiceRequest with isFirstCall set to false when a search was pending.
        /// This keeps the flag and the remembered moniker from the round that failed.
        /// </summary>
        protected override Result CheckContinue()
        {
            Result res = Result.Success;
            int flag = (int)GetStateValue(m_STATE_ProcessFlag);
            if (flag != m_FLAG_Nil)
            {
                res = this.ProcessServiceRequest(false);
            }
            return res;
        }

        private Result ValidateAddress()
        {
            return ValidateChildControl("Welririx.Property.AddressFullApplet");
        }

        /// <summary>
        /// Validates the contact applet, passing this applet's name as the argument. If the contact
        /// applet is absent, the result is success.
        /// </summary>
        private Result ValidateContact()
        {
            Result res = Result.Success;

            VisualDelegate contactDelegate = FindChild("Welririx.Resources.ContactControlApplet");
            if (contactDelegate != null)
            {
                res = CallChildApplet(contactDelegate, "OnValidate", "TakeACallApplet");
            }

            return res;
        }

        #region Helpers
        
        /// <summary>
        /// Runs OnValidate on the child with the given moniker. If that child is absent, the result
        /// is success.
        /// </summary>
        private Result ValidateChildControl(string sChildMonitor)
        {
            Result res = Result.Success;
            VisualDelegate oChildDelegate = FindChild(sChildMonitor);
            if (oChildDelegate != null)
            {
                res = CallChildApplet(oChildDelegate, "OnValidate");
            }

            return res;
        }

        /// <summary>
        /// Returns the address applet's primary key, or 1 when the applet gives none.
        /// </summary>
        private Result GetAddressKey(out int nAddressKey)
        {
            
            Result res = Result.Success;

            nAddressKey = 1;

            object oPrimaryKey = GetChildDelegatePrimaryKey("Welririx.Property.AddressFullApplet");
            if (oPrimaryKey != null)
            {
                nAddressKey = Welririx.Core.Converter.CastToInt(oPrimaryKey);
            }

            return res;
        }


        /// <summary>
        /// Returns the contact key from the contact applet, loading the contact when the applet
        /// gives only an int key. A key of 0 becomes 1. Without a primary key the result is 1 and
        /// nothing is appended.
        /// </summary>
        private Result GetContactKey(out int nContactKey, bool appendComments)
        {
            Result res = Result.Success;
            nContactKey = 1;

            object oPrimaryKey = GetChildDelegatePrimaryKey("Welririx.Resources.ContactControlApplet");
            if (oPrimaryKey != null)
            {
                // The applet may hand back either a key or a contact object; a key is turned into
                // a loaded contact so both cases continue the same way.
                if (oPrimaryKey is Int32)
                {
                    IContact oContact = (IContact)NewComponent("Welririx.Resources.Contact");
                    oContact.ContactKey = (int)oPrimaryKey;
                    
                    oContact.Load();

                    oPrimaryKey = oContact;
                }

                IContact contactkey = (IContact)oPrimaryKey;
                nContactKey = contactkey.ContactKey;
                if (nContactKey == 0)
                    nContactKey = 1;

                // For keys 1 and -99, the contact's typed details are appended to the call
                // comments when appendComments is true.
                if (nContactKey == 1 || nContactKey == -99)
                {
                    if (appendComments)
                        res = AppendContactInfoToComments(contactkey);
                }
            }
            return res;
        }
        /// <summary>
        /// Builds an HTML block from the contact's name, address and phone details, HTML-encoding
        /// each value, and appends it to the call comments under a Contact Information heading. If
        /// no call is registered, the session is handled as expired.
        /// </summary>
        private Result AppendContactInfoToComments(IContact oContact)
        {
            Result res = Result.Success;

            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oCustomerCall != null)
            {
                string sLastName = HttpUtility.HtmlEncode(oContact.Identity.LastName);
                string sFirstName = HttpUtility.HtmlEncode(oContact.Identity.FirstName);
                string sMiddleName = HttpUtility.HtmlEncode(oContact.Identity.MiddleName);
                string sTitle = HttpUtility.HtmlEncode(oContact.Identity.Title);
                string sAddressLine1 = HttpUtility.HtmlEncode(oContact.AddressLine1);
                string sAddressLIne2 = HttpUtility.HtmlEncode(oContact.AddressLine2);
                string sCity = HttpUtility.HtmlEncode(oContact.City);
                string sStateCd = HttpUtility.HtmlEncode(oContact.State);
                string sPostalCode = HttpUtility.HtmlEncode(oContact.PostalCode);
                string sCountry = HttpUtility.HtmlEncode(oContact.Country);
                string sDayPhone = HttpUtility.HtmlEncode(oContact.DayPhone);
                string sEveningPhone = HttpUtility.HtmlEncode(oContact.EveningPhone);
                string sFax = HttpUtility.HtmlEncode(oContact.FaxNumber);
                string sPagerNumber = HttpUtility.HtmlEncode(oContact.PagerNumber);
                string sPagerPIN = HttpUtility.HtmlEncode(oContact.PagerPIN);
                string sMobileNumber = HttpUtility.HtmlEncode(oContact.MobileNumber);
                string sEMail = HttpUtility.HtmlEncode(oContact.EMailAddress);

                string sContactInfo = "";
                string sComments = (string)oCustomerCall.Comments;

                // Example: with only first name X, last name Y and day phone 1 set, the block is
                // "<P>X Y</P> Day Phone: 1<br>". With existing comments "Leak", the result is
                // "Leak<P></P><P>Contact Information:</P> " followed by that block.
                if (sTitle.Length > 0 || sFirstName.Length > 0 || sMiddleName.Length > 0 || sLastName.Length > 0)
                    sContactInfo = "<P>" + sContactInfo;

                if (sTitle.Length > 0)
                    sContactInfo += sTitle + " ";
                if (sFirstName.Length > 0)
                    sContactInfo += sFirstName;
                if (sMiddleName.Length > 0)
                    sContactInfo = sContactInfo + " " + sMiddleName;
                if (sLastName.Length > 0)
                    sContactInfo = sContactInfo + " " + sLastName;

                if (sTitle.Length > 0 || sFirstName.Length > 0 || sMiddleName.Length > 0 || sLastName.Length > 0)
                    sContactInfo += "</P> ";

                if (sAddressLine1.Length > 0 || sAddressLIne2.Length > 0 || sCity.Length > 0 || sStateCd.Length > 0 || sPostalCode.Length > 0 || sCountry.Length > 0)
                    sContactInfo += "<P>";

                if (sAddressLine1.Length > 0)
                    sContactInfo += sAddressLine1;
                if (sAddressLIne2.Length > 0)
                    sContactInfo = sContactInfo + " " + sAddressLIne2;
                if (sAddressLine1.Length > 0 || sAddressLIne2.Length > 0)
                    sContactInfo += "<br>";
                if (sCity.Length > 0)
                    sContactInfo += sCity;
                if (sStateCd.Length > 0)
                    sContactInfo = sContactInfo + " " + sStateCd;
                if (sPostalCode.Length > 0)
                    sContactInfo = sContactInfo + " " + sPostalCode;
                if (sCountry.Length > 0)
                    sContactInfo = sContactInfo + " " + sCountry;

                if (sAddressLine1.Length > 0 || sAddressLIne2.Length > 0 || sCity.Length > 0 || sStateCd.Length > 0 || sPostalCode.Length > 0 || sCountry.Length > 0)
                    sContactInfo += "</P> ";

                if (sDayPhone.Length > 0)
                    sContactInfo = sContactInfo + "Day Phone: " + sDayPhone + "<br>";
                if (sEveningPhone.Length > 0)
                    sContactInfo = sContactInfo + "Evening Phone: " + sEveningPhone + "<br>";
                if (sFax.Length > 0)
                    sContactInfo = sContactInfo + "Fax: " + sFax + "<br>";
                // The pager PIN is shown only after a pager number.
                if (sPagerNumber.Length > 0)
                {
                    sContactInfo = sContactInfo + "Pager: " + sPagerNumber;
                    if (sPagerPIN.Length > 0)
                        sContactInfo = sContactInfo + " - " + sPagerPIN;
                    sContactInfo += "<br>";
                }
                if (sMobileNumber.Length > 0)
                    sContactInfo = sContactInfo + "Mobile: " + sMobileNumber + "<br>";
                if (sEMail.Length > 0)
                    sContactInfo = sContactInfo + "Email Address: " + sEMail + "<br>";

                // Nothing is added when the comments already hold the heading, so repeated submits
                // add the block only once. An empty block is not added either.
                int index = sComments.IndexOf("Contact Information:");
                if (index == -1 && sContactInfo.Length > 0)
                {
                    if (sComments.Length > 0)
                        sComments += "<P></P>" + "<P>Contact Information:</P> " + sContactInfo;
                    else
                        sComments = "<P>Contact Information:</P> " + sContactInfo;

                    oCustomerCall.Comments = (string)sComments;
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Fills the summary template for PostSubmitSR.aspx from the registered request and call.
        /// The address and the contact stay blank when their keys are 1 or less. If either
        /// component is not registered, the session is handled as expired.
        /// </summary>
        private Result GetSummaryString(out string sTemp)
        {
            Result res = Result.Success;
            sTemp = "";
            string sSummary = "<B>Request Type: </B> {0}<BR><B>Request Date: </B> {1}<BR><B>Address: </B> {2}<BR><B>Contact: </B> {3}<BR><B>Customer Comments: </B> {4}<BR>";
            string sReqType = "";
            string sReqDate = "";
            string sAddress = "";
            string sContact = "";
            string sComment = "";

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            ICustomerCall oCustomerCall = (ICustomerCall)CompList.GetByID(m_CustomerCall);

            if (oServiceRequest != null && oCustomerCall != null)
            {
                res = ((IServiceRequest)oServiceRequest).RequestType.Load();
                if (res.IsSuccess)
                {
                    sReqType = ((IServiceRequest)oServiceRequest).RequestType.RequestType + " - " + oServiceRequest.RequestType.RequestDescription;
                    sReqDate = ((IServiceRequest)oServiceRequest).InitiatedDateTime.ToString();
                    sComment = oCustomerCall.Comments;

                    if ((oServiceRequest.Address).AddressKey > 1)
                    {
                        res = ((IServiceRequest)oServiceRequest).Address.AsString(out sAddress);
                    }

                    if (res.IsSuccess)
                    {
                        if ((oCustomerCall.Contact.ContactKey) > 1)
                        {
                            res = GetContactString(oCustomerCall.Contact, out sContact);
                        }

                        if (res.IsSuccess)
                        {
                            // Every value is HTML-encoded except the comments, which go in as they
                            // are, so markup such as the contact block keeps its form.
                            sTemp = string.Format(sSummary, HttpUtility.HtmlEncode(sReqType), HttpUtility.HtmlEncode(sReqDate),
                                HttpUtility.HtmlEncode(sAddress), HttpUtility.HtmlEncode(sContact), sComment);
                        }
                    }
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Joins the title, names and postal address with spaces, skipping empty parts. Values are
        /// not encoded here; GetSummaryString encodes the result.
        /// </summary>
        private Result GetContactString(IContact oContact, out string sContact)
        {
            Result res = Result.Success;
            sContact = "";

            string sLastName = oContact.Identity.LastName;
            string sFirstName = oContact.Identity.FirstName;
            string sMiddleName = oContact.Identity.MiddleName;
            string sTitle = oContact.Identity.Title;
            string sAddressLine1 = oContact.AddressLine1;
            string sAddressLIne2 = oContact.AddressLine2;
            string sCity = oContact.City;
            string sStateCd = oContact.State;
            string sPostalCode = oContact.PostalCode;

            if (sTitle.Length > 0)
                sContact = sTitle + " ";
            if (sFirstName.Length > 0)
                sContact = sContact + sFirstName;
            if (sMiddleName.Length > 0)
                sContact = sContact + " " + sMiddleName;
            if (sLastName.Length > 0)
                sContact = sContact + " " + sLastName;
            // Five spaces separate the name part from the first address line.
            if (sAddressLine1.Length > 0)
                sContact = sContact + "     " + sAddressLine1;
            if (sAddressLIne2.Length > 0)
                sContact = sContact + " " + sAddressLIne2;
            if (sCity.Length > 0)
                sContact = sContact + " " + sCity;
            if (sStateCd.Length > 0)
                sContact = sContact + " " + sStateCd;
            if (sPostalCode.Length > 0)
                sContact = sContact + " " + sPostalCode;
            return res;
        }

        /// <summary>
        /// Builds a table with six columns (number, type with description, initiated date,
        /// priority, responsibility and address text) and one row per request.
        /// </summary>
        private Result ConvertToDataTable(IServiceRequestCollection oServiceRequestCol, out DataTable dtData)
        {
            Result res = Result.Success;
            dtData = null;

            dtData = new DataTable();
            DataColumn Column1 = new DataColumn();
            Column1.DataType = System.Type.GetType("System.Int32");
            Column1.ColumnName = "ServReqNo";
            Column1.Caption = "ServReqNo";
            dtData.Columns.Add(Column1);

            DataColumn Column2 = new DataColumn();
            Column2.DataType = System.Type.GetType("System.String");
            Column2.ColumnName = "RequestType";
            Column2.Caption = "RequestType";
            dtData.Columns.Add(Column2);

            DataColumn Column3 = new DataColumn();
            Column3.DataType = System.Type.GetType("System.DateTime");
            Column3.ColumnName = "RequestDate";
            Column3.Caption = "RequestDate";
            dtData.Columns.Add(Column3);

            DataColumn Column4 = new DataColumn();
            Column4.DataType = System.Type.GetType("System.String");
            Column4.ColumnName = "Priority";
            Column4.Caption = "Priority";
            dtData.Columns.Add(Column4);

            DataColumn Column5 = new DataColumn();
            Column5.DataType = System.Type.GetType("System.String");
            Column5.ColumnName = "Resp";
            Column5.Caption = "Resp";
            dtData.Columns.Add(Column5);

            DataColumn Column6 = new DataColumn();
            Column6.DataType = System.Type.GetType("System.String");
            Column6.ColumnName = "Address";
            Column6.Caption = "Address";
            dtData.Columns.Add(Column6);

            // The address text comes from AsString, and the result of that call is not checked.
            foreach (IServiceRequest oSR in oServiceRequestCol)
            {
                DataRow newRow = dtData.NewRow();
                newRow["ServReqNo"] = oSR.ServiceRequestNumber;
                newRow["RequestType"] = oSR.RequestType.RequestType + " - " + oSR.RequestType.RequestDescription;
                newRow["RequestDate"] = oSR.InitiatedDateTime;
                newRow["Priority"] = oSR.Priority.Code;
                newRow["Resp"] = oSR.Responsibility.Code;
                IAddress oAddress = oSR.Address;
                string sTemp = "";
                oAddress.AsString(out sTemp);
                newRow["Address"] = sTemp;

                dtData.Rows.Add(newRow);
            }

            return res;
        }

        /// <summary>
        /// Picks the request address in this order: the address applet's key, the asset's address,
        /// the parcel's links, the property's links. Example: with no picked address, no asset
        /// address, and a parcel with two links, bSelectParcelAddress is set and the address stays
        /// as it was.
        /// </summary>
        private Result AssignAddressKey(int nAddressKey, out bool bSelectParcelAddress, out bool bSelectPropertyAddress)
        {
            Result res = Result.Success;
            bSelectParcelAddress = false;
            bSelectPropertyAddress = false;

            IServiceRequest oServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (oServiceRequest != null)
            {
                res = oServiceRequest.Asset.Load();
                if (res.IsSuccess)
                {
                    res = oServiceRequest.Parcel.Load();
                }

                if (res.IsSuccess)
                {
                    // Keys of 1 or less count as not set throughout this method.
                    int nAddrKeyFromAsset = (oServiceRequest.Asset).Address.AddressKey;
                    int nAddrKeyFromParcel = 1;
                    int nParcelKey = oServiceRequest.Parcel.ParcelKey;
                    int propertyKey = oServiceRequest.PropertyKey.PropertyKey;

                    // (1')
                    if (nAddressKey > 1)
                    {
                        oServiceRequest.Address.AddressKey = nAddressKey;
                    }
                    else if (nAddrKeyFromAsset > 1)
                    {
                        oServiceRequest.Address.AddressKey = nAddrKeyFromAsset;
                    }
                    else
                    {
                        // (2)
                        if (nParcelKey > 1)
                        {
                            // (a)
                            if ((oServiceRequest.Parcel).AddressParcelLinks.Count > 1)
                            {
                                // A parcel or property with more than one link sets the matching
                                // picker flag instead of choosing an address.
                                bSelectParcelAddress = true;
                            }
                            else if ((oServiceRequest.Parcel).AddressParcelLinks.Count == 1
                                && ((IAddressParcelLink)(oServiceRequest.Parcel).AddressParcelLinks[0]).Address.IsEffective)
                            {
                                // (b)
                                foreach (IAddressParcelLink link in (oServiceRequest.Parcel).AddressParcelLinks)
                                {
                                    nAddrKeyFromParcel = link.Address.AddressKey;  // The Count should be just one
                                }
                                oServiceRequest.Address.AddressKey = nAddrKeyFromParcel;
                            }
                        }
                        else if (propertyKey > 1)
                        {
                            // (c)
                            IPropertyInformation propertyInformation = (IPropertyInformation)NewComponent("Welririx.Property.PropertyInformation");
                            propertyInformation.PropertyKey = propertyKey;
                            res = propertyInformation.LoadByKey();
                            // A property with exactly one link is used only when its address is
                            // effective; with no links nothing changes.
                            if (res.IsSuccess && (propertyInformation.PropertyAddressLinks).Count != 0)
                            {
                                if ((propertyInformation.PropertyAddressLinks).Count == 1)
                                {
                                    IPropertyAddressLink addressLink =
                                        (IPropertyAddressLink)(propertyInformation.PropertyAddressLinks)[0];
                                    if (addressLink.AddressKey.IsEffective && addressLink != null)
                                    {
                                        oServiceRequest.Address.AddressKey = addressLink.AddressKey.AddressKey;
                                    }
                                }
                                else if ((propertyInformation.PropertyAddressLinks).Count > 1)
                                {
                                    bSelectPropertyAddress = true;
                                }
                            }
                        }
                    }
                }
            }
            else
                res = HandleSessionExpiration();
            return res;
        }

        /// <summary>
        /// Swaps in the asset control and brings it in line with the request type. Without a type,
        /// the asset type resets to 1, assets stop being required and the description is cleared.
        /// With a type, the asset requirement follows the type, and the type code and description
        /// are pushed to their controls.
        /// </summary>
        private Result SetAssetInformation(bool bSRTypeNotExists, IServiceRequest oServiceRequest)
        {
            Result res;

            res = this.SwapView(UCC_AssetControl, PagePath + "/SRAssetControl.ascx");

            if (res.IsSuccess)
            {
                int nAssetKeyFromAssetControl = 1;
                // The dropdown value is read as an int, or stays 1 when the control has no value.
                string strDropDownAssetType = (String)GetControlValueContaining(DDL_ACAssetParam);
                if (strDropDownAssetType != null)
                {
                    nAssetKeyFromAssetControl = Welririx.Core.Converter.CastToInt(strDropDownAssetType);
                }

                string strACAssetSearchitem = (String)GetControlValueContaining(EB_ACAssetParam_SearchEdit_ebID);


                Welririx.UI.Web.Controls.AssetControl ProbLoc = FindControl(GetDecoratedName(AC_AssetControl)) as Welririx.UI.Web.Controls.AssetControl;

                if (bSRTypeNotExists)
                {
                    if (ProbLoc != null)
                    {
                        ProbLoc.AssetTypeValue = 1;
                        ProbLoc.AssetRequired = false;
                    }
                    if (GetDecoratedName(LBL_RequestDescription) != null)
                    {
                        res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(LBL_RequestDescription), string.Empty));
                    }
                }
                else
                {
                    if (ProbLoc != null)
                    {
                        ProbLoc.AssetRequired = oServiceRequest.RequestType.IsAssetRequired;
                        // A configured asset type above 1 that differs from the dropdown value is
                        // forced onto the control, and the same number is written to the request's
                        // asset key. Otherwise the dropdown and search box are sent their posted
                        // values again.
                        if (oServiceRequest.RequestType.ServiceRequestAssetType > 1 && oServiceRequest.RequestType.ServiceRequestAssetType != nAssetKeyFromAssetControl)
                        {
                            ProbLoc.AssetTypeValue = oServiceRequest.RequestType.ServiceRequestAssetType;
                            ProbLoc.AssetTypeList = "" + oServiceRequest.RequestType.ServiceRequestAssetType;
                            ProbLoc.AssetListID = "DirectlySpecified";

                            oServiceRequest.Asset.AssetKey = oServiceRequest.RequestType.ServiceRequestAssetType;
                        }
                        else
                        {
                            oServiceRequest.Asset.AssetKey = nAssetKeyFromAssetControl;
                            res += Page.AddCommand(new CmdSetControlValue(DDL_ACAssetParam, nAssetKeyFromAssetControl.ToString()));
                            if (strACAssetSearchitem != null)
                            {
                                res += Page.AddCommand(new CmdSetControlValue(EB_ACAssetParam_SearchEdit_ebID, strACAssetSearchitem));
                            }
                        }
                        res += oServiceRequest.Asset.LoadByKey();
                    }

                    if (GetDecoratedName(EB_RequestType) != null)
                    {
                        res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(EB_RequestType), oServiceRequest.RequestType.RequestType));
                    }

                    if (GetDecoratedName(LBL_RequestDescription) != null)
                    {
                        res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(LBL_RequestDescription), oServiceRequest.RequestType.RequestDescription));
                    }
                }
            }
            return res;
        }

        /// <summary>
        /// Publishes the key chosen in the address popup to the session.
        /// </summary>
        public Result OnAddressPopupClosed(int key)
        {
            VContext.Session[SessionAddressKey] = key;
            return Result.Success;
        }
        #endregion
        #endregion
    }
}
