/*
 * Runs the window for resolving one or more service requests. InitView loads the selected requests
 * into the shared component list, saves state values and opens the page at a height set by the
 * detail flag. InitialLoad reads those state values back, so InitView must run first. InitialLoad
 * also sets up the action menu and the log controls. UpdateServiceRequest writes the resolution
 * and logs for every selected request in one transaction, then hands any associated items to
 * follow-up prompts or a to-do child before the view closes. Log add and edit go through a child
 * applet, and log add, edit and delete reload the log grid.
 */
namespace Welririx.CRM
{
  using System;
  using System.Collections;
  using System.Collections.Generic;
  using Welririx.Core;
  using Welririx.Core.Business;
  using Welririx.UI.Web;
  using Welririx.UI.Web.Controls;
  using Welririx.UI.Web.Events;

  public class ResolveRequestApplet : ChildVisualApplet
  {
    #region Private Fields

    private const string m_Grid_ToDoList_ID = "gdPostSRToDoList";
    /// <summary>
    /// Component-list key of the primary request. UpdateServiceRequest updates it directly, and the
    /// other selected requests copy its resolution.
    /// </summary>
    private const string m_ServiceRequest = "ServiceRequest";
    private const string m_Component_ServiceRequest = "Welririx.CRM.ServiceRequest";
    private const string m_Component_ServiceRequestLogCol = "Welririx.CRM.ServiceRequestLogCollection";
    private const string m_Component_ServiceRequestLog = "Welririx.CRM.ServiceRequestLog";
    /// <summary>
    /// State key for whether PostTxGenCleanUp may close the view. UpdateServiceRequest sets it from
    /// its arguments before any validation runs.
    /// </summary>
    private const string m_STATE_CanCloseWindowAfterFinish = "UpdateServiceRequest().bCanCloseView";
    private const string m_STATE_RefServiceRequestNumber = "RefServiceRequestNumber";
    private const string m_STATE_CurrentPage = "CurrentPage";
    private const string m_STATE_ShowDetail = "ShowDetail";
    private const string m_STATE_ReturnServiceRequest = "ReturnServiceRequest";
    /// <summary>
    /// Component-list key for a copy of the primary request's logs, taken when the window opens
    /// with detail. LoadInspectionLogGrid uses it to hide those earlier logs when several requests
    /// are selected.
    /// </summary>
    private const string m_ExemptServiceRequestLogCollection = "ExemptSRLogCollection";
    /// <summary>
    /// Component-list key for every selected request. Most handlers read it and treat its absence
    /// as an expired session.
    /// </summary>
    private const string m_SELECTED_SERVICE_REQUESTS = "SelectedServiceRequests";
    private const string m_Component_ServiceRequestCol = "Welririx.CRM.ServiceRequestCollection";
    private const string m_ServiceRequestGrid_ID = "gdServiceRequests";
    private const string m_ActionButtonID = "btnAction";
    /// <summary>
    /// Command IDs in the action button's context menu. InitialLoad gives each one a caption and
    /// server rule, and SetAccessActionButtonItems shows or hides each by license.
    /// </summary>
    private const string m_ActionCmdAddNewWO = "ActionCmdAddNewWO";
    private const string m_ActionCmdAddNewCase = "ActionCmdAddNewCase";
    private const string m_ActionCmdAddNewAssetInsp = "ActionCmdAddNewAssetInsp";
    private const string m_ActionCmdAddNewOneOffCharge = "ActionCmdAddNewOneOffCharge";
    /// <summary>
    /// License names passed to HasLicense.
    /// </summary>
    private const string m_licWorkMgmt = "Work Management";
    private const string m_licCDR = "CDR";
    private const string m_licCDRCodeEnforcement = "CDR Code Enforcement";
    private const string m_licAssetInsp = "Asset Management";
    private const string m_licOneOffCharge = "Billing";
    /// <summary>
    /// Access-right paths checked with HaveAccRight. Each one gates a grid permission or a menu
    /// command.
    /// </summary>
    private const string m_accessPath_AddNewSRLog = "CRM/Customer Service/Service Requests/Resolve Service Requests/Log/Add";
    private const string m_accessPath_UpdateSRLog = "CRM/Customer Service/Service Requests/Resolve Service Requests/Log/Update";
    private const string m_accessPath_DeleteSRLog = "CRM/Customer Service/Service Requests/Resolve Service Requests/Log/Delete";
    private const string m_accessPath_AddNewWO = "Work Management/Work Order/Create Work Order";
    private const string m_accessPath_AddNewCase = "CRM/Customer Service/Service Requests/Lookup Service Requests/Case/Open New Case";
    private const string m_accessPath_AddNewAssetInsp = "CRM/Customer Service/Service Requests/Lookup Service Requests/Asset Inspection/Create";
    private const string m_accessPath_AddNewOneOffCharge = "CRM/Customer Service/Service Requests/Lookup Service Requests/One-off Charge/Create";
    /// <summary>
    /// Server-rule names attached to the menu commands. Each one matches a public handler method
    /// name below.
    /// </summary>
    private const string m_ServerRuleAddNewWO = "OnAddWorkOrder";
    private const string m_ServerRuleAddNewCase = "OnAddCase";
    private const string m_ServerRuleAddNewAssetInsp = "OnAddAssetInsp";
    private const string m_ServerRuleAddNewOneOffCharge = "OnAddOneOffCharge";
    private const string m_InspectionLogGrid_ID = "gdInspectionLog";
    private const string m_uccAddInspectionLog_ID = "uccAddInspectionLog";
    private const string m_ServiceRequestLogCollection = "ServiceRequestLogCollection";

