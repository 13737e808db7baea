/*
 * Runs the service request search screen: it filters, lists and selects service requests, and acts
 * on the requests picked in the results grid. The InitView overloads store the caller's settings
 * in applet state: case key, popup flag, request number, modal and multi-select flags. InitialLoad
 * then reads those values to shape the controls, and OnSelect and ServiceRequest_CheckModal read
 * them again later. PerformSearch turns the YES/NO drop-downs, the linked-requests checkbox and an
 * optional road distance range into where-operatives. It also rebuilds the grid columns from the
 * grid captured at initial load. Deleting is split in two: OnDeleteServiceRequest saves the
 * selected keys to state and asks for confirmation, and OnDeleteServiceRequestConfirmed deletes
 * them all in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Prefs;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Data.Query;
using static Welririx.Core.ServerApplication;
using Welririx.Search;
using Welririx.Accpac;
using Welririx.CRM;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.AssetManagement;

namespace Welririx.CRM
{
  /// <summary>
  /// Keeps its per-view settings in applet state under string keys, and CleanUpStateSettings clears
  /// every key this class saves.
  /// </summary>
  public class SRLookupApplet : SearchApplet
	{
        //Control Names
        private const string CTRL_EB_SRSTATUS = "ebRequestStatus";
        /// <summary>
        /// These are the ends of the drop-down box names, not full names. GetDecoratedName or the
        /// Containing lookups resolve them to the actual controls. PerformSearch turns each box
        /// into a filter, and LoadReportStatusDropDownBoxes fills the same boxes from a saved
        /// status.
        /// </summary>
        private const string CTRL_DDB_ASSIGNED = "ddbAssigned";
        private const string CTRL_DDB_SCHEDULED = "ddbScheduled";
        private const string CTRL_DDB_DUE = "ddbDue";
        private const string CTRL_DDB_COMPLETED = "ddbCompleted";
        private const string CTRL_DDB_DTSTARTED = "ddbStarted";
        private const string CTRL_DDB_DTRESOLVED = "ddbResolved";

        //Components
        private const string CMPNT_WORKMGT_SRSTATUS = "Welririx.CRM.ServiceRequestQueryOptions";

        /// <summary>
        /// The grid name is matched as a suffix, through GetControlName or
        /// GetControlValueContaining, because the rendered control names carry a prefix.
        /// </summary>
        private const string m_Search_Grid_ID = "gdSearch";
        /// <summary>
        /// This state key holds the Grid control found during InitialLoad. SetSearchGridColumns
        /// copies its columns each time the search grid is rebuilt.
        /// </summary>
        private const string _STATE_INITIAL_SEARCH_GRID = "InitialGrid";

		/// <summary>
		/// Runs the base cleanup first and then removes each state key that the InitView overloads,
		/// InitialLoad and the delete flow save.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			this.ClearStateValue("CaseKey");
			this.ClearStateValue("ShowLinkedRequests");
			this.ClearStateValue("includeExpired");
			this.ClearStateValue("expiredColumn");
			this.ClearStateValue("expiredFamily");
			this.ClearStateValue(_STATE_INITIAL_SEARCH_GRID);
			this.ClearStateValue("SV_ISPOPUP");
			this.ClearStateValue("SV_SERVREQNUMBER");
			this.ClearStateValue("SV_MODAL");
			this.ClearStateValue("SV_MULTISELECT");
			this.ClearStateValue("RequestKeys");
		}

		/// <summary>
		/// Plain entry point: not modal, and no case key is saved, so a later OnSelect loads a case
		/// with key 0.
		/// </summary>
		public override Result InitView() 
		{
			return base.InitView(false, this.PagePath + @"/ServiceRequestLookup.ascx");
		}

		/// <summary>
		/// The case key is saved before the base view starts, so OnSelect can load that case and
		/// link the chosen request to its application. The pager is passed through unchanged.
		/// </summary>
		public Result InitView(int nCaseKey, bool modal, bool initialSearch, DataTablePager dataTableP) 
		{
			SaveStateValue("CaseKey", nCaseKey);
			return base.InitView(modal, initialSearch, this.PagePath + @"/ServiceRequestLookup.ascx", dataTableP);
		}
#region SV specific Logic
		/// <summary>
		/// Entry used for popup picking. The popup flag makes InitialLoad hide the New buttons and
		/// prefill the request number. SV_MODAL decides how OnSelect closes when no case loads, and
		/// whether ServiceRequest_CheckModal trims the view.
		/// </summary>
		public Result InitView(bool modal, bool initialSearch, int requestNumber)
		{
			Result result = Result.Success;
			this.SaveStateValue("SV_ISPOPUP", true);
			this.SaveStateValue("SV_SERVREQNUMBER", requestNumber);
            this.SaveStateValue("SV_MODAL", modal);
            result = base.InitView(modal, initialSearch, this.PagePath + @"/ServiceRequestLookup.ascx");
			return result;
		}
		/// <summary>
		/// The multi-select flag is saved first, then the call delegates to the three-argument
		/// overload. InitialLoad later applies the flag to the grid's MultiSelect.
		/// </summary>
		public Result InitView(bool modal, bool initialSearch, int requestNumber, bool multiSelect)
		{
			this.SaveStateValue("SV_MULTISELECT", multiSelect);
			return this.InitView(modal, initialSearch, requestNumber);

		}
#endregion

		/// <summary>
		/// Same as the pager overload: the case key is saved before the base view starts, so
		/// OnSelect can use it.
		/// </summary>
		public Result InitView(int nCaseKey, bool modal, bool initialSearch)
		{
			SaveStateValue("CaseKey", nCaseKey);
			return base.InitView(modal, initialSearch, this.PagePath + @"/ServiceRequestLookup.ascx");
		}

		/// <summary>
		/// Every adjustment below runs only when the base load succeeds. A failed base result is
		/// returned without touching the controls.
		/// </summary>
		protected override Result InitialLoad()
		{
            Result result = Result.Success;
			result = base.InitialLoad();
            if (result.IsSuccess)
            {
                // Adds the address component to the component list under the name Address.
                CompList.Add("Welririx.Property.Address", "Address");

                // Dynamically add EnforcementStaffClosingCase Menu Command.
                if (this.CurrentUser.HasLicense("CDR Code Enforcement"))
                {
                    // With the Code Enforcement license, the two context-menu commands under each
                    // predefined New button are made visible. Without the license they keep their
                    // default visibility.
                    NavigationBar oNavigationBar = this.GetByID("nbServReqLookup") as NavigationBar;
                    if (oNavigationBar != null)
                    {
                        foreach (Button oButton in oNavigationBar.Items)
                        {
                            if (oButton.PredefinedType == Button.PredefinedButtons.New)
                            {
                                foreach (MenuCommand oMenuCommand in oButton.ContextMenu)
                                {
                                    if (oMenuCommand.ID == "menuCommand1")
                                    {
                                        oMenuCommand.IsInitiallyVisible = true;
                                    }
                                    if (oMenuCommand.ID == "menuCommand2")
                                    {
                                        oMenuCommand.IsInitiallyVisible = true;
                                    }
                                }
                            }
                        }
                    }
                }

                // The grid is saved here, before any search changes its columns, because
                // SetSearchGridColumns rebuilds the column list from this saved copy. Both
                // controls must exist; otherwise neither the grid nor ShowLinkedRequests is saved.
                CheckBox check = this.GetByID("SearchCheck_cbShowLinkedRequests") as CheckBox;
                Grid searchGrid = this.GetByID(m_Search_Grid_ID) as Grid;
                if (check != null && searchGrid != null)
                {
                    this.SaveStateValue(_STATE_INITIAL_SEARCH_GRID, searchGrid);
                    // The preference lives under the path SRLookupApplet / ShowLinkedRequests.
                    // OnLinkedRequestsChange writes the same path, so the checkbox keeps its last
                    // setting across sessions and shows unchecked until the preference is first
                    // saved.
                    object oPreference = ((ObjectPreferences)this.CurrentUser.Preferences)[new string[] { "SRLookupApplet", "ShowLinkedRequests" }];
                    if (oPreference == null)
                    {
                        check.Checked = false;
                        this.SaveStateValue("ShowLinkedRequests", false);
                    }
                    else
                    {
                        check.Checked = (bool)oPreference;
                        this.SaveStateValue("ShowLinkedRequests", oPreference);
                    }
                }

                this.IsClean = true;
                // Without a parent delegate there is nothing to hand a selection back to (OnSelect
                // does nothing in that case), so the Select button is hidden on the rendered user
                // control.
                VisualDelegate viewDelegate = this.ParentDelegate;
                if (viewDelegate == null)
                {
                    System.Web.UI.Control userControl = this.GetUserControl();
                    if (userControl != null)
                    {
                        NavigationBar navigationBar = userControl.FindControl("nbServReqLookup") as NavigationBar;
                        Button buttonMenu = navigationBar.FindControl("btnSelect") as Button;
                        buttonMenu.Visible = false;
                    }
                }
                // Only a popup opened through the request-number InitView hides the New buttons
                // and may prefill the request number box.
                object oIsPopup = this.GetStateValue("SV_ISPOPUP");
                if (oIsPopup != null)
                {
                    if ((bool)oIsPopup)
                    {
                        NavigationBar nbSRLookup = (NavigationBar)this.GetByID("nbServReqLookup");
                        if (nbSRLookup != null)
                        {
                            foreach (Button oButton in nbSRLookup.Items)
                            {
                                if (oButton.PredefinedType == Button.PredefinedButtons.New)
                                {
                                    oButton.Visible = false;
                                }
                            }
                        }
                        EditBox ebSRNum = (EditBox)this.FindControl("SearchEdit_ebSRNum");
                        if (ebSRNum != null)
                        {
                            object oSRNumber = this.GetStateValue("SV_SERVREQNUMBER");
                            if (oSRNumber != null)
                            {
                                // Only numbers above 1 are copied into the box. For example 0 or 1
                                // leaves it blank, while 42 puts "42" in it.
                                if (Converter.CastToInt(oSRNumber) > 1)
                                {
                                    ebSRNum.Text = Converter.CastToString(oSRNumber);
                                }
                            }
                        }
                    }
                }
                // Applies the flag from the four-argument InitView. When the flag was never saved,
                // the grid keeps its own MultiSelect setting.
                object oMulti = this.GetStateValue("SV_MULTISELECT");
                if (oMulti != null)
                {
                    Grid grdSRLookup = (Grid)this.FindControl(m_Search_Grid_ID);
                    if (grdSRLookup != null)
                    {
                        if ((bool)oMulti)
                        {
                            grdSRLookup.MultiSelect = true;
                        }
                        else
                        {
                            grdSRLookup.MultiSelect = false;
                        }
                    }
                }
                // The modal adjustments come last and are added to the result, so any failure they
                // report joins the load result.
                result += this.ServiceRequest_CheckModal();
            }
            return result;
		}

		/// <summary>
		/// Passes the account number currently typed to the account popup, which calls
		/// OnAccountNumberPopupClosed when it closes.
		/// </summary>
		public Result OnAccountNumberPopup()
		{
			Result result = Result.Success;
			string sAccount = Converter.CastToString(this.GetControlValue(GetDecoratedName("ebAccountNumber")));
			result += this.CallChildApplet("Welririx.Billing.AccountNumberPopupApplet", new EventDelegate(OnAccountNumberPopupClosed), sAccount);
			return result;
		}

		/// <summary>
		/// Expects a GridState as the first argument and takes the second cell of the first
		/// selected row as the account number. An empty argument list or no selected row leaves the
		/// field unchanged.
		/// </summary>
		public Result OnAccountNumberPopupClosed(params object[] p_SelectedAccountInfo)
		{
			Result result = Result.Success;
			if (p_SelectedAccountInfo.Length > 0)
			{
				GridState grid = (GridState)p_SelectedAccountInfo[0];
				if (grid.SelectedRows.Count > 0)
				{
					string sAcctNumber = Converter.CastToString(grid.SelectedRows[0].Cells[1].Value);
					result += this.SetControlValue(this.GetControlName("ebAccountNumber"), sAcctNumber);
				}
			}
			return result;
		}

		public Result LinkServiceRequests(ComponentList CL)
		{
			Result result = Result.Success;

			result = this.OpenMessageBox("Linking service requests... done(add code later).");
			return result;
		}

		/// <summary>
		/// Scans the control values for the first key ending in ebReqType and passes its value to
		/// the lookup. A missing or null value passes an empty string.
		/// </summary>
		public Result OpenReqTypeLookupWin()
		{
			Result result = Result.Success;
			string sReqType = "";

			//retrieve Request Type Number for input
			foreach (System.Collections.DictionaryEntry c in this.VContext.ControlValues)
			{
				string sVal = c.Key.ToString();
				if (sVal.EndsWith("ebReqType"))
				{
					object oReqType = this.GetControlValue(sVal);
					if (oReqType == null)
						break;
					sReqType = oReqType.ToString();
					break;
				}
			}

			result = this.CallChildApplet("Welririx.CRM.RequestTypeLookupApplet", new EventDelegate(OnSelectRequestType), sReqType);
			return result;
		}

		/// <summary>
		/// Writes the first returned key into the first control whose name ends in ebReqType. Null
		/// or empty keys leave the form and the result unchanged.
		/// </summary>
		public Result OnSelectRequestType(params object[] keys)
		{
			Result result = Result.Success;
			if (keys != null && keys.Length > 0)
			{
				string sReqType = keys[0].ToString();

				foreach (System.Collections.DictionaryEntry c in this.VContext.ControlValues)
				{
					string sVal = c.Key.ToString();
					if (sVal.EndsWith("ebReqType"))
					{
						result = this.SetControlValue(sVal, sReqType);
						break;
					}
				}
			}
		
			return result;
		}

		/// <summary>
		/// Needs exactly one selected row. The request is loaded by its number, and the associated
		/// cases applet opens only when the request's type allows cases. Zero or several rows give
		/// a warning instead.
		/// </summary>
		public Result AssociateCase()
		{
			Result result = Result.Success;
	
			GridState grid = this.GetControlValue(this.GetControlName(m_Search_Grid_ID)) as GridState;
			if(grid != null && grid.SelectedRows.Count ==1)
			{
				int nServReqNum = Converter.CastToInt(grid.SelectedRows[0].Cells["ServiceRequest.ServiceRequestNumber"].Value);
				IServiceRequest servreq = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				if(servreq != null)
				{
					servreq.ServiceRequestNumber = nServReqNum;
					result = servreq.LoadByKey();
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						if(servreq.RequestType.AllowCase)
						{
							result = this.CallChildApplet("Welririx.CRM.AssociatedCasesApplet", null, servreq.ServiceRequestNumber);
						}
						else
						{
							string sMessage = "This Service Request Type does not Allow cases.";
							// The message starts as the English text and is passed by reference
							// with the key CasesNotAllowed for the localized lookup.
							Strings.LoadLocalString(ref sMessage, this, "CasesNotAllowed");
							result += this.OpenMessageBox(sMessage);
						}			
					}	
				}
			}
			else
			{
				string sMessage = this.LoadLocalString("RequestLookupOneRecord");
				result += this.OpenMessageBox(sMessage, CmdShowMessageBox.MessageBoxType.Warning);
			}	
			
			return result;
		}

		/// <summary>
		/// Follows the same rules as AssociateCase: one selected row, a loaded request, and a type
		/// that allows cases. It then opens code enforcement case creation with the request number
		/// and false.
		/// </summary>
		public Result OpenNewCase()
		{
			Result result = Result.Success;
			string sMessage = string.Empty;
			GridState grid = this.GetControlValue(this.GetControlName(m_Search_Grid_ID)) as GridState;
			if(grid != null && grid.SelectedRows.Count ==1)
			{
				int nServReqNum = Converter.CastToInt(grid.SelectedRows[0].Cells["ServiceRequest.ServiceRequestNumber"].Value);
				IServiceRequest servreq = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				if(servreq != null)
				{
					servreq.ServiceRequestNumber = nServReqNum;
					result = servreq.LoadByKey();
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						if(servreq.RequestType.AllowCase)
						{
							result += this.CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", null, nServReqNum, false);
						}
						else
						{
							sMessage = "This Service Request Type does not Allow cases.";
							Strings.LoadLocalString(ref sMessage, this, "CasesNotAllowed");
							result += this.OpenMessageBox(sMessage);
						}			
					}	
				}
			}
			else
			{
                string strMsg = this.LoadLocalString("RequestLookupOneRecord");
				result += this.OpenMessageBox(strMsg, CmdShowMessageBox.MessageBoxType.Warning);
			}	
			
			return result;
		}


		/// <summary>
		/// The access check comes first. A user without access 12330 gets error result 1104 in an
		/// error box, and nothing else runs.
		/// </summary>
		public Result CheckInSR()
		{
			Result result = Result.Success;
			if (!this.CurrentUser.HasAccess(12330))
			{
				result = new Result(this, 1104L, ResultSeverity.Severity_Error, "User does not have permission to check In");
				this.OpenErrorBox(result);
				return result;
			}
			
			GridState grid = this.GetControlValue(this.GetControlName(m_Search_Grid_ID)) as GridState;
			// Uses the grid's SelectedKey, not the selected rows, so it acts on one request even
			// when several rows are selected.
			if(grid != null && grid.SelectedKey != null)
			{
				IServiceRequest ServReq = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				if(ServReq != null)
				{
					ServReq.ServiceRequestNumber = Converter.CastToInt(grid.SelectedKey);
					result = ServReq.LoadByKey();
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						result = ServReq.SetServiceRequestNotMobile();
					}
				}
				// The search reruns so the grid shows the changed request. A successful load that
				// found no data also reaches this rerun.
				if(result.IsSuccess)
				{
					result = base.PerformSearch();
				}
			}
			return result;
		}

		/// <summary>
		/// First step of deleting. It gathers the number of every selected row and checks them for
		/// resource usage to pick the confirmation text, which includes the count. It then shows a
		/// Yes/No box with No as the default button.
		/// </summary>
		public Result OnDeleteServiceRequest()
		{
			Result result = Result.Success;
            List<int> srKeys = new List<int>();
			bool hasResourceUsage = false;
			string sMsg = "";

			GridState grid = this.GetControlValue(this.GetControlName(m_Search_Grid_ID)) as GridState;

			if(grid != null && grid.SelectedRows.Count > 0)
			{
                foreach (GridState.GridRow gs in grid.SelectedRows)
                {
                    srKeys.Add(Converter.CastToInt(gs.Cells["ServiceRequest.ServiceRequestNumber"].Value));
                }

                // The result of the usage check is returned, but the confirmation box opens
                // whatever that result is.
                result = this.CheckForResourceUsage(srKeys, out hasResourceUsage);

				if(hasResourceUsage)
				{
					sMsg = LoadLocalString("ConfirmDeleteWithUsage", srKeys.Count.ToString());
				}
				else
				{
					sMsg = LoadLocalString("ConfirmDeleteNoUsage", srKeys.Count.ToString());
				}

				// The keys must be kept in state because the confirmation callback receives only
				// the button answer.
				this.SaveStateValue("RequestKeys", srKeys);

				this.OpenMessageBox(sMsg, CmdShowMessageBox.MessageBoxType.YesNo, new EventDelegate(OnDeleteServiceRequestConfirmed), CmdShowMessageBox.MessageBoxButton.No);
			}
			else
			{
				// With no rows selected, the message text comes from the SearchApplet resources.
				this.OpenMessageBox(LoadLocalString("RecordNotSelected", typeof(SearchApplet)));
			}
			return result;
		}

        /// <summary>
        /// Acts only when the first argument, upper-cased, is YES. All deletes share one named
        /// transaction, and the first failure stops the loop and rolls back. For example, with keys
        /// 5, 6 and 7, if 6 fails then 7 is never tried and the delete of 5 is undone. The search
        /// reruns only after a successful commit.
        /// </summary>
        public Result OnDeleteServiceRequestConfirmed(params object[] parameters)
        {
            Result result = Result.Success;
            if (parameters != null && parameters.Length > 0)
            {
                if (parameters[0].ToString().ToUpper().Equals("YES"))
                {
                    result = this.CurrentUser.BeginTransaction("DeleteMultipleRequests");
                    if (result.IsSuccess)
                    {

                        try
                        {
                            // These are the keys saved by OnDeleteServiceRequest just before the
                            // confirmation box opened.
                            List<int> srKeys = this.GetStateValue<List<int>>("RequestKeys");
                            foreach (int srKey in srKeys)
                            {
                                result = this.DeleteSingleServiceRequest(srKey);
                                if (result.HasFailed)
                                {
                                    break;
                                }
                            }
                            if (result.IsSuccess)
                            {
                                result += this.CurrentUser.CommitTransaction("DeleteMultipleRequests");
                            }
                            else
                            {
                                result += this.CurrentUser.RollBackTransaction("DeleteMultipleRequests");
                            }
                            if (result.IsSuccess)
                            {
                                result = base.PerformSearch();
                            }
                        }
                        catch (Exception ex)
                        {
                            result += this.CurrentUser.RollBackTransaction("DeleteMultipleRequests");
                            // The rollback's result is replaced, so the caller sees only the fatal
                            // error together with the exception.
                            result = new Result(0L, ResultSeverity.Severity_Fatal, "Unexpected error while attempting to delete the requests", ex);
                        }
                    }
                }
            }
            return result;
        }

		/// <summary>
		/// Loads the request and deletes it. A request that is not found returns the load result
		/// without deleting. A failed delete with code 6012 becomes a warning that combines
		/// MultiDeleteError (holding the request number) with ConstraintViolationText. Other
		/// failures come back unchanged.
		/// </summary>
		private Result DeleteSingleServiceRequest(int SRKey)
		{
			Result result = Result.Success;

			IServiceRequest serverRequest = (IServiceRequest)this.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
			if(serverRequest != null)
			{
				serverRequest.ServiceRequestNumber = SRKey;
				result = serverRequest.LoadByKey();
				if(result.IsSuccess && !result.IsNoDataFound)
				{
					result = serverRequest.Delete();
					if(result.HasFailed)
					{
						string sMsg = LoadLocalString("MultiDeleteError", serverRequest.ServiceRequestNumber.ToString());
						string sConstVio;
						if(result.Code == 6012L)
						{
							sConstVio = "ConstraintViolationText";
							this.LoadLocalString(ref sConstVio, sConstVio);
							result = new Result(0L, ResultSeverity.Severity_Warning, 
								sMsg + sConstVio);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// HasUsage is false for an empty list or when no request reports usage. The loop stops at
		/// the first request with usage. Load results are added to the returned result.
		/// </summary>
		private Result CheckForResourceUsage(List<int> SRKeys, out bool HasUsage)
		{
			Result result = Result.Success;
			HasUsage = false;

            foreach (int nKey in SRKeys)
            {
                IServiceRequest SRequest = this.NewComponent<IServiceRequest>();
                SRequest.ServiceRequestNumber = nKey;
                result += SRequest.LoadByKey();
                if (SRequest.HasResourceUsage() == true)
                {
                    HasUsage = true;
                    break;
                }
            }

			return result;
		}

        /// <summary>
        /// Does anything only with a parent delegate and a selected key. If the saved case loads,
        /// the request is linked to the case's application and the view closes. If no case loads,
        /// as in the popup flow without a case key, the view closes with the grid handed back.
        /// </summary>
        public Result OnSelect()
        {
            Result result = Result.Success;
           
            VisualDelegate viewDelegate = this.ParentDelegate;
	        if (viewDelegate != null)
            {
                string sCtrlName = this.GetControlName(m_Search_Grid_ID);   
                GridState grid = this.GetControlValue(sCtrlName) as GridState;
                if (grid != null && grid.SelectedKey != null)
                {
                    int nServReqNum = Converter.CastToInt(grid.SelectedKey);
                    // When no case key was saved, this is 0, and the load of case 0 decides which
                    // branch below runs.
                    int caseKey = Converter.CastToInt(this.GetStateValue("CaseKey"));
                    ICase oCase = (ICase)this.NewComponent("Welririx.CDR.CodeEnforcement.Case", this.CurrentUser);
                    if (oCase != null)
                    {
                        oCase.CaseKey = caseKey;
                        result = oCase.LoadByKey();
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            int nAppKey = oCase.Application.ApplicationKey;
                            IApplicationServiceRequest oAppSR = (IApplicationServiceRequest)this.NewComponent("Welririx.CDR.ApplicationServiceRequest", this.CurrentUser);
                            if (oAppSR != null)
                            {
                                // The link is added only when it is not there already, so choosing
                                // the same request twice makes no duplicate.
                                if (!oAppSR.IsExisting(nServReqNum, nAppKey))
                                {
                                    result = oAppSR.AddNew(nServReqNum, nAppKey);
                                }
                                if (result.IsSuccess)
                                {
                                    // A missing session flag counts as modal, so CloseModalView
                                    // runs unless the flag is explicitly false.
                                    if (this.VContext.Session[this.SessionModal] == null || (bool)this.VContext.Session[this.SessionModal])
                                    {
                                        result = this.CloseModalView();
                                    }
                                    else
                                    {
                                        result = this.CloseView();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When SV_MODAL was never saved, neither close call runs and the view
                            // stays open.
                            object oModal = this.GetStateValue("SV_MODAL");
                            if(oModal != null)
                            {
                                if((bool)oModal)
                                {
                                    this.CloseModalView(grid);
                                }
                                else
                                {
                                    this.CloseView(grid);
                                }
                            }
                        }
                    }//END: if (oCase != null)
                }
	        }
	        return result;
        }

        /// <summary>
        /// Saves the checkbox value as the user preference and in state, then reruns the search so
        /// PerformSearch and the grid columns follow the new setting. Nothing happens if either
        /// control value is missing.
        /// </summary>
        public Result OnLinkedRequestsChange()
        {
            Result result = Result.Success;
            object oShowLinked = this.GetControlValueContaining("cbShowLinkedRequests");
            GridState oSearch = (GridState)this.GetControlValueContaining(m_Search_Grid_ID);
            if (oShowLinked != null && oSearch != null)
            {
                ((ObjectPreferences)this.CurrentUser.Preferences)[new string[] { "SRLookupApplet", "ShowLinkedRequests" }] = oShowLinked;
                ((ObjectPreferences)this.CurrentUser.Preferences).Save();
                this.SaveStateValue("ShowLinkedRequests", oShowLinked);
                result = this.PerformSearch();
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the result grid's columns in their original order from the grid saved at
        /// initial load. Only the linked request number column changes, shown or hidden by the
        /// checkbox. If the saved grid or the grid state is missing, the columns stay as they are.
        /// </summary>
        private Result SetSearchGridColumns()
        {
            Result result = Result.Success;
            object oShowLinked = this.GetControlValueContaining("cbShowLinkedRequests");
            bool showLinkedRequests = false;
            if (oShowLinked != null)
            {
                showLinkedRequests = (bool)oShowLinked;
            }
            Grid initialGrid = this.GetStateValue(_STATE_INITIAL_SEARCH_GRID) as Grid;
            GridState gsSearchResult = (GridState)this.GetControlValueContaining(m_Search_Grid_ID);
            GridColumnCollection columns = new GridColumnCollection();
            if (initialGrid != null && gsSearchResult != null)
            {
                foreach (GridColumn col in initialGrid.Columns)
                {
                    switch (col.Bind)
                    {
                        case "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber":
                            if (showLinkedRequests)
                            {
                                col.Visible = true;
                            }
                            else
                            {
                                col.Visible = false;
                            }
                            columns.Add(col);
                            break;
                        default:
                            columns.Add(col);
                            break;
                    }
                }
                gsSearchResult.ClearColumns();
                foreach (GridColumn col in columns)
                {
                    gsSearchResult.AddColumn(col);
                }
            }
            return result;
        }

		/// <summary>
		/// Builds the extra where-operatives and runs the search with them. Without a page, no
		/// filters are built and the base search runs with the empty collection and false.
		/// </summary>
		public override Result PerformSearch()
		{
			Result result = Result.Success;
			//In order to properly cascade the linked service requests, the linked srs
			//are not being constrained like advance filters, but instead are added to
			//the IDOperativeCollection being passed into performSearch
			DBOperativeCollection oOpsCollection = new DBOperativeCollection();

			if (Page != null)
			{
				// Switches the result tab pane to its List tab before searching.
				Page.AddCommand(new CmdSetCurrentTab("_ctl0_gdSearchTabPane", "List"));
                // Its result is overwritten by the search result further down.
                result = this.SetSearchGridColumns();
				string sSERVICE_REQUEST_COMPONENT = "ServiceRequest";
				string sCOMPONENT_NAME = "CRM";

				//never show a linked request, instead add to the two statements above.
				bool showLinkedRequests = (bool)this.GetStateValue("ShowLinkedRequests");
                // With linked requests hidden, a condition that the linked request number equals 1
                // is added to every search.
                if (!showLinkedRequests)
                {
                    oOpsCollection.Add(new IDOperativeByCommonID(sCOMPONENT_NAME,
                        sSERVICE_REQUEST_COMPONENT + ".LinkedServiceRequest.ServiceRequestNumber",
                        ComparisonOperator.Equals, 1));
                }

                // Every YES/NO box follows one pattern. YES adds a condition and NO adds its
                // opposite, and any other value, such as BOTH, adds no condition. For flag fields
                // NO means not equal to Y, so blank values match too.
                string sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_ASSIGNED)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsAssigned",
                            ComparisonOperator.Equals, "Y"));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsAssigned",
                            ComparisonOperator.NotEquals, "Y"));
                    }
                }
                sBool = NullDefault.StringDefault;
                // Date boxes compare with midnight at the start of today. YES means on or after
                // today and NO means before today. For example, a scheduled start at 23:00
                // yesterday matches NO.
                sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_SCHEDULED)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.ScheduledStartDateTime",
                            ComparisonOperator.GreaterOrEquals, DateTime.Today));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.ScheduledStartDateTime",
                            ComparisonOperator.LessThan, DateTime.Today));
                    }
                }
                sBool = NullDefault.StringDefault;
                sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_DTSTARTED)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.StartDateTime",
                            ComparisonOperator.GreaterOrEquals, DateTime.Today));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.StartDateTime",
                            ComparisonOperator.LessThan, DateTime.Today));
                    }
                }
                sBool = NullDefault.StringDefault;
                // The Completed box filters on InspectedDateTime.
                sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_COMPLETED)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.InspectedDateTime",
                            ComparisonOperator.GreaterOrEquals, DateTime.Today));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.InspectedDateTime",
                            ComparisonOperator.LessThan, DateTime.Today));
                    }
                }
                sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_DTRESOLVED)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsResolved",
                            ComparisonOperator.Equals, "Y"));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsResolved",
                            ComparisonOperator.NotEquals, "Y"));
                    }
                }
                sBool = NullDefault.StringDefault;
                // The Due box filters on DueDateTime with the same today-based split.
                sBool = this.GetControlValue(this.GetDecoratedName(CTRL_DDB_DUE)).ToString();
                if (sBool != null)
                {
                    if (sBool.Equals("YES"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.DueDateTime",
                            ComparisonOperator.GreaterOrEquals, DateTime.Today));
                    }
                    else if (sBool.Equals("NO"))
                    {
                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.DueDateTime",
                            ComparisonOperator.LessThan, DateTime.Today));
                    }
                }
                sBool = NullDefault.StringDefault;
                // The mobile filter applies only when the form has a decorated name for ddbMobile.
                string ddbMobile = this.GetDecoratedName("ddbMobile");
                if (ddbMobile != null && ddbMobile.Length > 0 )
                {
                    sBool = this.GetControlValue(this.GetDecoratedName("ddbMobile")).ToString();
                    if (sBool != null)
                    {
                        if (sBool.Equals("YES"))
                        {
                            oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsMobile",
                            ComparisonOperator.Equals, "Y"));
                        }
                        else if (sBool.Equals("NO"))
                        {
                            oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                            "ServiceRequest.IsMobile",
                            ComparisonOperator.NotEquals, "Y"));
                        }
                    }
                }
                int nAssetType = 0;
                // A distance range is added only when the asset drop-down holds a number equal to
                // the Road asset type. Text that is not a number skips this block.
                if(Int32.TryParse(this.GetControlValueContaining<string>("AssetControl1_ddl"), out nAssetType))
                {
                    if(nAssetType == (int)HreTreatment.AssetTypes.Road)
                    {
                        IAsset asset = this.NewComponent<IAsset>();
                        asset.AssetType.AssetType = nAssetType;
                        // Finds the child applet named by the asset type's moniker and gets its
                        // instance. Each Execute call receives the state key, and the value is
                        // then read from this applet's state under that key.
                        VisualDelegate dApplet = this.FindChild(asset.AssetType.AppletMoniker);
                        if (dApplet != null)
                        {
                            VisualApplet linearLookup;
                            result += VisualApplet.GetAppletInstance(out linearLookup, new VisualContext(null, Page, null, dApplet.AppletID, dApplet.Moniker, VContext.Data));
                            if (result.IsSuccess)
                            {
                                string stateKey = "FromValueInFeet";
                                result += linearLookup.Execute("GetFromFeet", stateKey);
                                if (result.IsSuccess && this.GetStateValue(stateKey) != null)
                                {
                                    double FromFeet = Converter.CastToDouble(this.GetStateValue(stateKey));
                                    // A value of 0 counts as not entered and adds no bound. For
                                    // example, from 0 and to 500 filters only on LinearToFeet
                                    // being at most 500.
                                    if (FromFeet != 0)
                                    {
                                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                                            "ServiceRequest.LinearFromFeet",
                                            ComparisonOperator.GreaterThanOrEqual, FromFeet));
                                    }
                                    // Clearing the key keeps this value from carrying over into a
                                    // later search.
                                    this.ClearStateValue(stateKey);
                                }
                                stateKey = "ToValueInFeet";
                                result += linearLookup.Execute("GetToFeet", stateKey);
                                if (result.IsSuccess && this.GetStateValue(stateKey) != null)
                                {
                                    // As with the start distance, 0 adds no bound, here no upper
                                    // bound.
                                    double ToFeet = Converter.CastToDouble(this.GetStateValue(stateKey));
                                    if (ToFeet != 0)
                                    {
                                        oOpsCollection.Add(new IDOperativeByCommonID("CRM",
                                            "ServiceRequest.LinearToFeet",
                                            ComparisonOperator.LessThanOrEqual, ToFeet));
                                    }
                                    this.ClearStateValue(stateKey);
                                }                                
                            }
                        }
                    }

                }
                // Overwrites the earlier results with the outcome of the search run using the
                // built operatives.
                result = this.PerformSearchAddingWhereOps(oOpsCollection);
			}
			else
			{
				result = base.PerformSearch(oOpsCollection, false);
			}
			
			return result;
		}

        /// <summary>
        /// This method loops the passed in string and gets the
        /// full control name
        /// </summary>
        /// <param name="sName">The to control name</param>
        /// <returns>The complete control name</returns>
        private string GetControlName(string sName)
        {
            string sRet = "";

            IDictionaryEnumerator valEnum = VContext.ControlValues.GetEnumerator();
            if (valEnum != null)
            {
                while (valEnum.MoveNext())
                {
                    // The first key in enumeration order that ends with the given name wins. When
                    // none matches, the empty string is returned.
                    if (valEnum.Key.ToString().EndsWith(sName))
                    {
                        sRet = valEnum.Key.ToString();
                        break;
                    }
                }
            }
            return sRet;
        }

        /// <summary>
        /// This method attempts to get a reference to the user control that is
        /// rendered on the page - needed to directly manipulate a visible user control
        /// </summary>
        /// <returns></returns>
        private System.Web.UI.Control GetUserControl()
        {
            // Looks only at the direct children of the first HtmlForm on the page. Any exception,
            // including one from a page that is not a CustomSearch, goes to an error box, and null
            // is returned.
            System.Web.UI.Control ctrl = null;
            try
            {
                Welririx.Search.CustomSearch page = this.Page as Welririx.Search.CustomSearch;
                foreach (System.Web.UI.Control container in page.Controls)
                {
                    if (container is System.Web.UI.HtmlControls.HtmlForm)
                    {
                        foreach (System.Web.UI.Control c in container.Controls)
                        {
                            if (c is ServiceRequestLookup)
                            {
                                ctrl = c;
                                break;
                            }
                        }
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            return ctrl;
        }

        /// <summary>
        /// Returns true for null, for empty, and for text made only of whitespace.
        /// </summary>
        private bool IsStringEmpty(string toCheck)
        {
            if (String.IsNullOrEmpty(toCheck))
            {
                return true;
            }
            return String.IsNullOrEmpty(toCheck.Trim());
        }

        #region Service Request Status Logic

        /// <summary>
        /// Checks the value of the Service Request Status text box.  If there is an
        /// identification, attempts to get a reference to the status with that name
        /// and sets the drop downs onthe form to those settings.
        /// </summary>
        /// <returns></returns>
        public Result RequestStatusChanged()
        {
            // A missing control value becomes an empty string through Convert.ToString, which
            // leads to the all-BOTH reset.
            return this.RequestStatusChanged(Convert.ToString(GetControlValueContaining(CTRL_EB_SRSTATUS)));
        }
        /// <summary>
        /// Checks the passed service request status text.  If there is an
        /// identification, attempts to get a reference to the status with that name
        /// and sets the drop downs onthe form to those settings.
        /// </summary>
        /// <param name="StatusName">The name of the Service Request Status to load/select</param>
        /// <returns></returns>
        public Result RequestStatusChanged(string StatusName)
        {
            Result result = Result.Success;

            // All six options are first set to Both. A non-blank name is then loaded by ID, and a
            // failed or empty load resets them to Both again. The drop-downs are then filled from
            // the options, so an unknown name sets every box to BOTH, which PerformSearch ignores.
            IServiceRequestQueryOptions status = (IServiceRequestQueryOptions)NewComponent(CMPNT_WORKMGT_SRSTATUS);
            if (status != null)
            {
                this.ResetSearchServiceRequestStatuses(ref status, YesNoBoth.Both);
                if (!IsStringEmpty(StatusName))
                { 
                    status.OptionsName = StatusName;
                    result = status.LoadByID();
                    if (!result.IsSuccess || result.IsNoDataFound)
                    {
                        this.ResetSearchServiceRequestStatuses(ref status, YesNoBoth.Both);
                    }
                }
                result += this.SetControlValueContaining(this.LoadReportStatusDropDownBoxes(status));
            }
            return result;           
        }

        /// <summary>
        /// Given the key of a control and its value, will set each of those controls
        /// on the original form.
        /// </summary>
        /// <param name="controls">A dictionary of the controls and their values</param>
        /// <returns></returns>
        private Result SetControlValueContaining(Dictionary<string,object> controls)
        {
            Result result = Result.Success;
            foreach (string ctrl in controls.Keys)
            {
                result += this.SetControlValueContaining(ctrl, controls[ctrl]);
            }
            return result;
        }

        /// <summary>
        /// Each value is the upper-cased enum name, so Both becomes BOTH. Overdue fills the Due box
        /// and Completed fills the Completed box. A null status returns null.
        /// </summary>
        private Dictionary<string,object> LoadReportStatusDropDownBoxes(IServiceRequestQueryOptions status)
        {
            Dictionary<string, object> dict = null;
            if (status != null)
            {
                dict = new Dictionary<string,object>()
                { 
                    {CTRL_DDB_ASSIGNED, status.Assigned.ToString().ToUpper()},
                    {CTRL_DDB_DTRESOLVED, status.Resolved.ToString().ToUpper()},
                    {CTRL_DDB_DTSTARTED, status.Started.ToString().ToUpper()},
                    {CTRL_DDB_SCHEDULED, status.Scheduled.ToString().ToUpper()},
                    {CTRL_DDB_DUE, status.Overdue.ToString().ToUpper()},
                    {CTRL_DDB_COMPLETED, status.Completed.ToString().ToUpper()}
                };
            }            
            return dict;
        }

        /// <summary>
        /// Sets all six query options to the given value. A null status is left alone.
        /// </summary>
        private void ResetSearchServiceRequestStatuses(ref IServiceRequestQueryOptions status, YesNoBoth setTo)
        {
            if (status != null)
            {
                status.Resolved = setTo;
                status.Assigned = setTo;
                status.Started = setTo;
                status.Scheduled = setTo;
                status.Overdue = setTo;
                status.Completed = setTo;
            }
        }

        /// <summary>
        /// Opens the status popup, and ReturnFromStatusPopup receives its result.
        /// </summary>
        public Result RequestStatusPopup()
        {
            Result result = Result.Success;

            //Call ServiceRequestStatus Popup
            result = this.CallChildApplet("Welririx.CRM.RequestStatusApplet", new EventDelegate(this.ReturnFromStatusPopup));

            return result;
        }

        /// <summary>
        /// Acts only when the first key is an int. The options are loaded by key, their name goes
        /// into the status text box, and RequestStatusChanged then reloads them by name to fill the
        /// drop-downs.
        /// </summary>
        public Result ReturnFromStatusPopup(params object[] keys)
        {
            Result result = Result.Success;

            if (keys != null && keys.Length > 0 && keys[0] is int)
            {
                IServiceRequestQueryOptions status = (IServiceRequestQueryOptions)NewComponent(CMPNT_WORKMGT_SRSTATUS);
                if (status != null)
                {
                    status.ServiceRequestOptionsKey = Converter.CastToInt(keys[0]);
                    status.LoadByKey();
                    SetControlValueContaining(CTRL_EB_SRSTATUS, status.OptionsName);
                    RequestStatusChanged(status.OptionsName);
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Runs only when SV_MODAL holds true. It turns off the asset control's info viewer and
        /// clears the Zoom of gridColumn1 in the search grid.
        /// </summary>
        private Result ServiceRequest_CheckModal()
        {
            Result result = Result.Success;
            object objModal = this.GetStateValue("SV_MODAL");
            if(objModal != null && objModal is bool && (bool)objModal)
            {
                AssetControl assCtrl = (AssetControl)this.FindControl("AssetControl1");
                if (assCtrl != null)
                {
                    assCtrl.EnableInfoViewer = false;
                }
                Grid grdSR = (Grid)this.FindControl(m_Search_Grid_ID);
                if(grdSR != null)
                {
                    GridColumn gridColumn = grdSR.FindColById("gridColumn1");
                    if (gridColumn != null)
                    {
                        gridColumn.Zoom = "";
                    }
                }
            }
            return result;
        }
    }
}
