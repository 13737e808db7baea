/*
 * Records inspection results for one or more service requests and saves them together. InitView
 * takes an ArrayList of request numbers and loads them into the selected collection. It snapshots
 * the first loaded request's logs and attachments as exempt lists, opens the inspection window and
 * stores the first input number in state. InitialLoad then sets up the action button, message
 * boxes, the costs applet and the log grid rights. OnFinish saves the primary request inside a
 * transaction and copies logs and attachments added this session onto the other loaded requests,
 * then passes generated associated items to ProcessAssociatedItems, which ends in
 * PostTxGenCleanUp. The component list keys and the state keys declared below are the state shared
 * by all these methods.
 */
using System;
using Welririx.Core;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using Welririx.Core.Business;
using Welririx.Core.AccessControl;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.AssetManagement;
using Welririx.Billing;

namespace Welririx.CRM	
{
	/// <summary>
	/// Child visual applet whose component list holds the primary request, the selected request
	/// collection, one cost collection per resource type and the log components, all stored and
	/// fetched by the key constants below.
	/// </summary>
	public class InspectionApplet : ChildVisualApplet
	{		
		
		#region Member Constants

			#region	Component List Constants
		
			/// <summary>
			/// Component list key of the primary request. SetDefaultValues stores a blank request
			/// under it, and InitView adds the first loaded selected request under the same key;
			/// every handler that needs "the" request reads it from here.
			/// </summary>
			private const string _COMPLIST_SERVICE_REQUEST 						= "ServiceRequest";
			private const string _SERVICE_REQUEST_INSPECTION					= "ServiceRequestInspection";	
			private const string _CUSTOMER_CALL									= "CustomerCall";		

			/// <summary>
			/// Key of the collection filled from the InitView input. Several methods branch on its
			/// count: exactly one request enables the costs applet, the action button and the plain
			/// log grid, while several switch to the multi-request paths.
			/// </summary>
			private const string m_SELECTED_SERVICE_REQUESTS					= "SelectedServiceRequests";
			/// <summary>
			/// Key of the copy of the first request's logs taken when the window opened. OnFinish
			/// and LoadInspectionLogGrid treat any log whose CustomerLogKey appears here as already
			/// existing, so it is neither shown in the multi-request grid nor copied to the other
			/// requests.
			/// </summary>
			private const string m_EXEMPT_SERVICE_REQUEST_LOGS					= "ExemptSRLogs";
			/// <summary>
			/// Key of the copy of the first request's linked attachments taken at open time;
			/// OnFinish skips attachments whose AttachmentKey appears here when copying to the
			/// other requests.
			/// </summary>
			private const string m_EXEMPT_ATTACHMENTS							= "ExemptAttachments";
		
			#endregion

			#region Moniker Constants

			/// <summary>
			/// Monikers passed to NewComponent to create the business components this applet works
			/// with.
			/// </summary>
			private const string _MONIKER_SERVICE_REQUEST 									= "Welririx.CRM.ServiceRequest";		
			private const string _MONIKER_SERVICE_REQUEST_INSPECTION						= "Welririx.CRM.ServiceRequestInspection";	
			private const string _MONIKER_CUSTOMER_CALL										= "Welririx.CRM.CustomerCall";
			private const string _MONIKER_SERVICE_REQUEST_INSPECTION_ATTACHMENTS			= "Welririx.CRM.ServiceRequestAttachments";
			private const string _MONIKER_SERVICE_REQUEST_LOG_COLLECTION					= "Welririx.CRM.ServiceRequestLogCollection";
			private const string _MONIKER_SERVICE_REQUEST_LOG								= "Welririx.CRM.ServiceRequestLog";

			private const string m_MONIKER_SERVICE_REQUEST_COLLECTION						= "Welririx.CRM.ServiceRequestCollection";
		
			#endregion
		
			#region	State Constants
		
			/// <summary>
			/// State key holding whether the view may close once OnFinish and the associated-item
			/// processing are done; OnFinish writes it and PostTxGenCleanUp reads it.
			/// </summary>
			private const string m_STATE_CanCloseWindowAfterFinish = "OnFinish().bCanCloseView";

			/// <summary>
			/// State key holding the first request number of the InitView input.
			/// LoadInspectionLogGrid loads logs for this number and DeleteInspectionLog only
			/// deletes logs belonging to it.
			/// </summary>
			private const string _STATE_REF_SERVICE_REQUEST_NUMBER 						= "RefServiceRequestNumber";
			/// <summary>
			/// Saved by InitView when the window opens; InitialLoad runs its setup only when this
			/// holds the inspection page name.
			/// </summary>
			private const string _STATE_CURRENT_PAGE									= "CurrentPage";
			private const string _STATE_LOAD_SEARCH_PAGE								= "LoadSearchPage";
			/// <summary>
			/// The Reload cost methods read state through the literal "ServiceRequestNumber", which
			/// is this constant's value, so the two must stay equal.
			/// </summary>
			private const string _STATE_SERVICE_REQUEST_NUMBER							= "ServiceRequestNumber";
			#endregion
		
			#region Resource Constants

			/// <summary>
			/// Component list keys of the cost collections created in SetDefaultValues and refilled
			/// by the Reload methods.
			/// </summary>
			private const string _CONTRACTOR = "ContractorInspectionCost";
			private const string _FLEET_EQUIPMENT = "FleetEquipmentInspectionCost";
			private const string _PLANT_EQUIPMENT = "PlantEquipmentInspectionCost";
			private const string _EXTRA_ITEM = "ExtraItemInspectionCost";
			private const string _LABOR = "LaborInspectionCost";
			private const string _TOOL = "ToolInspectionCost";
			private const string _VEHICLE = "VehicleInspectionCost";

			/// <summary>
			/// Grid control IDs; GetControlName matches them as suffixes of the full control names
			/// held in the view context.
			/// </summary>
			private const string _CONTRACTOR_GRID_ID = "gdContractorUsage";
			private const string _FLEETEQUIPMENT_GRID_ID = "gdFleetEquipmentUsage";
			private const string _PLANTEQUIPMENT_GRID_ID = "gdPlantEquipmentUsage";
			private const string _EXTRAITEM_GRID_ID = "gdExtraItemUsage";
			private const string _LABOR_GRID_ID = "gdLaborUsage";
			private const string _TOOL_GRID_ID = "gdToolUsage";
			private const string _VEHICLE_GRID_ID = "gdVehicleUsage";
			#endregion
		
			#region Inspection Log Constants

			/// <summary>
			/// Component list key of a single blank log created in SetDefaultValues.
			/// </summary>
			private	const string _SERVICE_REQUEST_LOG								= "ServiceRequestLog";
			/// <summary>
			/// Key of the log collection behind the inspection log grid; LoadInspectionLogGrid
			/// refills it and OnFinish reads it to find logs added during the session.
			/// </summary>
			private const string _SERVICE_REQUEST_LOG_COLLECTION						= "ServiceRequestLogCollection";

			private const string _INSPECTION_LOG_GRID_ID							= "gdInspectionLog";
			/// <summary>
			/// Container of the add-log applet; InitialLoad hides and disables it when the user
			/// lacks the add-log right.
			/// </summary>
			private const string m_uccAddInspectionLogID = "uccAddInspectionLog";

			#endregion
		
			
			#region Grid Constants
			/// <summary>
			/// Grid refreshed after PopulateSRComponentsNGrid fills the selected collection.
			/// </summary>
			private const string m_GridServiceRequest								= "gdServiceRequests";
			#endregion
		
			#region Attchment Constants
			private const string m_IconLinkAddWorkOrderPartialID = "AddWorkOrder";
			private const string m_IconLinkAddCasePartialID = "AddCase";
			private const string m_IconLinkAddAssetInspPartialID = "AddAssetInsp";
			private const string m_IconLinkAddOOCPartialID = "AddOOC";
			/// <summary>
			/// Checkbox read by OnToggleSubmitSRReInsp and OnFinish; when checked, each saved
			/// request is sent through PopulateDataForReinspection.
			/// </summary>
			private const string m_CheckBoxSRReInsp = "cbIsSubmitSRReInsp";
			/// <summary>
			/// Responsibility edit box, enabled only while the re-inspection checkbox is checked.
			/// </summary>
			private const string m_EditBoxResp = "ebResp";