    #endregion Private Fields

    protected override string PageUrl
    {
      // Both InitView overloads open this URL, built from PagePath.
      get { return PagePath + "/ResolveRequest.aspx"; }
    }

    #region Public Methods: Overriden

    /// <summary>
    /// Clears the state keys that InitView and UpdateServiceRequest write, so a later use of the
    /// applet does not read old values.
    /// </summary>
    protected override void CleanUpStateSettings()
    {
      base.CleanUpStateSettings();
      this.ClearStateValue(m_STATE_RefServiceRequestNumber);
      this.ClearStateValue(m_STATE_CanCloseWindowAfterFinish);
      this.ClearStateValue(m_STATE_ShowDetail);
      this.ClearStateValue(m_STATE_CurrentPage);
      this.ClearStateValue(m_STATE_ReturnServiceRequest);
    }

    /// <summary>
    /// Sets the default values.
    /// </summary>
    /// <returns>
    /// A Result object
    /// </returns>
    protected override Result SetDefaultValues()
    {
      Result l_result = Result.Success;
      l_result = base.SetDefaultValues();
      if (l_result.IsSuccess)
      {
        // Clearing first drops components left from an earlier use, so the keys below are
        // registered fresh.
        l_result = CompList.Clear();
      }
      if (l_result.IsSuccess)
      {
        // Registers a blank request, an empty log collection and an empty selected-request
        // collection under the keys that the rest of the class fetches with GetByID.
        CompList.Add(NewComponent(m_Component_ServiceRequest, this.CurrentUser), m_ServiceRequest);
        CompList.Add(NewComponent(m_Component_ServiceRequestLogCol, this.CurrentUser), m_ServiceRequestLogCollection);
        CompList.Add(NewComponent(m_Component_ServiceRequestCol, this.CurrentUser), m_SELECTED_SERVICE_REQUESTS);
      }

      return l_result;
    }

    /// <summary>
    /// Initializes the view.
    /// </summary>
    /// <param name="oInputObject">The input object.</param>
    /// <returns>
    /// A Result object
    /// </returns>
    public override Result InitView(object oInputObject)
    {
      // The single-argument form counts as not called from the info viewer, so
      // ReturnServiceRequest is saved as false.
      return InitView(oInputObject, false);
    }

    /// <summary>
    /// Opens the window for requests supplied as a component list. Detail and the return flag are
    /// always on here. The primary request stays the blank one created by SetDefaultValues.
    /// </summary>
    public Result InitView(ComponentList CL)
    {
      Result l_result = Result.Success;
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
      // Results are combined with +=, so a failed add stops the window from opening.
      l_result += l_srCol.Add(CL);

      if (l_result.IsSuccess)
      {
        // Only the first request's number becomes the reference number. An empty list leaves that
        // state value unset.
        if (l_srCol.Count
            >= 1)
        {
          this.SaveStateValue(m_STATE_RefServiceRequestNumber, l_srCol[0].ServiceRequestNumber);
        }
        this.SaveStateValue(m_STATE_ShowDetail, true);
        this.SaveStateValue(m_STATE_CurrentPage, "ResolveRequest.aspx");
        this.SaveStateValue(m_STATE_ReturnServiceRequest, true);
        // Opens at 820 by 636, the detail layout.
        l_result += OpenWindow(this.PageUrl, 820, 636);
      }

      return l_result;
    }

    /// <summary>
    /// Expects an ArrayList whose last element is the bool detail flag and whose other elements are
    /// boxed request numbers. Example: {1045, 1046, true} gives reference number 1045, loads
    /// requests 1045 and 1046, and shows detail.
    /// </summary>
    public Result InitView(object oInputObject, bool calledFromSRInfoViewer)
    {
      Result l_result = Result.Success;
      IServiceRequest l_sr = null;
      ArrayList inputs = oInputObject as ArrayList;
      if (inputs != null && inputs.Count > 0)
      {
        int l_serviceRequestNumber = Converter.CastToInt(inputs[0]);
        bool l_showDetail = false;
        // The cast throws if the last element is not a bool.
        l_showDetail = (bool)inputs[inputs.Count - 1];        
        // Removes the flag from the caller's list so that only numbers remain.
        // ArrayList.ToArray(typeof(int)) then needs every remaining element to be an int.
        inputs.RemoveAt(inputs.Count - 1);

        l_result = PopulateSRComponentsNGrid((int[])inputs.ToArray(typeof(int)));
        // A failed load or a no-data result returns here, before any state is saved or any window
        // opens.
        if (!l_result.IsSuccess || l_result.IsNoDataFound)
        {
          return l_result;
        }
        
        IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        // The first request that loaded becomes the primary. A number that failed to load is
        // skipped, so the primary can differ from the reference number saved below.
        l_sr = l_srCol[0] as IServiceRequest;
        CompList.Add(l_sr, m_ServiceRequest);
        this.SaveStateValue(m_STATE_RefServiceRequestNumber, l_serviceRequestNumber);
        this.SaveStateValue(m_STATE_ShowDetail, l_showDetail);
        this.SaveStateValue(m_STATE_CurrentPage, "ResolveRequest.aspx");
        this.SaveStateValue(m_STATE_ReturnServiceRequest, calledFromSRInfoViewer);
        if (l_showDetail)
        {
          // Takes a copy of the primary's logs as they are now, loading up to 10000.
          // LoadInspectionLogGrid later treats these as already existing.
          IServiceRequestLogCollection l_oldLogCollection = NewComponent(m_Component_ServiceRequestLogCol) as IServiceRequestLogCollection;
          if (l_oldLogCollection!=null)
          {
            l_sr.Logs.MaxRecords = 10000;
            l_result = l_sr.Logs.Load();
            l_oldLogCollection.CopyFrom(l_sr.Logs);
            CompList.Add(l_oldLogCollection, m_ExemptServiceRequestLogCollection);
          }                  
        }
        // If loading the logs fails, the user sees the session-expired path instead of the window.
        // With detail the window is 636 high, and without detail it is 226.
        if (l_result.IsSuccess)
        {
          if (l_showDetail)
          {
            l_result += OpenWindow(this.PageUrl, 800, 636);
          }
          else
          {
            l_result += OpenWindow(this.PageUrl, 800, 226);
          }
        }
        else
        {
          l_result = this.HandleSessionExpiration();
        }
      }

      return l_result;
    }

