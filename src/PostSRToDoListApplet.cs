/*
 * Shows a pop-up grid of service requests whose follow-up transactions (work order, case, asset
 * inspection, one-off charge) still need to be created or retried, and launches the matching
 * create or viewer applets. A caller builds the shared matrix with SetSRTxGenMatrix. The matrix is
 * a hashtable from service request number to a four-slot object array, and the caller passes it to
 * InitView, which copies it into view state. InitialLoad and RefreshGrid render one row per
 * request with a pending action. The OnAdd handlers read a slot to decide whether to create, offer
 * a retry, or open a viewer. Child applets report back through RefreshGrid or OnFinishedPromptTx,
 * which write the created object into its slot via ReviseTxCreationMatrix, and RefreshGrid closes
 * the view once no rows remain.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.WorkManagement;
using Welririx.CDR.CodeEnforcement;
using Welririx.AssetManagement;
using Welririx.Core.Data.Paging;
using System.Data;
using Welririx.Billing;
using Welririx.Core.Data;


namespace Welririx.CRM
{
	/// <summary>
	/// Slot 0 holds the work order, 1 the case, 2 the asset inspection and 3 the one-off charge.
	/// Each slot holds either a HowToCreateBusObj setting, the saved component, or an object array
	/// recording a failure: a Result, or for the case slot a Hashtable[] plus a case number string.
	/// </summary>
	public class PostSRToDoListApplet : ChildVisualApplet 
	{
		#region constant string declarations
		//UI Moniker Info
		private const string m_Grid_ToDoList_ID				= "gdPostSRToDoList";
		/// <summary>
		/// Close button whose click rule and client id are queued by the auto-close script in
		/// InitialLoad.
		/// </summary>
		private const string m_btn_Close					= "btnClose";
		/// <summary>
		/// Label that receives the completion text when there is no navigation bar; a message box
		/// is used if the label is not found.
		/// </summary>
		private const string m_lbl_Prompt					= "lblPrompt";

		/// <summary>
		/// State key for the same-window flag passed to InitView.
		/// </summary>
		private const string m_STATE_IsSameWindow			= "IsSameWindow";

		/// <summary>
		/// State key of the hashtable mapping each service request number to its four-slot array;
		/// every handler treats its absence as an expired session.
		/// </summary>
		private const string m_STATE_TxCreationMatrix		= "TxCreationMatrix";


		//moniker constants
		private const string m_MONIKER_SERVICE_REQUEST		= "Welririx.CRM.ServiceRequest";
		/// <summary>
		/// Prefix joined with a method name to form the per-method counter keys used by
		/// IncRefCount, DecRefCount and GetRefCount.
		/// </summary>
		private const string m_STATE_ObjectRefCount			= "ObjectReferenceCount.";
		private const string m_OneOffChargeApplet			= "Welririx.Billing.AddOneoffChargeApplet";
		private const string m_licOneOffCharge				= "Billing";
		private const string m_accessPath_AddNewOneOffCharge	= "CRM/Customer Service/Service Requests/Lookup Service Requests/One-off Charge/Create";
		#endregion constant string declarations

		/// <summary>
		/// Page loaded by OpenWindow in InitView, relative to PagePath.
		/// </summary>
		protected override string PageUrl
		{
			get { return PagePath + @"/PostSRToDoList.aspx"; }
		}

		/// <summary>
		/// Builds the four-slot array for one service request. A non-null Result with a saved
		/// object (key above 1) stores the object. A Result without one stores new Object[]{result}
		/// so a retry can be offered later. No Result with an unsaved object stores the request
		/// type's HowToCreate setting. Example: WorkOrderNumber 0 with no result gives slot 0 =
		/// HowToCreateWO.
		/// </summary>
		public static void SetSRTxGenMatrix(System.Collections.Hashtable oServiceRequestNumbersWithTxGen,
										IServiceRequest oServiceRequest,
										IWorkOrder oWorkOrder,		Result oResWorkOrder,
										Welririx.CDR.CodeEnforcement.ICase oCase,			Result oResCase,
										IAssetInspection oAssetInsp,	Result oResAssetInsp,
										IOneoffCharge oOneoffCharge,	Result oResOneoffCharge)
		{
			// With no matrix there is nowhere to record the array, so return at once.
			if(oServiceRequestNumbersWithTxGen == null) return;

			// Every slot starts as Nothing, so a transaction whose arguments match none of the
			// branches below leaves its slot Nothing.
			Object[] txArray =	{HowToCreateBusObj.Nothing, HowToCreateBusObj.Nothing, HowToCreateBusObj.Nothing, HowToCreateBusObj.Nothing};
			IServiceRequestType oRequestType = oServiceRequest.RequestType;

			// The same three-way rule is applied to each slot; the else binding means the
			// HowToCreate fallback runs only when no Result was passed.
			if(oResWorkOrder != null)
				if(oWorkOrder != null && oWorkOrder.WorkOrderNumber > 1)
					txArray[0] = oWorkOrder;
				else
					txArray[0] = new Object[]{oResWorkOrder};
			else if(oWorkOrder != null && oWorkOrder.WorkOrderNumber <= 1)
				txArray[0] = oRequestType.HowToCreateWO;

			if(oResCase != null)
				if(oCase != null && oCase.CaseKey > 1)
					txArray[1] = oCase;
				else
					txArray[1] = new Object[]{oResCase};
			else if(oCase != null && oCase.CaseKey <= 1)
				txArray[1] = oRequestType.HowToCreateCase;

			if(oResAssetInsp != null)
				if(oAssetInsp != null && oAssetInsp.CommonInspectionKey > 1)
					txArray[2] = oAssetInsp;
				else
					txArray[2] = new Object[]{oResAssetInsp};
			else if(oAssetInsp != null && oAssetInsp.CommonInspectionKey <= 1)
				txArray[2] = oRequestType.HowToCreateInsp;

			// This slot differs from the other three: an Error result with code 1053000 is not
			// wrapped, so the slot stays Nothing and cannot by itself cause the request to be
			// listed.
			if(oResOneoffCharge != null)
			{
				if(oOneoffCharge != null && oOneoffCharge.OneoffChargeKey > 1)
					txArray[3] = oOneoffCharge;
				else if(oResOneoffCharge.Severity != ResultSeverity.Error || oResOneoffCharge.Code != 1053000)
					txArray[3] = new Object[]{oResOneoffCharge};
			}
			else if(oOneoffCharge != null && oOneoffCharge.OneoffChargeKey <= 1)
				txArray[3] = oRequestType.HowToCreateOOC;

			// The array is stored as soon as one slot holds anything other than Nothing,
			// overwriting any earlier entry for the same request number. If all four are Nothing,
			// no entry is written.
			foreach(Object txObj in txArray)
				if(!(txObj is HowToCreateBusObj) || (HowToCreateBusObj)txObj != HowToCreateBusObj.Nothing)
				{
					oServiceRequestNumbersWithTxGen[oServiceRequest.ServiceRequestNumber] = txArray;
					return;
				}
		}

		/// <summary>
		/// Called after a prompted transaction finishes. p_args is expected as the created
		/// component followed by the service request, which ReviseTxCreationMatrix uses to update
		/// that request's slot. The grid is not redrawn here.
		/// </summary>
		public Result OnFinishedPromptTx(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}
			ReviseTxCreationMatrix(TxCreationMatrix, p_args);

			return result;
		}

		/// <summary>
		/// Clears the component list only after the base defaults succeed, so a base failure is
		/// returned unchanged.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			if(result.IsSuccess)
			{
				result = CompList.Clear();
			}

			return result;
		}
		/// <summary>
		/// Removes the state entries this applet owns. Only the counter for the method name
		/// PostAutoTx is cleared, not counters kept under other method names.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue(m_STATE_TxCreationMatrix);
			this.ClearStateValue(m_STATE_IsSameWindow);
			this.ClearStateValue(m_STATE_ObjectRefCount + "PostAutoTx");
		}

		public override Result CleanUp()
		{
			Result result = Result.Success;

			result = base.CleanUp();

			return result;
		}

		/// <summary>
		/// Opens the view with an empty matrix, so InitialLoad renders an empty grid and takes its
		/// no-rows path.
		/// </summary>
		public override Result InitView()
		{
			return InitView(new System.Collections.Hashtable(), false);
		}
		/// <summary>
		/// Copies the caller's matrix into state before the page loads. Keys must be ints and
		/// values object arrays, or the casts below throw.
		/// </summary>
		public Result InitView(System.Collections.Hashtable p_TxCreationMatrix, bool p_IsSameWindow)
		{
			Result result = Result.Success;

			// Each array is copied element by element, so slot changes made later by InitialLoad
			// and ReviseTxCreationMatrix go to the copy and not to the caller's arrays; the
			// components inside are shared, not cloned.
			System.Collections.Hashtable TxCreationMatrix = new System.Collections.Hashtable(p_TxCreationMatrix.Count);
			Object[] oTxArray, oTxArrayCopy;
			foreach(int key in p_TxCreationMatrix.Keys)
			{
				oTxArray = (Object[])p_TxCreationMatrix[key];
				oTxArrayCopy = new Object[oTxArray.Length];
				for(int i = 0; i < oTxArray.Length; i++)
				{
					oTxArrayCopy[i] = oTxArray[i];
				}
				TxCreationMatrix.Add(key, oTxArrayCopy);
			}

			// The window is opened first and both state values are saved after it; the caller
			// receives OpenWindow's result.
			result = OpenWindow(PageUrl, 800, 636);
			this.SaveStateValue(m_STATE_IsSameWindow, p_IsSameWindow);

			this.SaveStateValue(m_STATE_TxCreationMatrix, TxCreationMatrix);

			return result;
		}
		/// <summary>
		/// Fills the grid on first load from the matrix saved by InitView.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = base.InitialLoad();

			if(result.IsSuccess)
			{
				IsClean = true;

				System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
				if(TxCreationMatrix == null)
				{
					result = HandleSessionExpiration();
					return result;
				}

				// Both the grid and a reusable service request component are needed; if either is
				// missing, the grid is left unfilled and the base result is returned.
				Grid oGrid_SQP = (Grid)FindControl(m_Grid_ToDoList_ID);
				IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
				if(oGrid_SQP != null && oServiceRequest != null)
				{	// Fill in Grid Data
					// Columns 0-3 describe the request and columns 4-7 hold the action text for
					// matrix slots 0-3, in that order.
					System.Data.DataTable myDataTable = new System.Data.DataTable();
					myDataTable.Columns.Add("gcServiceRequestNumber", typeof(int));
					myDataTable.Columns.Add("gcServiceRequestType", typeof(string));
					myDataTable.Columns.Add("gcWasInspected", typeof(bool));
					myDataTable.Columns.Add("gcIsResolved", typeof(bool));
					myDataTable.Columns.Add("gcCreateWO", typeof(string));
					myDataTable.Columns.Add("gcCreateCase", typeof(string));
					myDataTable.Columns.Add("gcCreateAssetInsp", typeof(string));
					myDataTable.Columns.Add("gcCreateOOC", typeof(string));

					// A null navigation bar changes how Default slots are shown and how an empty
					// grid is handled.
					NavigationBar naviBar = Page.FindNaviBar();
					foreach(int intSvcRequestNumber in TxCreationMatrix.Keys)
					{
						// The same component is cleared and reloaded for each key.
						result = oServiceRequest.Clear();
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
						result += oServiceRequest.LoadByKey();
						if(result.IsSuccess)
						{
							System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
							// Row values; the action cells start empty and stay empty for slots
							// that already hold a component or are set to Nothing.
							Object[] firstThreeCols = {	oServiceRequest.ServiceRequestNumber,
														oServiceRequest.RequestType.RequestType,
														oServiceRequest.WasInspected,
														oServiceRequest.IsResolved,
														"", "", "", ""};
							// Maps slot i to column 4+i: Prompt gives Create, Default gives
							// Creating, and an object array (a recorded failure) gives
							// Error/Retry. Example: slots {WorkOrder, Prompt, Nothing, Object[]}
							// give blank, Create, blank, Error/Retry.
							for(int i = 0; i < txArray.Length; i++)
							{
								if(txArray.GetValue(i) is IComponent) continue;

								if(txArray.GetValue(i) is HowToCreateBusObj)
								{
									HowToCreateBusObj hToCreateBusObj = (HowToCreateBusObj)txArray.GetValue(i);
									// Without a navigation bar, Default is treated as Prompt. It
									// shows Create, and the slot is rewritten to Prompt so the
									// OnAdd handlers open the create applet for it.
									if ((hToCreateBusObj == HowToCreateBusObj.Prompt) ||
										((naviBar == null) && (hToCreateBusObj == HowToCreateBusObj.Default)))
									{
										firstThreeCols[4+i] = "Create";
										if(naviBar == null)
										{
											txArray.SetValue(HowToCreateBusObj.Prompt, i);
										}
									}
									else if((HowToCreateBusObj)txArray.GetValue(i) == HowToCreateBusObj.Default)
									{
										firstThreeCols[4+i] = "Creating";
									}
								}
								else
								{
									firstThreeCols[4+i] = "Error/Retry";
								}
							}
							//display the service request only if there is an action to be performed.
							for(int i = 4; i < firstThreeCols.Length; i++)
							{
								// A request is listed only when at least one action column is
								// non-empty; the loop stops at the first one, so the row is added
								// once.
								if(((string)firstThreeCols[i]).Length > 0)
								{
									myDataTable.Rows.Add(firstThreeCols);
									break;
								}
							}
						}
						else
						{
							// A load failure returns mid-loop, so rows gathered so far are never
							// handed to the grid.
							return result;
						}
					}

					// The table is wrapped in a pager and given to the grid even when it has no
					// rows.
					DataTablePager objDtPager = new DataTablePager(myDataTable);
					result = oGrid_SQP.AddData(objDtPager, false);
					// When nothing is left to do, a client script closes the view if there is a
					// navigation bar; otherwise the user is told all transactions were processed.
					if (myDataTable.Rows.Count == 0)
					{
						if(naviBar != null)
						{
							Button oBtnClose = FindControl(m_btn_Close) as Button;
							// Falls back to DefaultCloseRule and btn_Close when the button, its
							// rule or its client id is missing.
							string sRule = (oBtnClose == null) || (String.IsNullOrEmpty(oBtnClose.ClickRuleId)) ? "DefaultCloseRule" : oBtnClose.ClickRuleId;
							string sBtn = (oBtnClose == null) || (String.IsNullOrEmpty(oBtnClose.ClientID)) ? "btn_Close" : oBtnClose.ClientID;
							// The script polls every 100 ms until cview's body tabIndex is no
							// longer -1, then queues the close click rule for the button; the last
							// queueEvent argument is the literal false.
							result += Page.AddCommand(new CmdRenderScript(@"function ClickCloseButton() {" +
															@"if (cview.document.body.tabIndex != -1) { setTimeout(ClickCloseButton, 100); return; }; " +
															@"queueEvent(""" + sRule + @""", """ + sBtn + @""", null, null, " + false.ToString().ToLower() + @"); " +
															@"}; setTimeout(ClickCloseButton, 100);"));
						}
						else
						{
							Label oLblPrompt = FindControl(m_lbl_Prompt) as Label;
							if (oLblPrompt != null)
							{
								oLblPrompt.Text = "All transaction(s) were processed.";
							}
							else
							{
								result += OpenMessageBox("All transaction(s) were processed.");
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Counts the slots, across all requests, that still need user action: a Prompt setting, or
		/// any value that is neither the enum nor a component. index returns the slot number of the
		/// last one counted, so it is meaningful only when the count is 1. Example: one request
		/// with {Nothing, Prompt, WorkOrder, Nothing} returns 1 with index 1.
		/// </summary>
		public static int GetItemsToDisplay(System.Collections.Hashtable p_TxCreationMatrix, out int index)
		{
			int itemsToDisplay = 0;
			index = 0;

			foreach(int intSvcRequestNumber in p_TxCreationMatrix.Keys)
			{
				System.Array txArray = (System.Array)p_TxCreationMatrix[intSvcRequestNumber];
				for(int i = 0; i < txArray.Length; i++)
				{
					// Exact type check: enum values other than Prompt, including Default and
					// Nothing, are not counted.
					if (txArray.GetValue(i).GetType() == typeof(HowToCreateBusObj))
					{
						if((HowToCreateBusObj)txArray.GetValue(i) == HowToCreateBusObj.Prompt)
						{
							index = i;
							itemsToDisplay++;
						}
					}
					else
					{
						// A non-enum value that is not a component, such as an object array
						// wrapping a Result, counts as pending.
						IComponent dataObj = txArray.GetValue(i) as IComponent;
						if (dataObj == null)
						{
							index = i;
							itemsToDisplay++;
						}
					}
				}
			}

			return itemsToDisplay;
		}

		/// <summary>
		/// When the matrix holds exactly one pending item, opens its create applet directly instead
		/// of listing it. With zero or several pending items, returns Success without doing
		/// anything.
		/// </summary>
		private Result KickOffPromptTx(System.Collections.Hashtable p_TxCreationMatrix)
		{
			Result result = Result.Success;

			int index = 0;
			int itemsToDisplay = GetItemsToDisplay(p_TxCreationMatrix, out index);
			if (itemsToDisplay != 1)
			{
				return result;
			}

			// Slots 0 to 3 are handled in order for each request; a slot is acted on when it is
			// Prompt or when its number equals the index from GetItemsToDisplay.
			foreach(int intSvcRequestNumber in p_TxCreationMatrix.Keys)
			{
				System.Array txArray = (System.Array)p_TxCreationMatrix[intSvcRequestNumber];
				IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
				oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
				Object txObj;

				if(result.IsSuccess)
				{
					txObj = txArray.GetValue(0);
					if((txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt) ||
					   (itemsToDisplay == 1 && index == 0))
					{
						// OnFinishedPromptTx then receives a newly made work order component and
						// the request; ReviseTxCreationMatrix applies it to slot 0 only if the
						// component's primary key is above 1.
						result += OpenApplet("Welririx.WorkManagement.CreateWorkOrderApplet", oServiceRequest, false);
						if(result.IsSuccess)
						{
							result += OnFinishedPromptTx(NewComponent("Welririx.WorkManagement.WorkOrder"), oServiceRequest);
						}
					}
				}
				if(result.IsSuccess)
				{
					txObj = txArray.GetValue(1);
					if((txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt) ||
						(itemsToDisplay == 1 && index == 1))
					{
						// The case create applet is given the request number, not the component.
						result += OpenApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", intSvcRequestNumber, false);
						if(result.IsSuccess)
						{
							result += OnFinishedPromptTx(NewComponent("Welririx.CDR.CodeEnforcement.Case"), oServiceRequest);
						}
					}
				}
				if(result.IsSuccess)
				{
					txObj = txArray.GetValue(2);
					if((txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt) ||
						(itemsToDisplay == 1 && index == 2))
					{
						// Slots 2 and 3 need the loaded request (asset, request type, account).
						// These branches assign result instead of adding to it, so earlier
						// warnings are replaced; a request with no data found is skipped.
						result = oServiceRequest.LoadByKey();
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							// The inspection applet moniker comes from the request's own asset
							// type when it has an asset (key above 1), otherwise from the request
							// type's asset type; with neither, a message explains why no
							// inspection is created.
							if(oServiceRequest.Asset.AssetKey > 1)
								result = OpenApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.Asset.AssetType.AssetType, "S"), oServiceRequest, false);
							else if(oServiceRequest.RequestType.AssetType.AssetType > 1)
								result = OpenApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.RequestType.AssetType.AssetType, "S"), oServiceRequest, false);
							else
							{
								result = OpenMessageBox(LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", new string[]{oServiceRequest.ServiceRequestNumber.ToString()}) +
														Environment.NewLine + Environment.NewLine +
														LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", new string[0]));
							}
							// OnFinishedPromptTx runs whenever the applet or message box call
							// succeeded, including the no-asset-type case.
							if(result.IsSuccess)
							{
								result = OnFinishedPromptTx(NewComponent("Welririx.AssetManagement.AssetInspection"), oServiceRequest);
							}
						}
					}
				}
				if(result.IsSuccess)
				{
					txObj = txArray.GetValue(3);
					if((txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt) ||
						(itemsToDisplay == 1 && index == 3))
					{
						result = oServiceRequest.LoadByKey();
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							// A one-off charge needs an account key above 1; the applet receives
							// the account key, the request number, the text ServiceRequest and
							// false.
							if(oServiceRequest.Account.AccountKey > 1)
							{
								result += OpenApplet(m_OneOffChargeApplet, oServiceRequest.Account.AccountKey, oServiceRequest.ServiceRequestNumber, "ServiceRequest", false);
							}
							else
							{
								result = OpenMessageBox("One-Off-Charge cannot be created for Service Request: " + oServiceRequest.ServiceRequestNumber +
														Environment.NewLine + Environment.NewLine +
														"Valid Account Number is missing.");
							}
						}
						if(result.IsSuccess)
						{
							result += OnFinishedPromptTx(NewComponent("Welririx.Billing.OneoffCharge"), oServiceRequest);
						}
					}
				}
				// Stops at the first request whose steps failed, leaving later requests untouched.
				if(!result.IsSuccess) return result;
			}

			return result;
		}

		/// <summary>
		/// Links the charge returned by the one-off charge applet to the grid's selected request
		/// through an OOCServiceRequest Add, then records it with OnFinishedPromptTx. p_Return[0]
		/// carries the charge key; a missing return value or an unresolved grid selection yields
		/// error code 1053998.
		/// </summary>
		public Result OnCloseAddOOC(params object[] p_Return)
		{
			Result result = Result.Success;

			if (p_Return != null && p_Return.Length > 0)
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					// The selected grid key is the request number; a non-int key gives null and an
					// error result.
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber.Value;
						result = oServiceRequest.LoadByKey();

						if (oServiceRequest != null)
						{
							IOOCServiceRequest oOOCServiceRequest = (IOOCServiceRequest)ServerApplication.NewComponent("Welririx.Billing.OOCServiceRequest", null, CurrentUser);
							IOneoffCharge oOneoffCharge = (IOneoffCharge)ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", null, CurrentUser);
							if (oOneoffCharge != null)
							{
								// The charge is loaded only when the returned key is set and above
								// 1.
								int iOOCKey = Converter.CastToInt(p_Return[0]);
								if (iOOCKey != NullDefault.IntDefault && iOOCKey > 1)
								{
									oOneoffCharge.OneoffChargeKey = iOOCKey;
									result += oOneoffCharge.LoadByKey();
								}
							}
							else
							{
								result += new Result(this, 2013999, ResultSeverity.Error, "OneoffCharge component is NULL in OnAddOOCClosed().", result.Exception);
							}
							// The link is added only when both components exist and every earlier
							// step succeeded; otherwise error 2013995 is appended.
							if (oOOCServiceRequest != null && result.IsSuccess)
							{
								oOOCServiceRequest.OneoffCharge = oOneoffCharge;
								oOOCServiceRequest.ServiceRequest = oServiceRequest;
								result += oOOCServiceRequest.Add();
							}
							else
							{
								result += new Result(this, 2013995, ResultSeverity.Error, "Failed to add  OneoffCharge in OnAddOOCClosed().", result.Exception);
							}
							if(result.IsSuccess)
							{
								result += OnFinishedPromptTx(oOneoffCharge, oServiceRequest);
							}
						}
						else
						{
							result += new Result(this, 1053998, ResultSeverity.Error, "ServiceRequest component is NULL in OnAddOOCClosed().", result.Exception);
						}
					}
					else
					{
						result += new Result(this, 1053998, ResultSeverity.Error, "ServiceRequest Number is invalid in the grid in OnAddOOCClosed().", result.Exception);
					}
				}
				else
				{
					result += new Result(this, 1053998, ResultSeverity.Error, "GridState is NULL in OnAddOOCClosed().", result.Exception);
				}
			}
			else
			{
				result += new Result(1053998, ResultSeverity.Error, "Failed to Add One-Off-Charge in OnAddOOCClosed()");
			}

			return result;
		}

		/// <summary>
		/// Grid action for the work order column: p_args[0] is the request number, and slot 0
		/// decides the action. Prompt opens the create applet with RefreshGrid as its callback, a
		/// wrapped failure asks whether to retry, and a saved work order opens its viewer. Default
		/// and Nothing do nothing.
		/// </summary>
		public Result OnAddWorkOrder(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}

			// Missing or non-int arguments are ignored and Success is returned.
			if(p_args != null && p_args.Length > 0 && p_args[0] is int)
			{
				int intSvcRequestNumber = (int)p_args[0];
				System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
				Object txObj = txArray.GetValue(0);

				if(txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt)
				{
					IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
					oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
					result = CallChildApplet("Welririx.WorkManagement.CreateWorkOrderApplet", new EventDelegate(RefreshGrid), oServiceRequest, false);
				}
				else if(txObj is object[] && ((object[])txObj)[0] is Result)
				{
					Result txResult = ((object[])txObj)[0] as Result;
					// Shows the stored Result's description in a Yes/No box defaulting to Yes; the
					// answer goes to OnMsgBoxResponse_OnAddWorkOrder.
					result = OpenMessageBox(txResult.Description + Environment.NewLine + Environment.NewLine + "Would you like to retry?", CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnMsgBoxResponse_OnAddWorkOrder), CmdShowMessageBox.MessageBoxButton.Yes);
				}
				else if(txObj is IWorkOrder)
				{
					IWorkOrder wo = (IWorkOrder)txObj;
					result = CallChildApplet("Welririx.WorkManagement.WorkOrderViewerApplet", null, wo.WorkOrderNumber);
				}
			}
			
			return result;
		}
		/// <summary>
		/// Retries creation only on Yes, compared with the button name as a string. The request
		/// number comes from the grid's selected key, not from p_args, so that row must still be
		/// selected.
		/// </summary>
		public Result OnMsgBoxResponse_OnAddWorkOrder(params Object[] p_args)
		{
			Result result = Result.Success;

			if (p_args != null && p_args.Length > 0 && p_args[0].Equals(CmdShowMessageBox.MessageBoxButton.Yes.ToString()))
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber.Value;
						result = CallChildApplet("Welririx.WorkManagement.CreateWorkOrderApplet", new EventDelegate(RefreshGrid), oServiceRequest, false);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Case column counterpart of OnAddWorkOrder, using slot 1; the create and viewer applets
		/// take the request number and the case key instead of components.
		/// </summary>
		public Result OnAddCase(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}

			if(p_args != null && p_args.Length > 0 && p_args[0] is int)
			{
				int intSvcRequestNumber = (int)p_args[0];
				System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
				Object txObj = txArray.GetValue(1);

				if(txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt)
				{
					result = CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", new EventDelegate(RefreshGrid), intSvcRequestNumber, false);
				}
				else if(txObj is object[])
				{
					if (((object[])txObj)[0] is Result)
					{
						Result txResult = ((object[])txObj)[0] as Result;
						result = OpenMessageBox(txResult.Description + Environment.NewLine + Environment.NewLine + "Would you like to retry?", CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnMsgBoxResponse_OnAddCase), CmdShowMessageBox.MessageBoxButton.Yes);	
					}
					else if (((object[])txObj)[0] is System.Collections.Hashtable[])
					{
						// A failed case may hold a Hashtable[] of errors at [0] and a case number
						// string at [1]. These go to an error-list applet that asks whether to
						// retry and answers through OnMsgBoxResponse_OnAddCase.
						System.Collections.Hashtable[] errorTable = ((object[])txObj)[0] as System.Collections.Hashtable[];
						string caseNoStr = ((object[])txObj)[1] as string;

						result = CallChildApplet("Welririx.CDR.CodeEnforcement.StartCaseErrorsYesNoMsgBoxApplet", new EventDelegate(OnMsgBoxResponse_OnAddCase), caseNoStr, errorTable, "Would you like to retry?");
					}
				}
				else if(txObj is ICase)
				{
					ICase oCase = (ICase)txObj;
					result = CallChildApplet("Welririx.CDR.CodeEnforcement.CaseViewerApplet", null, oCase.CaseKey);
				}
			}

			return result;
			
		}
		
		/// <summary>
		/// Uses the same Yes check and grid-selection lookup as the work order retry, reopening the
		/// case create applet with RefreshGrid as callback.
		/// </summary>
		public Result OnMsgBoxResponse_OnAddCase(params Object[] p_args)
		{
			Result result = Result.Success;

			if (p_args != null && p_args.Length > 0 && p_args[0].Equals(CmdShowMessageBox.MessageBoxButton.Yes.ToString()))
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						result = CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", new EventDelegate(RefreshGrid), intSvcRequestNumber.Value, false);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Asset inspection column, slot 2. Prompt loads the request to pick the inspection applet
		/// by asset type, a wrapped failure offers a retry, and a saved inspection opens its
		/// viewer, loading it first if needed.
		/// </summary>
		public Result OnAddAssetInsp(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}

			if(p_args != null && p_args.Length > 0 && p_args[0] is int)
			{
				int intSvcRequestNumber = (int)p_args[0];
				System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
				Object txObj = txArray.GetValue(2);

				if(txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt)
				{
					IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
					oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
					result = oServiceRequest.LoadByKey();
					if (result.IsSuccess)
					{
						if(oServiceRequest.Asset.AssetKey > 1)
							result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.Asset.AssetType.AssetType, "S"), new EventDelegate(RefreshGrid), oServiceRequest, false);
						else if(oServiceRequest.RequestType.AssetType.AssetType > 1)
							result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.RequestType.AssetType.AssetType, "S"), new EventDelegate(RefreshGrid), oServiceRequest, false);
						else
						{
							// With no asset type, the user is told, and RefreshGrid is called at
							// once with a new inspection component, the request and a warning
							// Result with code 100, so the matrix update and grid rebuild still
							// run.
							result = OpenMessageBox(LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", new string[]{oServiceRequest.ServiceRequestNumber.ToString()}) +
													Environment.NewLine + Environment.NewLine +
													LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", new string[0]));

							result += RefreshGrid(NewComponent("Welririx.AssetManagement.AssetInspection"), oServiceRequest, new Result(100, ResultSeverity.Warning, LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", new string[0])));
						}
					}
				}
				else if(txObj is object[] && ((object[])txObj)[0] is Result)
				{
					Result txResult = ((object[])txObj)[0] as Result;
					result = OpenMessageBox(txResult.Description + Environment.NewLine + Environment.NewLine + "Would you like to retry?", CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnMsgBoxResponse_OnAddAssetInsp), CmdShowMessageBox.MessageBoxButton.Yes);
				}
				else if(txObj is IAssetInspection)
				{
					IAssetInspection oAssetInsp = (IAssetInspection)txObj;
					// A stored inspection may not be loaded yet, and its asset type is needed to
					// pick the viewer moniker.
					if(!oAssetInsp.IsLoaded)
						result = oAssetInsp.LoadByKey();
					if(result.IsSuccess)
						result = CallChildApplet(BaseClassUtil.GetAssetInspectionAppletMoniker(oAssetInsp.AssetType.AssetType, "S"), null, oAssetInsp.InspectionNumber);
				}
			}

			return result;
		}
		/// <summary>
		/// Yes-only retry that repeats OnAddAssetInsp's moniker choice for the grid's selected
		/// request.
		/// </summary>
		public Result OnMsgBoxResponse_OnAddAssetInsp(params Object[] p_args)
		{
			Result result = Result.Success;

			if (p_args != null && p_args.Length > 0 && p_args[0].Equals(CmdShowMessageBox.MessageBoxButton.Yes.ToString()))
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber.Value;
						result = oServiceRequest.LoadByKey();
						if (result.IsSuccess)
						{
							if(oServiceRequest.Asset.AssetKey > 1)
								result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.Asset.AssetType.AssetType, "S"), new EventDelegate(RefreshGrid), oServiceRequest, false);
							else if(oServiceRequest.RequestType.AssetType.AssetType > 1)
								result = CallChildApplet(BaseClassUtil.GetAssetCreateInspectionAppletMoniker(oServiceRequest.RequestType.AssetType.AssetType, "S"), new EventDelegate(RefreshGrid), oServiceRequest, false);
							else
							{
								result = OpenMessageBox(LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", new string[]{oServiceRequest.ServiceRequestNumber.ToString()}) +
														Environment.NewLine + Environment.NewLine +
														LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", new string[0]));

								result += RefreshGrid(NewComponent("Welririx.AssetManagement.AssetInspection"), oServiceRequest, new Result(100, ResultSeverity.Warning, LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", new string[0])));
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// One-off charge column, slot 3; creation needs an account key above 1 and reports back
		/// through OnAddOOCClosed, not RefreshGrid.
		/// </summary>
		public Result OnAddOOC(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}

			if(p_args != null && p_args.Length > 0 && p_args[0] is int)
			{
				int intSvcRequestNumber = (int)p_args[0];
				System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
				Object txObj = txArray.GetValue(3);

				if(txObj is HowToCreateBusObj && (HowToCreateBusObj)txObj == HowToCreateBusObj.Prompt)
				{
					IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
					oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
					result = oServiceRequest.LoadByKey();
					if (result.IsSuccess)
					{
						if(oServiceRequest.Account.AccountKey > 1)
						{
							result = CallChildApplet(m_OneOffChargeApplet, new EventDelegate(OnAddOOCClosed), oServiceRequest.Account.AccountKey, oServiceRequest.ServiceRequestNumber, "ServiceRequest", false);
						}
						else
						{
							result = OpenMessageBox("One-Off-Charge cannot be created for Service Request: " + oServiceRequest.ServiceRequestNumber +
													Environment.NewLine + Environment.NewLine +
													"Valid Account Number is missing.");
						}
					}
				}
				else if(txObj is object[] && ((object[])txObj)[0] is Result)
				{
					Result txResult = ((object[])txObj)[0] as Result;
					result = OpenMessageBox(txResult.Description + Environment.NewLine + Environment.NewLine + "Would you like to retry?", CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnMsgBoxResponse_OnAddOOC), CmdShowMessageBox.MessageBoxButton.Yes);
				}
				else if(txObj is IOneoffCharge)
				{
					IOneoffCharge oOOC = (IOneoffCharge)txObj;
					result = CallChildApplet("Welririx.Billing.OneoffChargeInfoViewerApplet", null, oOOC.OneoffChargeKey);
				}
			}

			return result;
		}

		/// <summary>
		/// Callback of the one-off charge applet: loads the charge whose key is p_Return[0] and
		/// passes it, with the selected request, to RefreshGrid. It adds true when every step
		/// succeeded and false otherwise, and unlike OnCloseAddOOC it adds no OOCServiceRequest
		/// link.
		/// </summary>
		public Result OnAddOOCClosed(params Object[] p_Return)
		{
			Result result = Result.Success;

			if (p_Return != null && p_Return.Length > 0)
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber.Value;
						result = oServiceRequest.LoadByKey();

						if (oServiceRequest != null)
						{
							IOneoffCharge oOneoffCharge = (IOneoffCharge)ServerApplication.NewComponent("Welririx.Billing.OneoffCharge", null, CurrentUser);
							if (oOneoffCharge != null)
							{
								// The key is not range-checked here; a failed load turns the flag
								// passed to RefreshGrid to false.
								oOneoffCharge.OneoffChargeKey = Converter.CastToInt(p_Return[0]);
								result += oOneoffCharge.LoadByKey();
							}
							else
							{
								result += new Result(this, 2013999, ResultSeverity.Error, "NULL Component OneoffCharge in OnAddOOCClosed().", result.Exception);
							}
							if(result.IsSuccess)
							{
								result += RefreshGrid(oOneoffCharge, oServiceRequest, true);
							}
							else
							{
								result += RefreshGrid(oOneoffCharge, oServiceRequest, false);
							}
						}
						else
						{
							result += new Result(this, 1053998, ResultSeverity.Error, "ServiceRequest component is NULL in OnAddOOCClosed().", result.Exception);
						}
					}
					else
					{
						result += new Result(this, 1053998, ResultSeverity.Error, "ServiceRequest Number is invalid in the grid in OnAddOOCClosed().", result.Exception);
					}
				}
				else
				{
					result += new Result(this, 1053998, ResultSeverity.Error, "GridState is NULL in OnAddOOCClosed().", result.Exception);
				}
			}
			else
			{
				result += new Result(1053998, ResultSeverity.Error, "Failed to Add One-Off-Charge in OnAddOOCClosed()");
			}

			return result;
		}

		/// <summary>
		/// Yes-only retry of the one-off charge applet for the grid's selected request.
		/// </summary>
		public Result OnMsgBoxResponse_OnAddOOC(params Object[] p_args)
		{
			Result result = Result.Success;

			if (p_args != null && p_args.Length > 0 && p_args[0].Equals(CmdShowMessageBox.MessageBoxButton.Yes.ToString()))
			{
				GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
				if (gridState != null)
				{
					int? intSvcRequestNumber = gridState.SelectedKey as int?;
					if (intSvcRequestNumber != null)
					{
						IServiceRequest oServiceRequest = (IServiceRequest)NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser);
						oServiceRequest.ServiceRequestNumber = intSvcRequestNumber.Value;
						result = oServiceRequest.LoadByKey();
						if(result.IsSuccess)
						{
							if(oServiceRequest.Account.AccountKey > 1)
							{
								result = CallChildApplet(m_OneOffChargeApplet, new EventDelegate(OnAddOOCClosed), oServiceRequest.Account.AccountKey, oServiceRequest.ServiceRequestNumber, "ServiceRequest", false);
							}
							else
							{
								result = OpenMessageBox("One-Off-Charge cannot be created for Service Request: " + oServiceRequest.ServiceRequestNumber +
														Environment.NewLine + Environment.NewLine +
														"Valid Account Number is missing.");
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Applies p_args (component, request, then any extra values) to the matrix, then rebuilds
		/// the grid's existing table from it. Unlike InitialLoad, it ignores the navigation bar, so
		/// Default always shows Creating and nothing is rewritten to Prompt.
		/// </summary>
		public Result RefreshGrid(params Object[] p_args)
		{
			Result result = Result.Success;

			System.Collections.Hashtable TxCreationMatrix = (System.Collections.Hashtable)GetStateValue(m_STATE_TxCreationMatrix);
			if(TxCreationMatrix == null)
			{
				result = HandleSessionExpiration();
				return result;
			}
			ReviseTxCreationMatrix(TxCreationMatrix, p_args);

			GridState gridState = GetControlValueContaining(m_Grid_ToDoList_ID) as GridState;
			IServiceRequest oServiceRequest = NewComponent(m_MONIKER_SERVICE_REQUEST, CurrentUser) as IServiceRequest;
			if(gridState != null && oServiceRequest != null)
			{
				// The grid's own table is cleared and refilled in place, so the column layout set
				// by InitialLoad is kept.
				DataTable dataTablePager = gridState.Data.Table;
				dataTablePager.Clear();
				foreach(int intSvcRequestNumber in TxCreationMatrix.Keys)
				{
					result = oServiceRequest.Clear();
					oServiceRequest.ServiceRequestNumber = intSvcRequestNumber;
					result += oServiceRequest.LoadByKey();
					if(result.IsSuccess)
					{
						System.Array txArray = (System.Array)TxCreationMatrix[intSvcRequestNumber];
						Object[] firstThreeCols = {	oServiceRequest.ServiceRequestNumber,
													oServiceRequest.RequestType.RequestType,
													oServiceRequest.WasInspected,
													oServiceRequest.IsResolved,
													"", "", "", ""};
						for(int i = 0; i < txArray.Length; i++)
						{
							if(txArray.GetValue(i) is IComponent) continue;

							if(txArray.GetValue(i) is HowToCreateBusObj)
							{
								HowToCreateBusObj hToCreateBusObj = (HowToCreateBusObj)txArray.GetValue(i);
								if (hToCreateBusObj == HowToCreateBusObj.Prompt)
								{
									firstThreeCols[4+i] = "Create";
								}
								else if((HowToCreateBusObj)txArray.GetValue(i) == HowToCreateBusObj.Default)
								{
									firstThreeCols[4+i] = "Creating";
								}
							}
							else
							{
								firstThreeCols[4+i] = "Error/Retry";
							}
						}
						//display the service request only if there is an action to be performed.
						for(int i = 4; i < firstThreeCols.Length; i++)
						{
							if(((string)firstThreeCols[i]).Length > 0)
							{
								dataTablePager.Rows.Add(firstThreeCols);
								break;
							}
						}
					}
					else
					{
						return result;
					}
				}

				// With no pending rows the view closes; otherwise the grid is refreshed, and that
				// result replaces any earlier warnings.
				if (dataTablePager.Rows.Count == 0)
				{
					result += CloseView();
				}
				else
				{
					result = gridState.Refresh(true);
				}
			}

			return result;
		}

		/// <summary>
		/// Shared response when the matrix is missing from state: tells the user, and closes the
		/// view only if the message box opened successfully.
		/// </summary>
		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;

			result = OpenMessageBox("Your session has expired.");
			if(result.IsSuccess)
			{
				result = CloseView();
			}

			return result;
		}

		/// <summary>
		/// Adds one to the counter for the delegate's method name, starting at 1 when none is
		/// stored, and returns the same delegate so the call can wrap a delegate argument.
		/// </summary>
		private EventDelegate IncRefCount(EventDelegate p_eventDelegate)
		{
			string sKey = m_STATE_ObjectRefCount + p_eventDelegate.Method.Name;
			int? iVal = GetStateValue(sKey) as int?;

			if (iVal == null)
			{
				SaveStateValue(sKey, 1);
			}
			else
			{
				SaveStateValue(sKey, iVal.Value + 1);
			}

			return p_eventDelegate;
		}

		/// <summary>
		/// Subtracts one but never goes below 0: a stored 1 becomes 0, and a further call saves 0
		/// again. A missing counter returns 0 without saving anything.
		/// </summary>
		private int DecRefCount(string sMethodName)
		{
			string sKey = m_STATE_ObjectRefCount + sMethodName;
			int? iVal = GetStateValue(sKey) as int?;

			if (iVal == null) return 0;

			int retVal = Math.Max(iVal.Value - 1, 0);

			SaveStateValue(sKey, retVal);
			return retVal;
		}

		/// <summary>
		/// Reads a counter without changing it; a missing or negative value reads as 0.
		/// </summary>
		private int GetRefCount(string sMethodName)
		{
			string sKey = m_STATE_ObjectRefCount + sMethodName;
			int? iVal = GetStateValue(sKey) as int?;

			if (iVal == null) return 0;

			int retVal = Math.Max(iVal.Value, 0);

			return retVal;
		}

		/// <summary>
		/// Returns the first control value key, in the dictionary's enumeration order, that ends
		/// with sName, or an empty string if none does; a suffix match can also hit a longer name
		/// with the same ending.
		/// </summary>
		private string GetControlName(string sName)
		{
			string retVal = "";
			System.Collections.IDictionaryEnumerator ide = VContext.ControlValues.GetEnumerator();

			if (ide != null)
			{
				while (ide.MoveNext())
				{
					if (ide.Key.ToString().EndsWith(sName))
					{
						retVal = ide.Key.ToString();
						break;
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Writes a finished transaction into its slot. It needs at least two arguments: [0] a
		/// component and [1] the service request whose number is a matrix key. Nothing changes
		/// unless the component's primary key, as an int, is above 1.
		/// </summary>
		private Result ReviseTxCreationMatrix(System.Collections.Hashtable oTxCreationMatrix, params Object[] p_args)
		{
			Result result = Result.Success;

			if(p_args.Length >= 2)
			{
				IComponent oTxObj = p_args[0] as IComponent;
				if((int)oTxObj.PrimaryKey > 1)
				{
					IServiceRequest oServiceRequest = p_args[1] as IServiceRequest;
					System.Array txArray = (System.Array)oTxCreationMatrix[oServiceRequest.ServiceRequestNumber];

					// The component's type picks the slot. A type-specific key above 1 stores the
					// component; otherwise the slot is reset to Nothing, so it drops out of the
					// grid.
					if(oTxObj is IWorkOrder)
					{
						if(((IWorkOrder)oTxObj).WorkOrderNumber > 1)
						{
							txArray.SetValue(oTxObj, 0);
						}
						else
						{
							txArray.SetValue(HowToCreateBusObj.Nothing, 0);
						}
					}
					if(oTxObj is ICase)
					{
						if(((ICase)oTxObj).CaseKey > 1)
						{
							txArray.SetValue(oTxObj, 1);
						}
						else
						{
							txArray.SetValue(HowToCreateBusObj.Nothing, 1);
						}
					}
					if(oTxObj is IAssetInspection)
					{
						if(((IAssetInspection)oTxObj).CommonInspectionKey > 1)
						{
							txArray.SetValue(oTxObj, 2);
						}
						else
						{
							txArray.SetValue(HowToCreateBusObj.Nothing, 2);
						}
					}
					if(oTxObj is IOneoffCharge)
					{
						if(((IOneoffCharge)oTxObj).OneoffChargeKey > 1)
						{
							txArray.SetValue(oTxObj, 3);
						}
						else
						{
							txArray.SetValue(HowToCreateBusObj.Nothing, 3);
						}
					}
				}
			}

			return result;
		}
	}
}