			/// <summary>
			/// Resolution checkbox and the two edit boxes it enables and makes required in
			/// OnToggleResolveSR.
			/// </summary>
			private const string m_CheckBoxSRResolution = "cbIsResolveSR";
			private const string m_EditBoxResolvedDateTime = "ebResolvedDateTime";
			private const string m_EditBoxResolutionCode = "ebResolutionCode";

			/// <summary>
			/// Action button whose context menu commands InitialLoad labels and wires, and whose
			/// visibility SetAccessActionButtonItems controls per command.
			/// </summary>
			private const string m_ActionButtonID = "btnAction";
			private const string m_ActionCmdAddNewWO = "ActionCmdAddNewWO";
			private const string m_ActionCmdAddNewCase = "ActionCmdAddNewCase";
			private const string m_ActionCmdAddNewAssetInsp = "ActionCmdAddNewAssetInsp";
			private const string m_ActionCmdAddNewOneOffCharge = "ActionCmdAddNewOneOffCharge";

			/// <summary>
			/// License names checked with HasLicense before an action command is shown or a one-off
			/// charge is started.
			/// </summary>
			private const string m_licWorkMgmt = "Work Management";
			private const string m_licCDR = "CDR";
			private const string m_licCDRCodeEnforcement = "CDR Code Enforcement";
			private const string m_licAssetInsp = "Asset Management";
			private const string m_licOneOffCharge = "Billing";

			/// <summary>
			/// Access right paths checked with HaveAccRight, one per action command.
			/// </summary>
			private const string m_accessPath_AddNewWO = "Work Management/Work Order/Create Work Order";
			private const string m_accessPath_AddNewCase = "CRM/Customer Service/Service Requests/Lookup Service Requests/Case/Open New Case";
			private const string m_accessPath_AddNewAssetInsp = "CRM/Customer Service/Service Requests/Lookup Service Requests/Asset Inspection/Create";
			private const string m_accessPath_AddNewOneOffCharge = "CRM/Customer Service/Service Requests/Lookup Service Requests/One-off Charge/Create";

			/// <summary>
			/// Access right paths for adding, updating and deleting inspection logs, applied to the
			/// log grid and the add-log container.
			/// </summary>
			private const string m_accessPath_AddNewSRLog = "CRM/Customer Service/Service Requests/Record Inspection Results/Log/Add";
			private const string m_accessPath_UpdateSRLog = "CRM/Customer Service/Service Requests/Record Inspection Results/Log/Update";
			private const string m_accessPath_DeleteSRLog = "CRM/Customer Service/Service Requests/Record Inspection Results/Log/Delete";

			/// <summary>
			/// Server rule names assigned to commands that have none; each equals the name of the
			/// handler method of this class that it triggers.
			/// </summary>
			private const string m_ServerRuleAddNewWO = "OnAddWorkOrder";
			private const string m_ServerRuleAddNewCase = "OnAddCase";
			private const string m_ServerRuleAddNewAssetInsp = "OnAddAssetInsp";
			private const string m_ServerRuleAddNewOneOffCharge = "OnAddOneOffCharge";

			#endregion
		#endregion
		
		#region Overrides

		// Stores the page to display
		protected override string PageUrl { get { return PagePath + "/Inspection.aspx"; } }

		/// <summary>
		/// Sets the default values.
		/// </summary>
		/// <returns></returns>
		protected override Result SetDefaultValues()
		{
			Result rslt = Result.Success;
			// The base defaults run first; the component list is cleared only if they succeed, and
			// the components below are added only if clearing also succeeded.
			rslt = base.SetDefaultValues();
			if (rslt.IsSuccess)
			{
				rslt = this.CompList.Clear();
			}
			// After a successful Clear the request key is normally absent, so this block builds
			// the whole component set from scratch for the new session.
			if (rslt.IsSuccess && this.CompList.GetByID(_COMPLIST_SERVICE_REQUEST) == null)
			{
				// The blank request is created with the current user's context and its inspector
				// preset to the current user's employee ID, so the inspector field starts filled
				// in.
				IServiceRequest newSR = (IServiceRequest)ServerApplication.NewComponent(_MONIKER_SERVICE_REQUEST, null, this.CurrentUser);
				if (newSR != null)
				{
					newSR.AutoLoad = false;
					newSR.Inspector.EmployeeID = this.CurrentUser.Employee.EmployeeID;
					this.CompList.Add(newSR, _COMPLIST_SERVICE_REQUEST);
				}
				// Each cost collection is stored under its resource key even when the blank
				// request could not be created; the Reload methods fetch them by these keys later.
				this.CompList.Add(this.NewComponent("Welririx.CRM.ContractorInspectionCostCollection", this.CurrentUser), _CONTRACTOR);
				this.CompList.Add(this.NewComponent("Welririx.CRM.FleetEquipmentInspectionCostCollection", this.CurrentUser), _FLEET_EQUIPMENT);
				this.CompList.Add(this.NewComponent("Welririx.CRM.PlantEquipmentInspectionCostCollection", this.CurrentUser), _PLANT_EQUIPMENT);
				this.CompList.Add(this.NewComponent("Welririx.CRM.ExtraItemInspectionCostCollection", this.CurrentUser), _EXTRA_ITEM);
				this.CompList.Add(this.NewComponent("Welririx.CRM.LaborInspectionCostCollection", this.CurrentUser), _LABOR);
				this.CompList.Add(this.NewComponent("Welririx.CRM.ToolInspectionCostCollection", this.CurrentUser), _TOOL);
				this.CompList.Add(this.NewComponent("Welririx.CRM.VehicleInspectionCostCollection", this.CurrentUser), _VEHICLE);
				// The log collection, the selected request collection and a single log component
				// complete the set that InitView and the log grid code read back by key.
				this.CompList.Add(this.NewComponent(_MONIKER_SERVICE_REQUEST_LOG_COLLECTION, this.CurrentUser), _SERVICE_REQUEST_LOG_COLLECTION);
				this.CompList.Add(this.NewComponent(m_MONIKER_SERVICE_REQUEST_COLLECTION, this.CurrentUser), m_SELECTED_SERVICE_REQUESTS);
				this.CompList.Add(this.NewComponent(_MONIKER_SERVICE_REQUEST_LOG, this.CurrentUser), _SERVICE_REQUEST_LOG);
			}
			return rslt;
		}

		
		/// <summary>
		/// Clean up stored state values.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			// Base cleanup runs first, then every state value this applet saves in InitView and
			// OnFinish is cleared so a later session starts without stale page, request or close
			// settings.
			base.CleanUpStateSettings();
			this.ClearStateValue(_STATE_CURRENT_PAGE);
			this.ClearStateValue(_STATE_LOAD_SEARCH_PAGE);

			this.ClearStateValue(_STATE_REF_SERVICE_REQUEST_NUMBER);
			this.ClearStateValue(_STATE_SERVICE_REQUEST_NUMBER);

			this.ClearStateValue(m_STATE_CanCloseWindowAfterFinish);
		}
		