    /// <summary>
    /// Initial load of the applet.  Loads up any query modes, dropdowns etc...
    /// </summary>
    /// <returns>
    /// A Result object
    /// </returns>
    protected override Result InitialLoad()
    {
      // Configures the page once the base load succeeds. It reads state that InitView saved.
      Result l_result = Result.Success;
      l_result = base.InitialLoad();
      if (l_result.IsSuccess)
      {
        string l_currentpage = GetStateValue(m_STATE_CurrentPage) as string;
        IServiceRequestCollection l_sr = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        // Unboxing throws if ShowDetail was never saved, so InitView must have run.
        bool l_showDetail = (bool)GetStateValue(m_STATE_ShowDetail);
        if (l_sr != null)
        {
          CompList.Add("Welririx.Property.Address", "Address");
          // The menu and log controls are set up only when the saved current page is this page.
          if (l_currentpage == "ResolveRequest.aspx")
          {
            Button l_actionButton = FindControl(m_ActionButtonID) as Button;

            // For each command with a blank caption or a blank server rule, this fills in a
            // localized caption or the matching handler name. A command with an unknown ID in that
            // case is hidden and disabled.
            foreach (MenuCommand l_mc in l_actionButton.ContextMenu)
            {
              if (l_mc.DisplayText.Length == 0)
              {
                switch (l_mc.CommandId)
                {
                  case m_ActionCmdAddNewWO: l_mc.DisplayText = this.LoadLocalString(m_ActionCmdAddNewWO, typeof(CRMApplet)); break;
                  case m_ActionCmdAddNewCase: l_mc.DisplayText = this.LoadLocalString(m_ActionCmdAddNewCase, typeof(CRMApplet)); break;
                  case m_ActionCmdAddNewAssetInsp: l_mc.DisplayText = this.LoadLocalString(m_ActionCmdAddNewAssetInsp, typeof(CRMApplet)); break;
                  case m_ActionCmdAddNewOneOffCharge: l_mc.DisplayText = this.LoadLocalString(m_ActionCmdAddNewOneOffCharge, typeof(CRMApplet)); break;
                  default: l_mc.Visible = false; l_mc.Enabled = false; break;
                }
              }
              if (l_mc.ServerRule.Length == 0)
              {
                switch (l_mc.CommandId)
                {
                  case m_ActionCmdAddNewWO: l_mc.ServerRule = m_ServerRuleAddNewWO; break;
                  case m_ActionCmdAddNewCase: l_mc.ServerRule = m_ServerRuleAddNewCase; break;
                  case m_ActionCmdAddNewAssetInsp: l_mc.ServerRule = m_ServerRuleAddNewAssetInsp; break;
                  case m_ActionCmdAddNewOneOffCharge: l_mc.ServerRule = m_ServerRuleAddNewOneOffCharge; break;
                  default: l_mc.Visible = false; l_mc.Enabled = false; break;
                }
              }
            }

            // Queues the client commands that show or hide menu items by license. See
            // SetAccessActionButtonItems.
            l_result = SetAccessActionButtonItems();

            UserControlContainer l_uccAddInspectionLog = FindControl(m_uccAddInspectionLog_ID) as UserControlContainer;
            Grid l_InspectionLogGrid = FindControl(m_InspectionLogGrid_ID) as Grid;
            if (l_showDetail)
            {
              l_result = LoadInspectionLogGrid();
              if (l_InspectionLogGrid != null)
              {
                // CanAdd keeps the markup setting and also requires the add right. CanEdit and
                // CanDelete come from the access rights alone.
                l_InspectionLogGrid.CanAdd = l_InspectionLogGrid.CanAdd && this.CurrentUser.HaveAccRight(m_accessPath_AddNewSRLog);
                l_InspectionLogGrid.CanEdit = this.CurrentUser.HaveAccRight(m_accessPath_UpdateSRLog);
                l_InspectionLogGrid.CanDelete = this.CurrentUser.HaveAccRight(m_accessPath_DeleteSRLog);
              }
              if (l_uccAddInspectionLog != null && !this.CurrentUser.HaveAccRight(m_accessPath_AddNewSRLog))
              {
                l_uccAddInspectionLog.Visible = false;
                l_uccAddInspectionLog.Enabled = false;
              }
            }
            else
            {
              // Without detail, both the log grid and the add-log container are hidden and
              // disabled.
              if (l_InspectionLogGrid != null)
              {
                l_InspectionLogGrid.Visible = false;
                l_InspectionLogGrid.Enabled = false;
              }
              if (l_uccAddInspectionLog != null)
              {
                l_uccAddInspectionLog.Visible = false;
                l_uccAddInspectionLog.Enabled = false;
              }
            }
          }
        }
      }

      return l_result;
    }

