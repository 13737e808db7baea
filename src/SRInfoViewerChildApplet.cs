/*
 * Runs the service request info viewer applet: it registers the service request and its related
 * components, loads them along with the viewer page's tabs, and handles the account popup, intake
 * instructions and previous-record actions. SetDefaultValues fills CompList and resets state.
 * LoadPrimaryComponent then loads the service request and, in a fixed order that stops at the
 * first failure, its calls, inspections, usage, logs and licensed linked collections. InitView
 * loads a request by number, stores it in applet state and session, opens SRInfoViewer.aspx and
 * records that page as CurrentPage, which InitialLoad requires before it sets up buttons, the
 * action menu and tab content. Applet state and two session keys are shared across these methods,
 * and CleanUpStateSettings removes them.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.CRM;
using Welririx.Location;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Security;
using Welririx.Security.Authentication;
using Welririx.Security.Authorization;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxControlToolkit;
using Welririx.UI.AJAX;
using Welririx.UI.Web.AJAX;
using Welririx.Workflow;

namespace Welririx.CRM
{
    public partial class SRInfoViewerChildApplet : Welririx.UI.Web.InfoViewerApplet
    {
        #region Component Types

        /// <summary>
        /// IDs under which SetDefaultValues registers components in CompList; other methods fetch
        /// components back with CompList.GetByID using the same strings. m_ServiceRequest is the
        /// primary component: LoadPrimaryComponent returns error 1000 when it is absent.
        /// </summary>
        private const string m_ServiceRequest				= "ServiceRequest";
        private const string m_ServiceRequestType			= "ServiceRequestType";
        private const string m_ServiceRequestInspection		= "ServiceRequestInspection";
        private const string m_CustomerCall					= "CustomerCall";
        private const string m_CustomerCallCollection		= "CustomerCallCollection";
        private const string m_OtherCalls_Grid_ID           = "gdOtherCalls";
        /// <summary>
        /// Edit box whose value OnAccountNumberPopup reads; the ID is passed through
        /// GetDecoratedName before GetControlValue.
        /// </summary>
        private const string CONTROL_EDITBOX_ACCOUNT_NUMBER = "ebAccountNumber";

        /// <summary>
        /// Applet state keys. SetDefaultValues resets both entries and CleanUpStateSettings clears
        /// them.
        /// </summary>
        private const string m_STATE_ProcessFlag = "ProcessFlag";
        private const string m_STATE_SearchWelririxComponentForVisualDelegate = "WelririxComponnentSearchForVisualDelegate";
        /// <summary>
        /// Possible values of the ProcessFlag state entry. SetDefaultValues stores m_FLAG_Nil (0).
        /// </summary>
        private const int    m_FLAG_Nil = 0;
        private const int    m_FLAG_SearchAddress = 1;
        private const int    m_FLAG_SearchContact = 2;
        private const int    m_FLAG_SearchWelririxComponent = 3;

        /// <summary>
        /// Control ID of the action button whose context menu InitialLoad fills.
        /// </summary>
        private const string m_ActionButtonID = "btnAction";
        /// <summary>
        /// Menu command IDs that InitialLoad matches against MenuCommand.CommandId. The same
        /// strings serve as resource keys for LoadLocalString on CRMApplet, so a renamed ID needs a
        /// matching resource entry.
        /// </summary>
        private const string m_ActionCmdAddNewWO = "ActionCmdAddNewWO";
        private const string m_ActionCmdAddNewCase = "ActionCmdAddNewCase";
        private const string m_ActionCmdAddNewAssetInsp = "ActionCmdAddNewAssetInsp";
        private const string m_ActionCmdAddNewIncident = "ActionCmdAddNewIncident";
        private const string m_ActionCmdAddNewOneOffCharge = "ActionCmdAddNewOneOffCharge";
        private const string m_ActionCmdDuplicateServiceRequest = "ActionCmdDuplicateServiceRequest";

        /// <summary>
        /// Server rule names that InitialLoad assigns to action menu commands whose ServerRule is
        /// empty, one per add command.
        /// </summary>
        private const string m_ServerRuleAddNewWO = "OnAddWorkOrder";
        private const string m_ServerRuleAddNewCase = "OnAddCase";
        private const string m_ServerRuleAddNewAssetInsp = "OnAddAssetInsp";
        private const string m_ServerRuleAddNewIncident = "OnAddIncident";
        private const string m_ServerRuleAddNewOneOffCharge = "OnAddOneOffCharge";

        /// <summary>
        /// Session keys holding the current request's address key and account number.
        /// SetDefaultValues, InitView and InfoPreviousButtonClicked write them, and
        /// CleanUpStateSettings removes them.
        /// </summary>
        private const string SessionAddressKey = "AddressKey";
        private const string SessionAccountNumber = "AccountNumber";
        private const string AC_AssetControl = "ACAssetParam";
        private const string UCC_AssetControl = "uccAssetControl";
        private const string EB_RequestType = "ebRequestType";
        private const string EB_RequestDescription = "ebRequestTypeDescription";

        /// <summary>
        /// CompList IDs of the inspection cost collections registered in SetDefaultValues; the grid
        /// IDs that follow are the controls for the same resources.
        /// </summary>
        private const string m_Contractor                                   = "ContractorInspectionCost";
        private const string m_FleetEquipment                               = "FleetEquipmentInspectionCost";
        private const string m_PlantEquipment                               = "PlantEquipmentInspectionCost";
        private const string m_ExtraItem                                    = "ExtraItemInspectionCost";
        private const string m_Labor                                        = "LaborInspectionCost";
        private const string m_Tool                                         = "ToolInspectionCost";
        private const string m_Vehicle                                      = "VehicleInspectionCost";
        private const string m_Contractor_Grid_ID                           = "gdContractorUsage";
        private const string m_FleetEquipment_Grid_ID                       = "gdFleetEquipmentUsage";
        private const string m_PlantEquipment_Grid_ID                       = "gdPlantEquipmentUsage";
        private const string m_ExtraItem_Grid_ID                            = "gdExtraItemUsage";
        private const string m_Labor_Grid_ID                                = "gdLaborUsage";
        private const string m_Tool_Grid_ID                                 = "gdToolUsage";
        private const string m_Vehicle_Grid_ID                              = "gdVehicleUsage";
        /// <summary>
        /// The collection ID is "ServiceRequestLogs". The single log component is registered under
        /// the literal "ServiceRequestLog", so lookups must use the exact spelling.
        /// </summary>
        private const string m_ServiceRequestLog                            = "ServiceRequestLogs";
        private const string m_InspectionLog_Grid_ID                        = "gdInspectionLog";
        private const string m_LinkedRequest_Grid_ID                        = "gdLinkedRequests";

        protected const string m_ApplicationServiceRequestCollection = "ApplicationServiceRequest";
        protected const string m_CaseCollection = "Case";
        private const string m_Case_Grid_ID = "gdCases";

        private const string m_WorkOrdersGrid = "gdWorkOrders";
        private const string m_WorkOrderCollection = "WorkOrder";
        /// <summary>
        /// License name checked with HasPurchasedServerLicense. The integer pair after it is passed
        /// as the add and delete arguments of SetGridAccess for the work order grid.
        /// </summary>
        private const string m_licWorkMgmt = "Work Management";
        private const int m_AddNewWO = 36318;
        private const int m_DeleteWO = 36319;

        private const string m_licCDRCodeEnforcement = "CDR Code Enforcement";
        private const int m_AddNewCase = 36312;
        private const int m_DeleteCase = 36313;

        private const string m_licAssetInsp = "Asset Management";
        private const int m_AddNewAssetInsp = 36309;
        private const int m_DeleteAssetInsp = 36310;
        protected const string m_AssetInspectionCollection = "AssetInspection";
        protected const string m_AssetInspectionServiceRequestCollection = "AssetInspectionServiceRequest";
        private const string m_AssetInspGrid = "gdAssetInsp";

        /// <summary>
        /// LoadPrimaryComponent passes -1 rather than m_AddNewOneOffCharge as the add argument for
        /// the one-off charge grid.
        /// </summary>
        private const string m_licOneOffCharge = "Billing";
        private const int m_AddNewOneOffCharge = 36303;
        private const int m_DeleteOneOffCharge = 36304;
        protected const string m_OneOffChargeCollection = "OneoffChargeCollection";
        protected const string m_OOCServiceRequestCollection = "OOCServiceRequest";
        private const string m_OneOffChargeGrid = "gdOneOffCharges";

        /// <summary>
        /// The license name and the CompList ID below both hold "Incident" but are used in
        /// different roles: one is given to HasPurchasedServerLicense, the other to CompList.Add.
        /// </summary>
        private const string m_licIncident = "Incident";
        private const string m_IncidentCollection = "Incident";
        private const string m_IncidentServiceRequestCollection = "IncidentServiceRequest";
        private const string m_IncidentGrid = "gdLinkedIncidents";
        private const int m_AddNewIncident = 36315;
        private const int m_DeleteIncident = 36316;

        /// <summary>
        /// CompList IDs for the four resource schedule collections, which are registered without
        /// regard to license.
        /// </summary>
        private const string m_EmpSchedule = "EmployeeSchedules";
        private const string m_FeqSchedule = "FleetEqSchedules";
        private const string m_PeqSchedule = "PlantEqSchedules";
        private const string m_VehSchedule = "VehicleSchedules";

        private const int _duplicateServiceRequest = 1143;

        /// <summary>
        /// Whether the viewer is in edit mode, kept in applet state under "EditMode" so it survives
        /// postbacks. SetDefaultValues sets it to false and CleanUpStateSettings clears the entry.
        /// </summary>
        private bool EditMode
        {
            get { return GetStateValue<bool>("EditMode"); }
            set { SaveStateValue("EditMode", value); }
        }
        #endregion

        #region SetDefaultValues

        /// <summary>
        /// SetDefaultValues
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            Result l_Result = Result.Success;

            // The base defaults run first. Their failure skips the clear and all registrations
            // below, but the state reset and session update after the registration block still
            // run.
            l_Result = base.SetDefaultValues();

            if (l_Result.IsSuccess)
            {
                // Clearing first means that after this call CompList holds only the components
                // registered here.
                l_Result = CompList.Clear();
            }

            if (l_Result.IsSuccess)
            {
                // The service request and its inspection, call and cost collections are registered
                // for every user. Each is created with CurrentUser, so it is bound to the
                // signed-in user.
                CompList.Add(NewComponent("Welririx.CRM.ServiceRequest", CurrentUser), m_ServiceRequest);

                CompList.Add(NewComponent("Welririx.CRM.ServiceRequestInspectionCollection", CurrentUser), m_ServiceRequestInspection);

                CompList.Add(NewComponent("Welririx.CRM.CustomerCall", CurrentUser), m_CustomerCall);
                CompList.Add(NewComponent("Welririx.CRM.CustomerCallCollection", CurrentUser), m_CustomerCallCollection);

                CompList.Add(NewComponent("Welririx.CRM.ContractorInspectionCostCollection", CurrentUser), m_Contractor);
                CompList.Add(NewComponent("Welririx.CRM.FleetEquipmentInspectionCostCollection", CurrentUser), m_FleetEquipment);
                CompList.Add(NewComponent("Welririx.CRM.PlantEquipmentInspectionCostCollection", CurrentUser), m_PlantEquipment);
                CompList.Add(NewComponent("Welririx.CRM.ExtraItemInspectionCostCollection", CurrentUser), m_ExtraItem);
                CompList.Add(NewComponent("Welririx.CRM.LaborInspectionCostCollection", CurrentUser), m_Labor);
                CompList.Add(NewComponent("Welririx.CRM.ToolInspectionCostCollection", CurrentUser), m_Tool);
                CompList.Add(NewComponent("Welririx.CRM.VehicleInspectionCostCollection", CurrentUser), m_Vehicle);

                CompList.Add(NewComponent("Welririx.CRM.ServiceRequestLog", CurrentUser), "ServiceRequestLog");
                CompList.Add(NewComponent("Welririx.CRM.ServiceRequestLogCollection", CurrentUser), m_ServiceRequestLog);

                //CDR
                if (CurrentUser.HasPurchasedServerLicense("CDR"))
                {
                    CompList.Add(NewComponent("Welririx.CDR.ApplicationServiceRequestCollection", CurrentUser), m_ApplicationServiceRequestCollection);
                }
                if (CurrentUser.HasPurchasedServerLicense(m_licCDRCodeEnforcement))
                {
                    CompList.Add(NewComponent("Welririx.CDR.CodeEnforcement.CaseCollection", CurrentUser), m_CaseCollection);
                }

                //WorkOrder
                CompList.Add(NewComponent("Welririx.WorkManagement.WorkOrderCollection", CurrentUser), m_WorkOrderCollection);

                //Asset Insp
                if (CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
                {
                    CompList.Add(NewComponent("Welririx.AssetManagement.AssetInspectionServiceRequestCollection", CurrentUser), m_AssetInspectionServiceRequestCollection);
                    CompList.Add(NewComponent("Welririx.AssetManagement.AssetInspectionCollection", CurrentUser), m_AssetInspectionCollection);
                }

                //One Off Charge
                if (CurrentUser.HasPurchasedServerLicense(m_licOneOffCharge))
                {
                    CompList.Add(NewComponent("Welririx.Billing.OOCServiceRequestCollection", CurrentUser), m_OOCServiceRequestCollection);
                    CompList.Add(NewComponent("Welririx.Billing.OneoffChargeCollection", CurrentUser), m_OneOffChargeCollection);
                }

                //Incident
                if (CurrentUser.HasPurchasedServerLicense(m_licIncident))
                {
                    CompList.Add(NewComponent("Welririx.CRM.IncidentServiceRequestCollection", CurrentUser), m_IncidentServiceRequestCollection);
                    CompList.Add(NewComponent("Welririx.Incident.IncidentCollection", CurrentUser), m_IncidentCollection);
                }

                // Resource Schedule components
                Welririx.ResourcesManager.Scheduling.IEmployeeScheduleCollection EmpSchedule = (Welririx.ResourcesManager.Scheduling.IEmployeeScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection");
                CompList.Add(EmpSchedule, m_EmpSchedule);

                Welririx.ResourcesManager.Scheduling.IFleetEquipmentScheduleCollection FeqSchedule = (Welririx.ResourcesManager.Scheduling.IFleetEquipmentScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.FleetEquipmentScheduleCollection");
                CompList.Add(FeqSchedule, m_FeqSchedule);

                Welririx.ResourcesManager.Scheduling.IPlantEquipmentScheduleCollection PeqSchedule = (Welririx.ResourcesManager.Scheduling.IPlantEquipmentScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.PlantEquipmentScheduleCollection");
                CompList.Add(PeqSchedule, m_PeqSchedule);

                Welririx.ResourcesManager.Scheduling.IVehicleScheduleCollection VehSchedule = (Welririx.ResourcesManager.Scheduling.IVehicleScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.VehicleScheduleCollection");
                CompList.Add(VehSchedule, m_VehSchedule);
            }

            // Resets the process flag and the moniker searched for during validation, so a new
            // load starts with no pending search.
            this.SaveStateValue(m_STATE_ProcessFlag, m_FLAG_Nil);
            this.SaveStateValue(m_STATE_SearchWelririxComponentForVisualDelegate, "");

            // At this point the request is the freshly created component, so the session receives
            // whatever address key and account number it carries.
            IServiceRequest l_SR = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (l_SR != null)
            {
                VContext.Session[SessionAddressKey] = l_SR.Address.AddressKey;
                // Without WACrmAccountInquire access an empty string is stored, so an account
                // number saved for an earlier request does not remain visible.
                if (CurrentUser.HasAccess(WACrmAccountInquire))
                {
                    VContext.Session[SessionAccountNumber] = l_SR.Account.Number;
                }
                else
                {
                    VContext.Session[SessionAccountNumber] = "";
                }
            }

            EditMode = false;

            return l_Result;
        }

        /// <summary>
        /// Cleaning up all state items.  This methods overrides a predefined method and is called
        /// in the OnUnload.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            // After the base cleanup, each state entry this applet sets is removed. This includes
            // the entries keyed by grid IDs and the page and submittal entries that InitView and
            // InitialLoad depend on.
            base.CleanUpStateSettings();
            this.ClearStateValue("ServiceRequestNumber");
            this.ClearStateValue(m_STATE_ProcessFlag);
            this.ClearStateValue(m_STATE_SearchWelririxComponentForVisualDelegate);
            this.ClearStateValue("RequestTypeChanged");
            this.ClearStateValue("CurrentPage");
            this.ClearStateValue("CurrentPageExtension");
            this.ClearStateValue("CurrentPageExtensionCollection");
            this.ClearStateValue("SubmittalUcc");
            this.ClearStateValue("SubmittalQuestionnaireTab");
            this.ClearStateValue("RefreshInfoviewer");
            this.ClearStateValue(m_WorkOrdersGrid);
            this.ClearStateValue(m_Case_Grid_ID);
            this.ClearStateValue(m_AssetInspGrid);
            this.ClearStateValue(m_OneOffChargeGrid);
            this.ClearStateValue("EditMode");

            // The session keys are removed as well, so later pages do not read the last viewed
            // request's address or account.
            VContext.Session.Remove(SessionAddressKey);
            VContext.Session.Remove(SessionAccountNumber);
        }

        /// <summary>
        /// LoadPrimaryComponent
        /// </summary>
        /// <returns></returns>
        protected override Result LoadPrimaryComponent()
        {
            Result l_Result = Result.Success;

            // All loads below depend on this component. Without it nothing is loaded and error
            // 1000 is returned.
            IServiceRequest l_componentServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

            if (l_componentServiceRequest != null)
            {
                // The request number is saved in state before the loads start.
                this.SaveStateValue("ServiceRequestNumber", l_componentServiceRequest.ServiceRequestNumber);

                // Each step runs only if every earlier step succeeded, so the first failure skips
                // the rest and its Result is returned.
                l_Result = LoadServiceRequest();

                if (l_Result.IsSuccess)
                {
                    l_Result = LoadCustomerCall();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadServiceRequestInspectionCollection();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadIncidentServiceRequestCollection();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadInformationTabDetail();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadPrimaryCallTabDetail();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadInspectionTabDetail();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = LoadResourceUsage();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = LoadInspectionLogGrid();
                }

                if (l_Result.IsSuccess)
                {
                    l_Result = LoadLinkedServiceRequestsToGrid();
                }
                
                if (l_Result.IsSuccess)
                {
                    l_Result = ReloadUsageReadingsTabDetail();
                }

                // The linked-collection sections first assign the reload Result and then add the
                // SetGridAccess Result with +=. A failure in either stops every later section. The
                // CDR section needs both the "CDR" and the code enforcement licenses.
                if (l_Result.IsSuccess && CurrentUser.HasPurchasedServerLicense("CDR") && CurrentUser.HasPurchasedServerLicense(m_licCDRCodeEnforcement))
                {
                    l_Result = ReloadApplicationServiceRequestCollection();

                    // The request type's AllowCase flag is passed to SetGridAccess for the case
                    // grid, together with the add and delete constants.
                    l_Result += SetGridAccess(m_Case_Grid_ID, l_componentServiceRequest.RequestType.AllowCase, m_AddNewCase, m_DeleteCase);
                }

                if (l_Result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licWorkMgmt))
                {
                    l_Result = LoadWorkOrderCollection();

                    l_Result += SetGridAccess(m_WorkOrdersGrid, l_componentServiceRequest.RequestType.AllowWorkOrder, m_AddNewWO, m_DeleteWO);
                }

                if (l_Result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
                {
                    l_Result = ReloadAssetInspServiceRequestCollection();

                    l_Result += SetGridAccess(m_AssetInspGrid, l_componentServiceRequest.RequestType.AllowAssetInsp, m_AddNewAssetInsp, m_DeleteAssetInsp);
                }

                if (l_Result.IsSuccess && CurrentUser.HasPurchasedServerLicense(m_licOneOffCharge))
                {
                    l_Result = ReloadOOCServiceRequestCollection();

                    // The one-off charge grid receives -1 as its add argument, while the delete
                    // argument is m_DeleteOneOffCharge.
                    l_Result += SetGridAccess(m_OneOffChargeGrid, l_componentServiceRequest.RequestType.AllowOOC, -1, m_DeleteOneOffCharge);
                }

                if (l_Result.IsSuccess)
                {
                    // Action button items are set only when every earlier load succeeded.
                    l_Result = SetAccessActionButtonItems();
                }
            }
            else
            {
                // Reached only when CompList has no component under m_ServiceRequest.
                l_Result = new Result(this, 1000, ResultSeverity.Error, "Could not find service request object in the component list");
            }

            return l_Result;
        }

        #endregion SetDefaultValues

        #region State Values
        /// <summary>
        /// Validates if all child applets that have a validate event will allow the save or
        /// submit to be processed.  If an validate event/rule resutns anything other than
        /// GlobalCoreID.SUCCESS the save process will be aborted.
        /// </summary>
        /// <returns>Result</returns>
        private Result ValidateChildApplets(ref string appletMonikerForWelririxCompSearch, out bool allSelected, params string[] excludedMonikers)
        {
            // Asks each child applet to validate itself. On success, the applet's PrimaryKey is
            // copied into the property named by its Bind path. appletMonikerForWelririxCompSearch
            // names the applet whose selection is required; it must not be null because Equals is
            // called on it. It is set to the first failing applet's moniker, or emptied when every
            // applet passes.
            Result l_Result = Result.Success;
            allSelected = true;

            // The excluded monikers are placed in a Hashtable for key lookups. Hashtable.Add
            // throws on a duplicate key, so the same moniker must not be passed twice.
            System.Collections.Hashtable excludedMonikerList = new System.Collections.Hashtable();
            foreach (string moniker in excludedMonikers)
            {
                excludedMonikerList.Add(moniker, null);	
            }

            // InChildEnum is true while ChildDelegates is enumerated. Because break only leaves
            // the loop, it is reset afterwards on every path that does not throw.
            InChildEnum = true;
            foreach (VisualDelegate vd in ChildDelegates)
            {
                // EnhancedVisualDelegate instances and excluded monikers are skipped, so they
                // never validate and never write a bound property.
                if (!(vd is EnhancedVisualDelegate) && !excludedMonikerList.ContainsKey(vd.Moniker))
                {
                    l_Result = VisualApplet.CallEventProc(vd.AppletID, vd.Moniker, "OnValidate", VContext.Data, null, VContext.Page, null);
                    // A warning counts as a failure here. The moniker of that applet is returned,
                    // allSelected becomes false and no further applets are checked.
                    if ((l_Result.HasFailed) || (l_Result.Severity == ResultSeverity.Warning))
                    {
                        appletMonikerForWelririxCompSearch = vd.Moniker;
                        allSelected = false;
                        break;
                    }
                    else
                    {
                        // Only an integer PrimaryKey is used; any other type or null skips the
                        // binding.
                        object pk = GetDelegateProperty(vd, "PrimaryKey");
                        if ((pk != null) && (pk is int))
                        {
                            int iPk = (int)pk;
                            if (vd.Bind != null && vd.Bind.Length > 0)
                            {
                                // Example: with the search moniker set to "A", applet A reporting
                                // key 1 stops the loop with allSelected false, while key 7 is
                                // written to A's Bind property and the loop goes on.
                                if (appletMonikerForWelririxCompSearch.Equals(vd.Moniker) && iPk <= 1)
                                {
                                    allSelected = false;
                                    break;
                                }
                                else
                                {
                                    this.SetComponentProperty(vd.Bind, iPk);
                                }
                            }
                        }
                    } // validation succeeded
                } // not a query and does not need to be excluded
            } // each child applet
            InChildEnum = false;

            // On full success the search moniker is emptied, so callers can test it for an empty
            // string.
            if (allSelected)
            {
                appletMonikerForWelririxCompSearch = "";
            }

            return l_Result;
        }
        #endregion

        public override Result InitView(object objKey)
        {
            Result l_Result = Result.Success;
            // UnwrapArray is applied to the key before it is converted to an int.
            objKey = UnwrapArray(objKey);

            InitInfoViewer(objKey,m_ServiceRequest);

            // Retrieve the service request number
            int intTemp = Converter.CastToInt(objKey);

            // A key of -1 or less loads nothing here, but it is still saved in state below. The
            // component loaded here is local; it is used only to fill the session keys and is not
            // added to CompList.
            if (intTemp > -1)
            {
                IServiceRequest l_sr = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);
                l_sr.ServiceRequestNumber = intTemp;
                l_Result = ((IComponent)l_sr).LoadByKey();

                // The session keys are written only when the load succeeded and found a row. The
                // Result of this block is then replaced by the LoadServiceRequest result.
                if (l_Result.IsSuccess && (!l_Result.IsNoDataFound))
                {
                    VContext.Session[SessionAddressKey] = l_sr.Address.AddressKey;
                    if (CurrentUser.HasAccess(WACrmAccountInquire))
                    {
                        VContext.Session[SessionAccountNumber] = l_sr.Account.Number;
                    }
                    else
                    {
                        VContext.Session[SessionAccountNumber] = "";
                    }
                }
            }

            // These state values are saved before LoadServiceRequest and LoadCustomerCall run.
            // RequestTypeChanged and RefreshInfoviewer start as false for each view.
            this.SaveStateValue("ServiceRequestNumber", intTemp);
            this.SaveStateValue("RequestTypeChanged", false);
            this.SaveStateValue("RefreshInfoviewer", false);

            l_Result = this.LoadServiceRequest();
            if (l_Result.IsSuccess)
            {
                l_Result = this.LoadCustomerCall();
            }

            if (l_Result.IsSuccess)
            {
                // The viewer page opens at 1044 by 686 only after both loads succeed.
                l_Result = this.OpenWindow(this.PagePath + "/SRInfoViewer.aspx", 1044, 686);
            }

            if (l_Result.IsSuccess)
            {
                // InitialLoad checks this value and sets up the viewer page only when it equals
                // "SRInfoViewer.aspx".
                this.SaveStateValue("CurrentPage", "SRInfoViewer.aspx");
            }

            return l_Result;
        }

        /// <summary>
        /// Opens the viewer for the given key.
        /// </summary>
        /// <param name="sAction">
        /// The calling context (e.g. "View").
        /// </param>
        /// <param name="objKey">
        /// [Optional] This parameter is used to pass in a context particular value that 
        /// is then used to load the component (e.g. A service request ID)
        /// </param>
        /// <returns>Result</returns>
        public Result InitView(string sAction, object objKey)
        {
            // sAction is not used; the call is the same as InitView(objKey).
            return this.InitView(objKey);
        }

        /// <summary>
        /// Refreshes the controls of the service request viewer page, including the tabs
        /// loaded for this applet.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result l_Result = Result.Success;
            l_Result = base.InitialLoad();

            if (l_Result.IsSuccess)
            {
                // The setup below runs only when InitView recorded SRInfoViewer.aspx as the
                // current page. On other pages, only the mobile nav bar step at the end runs.
                string l_appletStatePage = this.GetStateValue("CurrentPage") as string;

                if ((l_appletStatePage != null) && (l_appletStatePage == "SRInfoViewer.aspx"))
                {
                    l_Result = SwitchSOPButton();

                    //set Resolve button to disabled if the SR is resolved or else set to enabled 
                    if (l_Result.IsSuccess)
                    {
                        SRInfoViewer _sr = (VContext.Page as SRInfoViewer);
                        IServiceRequest l_componentServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                        Welririx.UI.Web.Controls.Button btnResolve = (Welririx.UI.Web.Controls.Button)FindControl("btnResolve");
                        // The Resolve button is disabled while the request IsResolved and enabled
                        // otherwise. It is left unchanged when either the button or the request is
                        // missing.
                        if ((l_componentServiceRequest != null) && (btnResolve != null))
                        {
                            if (l_componentServiceRequest.IsResolved)
                            {
                                btnResolve.Enabled = false;
                            }
                            else
                            {
                                btnResolve.Enabled = true;
                            }
                        }

                        //Set Action button menu texts    
                        ActionButton actionButton = FindControl(m_ActionButtonID) as ActionButton;
                        // Each menu command is handled twice. An empty DisplayText is filled from
                        // CRMApplet resources, and an empty ServerRule is given the matching rule
                        // name. Any other command ID with empty text or an empty rule is hidden
                        // and disabled; ActionCmdDuplicateServiceRequest is one such ID. Commands
                        // that already have text and a rule are left as they are.
                        foreach (MenuCommand mc in actionButton.ContextMenu)
                        {
                            if (mc.DisplayText.Length == 0)
                            {
                                switch (mc.CommandId)
                                {
                                    case m_ActionCmdAddNewWO:
                                        mc.DisplayText = LoadLocalString(m_ActionCmdAddNewWO, typeof(CRMApplet));
                                        break;
                                    case m_ActionCmdAddNewCase:
                                        mc.DisplayText = LoadLocalString(m_ActionCmdAddNewCase, typeof(CRMApplet));
                                        break;
                                    case m_ActionCmdAddNewAssetInsp:
                                        mc.DisplayText = LoadLocalString(m_ActionCmdAddNewAssetInsp, typeof(CRMApplet));
                                        break;
                                    case m_ActionCmdAddNewOneOffCharge:
                                        mc.DisplayText = LoadLocalString(m_ActionCmdAddNewOneOffCharge, typeof(CRMApplet));
                                        break;
                                    case m_ActionCmdAddNewIncident:
                                        mc.DisplayText = LoadLocalString(m_ActionCmdAddNewIncident, typeof(CRMApplet));
                                        break;
                                    default:
                                        mc.Visible = false;
                                        mc.Enabled = false;
                                        break;
                                }
                            }
                            if (mc.ServerRule.Length == 0)
                            {
                                switch (mc.CommandId)
                                {
                                    case m_ActionCmdAddNewWO:
                                        mc.ServerRule = m_ServerRuleAddNewWO;
                                        break;
                                    case m_ActionCmdAddNewCase:
                                        mc.ServerRule = m_ServerRuleAddNewCase;
                                        break;
                                    case m_ActionCmdAddNewAssetInsp: 
                                        mc.ServerRule = m_ServerRuleAddNewAssetInsp;
                                        break;
                                    case m_ActionCmdAddNewOneOffCharge: 
                                        mc.ServerRule = m_ServerRuleAddNewOneOffCharge;
                                        break;
                                    case m_ActionCmdAddNewIncident:
                                        mc.ServerRule = m_ServerRuleAddNewIncident;
                                        break;
                                    default:
                                        mc.Visible = false;
                                        mc.Enabled = false;
                                        break;
                                }
                            }
                        }

                        // Without permission to add associations the whole action button is
                        // hidden. Otherwise SetAccessActionButtonItems decides which items are
                        // available.
                        if (HasAccessAddAssociation())
                        {
                            l_Result = SetAccessActionButtonItems();
                        }
                        else
                        {
                            actionButton.Visible = false;
                        }


                        // add the ID to the SRInfoViewer tab page reference value
                        TabPane LookupTP = (TabPane)_sr.FindControl("tpSRInfoViewer");
                        {
                            // The tab pane's reference value is the request number, and each tab
                            // page for this applet's moniker gets this instance's ID so that its
                            // child applets can find this applet.
                            LookupTP.ReferenceValue = l_componentServiceRequest.ServiceRequestNumber;

                            foreach (System.Web.UI.Control l_Control in LookupTP.Controls)
                            {
                                TabPage l_TabPage = l_Control as TabPage;
                                if (l_TabPage.Moniker == "Welririx.CRM.SRInfoViewerChildApplet")
                                {
                                    // Set the applet ID so that the child applets can find this parent applet
                                    l_TabPage.AppletId = VContext.InstanceId;

                                    // The user control loaded depends on the tab's Method. Tabs
                                    // with any other method keep their content. Each LoadContent
                                    // call replaces l_Result, so the result kept is the one from
                                    // the last tab loaded.
                                    switch (l_TabPage.Method)
                                    {
                                        case "SwapTab_Information":
                                            {
                                                l_Result = l_TabPage.LoadContent(this.PagePath + "/SRInfoViewer_Information.ascx");
                                                break;
                                            }
                                        case "SwapTab_PrimaryCall":
                                            {
                                                l_Result = l_TabPage.LoadContent(this.PagePath + "/SRInfoViewer_PrimaryCall.ascx");
                                                break;
                                            }
                                        case "SwapTab_SubmittalQuestionnaire":
                                            l_Result = l_TabPage.LoadContent(this.PagePath + "/SRInfoViewer_SubmittalQuestionnaire.ascx");
                                            break;
                                    }
                                }
                            }

                            // The usage tab is hidden through a CmdShowTab command when
                            // DisplayUsageReadings returns false for the request.
                            if (!DisplayUsageReadings(l_componentServiceRequest))
                                l_Result += Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tpUsage", false));
                        }
                    }

                    // Tab detail, roadway history and submittal questionnaire steps follow in
                    // order, each running only if the previous one succeeded.
                    if (l_Result.IsSuccess)
                    {
                        l_Result = LoadInformationTabDetail();
                    }

                    if (l_Result.IsSuccess)
                    {
                        l_Result = LoadPrimaryCallTabDetail();
                    }

                    if (l_Result.IsSuccess)
                    {
                        l_Result = AddRoadwayHistoryTab();
                    }

                    if (l_Result.IsSuccess)
                    {
                        l_Result = HandleSubmittalQuestionnairePage();
                    }
                }
            }

            if (l_Result.IsSuccess)
            {
                // Runs on every page whenever the earlier steps succeeded, not only on
                // SRInfoViewer.aspx.
                l_Result = SetMobileNavBar(this.Page);
            }

            return l_Result;
        }

        /// <summary>
        /// SwitchSOPButton
        /// </summary>
        /// <returns></returns>
        public Result SwitchSOPButton()
        {
            Result l_Result = Result.Success;

            IServiceRequest l_componentServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (l_componentServiceRequest != null)
            {
                // Example: instructions of "  " trim to empty and btnInformation is disabled,
                // while "Call first" enables it. Null is treated the same as blank.
                string l_intakeInst = l_componentServiceRequest.RequestType.IntakeInstructions;

                if ((l_intakeInst != null) && (l_intakeInst.Trim() != ""))
                {
                    l_Result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnInformation", false));
                }
                else
                {
                    l_Result += Page.AddCommand(new CmdSetInternalButtonDisabled("btnInformation", true));
                }
            }
            else
            {
                // When the service request is no longer in CompList, session expiration handling
                // takes over.
                l_Result = HandleSessionExpiration();
            }

            return l_Result;
        }

        public Result OnAccountNumberPopup()
        {
            Result l_Result = Result.Success;

            // The account number typed in the edit box is passed to the account popup, and
            // OnAccountNumberPopupClosed is registered as the callback that receives the
            // selection.
            string accountCode = Converter.CastToString(GetControlValue(GetDecoratedName(SRInfoViewerChildApplet.CONTROL_EDITBOX_ACCOUNT_NUMBER)));
            l_Result += CallChildApplet("Welririx.Billing.AccountNumberPopupApplet", new EventDelegate(OnAccountNumberPopupClosed), accountCode);

            return l_Result;
        }

        public Result OnAccountNumberPopupClosed(params object[] p_SelectedAccountInfo)
        {
            Result l_Result = Result.Success;

            // An empty argument list leaves the account unchanged. Otherwise the first argument
            // must be a GridState, because it is cast directly.
            if (p_SelectedAccountInfo.Length > 0)
            {
                IServiceRequest l_componentServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
                if (l_componentServiceRequest != null)
                {
                    GridState aGridState = (GridState)p_SelectedAccountInfo[0];
                    if (aGridState.SelectedKey != null)
                    {
                        // The selected key is converted to a string and then to an int. For
                        // example, a key of 42 becomes "42" and then 42, and it is stored as the
                        // request account's AccountKey.
                        string accountKey = Converter.CastToString(aGridState.SelectedKey);
                        l_componentServiceRequest.Account.AccountKey = Converter.CastToInt(accountKey);
                    }
                }
            }

            return l_Result;
        }

        public Result OpenIntakeInstructions()
        {
            Result l_Result = Result.Success;

            IServiceRequest l_serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
            if (l_serviceRequest != null)
            {
                string intakeInstructions = l_serviceRequest.RequestType.IntakeInstructions;
                // The intake instructions text is passed to the child applet with no callback, so
                // nothing is returned to this applet.
                l_Result = CallChildApplet("Welririx.CRM.IntakeInstructionsApplet", null, intakeInstructions);
            }
            else
            {
                l_Result = HandleSessionExpiration();
            }

            return l_Result;
        }


        public override Welririx.Core.Result InfoPreviousButtonClicked(object val, bool windowClosed)
        {
            Result l_Result = Result.Success;

            // A null or empty value means there is no earlier record, and a message box reports it
            // instead.
            if (val != null && val.ToString() != "")
            {
                IServiceRequest l_componentServiceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

                string destpk = val.ToString();

                if (destpk.CompareTo("") != 0)
                {
                    // The new number goes into state and into the service request component before
                    // RefreshServiceRequest reloads the request.
                    this.SaveStateValue("ServiceRequestNumber", val);
                    l_componentServiceRequest.ServiceRequestNumber = Welririx.Core.Converter.CastToInt(destpk);

                    if (l_Result.IsSuccess)
                    {
                        l_Result += this.RefreshServiceRequest();
                    }

                    // The session keys are updated from the refreshed request even when the
                    // refresh failed, with the account number set only for users who have
                    // WACrmAccountInquire access.
                    VContext.Session[SessionAddressKey] = l_componentServiceRequest.Address.AddressKey;
                    if (CurrentUser.HasAccess(WACrmAccountInquire))
                    {
                        VContext.Session[SessionAccountNumber] = l_componentServiceRequest.Account.Number;
                    }
                    else
                    {
                        VContext.Session[SessionAccountNumber] = "";
                    }

                    if (l_Result.IsSuccess)
                    {
                        // The base handler runs only on success. After it, each
                        // Welririx.Property.AddressFullApplet child receives the
                        // Rule_AddrPanelDropdown rule call, and each call's Result is added to
                        // l_Result.
                        l_Result = base.InfoPreviousButtonClicked(val, windowClosed);

                        if (l_Result.IsSuccess)
                        {
                            foreach (VisualDelegate _visualDelegate in this.ChildDelegates)
                            {
                                if (_visualDelegate.Moniker.Equals("Welririx.Property.AddressFullApplet"))
                                {
                                    l_Result += VisualApplet.CallEventProc(new VisualContext(VContext.InstanceId, VContext.Page, null, _visualDelegate.AppletID, _visualDelegate.Moniker, null,null), "Rule_AddrPanelDropdown", null);
                                }
                            }
                        }

                    }
                }
            }
            else
            {
                l_Result = base.OpenMessageBox("First Record\nNo Previous Record For The Lookup");
            }
            return l_Result;
        }
    }
}