		/// <summary>
		/// Initializes the view.
		/// </summary>
		/// <param name="oInputObject">List of service request numbers</param>
		/// <returns></returns>
		public override Result InitView(object oInputObject)
		{
			Result rslt = Result.Success;
			// A null input, anything other than an ArrayList, or an empty list skips all setup,
			// opens no window and returns success.
			if (oInputObject != null)
			{
				int ID = 0;
				ArrayList srArrayList = oInputObject as ArrayList;

				if(srArrayList != null && srArrayList.Count > 0)
				{
					// Every element must be a boxed int, otherwise ArrayList.ToArray(typeof(int))
					// throws; failures while loading the requests return before any window is
					// opened.
					rslt = PopulateSRComponentsNGrid((int[])srArrayList.ToArray(typeof(int)));
					if(!rslt.IsSuccess)
					{
						return rslt;
					}
					// ID is the first number exactly as given, while firstSR below is the first
					// request that actually loaded into the selected collection.
					ID = (int)srArrayList[0];
					IServiceRequestCollection selectedSRCol = 
						(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
					IServiceRequest firstSR = null;
					if(selectedSRCol != null && selectedSRCol.Count > 0)
					{
						firstSR = selectedSRCol[0] as IServiceRequest;

						//Set the maxrecords on the Logs and LinkedAttachments to 0
						firstSR.Logs.MaxRecords = 0;
						firstSR.LinkedAttachments.MaxRecords = 0;
						
						// The two load results are combined, so a failure of either returns before
						// the snapshot and the window.
						rslt = firstSR.Logs.Load();
						rslt += firstSR.LinkedAttachments.Load();
						
						if(!rslt.IsSuccess)
						{
							return rslt;
						}
					}

					//Create clone Service Request attachments collection and log type collection
					IServiceRequestAttachmentsCollection srAttachmentCol = 
						(IServiceRequestAttachmentsCollection)this.NewComponent("Welririx.CRM.ServiceRequestAttachmentsCollection", this.CurrentUser);
					IServiceRequestLogCollection srLogCol =
						(IServiceRequestLogCollection)this.NewComponent(_MONIKER_SERVICE_REQUEST_LOG_COLLECTION, this.CurrentUser);

					// If no requested number loaded, there is no first request and the
					// session-expired path shows a message and closes the view.
					if(firstSR != null)
					{
						srLogCol.CopyFrom(firstSR.Logs);
						srAttachmentCol.CopyFrom(firstSR.LinkedAttachments);
						
						this.CompList.Add(firstSR,_COMPLIST_SERVICE_REQUEST);

						// The 800 by 736 window is opened first; the page state, both request
						// number keys and the exempt snapshot are stored only when opening
						// succeeds.
						rslt = OpenWindow(PageUrl, 800, 736);
						if(rslt.IsSuccess)
						{
							SaveStateValue(_STATE_CURRENT_PAGE, "Inspection.aspx");
							SaveStateValue(_STATE_LOAD_SEARCH_PAGE,false);
							// The first request number in the input is kept in state. Log loading
							// and log deletion both key off this value, the resource tabs off its
							// copy under the name they read.
							SaveStateValue(_STATE_REF_SERVICE_REQUEST_NUMBER,ID);
							SaveStateValue(_STATE_SERVICE_REQUEST_NUMBER,ID);
					
							// The snapshot collections are stored under their keys here so
							// OnFinish and LoadInspectionLogGrid can read them back later.
							this.CompList.Add(srLogCol, m_EXEMPT_SERVICE_REQUEST_LOGS);				
							this.CompList.Add(srAttachmentCol, m_EXEMPT_ATTACHMENTS);
						}
					}
					else
					{
						rslt = HandleSessionExpiration();
					}

				}
			}
		
			return rslt;
		}


		/// <summary>
		/// Implements loading of the applet view with custom code support for loading including:
		/// - Sets the display text, server rules and access of the action button commands
		/// - Loads the inspection log grid and the costs grid
		/// - Applies the inspection log access rights
		/// </summary>
		/// <returns></returns>
		protected override Result InitialLoad() 
		{
			Result rslt = Result.Success;

			rslt = base.InitialLoad();
			if(rslt.IsSuccess)
			{
				// The state value is null unless InitView opened the window, so a load that
				// InitView did not prepare does none of the setup below.
				string sourcePage = GetStateValue(_STATE_CURRENT_PAGE) as String;
				IServiceRequestCollection srCol = 
					(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
				
				// Setup runs only when the state says this applet opened the inspection page; a
				// missing state value skips it.
				if (sourcePage != null && sourcePage.CompareTo("Inspection.aspx") == 0)
				{
					// A missing primary request is treated as an expired session: a message is
					// shown and the view closes.
					IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(_COMPLIST_SERVICE_REQUEST);
					if(sr != null)
					{
						Button btnAction = this.FindControl(m_ActionButtonID) as Button;
						// For each context menu command with no text, the text is loaded from
						// CRMApplet resources by command ID; for each with no server rule, the
						// matching handler name is assigned. For example, ActionCmdAddNewCase with
						// an empty rule gets OnAddCase. Commands whose ID matches none of the four
						// are hidden and disabled. Text or rules already set in markup are kept.
						foreach(MenuCommand command in btnAction.ContextMenu)
						{
							if(command.DisplayText.Length == 0)
							{
								switch (command.CommandId)
								{
									case (m_ActionCmdAddNewWO) :
										command.DisplayText = this.LoadLocalString(m_ActionCmdAddNewWO, typeof(CRMApplet), new string[0]);
										break;
									case (m_ActionCmdAddNewCase) :
										command.DisplayText = this.LoadLocalString(m_ActionCmdAddNewCase, typeof(CRMApplet), new string[0]);
										break;
									case (m_ActionCmdAddNewAssetInsp) :
										command.DisplayText = this.LoadLocalString(m_ActionCmdAddNewAssetInsp, typeof(CRMApplet), new string[0]);
										break;
									case (m_ActionCmdAddNewOneOffCharge) :
										command.DisplayText = this.LoadLocalString(m_ActionCmdAddNewOneOffCharge, typeof(CRMApplet), new string[0]);
										break;
									default:
										command.Visible = false;
										command.Enabled = false;
										break;
								}
							}
							if(command.ServerRule.Length == 0)
							{
								switch (command.CommandId)
								{
									case (m_ActionCmdAddNewWO) :
										command.ServerRule = m_ServerRuleAddNewWO;
										break;
									case (m_ActionCmdAddNewCase) :
										command.ServerRule = m_ServerRuleAddNewCase;
										break;
									case (m_ActionCmdAddNewAssetInsp) :
										command.ServerRule = m_ServerRuleAddNewAssetInsp;
										break;
									case (m_ActionCmdAddNewOneOffCharge) :
										command.ServerRule = m_ServerRuleAddNewOneOffCharge;
										break;
									default:
										command.Visible = false;
										command.Enabled = false;
										break;
								}
							}
						}
						// Per-command visibility is decided after labelling; its result gates the
						// log grid loading below.
						rslt = SetAccessActionButtonItems();

						string srTrackingNumber = sr.ServiceRequestNumber.ToString();

						EditBox ebInspection = this.FindControl("ebInspection") as EditBox;
						EditBox ebResolution = this.FindControl("ebResolution") as EditBox;
						// Both edit boxes are filled from messages the primary request builds for
						// itself.
						ebInspection.Text = sr.CreateInspectMessage();
						ebResolution.Text = sr.CreateResolveMessage();

						UserControlContainer uccContainer = this.FindControl("uccCostsGrid") as UserControlContainer;
						UserControlContainer uccAddInspectionLogApplet =
							this.FindControl(m_uccAddInspectionLogID) as UserControlContainer;
						Grid gdInspectionLog = this.FindControl(_INSPECTION_LOG_GRID_ID) as Grid;
						AttachmentsCtl ac = this.FindControl("acInspectionAttachments") as AttachmentsCtl;

						if(rslt.IsSuccess)
						{
							// The log grid is loaded only if the action button setup succeeded.
							rslt = LoadInspectionLogGrid();
						}
					


						if(rslt.IsSuccess && rslt.IsSuccess && uccContainer != null)
						{
							// The costs applet is added only for a single selected request and
							// receives the primary request; with several requests the container is
							// hidden instead.
							if(srCol.Count == 1)
							{
								uccContainer.Visible = true;
								rslt += this.AddChildAppletEx(null, 
									"Welririx.CRM.CRMCostsApplet", 
									uccContainer.ClientID, 
									null, 
									new object[]{sr});
							}
							else
							{
								uccContainer.Visible = false;
							}
						}
						if(gdInspectionLog != null)
						{
							// CanAdd is combined with its current value, so the add right can only
							// narrow what the grid already allows, while edit and delete are set
							// from the rights alone.
							gdInspectionLog.CanAdd = gdInspectionLog.CanAdd && this.CurrentUser.HaveAccRight(m_accessPath_AddNewSRLog);
							gdInspectionLog.CanEdit = this.CurrentUser.HaveAccRight(m_accessPath_UpdateSRLog);
							gdInspectionLog.CanDelete = this.CurrentUser.HaveAccRight(m_accessPath_DeleteSRLog);
						}
						// Without the add-log right the separate add-log container is hidden and
						// disabled as well as the grid's add option.
						if(uccAddInspectionLogApplet != null && !this.CurrentUser.HaveAccRight(m_accessPath_AddNewSRLog))
						{
							uccAddInspectionLogApplet.Visible = false;
							uccAddInspectionLogApplet.Enabled = false;
						}
					}
					else
					{
						rslt = HandleSessionExpiration();
					}
				}
			}
			return rslt;
		}

		/// <summary>
		/// Calls the Inspection log applet
		/// </summary>
		/// <returns></returns>
		public Result CallInspectionLogApplet()
		{
			// Opens the inspection log applet with the primary request number as input, or treats
			// a missing request as an expired session.
			Result rslt = Result.Success;
			IServiceRequest newSR = 
				(IServiceRequest)this.CompList.GetByID(_COMPLIST_SERVICE_REQUEST);

			if(newSR != null)
			{
				rslt = CallChildApplet("Welririx.CRM.InspectionLogApplet", null, 
					newSR.ServiceRequestNumber);
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}
		
		//===========================================================================================
		// SET ACTION BUTTON ITEMS
		//===========================================================================================

		/// <summary>
		/// Sets visibility and enabled property for Action Button based on security rights.
		/// </summary>
		/// <returns></returns>
		private Result SetAccessActionButtonItems()
		{
			// Only a single selected request gets per-command visibility; zero or several requests
			// hide the whole action button, and a missing collection leaves it untouched.
			Result rslt = Result.Success;
			IServiceRequestCollection selectedSRCol = 
				(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
			
			if(selectedSRCol != null && rslt.IsSuccess)
			{
				if(selectedSRCol.Count == 1)
				{
					IServiceRequestType srType = 
						((IServiceRequest)(selectedSRCol[0] as IServiceRequest)).RequestType;
					
					// A command is shown only when the request type allows it, the user holds the
					// license and the user has the access right. For example, a type allowing work
					// orders and cases, with a user who has the Work Management license and right
					// but not CDR Code Enforcement, shows only the add work order command.
					bool bHasLicenseWO = srType.AllowWorkOrder && this.CurrentUser.HasLicense(m_licWorkMgmt) 
						&& this.CurrentUser.HaveAccRight(m_accessPath_AddNewWO);
					bool bHasLicenseCase = srType.AllowCase && this.CurrentUser.HasLicense(m_licCDRCodeEnforcement)
						&& this.CurrentUser.HaveAccRight(m_accessPath_AddNewCase);
					bool bHasLicenseAssetInsp = srType.AllowAssetInsp && this.CurrentUser.HasLicense(m_licAssetInsp)
						&& this.CurrentUser.HaveAccRight(m_accessPath_AddNewAssetInsp);
					bool bHasLicenseOOC = srType.AllowOOC && this.CurrentUser.HasLicense(m_licOneOffCharge)
						&& this.CurrentUser.HaveAccRight(m_accessPath_AddNewOneOffCharge);

					// When none of the four commands qualifies, the whole button is hidden and no
					// per-command visibility commands are sent.
					if(	!bHasLicenseWO && 
						!bHasLicenseCase &&
						!bHasLicenseAssetInsp &&
						!bHasLicenseOOC)
					{
						rslt += this.Page.AddCommand(new CmdSetActionButtonAttribute(m_ActionButtonID,
							true, "visible", "false"));
						return rslt;
					}

					// Each command's visibility is sent to the page as a separate command, and the
					// results are combined.
					rslt += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID,
						true, m_ActionCmdAddNewWO, bHasLicenseWO));
					rslt += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID,
						true, m_ActionCmdAddNewCase, bHasLicenseCase));
					rslt += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID,
						true, m_ActionCmdAddNewAssetInsp, bHasLicenseAssetInsp));
					rslt += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID,
						true, m_ActionCmdAddNewOneOffCharge, bHasLicenseOOC));
					return rslt;
				}
				else
				{
					rslt += this.Page.AddCommand(new CmdSetActionButtonAttribute(m_ActionButtonID,
						true, "visible", "false"));
				}
			}
			return rslt;
		}
	
		#endregion

		#region Event Handlers

		/// <summary>
		/// OnToggleSubmitSRReInsp - Disables eb if user does not want SR goes back to PostSR 
		/// for re-inspection.
		/// </summary>
		/// <returns></returns>
		public Result OnToggleSubmitSRReInsp()
		{
			Result result = Result.Success;
			// A value that is not a bool, or is missing, counts as unchecked and disables the
			// responsibility box; only a checked box enables it.
			bool? bShow = GetControlValueContaining(m_CheckBoxSRReInsp) as bool?;
			result = this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_EditBoxResp), 
				"enabled", (bShow.HasValue && bShow.Value)));
			return result;												 
		}

		/// <summary>
		/// OnFinish.
		/// </summary>
		/// <param name="hasPostFinishProcessing"></param>
		/// <returns></returns>
		public Result OnFinish(params object[] hasPostFinishProcessing)
		{
			Result result = Result.Success;
			// The view may close unless the first argument is the boolean true. For example,
			// OnFinish() and OnFinish("x") give true, while OnFinish(true) gives false. The value
			// is saved for PostTxGenCleanUp, which runs after the associated items are handled.
			bool bCanClose = (hasPostFinishProcessing == null || hasPostFinishProcessing.Length == 0 || 
				!(hasPostFinishProcessing[0] is bool) || !(bool)hasPostFinishProcessing[0]);
			SaveStateValue(m_STATE_CanCloseWindowAfterFinish,
				bCanClose);

			// A log with comments but no log type stops the save with an error box; the method
			// still returns success, and nothing is written.
			if(!IsLogTypeSet)
			{
				OpenMessageBox(this.LoadLocalString("LogTypeIsRequired", new string[0]), 
					CmdShowMessageBox.MessageBoxType.Error);
			}
			else if (ValidatePageControls())
			{
				IServiceRequest sr = 
					(IServiceRequest)this.CompList.GetByID(_COMPLIST_SERVICE_REQUEST);

				result = ValidateChildApplets();

				// Invalid form entries.
				if ( ! result.IsSuccess ) return result;

				// Classes can be instanciated regardless of whether there is any data in collection
				// or not. Cannot instantiate null instance, will be caught as exception later
				// on.
				IServiceRequestAttachmentsCollection exemptAttachments = 
					(IServiceRequestAttachmentsCollection)this.CompList.GetByID(m_EXEMPT_ATTACHMENTS);
				IServiceRequestLogCollection exemptLogs = 
					(IServiceRequestLogCollection)this.CompList.GetByID(m_EXEMPT_SERVICE_REQUEST_LOGS);
				
				// AssociatedItems will always be returned from AssociatedItemsHandler,
				// it's just that AssociatedItemsHandler will try to retrieve associated
				// txs from maintree/background queues only for those that are in the list of service requests sent to the applet.
				AssociatedItemsHandler itemsHandler = new AssociatedItemsHandler(this.VContext);
				List<AssociatedItems> coll = new List<AssociatedItems>();

				// With no primary request, nothing is saved and the validation result is returned.
				if(sr != null && itemsHandler != null && coll != null)
				{
					IServiceRequestCollection selectedSRCol = 
						(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

					if(selectedSRCol != null)
					{
						// The transaction is named with the same expression at begin, commit and
						// rollback, so the three calls must keep using the same request object.
						result = sr.BeginTransaction(sr.GetHashCode().ToString());
						// What was entered, kept for the other requests: the primary request's
						// re-inspection clears it before they are saved.
						DateTime dtStart = sr.StartDateTime, dtInspected = sr.InspectedDateTime;
						string sInspector = sr.Inspector.EmployeeID, sResp = sr.Responsibility.Code;

						// If the transaction could not begin, the loop, the commit and the
						// associated-item step are all skipped and the failure is returned.
						if(result.IsSuccess)
						{
							foreach(IServiceRequest sReq in selectedSRCol)
							{
								//Service request = servicerequestinspection
								if(sReq.ServiceRequestNumber == sr.ServiceRequestNumber)
								{
									// WasInspected is set before any re-inspection, which resets
									// it to false again when the checkbox is checked.
									sr.WasInspected = true;
									bool? bShow = GetControlValueContaining(m_CheckBoxSRReInsp) as bool?;
									if(bShow.HasValue && bShow.Value)
									{
										result = PopulateDataForReinspection(sr);
									}
									//Need to insert a service request inspection record
									if(result.IsSuccess)
									{
										// Update fills coll with associated items, which the
										// handler records before the next request is processed.
										result = sr.Update(ref coll);
										if(result.IsSuccess)
										{
											result = itemsHandler.SetSRTxGenMatrix(coll);
										}
									}
									// Any failure stops the loop at once; the rollback below then
									// undoes the whole batch.
									if(!result.IsSuccess)
									{
										break;
									}
								}
								else if(sReq != null && sReq.IsLoaded)
								{
									// Only logs in the grid collection whose CustomerLogKey is not
									// in the snapshot are copied. For example, with snapshot keys
									// 10 and 11 and grid keys 10, 11 and 12, only log 12 is copied
									// onto each other request.
									foreach(IServiceRequestLog srLog in (IServiceRequestLogCollection)this.CompList.GetByID(_SERVICE_REQUEST_LOG_COLLECTION))
									{
										bool exists = false;
										foreach(IServiceRequestLog log in exemptLogs)
										{
											//IF custserial IS THE SAME 
											if(log.CustomerLogKey == srLog.CustomerLogKey)
											{
												exists = true;
												break;
											}
										}
										if(!exists)
										{											
											IServiceRequestLog newLog = (IServiceRequestLog)
												this.NewComponent(_MONIKER_SERVICE_REQUEST_LOG);
											if(newLog != null)
											{
												// Copy and add results are accumulated, so a failure
												// here keeps the loop going but skips this request's
												// Update and then stops the outer loop.
												result = result + newLog.CopyFrom(srLog);
												if(result.IsSuccess)
												{
													newLog.ServiceRequest = sReq;
													result = result + newLog.Add();
												}
											}
										}
									}
									// Attachments on the primary request whose AttachmentKey is
									// not in the snapshot are copied in the same way, each new
									// attachment being linked to this request.
									foreach(IServiceRequestAttachments attachment in sr.LinkedAttachments)
									{
										bool exists = false;
										foreach(IServiceRequestAttachments storedAttachment in exemptAttachments)
										{
											if(storedAttachment.Attachment.AttachmentKey == attachment.Attachment.AttachmentKey)
											{
												exists = true;
												break;
											}
										}
										if(!exists)
										{								
											IServiceRequestAttachments newAttachment = (IServiceRequestAttachments)
												this.NewComponent(_MONIKER_SERVICE_REQUEST_INSPECTION_ATTACHMENTS);
											if(newAttachment != null)
											{
												result = result + newAttachment.CopyFrom(attachment);
												if(result.IsSuccess)
												{
													newAttachment.ServiceRequest = sReq;
													result = result + newAttachment.Add();
												}
											}
										}
									}
									// The primary request is the collection's first item, so by
									// this point re-inspection may already have cleared its
									// fields; the values saved before the loop are restored here
									// before this request is re-inspected too.
									bool? bShow = GetControlValueContaining(m_CheckBoxSRReInsp) as bool?;
									if(bShow.HasValue && bShow.Value)
									{
										sReq.StartDateTime = dtStart;
										sReq.InspectedDateTime = dtInspected;
										sReq.Inspector.EmployeeID = sInspector;
										sReq.Responsibility.Code = sResp;
										result = result + PopulateDataForReinspection(sReq);
									}
									else
									{
										// Without re-inspection, the other request takes the
										// primary request's dates and inspector and is marked
										// inspected.
										sReq.StartDateTime = sr.StartDateTime;
										sReq.InspectedDateTime = sr.InspectedDateTime;
										sReq.Inspector = sr.Inspector;
										sReq.WasInspected = true;
									}
									// A resolution is copied only when the primary request has a
									// non-blank resolution code.
									if(sr.Resolution != null && sr.Resolution.Code.Trim() != "")
									{
										sReq.Resolution.Code = sr.Resolution.Code;
										sReq.ResolvedDateTime = sr.ResolvedDateTime;
									}
									if(result.IsSuccess)
									{
										result = sReq.Update(ref coll);
										if(result.IsSuccess)
										{
											result = itemsHandler.SetSRTxGenMatrix(coll);
										}
									}
									if(!result.IsSuccess)
									{
										break;
									}
								}
							}
							// All requests are committed together; on any failure the rollback
							// result is added to the error and the method returns before
							// associated items are processed.
							if(result.IsSuccess)
							{
								result = sr.CommitTransaction(sr.GetHashCode().ToString());
							}
							else
							{
								result = result + sr.RollBackTransaction(sr.GetHashCode().ToString());
								return result;
							}
						}

						//Service Request logs and attachments were sucessfully added so move onto the associated items
						if(result.IsSuccess)
						{
							// Associated items are processed only after a successful commit.
							result = ProcessAssociatedItems(itemsHandler);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This function handles the situation whereby there can be more than one associated
		/// tx generated.
		/// </summary>
		/// <param name="itemsHandler"></param>
		/// <returns></returns>
		private Result ProcessAssociatedItems(AssociatedItemsHandler itemsHandler)
		{
			Result result = Result.Success;

			// An empty item hash goes straight to cleanup. Otherwise GetItemsToDisplay returns how
			// many items need showing and the index of one of them: zero goes to cleanup, one
			// shows a single prompt, and more open the to-do list applet; both of the last two
			// call PostTxGenCleanUp when done.
			if (itemsHandler.ItemsHash.Count > 0)
			{
				int index = 0;
				int count = itemsHandler.GetItemsToDisplay(out index);
				switch (count)
				{
					case 0:
						result = PostTxGenCleanUp();
						break;
					case 1:
						result = itemsHandler.ShowSinglePrompt(count, index, 
							new EventDelegate(this.PostTxGenCleanUp));
						break;
					default:
						result = CallChildApplet("Welririx.CRM.PostSRToDoListApplet",
							new EventDelegate(this.PostTxGenCleanUp), 
							new object[] {itemsHandler.ItemsHash, false});
						break;
				}
			}
			else
			{
				result = PostTxGenCleanUp();
			}

			return result;
		}

		/// <summary>
		/// This can be called directly from PostSRToDoListApplet [from PostTxGenApplet], but it 
		/// can also be called from PostSRApplet event handler via another applet.
		/// Yet another different ways to achieve similar result, but is extremely non-intuitive.
		/// </summary>
		/// <param name="p_args"></param>
		/// <returns></returns>
		public Result PostTxGenCleanUp(params object[] p_args)
		{
			Result rslt = Result.Success;

			// The view closes when the state value is missing or true; it stays open only after
			// OnFinish was called with true as its first argument.
			bool? closeWindow = 
				GetStateValue(m_STATE_CanCloseWindowAfterFinish) as bool?;

			if(!closeWindow.HasValue || closeWindow.Value) //Need to reset in case someone save data twice after edit from the main screen
			{
				rslt = CloseView();
			}

			return rslt;

		}


		/// <summary>
		/// Handles the onclick event of the Add WO icon link, which launches
		/// the create work order applet.
		/// </summary>
		/// <returns>Result object.</returns>
		public Result OnAddWorkOrder()
		{
			Result result = Result.Success;
			if (result.IsSuccess)
			{
				IServiceRequestCollection selectedSRCol = 
					(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

				if (selectedSRCol != null)
				{
					// One create work order applet is opened for each selected request whose type
					// allows work orders. Each receives a new request component carrying only the
					// primary key, and the results of all calls are combined.
					foreach(IServiceRequest sr in selectedSRCol)
					{
						if(sr.RequestType.AllowWorkOrder)
						{
							IServiceRequest tmpSR = (IServiceRequest)(this.NewComponent<IServiceRequest>());
							tmpSR.PrimaryKey = sr.PrimaryKey;
							result += CallChildApplet(
								"Welririx.WorkManagement.CreateWorkOrderApplet",
								null,
								new object[] { tmpSR, false });
						}
					}
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			return result;
		}

		/// <summary>
		/// Handles the onclick event of the Add Case icon link, which launches
		/// the Create Case applet.
		/// </summary>
		/// <returns>Result object.</returns>
		public Result OnAddCase()
		{
			Result result = Result.Success;
			if (result.IsSuccess)
			{
				IServiceRequestCollection selectedSRCol = 
					(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

				if (selectedSRCol != null)
				{
					// One create case applet is opened per request whose type allows cases,
					// passing its number; each call overwrites result, so the last call's result
					// is returned.
					foreach(IServiceRequest sr in selectedSRCol)
					{
						if(sr.RequestType.AllowCase)
						{
							result = CallChildApplet(
								"Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet",
								null,
								new object[] { sr.ServiceRequestNumber, false });
						}
					}
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			return result;
		}

		/// <summary>
		/// Handles the onclick event of the Add AssetInsp icon link, which launches
		/// the create asset inspection applet.
		/// </summary>
		/// <returns>Result object.</returns>
		public Result OnAddAssetInsp()
		{
			Result result = Result.Success;
			if (result.IsSuccess)
			{
				IServiceRequestCollection selectedSRCol = 
					(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

				if (selectedSRCol != null)
				{
					foreach(IServiceRequest sr in selectedSRCol)
					{
						if(sr.RequestType.AllowAssetInsp)
						{
							// The asset's own type is used when the request has an asset key above
							// 1; otherwise the request type's asset type is used when above 1. For
							// example, asset key 0 and request type asset type 5 open the applet
							// for type 5. If neither applies, a message naming the request number
							// is shown.
							if(sr.Asset.AssetKey > 1)
							{
								result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(sr.Asset.AssetType.AssetType, "S"), 
									null, new object[] {sr, false});
							}
							else if (sr.RequestType.AssetType.AssetType > 1)
							{
								result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(sr.RequestType.AssetType.AssetType, "S"), 
									null, new object[] {sr, false});
							}
							else
							{
								result = OpenMessageBox(this.LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", 
									typeof(PostSRToDoListApplet),new string[]{sr.ServiceRequestNumber.ToString()}) 
									+ Environment.NewLine + Environment.NewLine +
									this.LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", 
									typeof(PostSRToDoListApplet),new string[0]));
							}
						}
					}
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			return result;
		}

		/// <summary>
		/// Handles the onclick event of the Add OneOffCharge icon link, which launches
		/// the create one off charge applet.
		/// </summary>
		/// <returns>Result object.</returns>
		public Result OnAddOneOffCharge()
		{
			Result result = Result.Success;
			if (result.IsSuccess)
			{
				IServiceRequestCollection selectedSRCol = 
					(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

				if (selectedSRCol != null)
				{
					foreach(IServiceRequest sr in selectedSRCol)
					{
						// The Billing license is checked for each request, so a user without it
						// gets one message per selected request.
						if(this.CurrentUser.HasLicense(m_licOneOffCharge))
						{
							// An account key above 1 is required; the applet receives the account
							// key, the request number and the component list key of the primary
							// request.
							if(sr.Account.AccountKey > 1)
							{
								result = CallChildApplet(
									"Welririx.Billing.AddOneoffChargeApplet",
									null,
									new object[] {sr.Account.AccountKey, sr.ServiceRequestNumber, _COMPLIST_SERVICE_REQUEST, false});
							}
							else
							{
								result = OpenMessageBox(this.LoadLocalString("AcctNumRequiredDueToOOC", new string[0]));
							}
						}
						else
						{
							result = OpenMessageBox("User does not have Billing License to add One-Off-Charge");
						}
					}
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			return result;
		}

		/// <summary>
		/// OnToggleResolveSR - Disables eb if user does not want to resolve the SR.
		/// </summary>
		/// <returns></returns>
		public Result OnToggleResolveSR()
		{
			Result result = Result.Success;
			// Checking the box enables the resolution code and resolved date boxes and marks both
			// required; unchecking or a non-bool value does the opposite. Each call overwrites
			// result, so only the last command's result is returned.
			bool? bShow = GetControlValueContaining(m_CheckBoxSRResolution) as bool?;
			result = this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_EditBoxResolutionCode), "enabled", 
				(bShow.HasValue && bShow.Value)));
			result = this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_EditBoxResolutionCode), 
				"Required", (bShow.HasValue && bShow.Value)));
			result = this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_EditBoxResolvedDateTime), 
				"enabled", (bShow.HasValue && bShow.Value)));
			result = this.Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_EditBoxResolvedDateTime), 
				"Required", (bShow.HasValue && bShow.Value)));
			return result;
		}

		#endregion

		#region Helpers

		/// <summary>
		/// This function will be executed when user clicked on the "Submit SR Re-Insp is true"
		/// i.e. ToggleSubmitSRReInspAwaitingInsp == true, it will post an SR Insp record
		/// to capture the fact that we have provided inspection results, gotten an answer
		/// from the ConsColl on whether or not we want to request for re-inspection.
		/// </summary>
		/// <param name="p_ServiceRequest"></param>
		/// <returns></returns>
		private Result PopulateDataForReinspection(IServiceRequest p_ServiceRequest)
		{
			Result result = Result.Success;
			// Builds a new inspection record from the request's current start, inspected date,
			// inspector, responsibility and number, and adds it.
			if(p_ServiceRequest != null)
			{
				//Add SR Inspection
				IServiceRequestInspection srInsp =(IServiceRequestInspection)
					this.NewComponent(_MONIKER_SERVICE_REQUEST_INSPECTION, this.CurrentUser);
				if(srInsp != null)
				{
					srInsp.StartDateTime = p_ServiceRequest.StartDateTime;
					srInsp.CompleteDateTime = p_ServiceRequest.InspectedDateTime;
					srInsp.Inspector.EmployeeID = p_ServiceRequest.Inspector.EmployeeID;
					srInsp.Responsibility.Code = p_ServiceRequest.Responsibility.Code;
					srInsp.ServiceRequest.ServiceRequestNumber = p_ServiceRequest.ServiceRequestNumber;
					result = srInsp.Add();

					// Only after the record is added are the request's dates reset to DateTime(1,
					// 1, 1), its inspector cleared and WasInspected set false; responsibility is
					// kept. The request itself is not saved here, the caller's Update does that.
					if(result.IsSuccess)
					{
						DateTime minDateTime = 
							new DateTime(1, 1, 1);
						p_ServiceRequest.StartDateTime = minDateTime;
						p_ServiceRequest.InspectedDateTime = minDateTime;
						p_ServiceRequest.Inspector.EmployeeID = null;
						p_ServiceRequest.WasInspected = false;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadFleetEquipmentUsage(params object[] keys)
		{
			// keys must hold at least one element, the tab ID; the tab is filled with the fleet
			// equipment control, the cost collection reloaded for the state request number, and
			// the grid refreshed, each step only if the previous one succeeded.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/FleetEquipmentUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadFleetEquipmentInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_FLEETEQUIPMENT_GRID_ID);
			}
			return result;
		}
		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadPlantEquipmentUsage(params object[] keys)
		{
			// Same three steps as LoadFleetEquipmentUsage, for the plant equipment tab, collection
			// and grid.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/PlantEquipmentUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadPlantEquipmentInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_PLANTEQUIPMENT_GRID_ID);
			}
			return result;
		}
		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadExtraItemUsage(params object[] keys)
		{
			// Same three steps, for the extra item tab, collection and grid.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/ExtraItemUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadExtraItemInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_EXTRAITEM_GRID_ID);
			}
			return result;
		}
		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadLaborUsage(params object[] keys)
		{
			// Same three steps, for the labor tab, collection and grid.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/LaborUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadLaborInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_LABOR_GRID_ID);
			}
			return result;
		}
		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadToolUsage(params object[] keys)
		{
			// Same three steps, for the tool tab, collection and grid.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/ToolUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadToolInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_TOOL_GRID_ID);
			}
			return result;
		}
		/// <summary>
		/// This function reloads the linked resources grid after AddTab is clicked
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadVehicleUsage(params object[] keys)
		{
			// Same three steps, for the vehicle tab, collection and grid.
			Result result = Result.Success;
			result = this.FillTab((string)this.VContext.SourceID, keys[0] as string, this.PagePath + "/VehicleUsage.ascx");
			if (result.IsSuccess)
			{
				result = this.ReloadVehicleInspectionCostCollection();
			}
			if (result.IsSuccess)
			{
				result = this.SetResourceUsageGridStateProperty(_VEHICLE_GRID_ID);
			}
			return result;
		}


		/// <summary>
		/// Add a Inspection Log.
		/// </summary>
		/// <returns></returns>
		public Result AddInspectionLog()
		{
			Result rslt = Result.Success;

			IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(_COMPLIST_SERVICE_REQUEST);
			// The child applet receives its mode and key as one string, such as "ADD-1042" for
			// request 1042, and reloads the log grid when it returns.
			string sAppletState = "ADD-" + sr.ServiceRequestNumber.ToString();

			rslt = this.CallChildApplet("Welririx.CRM.InspectionLogApplet", 
				new EventDelegate(this.LoadInspectionLogGrid), sAppletState);

			return rslt;
		}

		/// <summary>
		/// Delete a Inspection Log.
		/// </summary>
		/// <returns></returns>
		public Result DeleteInspectionLog()
		{
			Result rslt = Result.Success;

			// The grid's full control name is found by suffix so its GridState can be read;
			// without deleted keys nothing happens.
			string sGridName = this.GetControlName(_INSPECTION_LOG_GRID_ID);
			GridState gs = this.GetControlValue(sGridName) as GridState;
			if (gs.DeletedKeys.Count == 0)
			{
				return rslt;
			}

			// Only the first deleted key is processed. For example, deleted keys "57" and "58"
			// delete only log 57.
			int customerLogKey = Converter.CastToInt(gs.DeletedKeys[0].ToString());
			IServiceRequestLog inspLog = (IServiceRequestLog)this.NewComponent(_MONIKER_SERVICE_REQUEST_LOG, 
				this.CurrentUser);

			if(inspLog != null && this.CurrentUser.HaveAccRight(m_accessPath_DeleteSRLog))
			{
				inspLog.CustomerLogKey = customerLogKey;
				rslt = inspLog.LoadByKey();

				// The log is deleted only if it loads and belongs to the reference request number
				// in state; a log of another request is left alone, yet the grid is still reloaded
				// because the result remains a success.
				if (rslt.IsSuccess && ! rslt.IsNoDataFound
					&& inspLog.ServiceRequest != null
					&& inspLog.ServiceRequest.ServiceRequestNumber == 
						Converter.CastToInt(GetStateValue(_STATE_REF_SERVICE_REQUEST_NUMBER)))
				{
					rslt = inspLog.Delete();
				}

				if(rslt.IsSuccess)
				{
					rslt = this.LoadInspectionLogGrid();
				}
			}
			return rslt;
		}

		/// <summary>
		/// Edit a Inspection Log.
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result EditInspectionLog(params object[] keys)
		{
			Result rslt = Result.Success;
			// Opens the log applet in edit mode for the clicked key, such as "EDIT-57", and
			// reloads the grid when it returns.
			string sAppletState = "EDIT-" + keys[0].ToString();

			rslt = this.CallChildApplet("Welririx.CRM.InspectionLogApplet", 
				new EventDelegate(this.LoadInspectionLogGrid), sAppletState);

			return rslt;
		}

		/// <summary>
		/// Loads Inspection Log grid.
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result LoadInspectionLogGrid(params object[] keys)
		{
			Result rslt = Result.Success;
			IServiceRequestLogCollection srLogCol = 
				(IServiceRequestLogCollection)this.CompList.GetByID(_SERVICE_REQUEST_LOG_COLLECTION);
			IServiceRequestCollection selectedSRCol = 
				(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
				
			if (srLogCol != null && selectedSRCol != null)
			{
				// The collection is emptied and reloaded for the reference request number in state
				// on every call, so the grid always reflects the stored logs.
				srLogCol.MaxRecords = 0;
				rslt = srLogCol.Clear();

				if(rslt.IsSuccess)
				{
					if(selectedSRCol.Count == 1)
					{
						srLogCol.ServiceRequest = 
							Converter.CastToInt(GetStateValue(_STATE_REF_SERVICE_REQUEST_NUMBER));
						rslt = srLogCol.Load();

						if(rslt.IsSuccess)
						{
							rslt = SetGridStateProperty(_INSPECTION_LOG_GRID_ID);
						}
					}
					else
					{
						// With several requests the same load is followed by removing every log
						// found in the snapshot, so only logs added this session are shown. For
						// example, stored logs 10, 11 and 12 with 10 and 11 in the snapshot leave
						// only 12. These are the logs OnFinish copies to the other requests.
						srLogCol.ServiceRequest = 
							Converter.CastToInt(GetStateValue(_STATE_REF_SERVICE_REQUEST_NUMBER));
						rslt = srLogCol.Load();

						if(rslt.IsSuccess)
						{
							IServiceRequestLogCollection exemptLogs = 
								(IServiceRequestLogCollection)this.CompList.GetByID(m_EXEMPT_SERVICE_REQUEST_LOGS);

							if(exemptLogs != null)
							{
								foreach(IServiceRequestLog exemptLog in exemptLogs)
								{
									foreach(IServiceRequestLog log in srLogCol)
									{
										if(log.CustomerLogKey == exemptLog.CustomerLogKey)
										{							
											rslt += srLogCol.Remove(log);
											// The inner loop ends right after Remove, so
											// enumeration never continues over the changed
											// collection.
											break;
										}
									}
								}
							}
							rslt = SetGridStateProperty(_INSPECTION_LOG_GRID_ID);
						}
					}
				}
			}
			else
			{
				// A missing log or selected collection is treated as an expired session.
				rslt = this.HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// A private accessor property. Checks the Log type to see if it has value.
		/// Or if log type is not mandatory.
		/// </summary>
		private bool IsLogTypeSet
		{
			get
			{
				bool isSet = true;
				// Lazy load from AppletContainer.
				Result tmpRslt;

				// The log applet is located by moniker and an instance is obtained for the current
				// page and data; a failure to get it throws a ResultException instead of returning
				// false.
				VisualDelegate appletDel = this.FindChild("Welririx.CRM.InspectionLogApplet");
				VisualApplet tmpApplet;
				tmpRslt = VisualApplet.GetAppletInstance(out tmpApplet, 
					new VisualContext((string)null, this.Page, (Hashtable)null, appletDel.AppletID, appletDel.Moniker, this.VContext.Data));
				InspectionLogApplet logApplet = tmpApplet as InspectionLogApplet;
				if (!tmpRslt.IsSuccess)
				{
					throw new ResultException(tmpRslt);
				}
				
				// Validate form. may be problem for dynamic controls.
				if (tmpRslt.IsSuccess)
				{
					// Missing control values become empty strings. The property is false only when
					// comments exist without a log type; for example, an empty type with comments
					// "checked drain" gives false, while both empty gives true.
					string logType = (logApplet.GetControlValContaining("ebLogType") ?? "").ToString();
					string comments = (logApplet.GetControlValContaining("hcLogComments") ?? "").ToString();

					if (string.IsNullOrEmpty(logType) && !string.IsNullOrEmpty(comments))
					{
						isSet = false;
					}
				}
				return isSet;
			}
		}

		#endregion

		#region misc private functions

		/// <summary>
		/// Get control from viewstate by stripping off the prefix portion.
		/// </summary>
		/// <param name="sName"></param>
		/// <returns></returns>
		private string GetControlName(string sName)
		{
			string sKey = "";
			// Returns the first control value key that ends with the given ID, such as a prefixed
			// key ending in gdInspectionLog, or an empty string when none matches.
			IDictionaryEnumerator enumerator = VContext.ControlValues.GetEnumerator();

			if (enumerator != null)
			{
				while(enumerator.MoveNext())
				{
					if (enumerator.Key.ToString().EndsWith(sName))
					{
						sKey = enumerator.Key.ToString();
						break;
					}
				}
			}	
			return sKey;
		}


		/// <summary>
		/// Set the Search Results grid GridState from the control in the ViewState.
		/// </summary>
		/// <param name="p_gridID"></param>
		/// <returns></returns>
		private Result SetGridStateProperty(string p_gridID)
		{
			Result rslt = Result.Success;
			string sGridName = this.GetControlName(p_gridID);

			// An empty name means the grid has no value in the view context, so nothing is
			// refreshed and success is returned.
			if (sGridName != null && sGridName.Length > 0)
			{
				GridState gStateCntrl = 
					this.GetControlValue(sGridName) as GridState;
				if(gStateCntrl != null)
				{
					rslt = gStateCntrl.Refresh(true);
				}
			}

			return rslt;
		}

		
		/// <summary>
		/// Load Data to a grid - 
		/// this could be a normal grid or a GridState.
		/// When called from PagingControl, this grid should be
		/// a GridState.
		/// </summary>
		/// <param name="table"></param>
		/// <returns></returns>
		private Result LoadDataToGrid(DataTablePager table, 
			string sGridName)
		{
			Result rslt = Result.Success;
			
			// A GridState value is filled when one exists under the name; otherwise the Grid
			// control is looked up and filled. A missing grid or a null table gives error result
			// 32004.
			if (table != null)
			{

				GridState gStateCntrl = 
					this.GetControlValue(sGridName) as GridState;
				if(gStateCntrl != null)
				{
					rslt = gStateCntrl.AddData(table);
				}
				else
				{
					Grid gridCntrl = (Grid) FindControl(sGridName); 
					if (gridCntrl != null)
					{				
						rslt = gridCntrl.AddData(table, false);
					}
					else
					{
						rslt = new Result(32004, ResultSeverity.Error, "Invalid grid found while loading search results.");
					}
				}
			}
			else
			{
				rslt = new Result(32004, ResultSeverity.Error, "Invalid data table found while loading search results.");
			}
		
			return rslt;
		}		

		/// <summary>
		/// Handles session expiration.
		/// </summary>
		/// <returns></returns>
		private Result HandleSessionExpiration()
		{
			Result rslt = Result.Success;
			// The view is closed only if the message box could be opened.
			rslt = this.OpenMessageBox("Your session has expired.");

			if (rslt.IsSuccess)
			{
				rslt = this.CloseView();
			}	
			return rslt;
		}

		/// <summary>
		/// Loads service request data for grid display and apply securities.
		/// </summary>
		/// <param name="p_serviceRequestNumbers"></param>
		/// <returns></returns>
		private Result PopulateSRComponentsNGrid(int[] p_serviceRequestNumbers)
		{
			Result rslt = Result.Success;
			IServiceRequestCollection serviceRequestCol = 
				(IServiceRequestCollection)this.CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

			// populate grid with the info obtained from service request list in VC.                                          
			if (serviceRequestCol.Count > 0)
			{
				serviceRequestCol.Clear();
			}

			if (p_serviceRequestNumbers != null)
			{
				IServiceRequest serviceRequestTmp = null;
				// Numbers are loaded in input order, and a request is added only when the
				// accumulated result is a success with data found, so the first number that loads
				// becomes the collection's first element. The grid is refreshed once after all
				// numbers are processed.
				foreach (int key in p_serviceRequestNumbers)
				{
					serviceRequestTmp = (IServiceRequest) this.NewComponent( _MONIKER_SERVICE_REQUEST);
					if (serviceRequestTmp != null)
					{
						serviceRequestTmp.ServiceRequestNumber = key;
						rslt += serviceRequestTmp.LoadByKey();
						if (rslt.IsSuccess && ! rslt.IsNoDataFound)
						{
							rslt += serviceRequestCol.Add(serviceRequestTmp);
						}
					}
				}
				rslt += this.SetGridStateProperty(m_GridServiceRequest);
			}
			return rslt;
		}


		/// <summary>
		/// Since contractor cost is largely irrelevant in CRM Applets, the resource collection
		/// will not be used nor refreshed throughout the overall applet.
		/// </summary>
		/// <returns></returns>
		private Result ReloadContractorInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Clears the contractor cost collection and loads it for the request number in state;
			// a missing collection is treated as an expired session.
			IContractorInspectionCostCollection conColl = 
				(IContractorInspectionCostCollection)this.CompList.GetByID(_CONTRACTOR);
			if (conColl != null)
			{
				rslt = conColl.Clear();
				if(rslt.IsSuccess)
				{
					conColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = conColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Fleet Equipment resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadFleetEquipmentInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Clears and reloads the fleet equipment costs for the request number in state; the
			// other Reload methods follow the same steps for their own collection keys.
			IFleetEquipmentInspectionCostCollection feColl = 
				(IFleetEquipmentInspectionCostCollection)this.CompList.GetByID(_FLEET_EQUIPMENT);
			
			if (feColl != null)
			{
				rslt = feColl.Clear();
				if(rslt.IsSuccess)
				{
					feColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = feColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Plant Equipment resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadPlantEquipmentInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Plant equipment costs, reloaded for the state request number.
			IPlantEquipmentInspectionCostCollection peColl = 
				(IPlantEquipmentInspectionCostCollection)this.CompList.GetByID(_PLANT_EQUIPMENT);

			if (peColl != null)
			{
				rslt = peColl.Clear();
				if(rslt.IsSuccess)
				{
					peColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = peColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Extra Item resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadExtraItemInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Extra item costs, reloaded for the state request number.
			IExtraItemInspectionCostCollection eiColl = 
				(IExtraItemInspectionCostCollection)this.CompList.GetByID(_EXTRA_ITEM);
			if (eiColl != null)
			{
				rslt = eiColl.Clear();
				if(rslt.IsSuccess)
				{
					eiColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = eiColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Labor resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadLaborInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Labor costs, reloaded for the state request number.
			ILaborInspectionCostCollection labColl = 
				(ILaborInspectionCostCollection)this.CompList.GetByID(_LABOR);
			if (labColl != null)
			{
				rslt = labColl.Clear();
				if(rslt.IsSuccess)
				{
					labColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = labColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Tool resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadToolInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Tool costs, reloaded for the state request number.
			IToolInspectionCostCollection toolColl = 
				(IToolInspectionCostCollection)this.CompList.GetByID(_TOOL);
			if (toolColl != null)
			{
				rslt = toolColl.Clear();
				if(rslt.IsSuccess)
				{
					toolColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = toolColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function reloads the Vehicle resource collection.
		/// </summary>
		/// <returns></returns>
		private Result ReloadVehicleInspectionCostCollection()
		{
			Result rslt = Result.Success;

			// Vehicle costs, reloaded for the state request number.
			IVehicleInspectionCostCollection vhColl = 
				(IVehicleInspectionCostCollection)this.CompList.GetByID(_VEHICLE);
			if (vhColl != null)
			{
				rslt = vhColl.Clear();
				if(rslt.IsSuccess)
				{
					vhColl.ServiceRequest = 
						Converter.CastToInt(GetStateValue(
						"ServiceRequestNumber"));
					rslt = vhColl.Load();
				}
			}
			else
			{
				rslt = HandleSessionExpiration();
			}
			return rslt;
		}

		/// <summary>
		/// This function sets the grid state property based on the supplied grid id.
		/// </summary>
		/// <param name="sGridID"></param>
		/// <returns></returns>
        private Result SetResourceUsageGridStateProperty(string sGridID)
		{
			Result rslt = Result.Success;
			// Unlike SetGridStateProperty, the control value is looked up even when no name
			// matched; the grid is refreshed only if a GridState comes back.
			string sGridName = this.GetControlName(sGridID);

			GridState gStateCntrl = 
				this.GetControlValue(sGridName) as GridState;
			if(gStateCntrl != null)
			{
				rslt = gStateCntrl.Refresh(true);
			}
			return rslt;
		}

        #endregion

    }
}