    /// <summary>
    /// Works by queuing page commands rather than changing menu items directly. With exactly one
    /// request, each command is shown only when three things hold: the request type allows it, the
    /// user has the license, and the user has the access right. Example: the type allows work
    /// orders and cases, and the user has the Work Management license and right but no code
    /// enforcement license. Then only the work order item stays visible.
    /// </summary>
    private Result SetAccessActionButtonItems()
    {
      Result l_result = Result.Success;
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
            
      if (l_srCol != null && l_result.IsSuccess)
      {
        if (l_srCol.Count==1)
        {
          IServiceRequestType l_SRType = (l_srCol[0]).RequestType;

          bool l_hasWMLicense = l_SRType.AllowWorkOrder && this.CurrentUser.HasLicense(m_licWorkMgmt) && this.CurrentUser.HaveAccRight(m_accessPath_AddNewWO);
          bool l_hasCDRLicense = l_SRType.AllowCase && this.CurrentUser.HasLicense(m_licCDRCodeEnforcement) && this.CurrentUser.HaveAccRight(m_accessPath_AddNewCase);
          bool l_hasAIMLicense = l_SRType.AllowAssetInsp && this.CurrentUser.HasLicense(m_licAssetInsp) && this.CurrentUser.HaveAccRight(m_accessPath_AddNewAssetInsp);
          bool l_hasOOCLicense = l_SRType.AllowOOC && this.CurrentUser.HasLicense(m_licOneOffCharge) && this.CurrentUser.HaveAccRight(m_accessPath_AddNewOneOffCharge);

          //if none of the licenses exist hide the whole button
          if (!l_hasWMLicense && !l_hasCDRLicense && !l_hasAIMLicense && !l_hasOOCLicense)
          {
            l_result += this.Page.AddCommand(new CmdSetActionButtonAttribute(m_ActionButtonID, true, "visible", "false"));
          }
          else
          {
            //set the menu items visible or hidden
            l_result += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true, m_ActionCmdAddNewWO, l_hasWMLicense));
            l_result += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true, m_ActionCmdAddNewCase, l_hasCDRLicense));
            l_result += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true, m_ActionCmdAddNewAssetInsp, l_hasAIMLicense));
            l_result += this.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true, m_ActionCmdAddNewOneOffCharge, l_hasOOCLicense));
          }
        }
        else
        {
          //hide the whole button when multiple SRs
          l_result += this.Page.AddCommand(new CmdSetActionButtonAttribute(m_ActionButtonID, true, "visible", "false"));
        }
      }

      return l_result;
    }

    /// <summary>
    /// Gets the inspection log child's instance through its registered delegate and reads two
    /// control values from it. The result is false only when comments were typed but the log type
    /// is empty. Example: type "" with comments "Checked pump" gives false, and both empty gives
    /// true. A failure to get the instance throws ResultException.
    /// </summary>
    private bool IsLogTypeSet
    {
      get
      {
        bool ret = true;
        VisualDelegate l_delegate = this.FindChild("Welririx.CRM.InspectionLogApplet");
        VisualApplet l_logApplet = null;
        Result result = Welririx.UI.Web.VisualApplet.GetAppletInstance(
                     out l_logApplet,
                     new VisualContext(
                         null,
                         this.Page,
                         null,
                         l_delegate.AppletID,
                         l_delegate.Moniker,
                         this.VContext.Data)
                 );
        InspectionLogApplet childLogApplet = l_logApplet as InspectionLogApplet;
        if (!result.IsSuccess)
        {
          throw new ResultException(result);
        }
        if (result.IsSuccess)
        {
          // A null control value is treated as an empty string.
          string logType = (childLogApplet.GetControlValContaining("ebLogType") ?? "").ToString();
          string logComments = (childLogApplet.GetControlValContaining("hcLogComments") ?? "").ToString();
          if (string.IsNullOrEmpty(logType) && !string.IsNullOrEmpty(logComments))
          {
            ret = false;
          }
        }
        return ret;
      }
    }

    /// <summary>
    /// Decides what follows a committed update. GetItemsToDisplay returns how many distinct kinds
    /// of associated items exist, and its out value gives the total to create. Example: two work
    /// orders give 1 kind and a count of 2, which leads to a single prompt. Several kinds open the
    /// to-do child applet, which receives the item hash. In both of those cases PostTxGenCleanUp is
    /// passed as the callback, so the view's close is deferred until the prompt or child finishes.
    /// </summary>
    private Result ProcessAssociatedItems(AssociatedItemsHandler itemsHandler)
    {
      Result result = Result.Success;
      if (itemsHandler.ItemsHash.Count > 0)
      {
        int numberOfAssociatedRequestsToBeCreated;
        //how many different associated sr types will be created
        int typesOfAssociatedRequests = itemsHandler.GetItemsToDisplay(out numberOfAssociatedRequestsToBeCreated);

        switch (typesOfAssociatedRequests)
        {
          case 0:
            {
              result = this.PostTxGenCleanUp();
              break;
            }
          case 1:
            {
              result = itemsHandler.ShowSinglePrompt(typesOfAssociatedRequests, numberOfAssociatedRequestsToBeCreated, this.PostTxGenCleanUp);
              break;
            }
          default:
            {
              result = this.CallChildApplet(
                "Welririx.CRM.PostSRToDoListApplet",
                new EventDelegate(this.PostTxGenCleanUp),
                itemsHandler.ItemsHash, false);
              break;
            }
        }
      }
      else
      {
        //Close the current SR
        result = this.PostTxGenCleanUp();
      }
      return result;
    }

    /// <summary>
    /// Closing after finish is allowed unless the first argument is the bool true. Example: no
    /// arguments or ("x") allow closing, and (true) does not.
    /// </summary>
    public Result UpdateServiceRequest(params object[] hasPostFinishProcessing)
    {
      Result l_result = Result.Success;

      // Flag to indicate if the view should be closed when the update finishes
      bool l_canClose = (
          hasPostFinishProcessing == null
          || hasPostFinishProcessing.Length == 0
          || !(hasPostFinishProcessing[0] is bool)
          || (bool)hasPostFinishProcessing[0] == false);
      SaveStateValue(m_STATE_CanCloseWindowAfterFinish, l_canClose);

      // The log-type check runs first. It shows an error box but returns success, so callers see
      // no failure result.
      if (!this.IsLogTypeSet)
      {
        this.OpenMessageBox(
                this.LoadLocalString(
                    "LogTypeIsRequired"),
                CmdShowMessageBox.MessageBoxType.Error
            );
        return l_result;
      }

      if (!ValidatePageControls())
      {
          return l_result;
      }
            

      IServiceRequest l_sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

     // Child applets are validated before any write starts.
     l_result = ValidateChildApplets();
      if (!l_result.IsSuccess)
      {
        return l_result;
      }

      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);

      bool l_sendLogAutomatically = (bool)GetStateValue(m_STATE_ReturnServiceRequest);

      AssociatedItemsHandler itemsHandler = new AssociatedItemsHandler(this.VContext);
      List<AssociatedItems> l_ValReturn = new List<AssociatedItems>();
      if (l_srCol != null && itemsHandler != null && l_ValReturn != null)
      {
        // The transaction name is the primary's hash code as a string. The same string is passed
        // to CommitTransaction or RollBackTransaction below.
        l_result = l_sr.BeginTransaction(l_sr.GetHashCode().ToString());
        if (!l_result.IsSuccess)
        {
          return l_result;
        }
        // This is the log collection LoadInspectionLogGrid filled for the reference request. When
        // several requests are selected and the copy from InitView exists, it holds only logs
        // added in this session.
        IServiceRequestLogCollection testLogCol = (IServiceRequestLogCollection)CompList.GetByID(m_ServiceRequestLogCollection);
        foreach (IServiceRequest l_tx in l_srCol)
        {
          // The primary is found by number and updated as is. Its associated items go into
          // l_ValReturn and are then passed to the handler.
          if (l_tx.ServiceRequestNumber == l_sr.ServiceRequestNumber)
          {
            l_result = l_tx.Update(ref l_ValReturn);
            if (l_result.IsSuccess)
            {
              l_result = itemsHandler.SetSRTxGenMatrix(l_ValReturn);
            }
          }
          else if (l_tx != null && l_tx.IsLoaded)
          {
            // For every other loaded request, each log is copied into a new log component, bound
            // to that request and added. All selected requests end up with the same new entries.
            foreach (IServiceRequestLog sr_log in testLogCol)
            {
              IServiceRequestLog l_log = (IServiceRequestLog)NewComponent(m_Component_ServiceRequestLog);
              if (l_log != null)
              {
                l_result = l_log.CopyFrom(sr_log);
                if (!l_result.IsSuccess)
                {
                  // This break leaves only the log loop. The failed result then stops the request
                  // loop at the check further down.
                  break;
                }
                l_log.ServiceRequest = l_tx;
                l_result = l_log.Add();
                if (!l_result.IsSuccess)
                {
                  break;
                }
              }
            }
            if (l_result.IsSuccess)
            {
              // The resolution time and code are copied from the primary before each of the other
              // requests is updated.
              l_tx.ResolvedDateTime = l_sr.ResolvedDateTime;
              l_tx.Resolution.Code = l_sr.Resolution.Code;
              l_result = l_tx.Update(ref l_ValReturn);
            }
            if (l_result.IsSuccess)
            {
              l_result = itemsHandler.SetSRTxGenMatrix(l_ValReturn);
            }
          }
          if (!l_result.IsSuccess)
          {
            break;
          }
        }
        // Commits only if every request and log step succeeded. Otherwise the rollback result is
        // added to the failure, which is returned without processing associated items.
        if (l_result.IsSuccess)
        {
          l_result = l_sr.CommitTransaction(l_sr.GetHashCode().ToString());
        }
        else
        {
          l_result += l_sr.RollBackTransaction(l_sr.GetHashCode().ToString());
          return l_result;
        }

        if (l_result.IsSuccess)
        {
          l_result = ProcessAssociatedItems(itemsHandler);
        }
      }

      return l_result;
    }

    /// <summary>
    /// Used as the callback after associated-item prompts or the to-do child. It closes the view,
    /// passing the primary request, unless the saved flag is false. A missing flag counts as
    /// allowed.
    /// </summary>
    public Result PostTxGenCleanUp(params object[] p_args)
    {
      Result l_result = Result.Success;
      bool? l_canClose = GetStateValue(m_STATE_CanCloseWindowAfterFinish) as bool?;
      if (l_canClose == null || (bool)l_canClose == true)
      {
        IServiceRequest l_sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);
        if (l_sr != null)
        {
          l_result = base.CloseView(new object[] { l_sr });
        }
      }

      return l_result;
    }

    /// <summary>
    /// Opens the inspection log child for the primary's number. It does nothing while the number is
    /// 0.
    /// </summary>
    public Result CallInspectionLogApplet()
    {
      Result l_result = Result.Success;
      IServiceRequest l_sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

      if (l_sr != null && l_sr.ServiceRequestNumber != 0)
      {
        l_result = base.CallChildApplet("Welririx.CRM.InspectionLogApplet", null, new object[] { l_sr.ServiceRequestNumber });
      }
      return l_result;
    }


    /// <summary>
    /// Opens the work order child for each selected request whose type allows work orders. Unlike
    /// the other add handlers, it combines every call's result with += rather than keeping the last
    /// one.
    /// </summary>
    public Result OnAddWorkOrder()
    {
      Result l_result = Result.Success;
      if (l_result.IsSuccess)
      {
        IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        if (l_srCol != null)
        {
          foreach (IServiceRequest l_sr in l_srCol)
          {
            if (l_sr.RequestType.AllowWorkOrder)
            {
              l_result += base.CallChildApplet(
               "Welririx.WorkManagement.CreateWorkOrderApplet",
                null,
                l_sr,
                false);
            }
          }
        }
        else
        {
          l_result = HandleSessionExpiration();
        }
      }

      return l_result;
    }

    /// <summary>
    /// Opens the code enforcement child for each request whose type allows cases, passing the
    /// request number and false. Only the last call's result is returned.
    /// </summary>
    public Result OnAddCase()
    {
      Result l_result = Result.Success;
      if (l_result.IsSuccess)
      {
        IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        if (l_srCol != null)
        {
          foreach (IServiceRequest l_sr in l_srCol)
          {
            if (l_sr.RequestType.AllowCase)
            {
              l_result = base.CallChildApplet(
                      "Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet",
                      null,
                      new object[] { l_sr.ServiceRequestNumber, false });
            }
          }
        }
        else
        {
          l_result = HandleSessionExpiration();
        }
      }

      return l_result;
    }

    /// <summary>
    /// For each request whose type allows asset inspections, this picks the asset type that decides
    /// which inspection applet to open.
    /// </summary>
    public Result OnAddAssetInsp()
    {
      Result l_result = Result.Success;
      if (l_result.IsSuccess)
      {
        IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        if (l_srCol != null)
        {
          foreach (IServiceRequest l_sr in l_srCol)
          {
            if (l_sr.RequestType.AllowAssetInsp)
            {
              // The request's own asset is used when its key is above 1. Otherwise the request
              // type's asset type is used when it is above 1. If neither holds, a message box
              // explains that the inspection was not created.
              if (l_sr.Asset.AssetKey > 1)
              {
                l_result = base.CallChildApplet(
                                Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(
                                    l_sr.Asset.AssetType.AssetType, "S"), //Service
                                null,
                                l_sr,
                                false);
              }
              else if (l_sr.RequestType.AssetType.AssetType > 1)
              {
                l_result = base.CallChildApplet(
                                Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(
                                    l_sr.RequestType.AssetType.AssetType, "S"), //Service
                                null,
                                l_sr,
                                false);
              }
              else
              {
                l_result = base.OpenMessageBox(
                                this.LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", typeof(TakeACallApplet))
                                + Environment.NewLine
                                + Environment.NewLine
                                + this.LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing", typeof(TakeACallApplet)));
              }
            }
          }
        }
        else
        {
          l_result = HandleSessionExpiration();
        }
      }

      return l_result;
    }

    /// <summary>
    /// Checks the billing license once per request. It needs an account key above 1 and passes the
    /// account key, request number, the primary's component key and false.
    /// </summary>
    public Result OnAddOneOffCharge()
    {
      Result l_result = Result.Success;
      if (l_result.IsSuccess)
      {
        IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
        if (l_srCol != null)
        {
          foreach (IServiceRequest l_sr in l_srCol)
          {
            if (this.CurrentUser.HasLicense(m_licOneOffCharge))
            {
              if (l_sr.Account.AccountKey > 1)
              {
                l_result = base.CallChildApplet(
                            "Welririx.Billing.AddOneoffChargeApplet",
                            null,
                            new object[] { l_sr.Account.AccountKey, l_sr.ServiceRequestNumber, m_ServiceRequest, false });
              }
              else
              {
                l_result = base.OpenMessageBox(this.LoadLocalString("AcctNumRequiredDueToOOC"));
              }
            }
            else
            {
              l_result = OpenMessageBox("User does not have Billing License to add One-Off-Charge");
            }
          }
        }
        else
        {
          l_result = HandleSessionExpiration();
        }
      }

      return l_result;
    }

    /// <summary>
    /// Opens the log child in add mode with "ADD-" plus the primary's number, for example
    /// "ADD-1045". LoadInspectionLogGrid is the callback, so the grid reloads when the child
    /// closes. Both count branches do the same thing, and a number of 0 opens nothing.
    /// </summary>
    public Result AddInspectionLog()
    {
      Result l_result = Result.Success;
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
      IServiceRequest l_sr = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

      if (l_sr != null && l_srCol != null)
      {
        if (l_srCol.Count == 1)
        {
          if (l_sr.ServiceRequestNumber != 0)
          {
            string s1 = "ADD-" + l_sr.ServiceRequestNumber.ToString();
            l_result = base.CallChildApplet("Welririx.CRM.InspectionLogApplet", new EventDelegate(LoadInspectionLogGrid), s1);
          }
        }
        else if (l_sr.ServiceRequestNumber != 0)
        {
          string s1 = "ADD-" + l_sr.ServiceRequestNumber.ToString();
          l_result = base.CallChildApplet("Welririx.CRM.InspectionLogApplet", new EventDelegate(LoadInspectionLogGrid), s1);
        }
      }
      else
      {
        l_result = HandleSessionExpiration();
      }

      return l_result;
    }

    /// <summary>
    /// The first key is the grid row's log key, sent as "EDIT-" plus the key, for example
    /// "EDIT-77". keys must have at least one element.
    /// </summary>
    public Result EditInspectionLog(params object[] keys)
    {
      Result l_result = Result.Success;
      string sEditAkId = "EDIT-" + keys[0].ToString();
      l_result = base.CallChildApplet("Welririx.CRM.InspectionLogApplet", new EventDelegate(LoadInspectionLogGrid), sEditAkId);
      return l_result;
    }

    /// <summary>
    /// Reads the deleted keys from the log grid's state and returns success when there are none.
    /// </summary>
    public Result DeleteInspectionLog()
    {
      Result l_result = Result.Success;
      GridState l_gridState = base.GetControlValue(m_InspectionLogGrid_ID) as GridState;
      if (l_gridState.DeletedKeys.Count == 0)
      {
        return l_result;
      }
      // Only the first deleted key is handled.
      int l_logID = Converter.CastToInt(l_gridState.DeletedKeys[0].ToString());
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
      IServiceRequestLog l_logDelete = (IServiceRequestLog)NewComponent(m_Component_ServiceRequestLog, this.CurrentUser);
      // A key is deleted only if it is in the loaded log collection, so a key the grid did not
      // show is ignored.
      if (l_logDelete != null && l_srCol != null && IsListedInspectionLog(l_logID))
      {
        if (l_srCol.Count == 1)
        {
          l_logDelete.CustomerLogKey = l_logID;
          // If the key loads no data, the delete is skipped but the grid still reloads. Both count
          // branches follow the same steps.
          l_result = l_logDelete.LoadByKey();
          if (l_result.IsSuccess && !l_result.IsNoDataFound)
          {
            l_result = l_logDelete.Delete();
          }
          if (l_result.IsSuccess)
          {
            l_result = LoadInspectionLogGrid();
          }
        }
        else
        {
          l_logDelete.CustomerLogKey = l_logID;
          l_result = l_logDelete.LoadByKey();
          if (l_result.IsSuccess && !l_result.IsNoDataFound)
          {
            l_result = l_logDelete.Delete();
          }
          if (l_result.IsSuccess)
          {
            l_result = LoadInspectionLogGrid();
          }
        }

      }

      return l_result;
    }

    /// <summary>
    /// Rebuilds the selected-request collection from the given numbers. Each number is loaded into
    /// a new component, and only loads that found data are added. Every load result is combined
    /// into the returned result. A null array loads nothing and skips the grid refresh.
    /// </summary>
    private Result PopulateSRComponentsNGrid(int[] p_serviceRequestNumbers)
    {
      Result l_result = Result.Success;
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
      if (l_srCol.Count > 0 && l_srCol != null)
      {
        l_srCol.Clear();
      }
      if (p_serviceRequestNumbers != null)
      {
        IServiceRequest l_sr = null;
        foreach (int id in p_serviceRequestNumbers)
        {
          l_sr = (IServiceRequest)NewComponent(m_Component_ServiceRequest);
          if (l_sr != null)
          {
            l_sr.ServiceRequestNumber = id;
            Result l_loadResult = l_sr.LoadByKey();
            l_result += l_loadResult;
            if (l_loadResult.IsSuccess && !l_loadResult.IsNoDataFound)
            {
              l_result += l_srCol.Add(l_sr);
            }
          }
        }
        l_result += SetGridStateProperty(m_ServiceRequestGrid_ID);
      }

      return l_result;
    }

    /// <summary>
    /// Reloads the log collection for the reference request number from state, up to 10000 rows,
    /// then refreshes the grid. The params signature lets it serve as an EventDelegate callback,
    /// and keys is not read.
    /// </summary>
    public Result LoadInspectionLogGrid(params object[] keys)
    {
      Result l_result = Result.Success;
      IServiceRequestCollection l_srCol = (IServiceRequestCollection)CompList.GetByID(m_SELECTED_SERVICE_REQUESTS);
      IServiceRequestLogCollection l_srLogCol = (IServiceRequestLogCollection)CompList.GetByID(m_ServiceRequestLogCollection);
      if (l_srLogCol != null && l_srCol != null)
      {
        l_srLogCol.MaxRecords = 10000;
        if (l_srCol.Count == 1)
        {
          l_result = l_srLogCol.Clear();
          if (l_result.IsSuccess)
          {
            l_srLogCol.ServiceRequest = Converter.CastToInt(GetStateValue(m_STATE_RefServiceRequestNumber));
            l_result = l_srLogCol.Load();
            if (l_result.IsSuccess)
            {
              l_result = SetGridStateProperty(m_InspectionLogGrid_ID);
            }
          }
        }
        else
        {
          l_result = l_srLogCol.Clear();
          if (l_result.IsSuccess)
          {
            l_srLogCol.ServiceRequest = Converter.CastToInt(GetStateValue(m_STATE_RefServiceRequestNumber));
            l_result = l_srLogCol.Load();
            if (l_result.IsSuccess)
            {
              // With several requests, logs whose key is in the copy InitView took are removed.
              // Example: copied keys {10, 11} and loaded keys {10, 11, 12} leave only 12 in the
              // grid.
              IServiceRequestLogCollection l_exemptedSRLogCol = (IServiceRequestLogCollection)CompList.GetByID(m_ExemptServiceRequestLogCollection);
              if (l_exemptedSRLogCol != null)
              {
                foreach (IServiceRequestLog oldLog in l_exemptedSRLogCol)
                {
                  foreach (IServiceRequestLog newLog in l_srLogCol)
                  {
                    if (newLog.CustomerLogKey == oldLog.CustomerLogKey)
                    {
                      l_result += l_srLogCol.Remove(newLog);
                      // Breaking right after Remove stops enumerating a collection that was just
                      // changed, and moves on to the next copied key.
                      break;
                    }
                  }
                }
              }
            }
          }
          l_result = SetGridStateProperty(m_InspectionLogGrid_ID);
        }
      }
      else
      {
        l_result = HandleSessionExpiration();
      }

      return l_result;
    }

    /// <summary>
    /// Shows a fixed session-expired message, then closes the view only if the message box
    /// succeeded. Handlers call this when a component they need is missing.
    /// </summary>
    protected Result HandleSessionExpiration()
    {
      Result l_result = Result.Success;
      l_result = base.OpenMessageBox("Your session has expired.");
      if (l_result.IsSuccess)
      {
        l_result = base.CloseView();
      }

      return l_result;
    }


    #endregion Public Methods: Overriden

    #region Private Methods

    /// <summary>
    /// Checks whether the given log key belongs to the logs loaded for the inspection log grid.
    /// </summary>
    /// <param name="p_logKey">The customer log key</param>
    /// <returns>true if the log is in the loaded collection</returns>
    private bool IsListedInspectionLog(int p_logKey)
    {
      // A linear scan of the loaded log collection. It returns false when that collection is
      // missing.
      IServiceRequestLogCollection l_srLogCol = (IServiceRequestLogCollection)CompList.GetByID(m_ServiceRequestLogCollection);
      if (l_srLogCol != null)
      {
        foreach (IServiceRequestLog l_log in l_srLogCol)
        {
          if (l_log.CustomerLogKey == p_logKey)
          {
            return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Refreshes the GridState of the given grid.
    /// </summary>
    /// <param name="p_gridID">The ID of the grid</param>
    /// <returns>A Result object</returns>
    private Result SetGridStateProperty(string p_gridID)
    {
      // Refreshes the grid's state only when a prefixed control name is found and its value is a
      // GridState. Otherwise it returns success.
      Result l_result = Result.Success;
      string l_controlName = GetControlName(p_gridID);
      if (l_controlName != null && l_controlName.Length > 0)
      {
        GridState l_gridState = GetControlValue(l_controlName) as GridState;
        if (l_gridState != null)
          l_result = l_gridState.Refresh(true);
      }
      return l_result;
    }

    /// <summary>
    /// gets the prependedName of the control
    /// </summary>
    /// <param name="sName">non-prepended name (without appName_InstanceID_)</param>
    /// <returns>prepended name</returns>
    private string GetControlName(string sName)
    {
      // Returns the first ControlValues key that ends with the plain name, for example
      // "app_3_gdInspectionLog" for "gdInspectionLog". It returns "" when none match. The first
      // match in enumeration order wins.
      string result = "";
      IDictionaryEnumerator i = this.VContext.ControlValues.GetEnumerator();
      if (i != null)
      {
        while (i.MoveNext())
        {
          if (i.Key.ToString().EndsWith(sName))
          {
            result = i.Key.ToString();
            break;
          }
        }
      }
      return result;
    }
    #endregion Private Methods
  }
}
