/*
 * Drives the request type setup screens: a tree of categories and request types, a category
 * dialog, a tabbed request type dialog and a global settings dialog. SetDefaultValues registers
 * shared request type, category, global setting and detail page components in CompList, and
 * handlers fetch them back by id, so a dialog edits the same component a later handler saves. The
 * CurrentPage state value picks what InitialLoad builds, and CurrentMode picks the close name the
 * save callbacks pass to CloseModalView. Tree node ids are "Root" for category key 1, the category
 * key for categories, or "TYPE_" plus the request type code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web.UI;
using Welririx.AssetManagement;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Correspondence;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.WorkManagement;


namespace Welririx.CRM
{
	/// <summary>
	/// Applet for Request Types 
	/// Allows user to create Request Type Categories and the Request Types within them
	/// </summary>
  public class RequestTypeApplet : VisualApplet
	{
    //
    // Defines the error results on this applet
    //
    public struct ResultCodesApplet
    {
      /// <summary>
      /// Codes for Result objects this applet builds itself; NULLComponent is the code used when a
      /// request type, global setting or correspondence setup component is missing in the
      /// correspondence and line item popup callbacks.
      /// </summary>
      public const Int64 NULLComponent = 0;
      public const Int64 NOTFOUNDControl = 1;
      public const Int64 EXCESSServiceRequestTypeRecords = 2;
    }

    //
    // Defines the lookup errors that exist on this applet
    //
    public struct RequestTypeLookupErrors
    {
      /// <summary>
      /// Negative Result codes for the tree search and tree filling: the match and parent list
      /// codes in OnSearch, the parent stack code in SearchParentNodes, and the two collection
      /// codes used when PopulateChildNodes or PopulateSelectedChildNodes cannot create a category
      /// or request type collection.
      /// </summary>
      public const Int64 NoNewMatchList = -3044000;
      public const Int64 NoNewParentList = -3044001;
      public const Int64 NoSearchParentList = -3044002;
      public const Int64 BadRequestTypeCategoryCollection = -3044003;
      public const Int64 BadServiceRequestTypeCollection = -3044004;
    }

    //
    // Image constants
    //
    private const string m_CategoryImageFile = "CRM/RequestTypeCategory.gif";
    private const string m_TypeImageFile = "CRM/RequestType.gif";
    
    //
    // Control constants
    //
    private const string m_ServiceRequestType = "ServiceRequestType";
    /// <summary>
    /// This id, m_ServiceRequestType above and m_RequestTypeGlobal below are the keys under which
    /// SetDefaultValues registers the shared components in CompList; the dialogs and the tree
    /// handlers look them up with CompList.GetByID, so they all work on one instance per applet.
    /// </summary>
    private const string m_RequestTypeCategory = "RequestTypeCategory";
    private const string m_RequestTypeGlobal = "RequestTypeGlobal";
    /// <summary>
    /// Id of the tree control; its posted TreeSelectionState carries ActionNodeId, the node the
    /// user acted on, which the tree handlers read to find the category or request type.
    /// </summary>
    private const string m_Tree_ID = "trReqTypes";
    /// <summary>
    /// The root tree node has the fixed id "Root" and stands for category key 1, so handlers map
    /// "Root" to m_RootNodeKey when querying and map key 1 back to "Root" when redrawing. Other
    /// category nodes use their key as id, and request type nodes use "TYPE_" plus the request type
    /// code.
    /// </summary>
    private const string m_Root_ID = "Root";
    private const int m_RootNodeKey = 1;

    //
    // Messages constants
    //
    private const string m_sFailToCreateServiceRequestType = "Failed to create the specified request type.";
    private const string m_sServiceRequestTypeCategoryInUse = "You cannot delete a Service Request Type Category that contains associated \n  service request types or categories. Delete all associated Service \n  Request Types and Categories before deleting this category.";
    private const string m_sServiceRequestTypeInUseByServiceRequest = "Cannot delete the selected request type. It is being used by the service requests.";
    private const string m_sServiceRequestTypeInUseByReadingReviewSetup = "Cannot delete the selected request type. It is being used by the reading reviews.";
    private const string m_sServiceRquestTypeCategoryNameExists = "Category Name already exists.";
    private const string m_sServiceRequestTypeExists = "Request type already exists.";
    private const string m_sSpecifyWeekdaysOrWeekends = "Specify weekdays or weekends.";

    //
    // Work Management constants
    //
    private const string m_licWorkMgmt = "Work Management";
    /// <summary>
    /// m_licWorkMgmt above is the license SwapOutputs checks before swapping this user control into
    /// the uccWorkOrders placeholder; the case, inspection and one-off charge groups below follow
    /// the same pattern of license name, placeholder id and control file.
    /// </summary>
    private const string m_uccWorkOrders = "uccWorkOrders";
    private const string m_ascxWorkOrders = "RequestTypeDefinition_Outputs_WO.ascx";

    /// <summary>
    /// Ids of the work order controls on the outputs tab that the ToggleWO helpers enable or
    /// disable as a group; GetDecoratedName is applied to each before use.
    /// </summary>
    private const string m_ebWOResolution = "ebWOResolution";
    private const string m_ebActivity = "ebActivity";
    private const string m_ebStandardWorkOrder = "ebStandardWorkOrder";
    private const string m_cbInclAddrInWO = "cbInclAddrInWO";
    private const string m_cbInclLocInWO = "cbInclLocInWO";
    private const string m_cbInclAssetInWO = "cbInclAssetInWO";
    private const string m_cbInclContactInWO = "cbInclContactInWO";
    private const string m_cbInclCommentsInWO = "cbInclCommentsInWO";

    //
    // CDR Code Enforcement constants
    //
    private const string m_licCDRCodeEnforcement = "CDR Code Enforcement";
    private const string m_uccCases = "uccCases";
    private const string m_ascxCases = "RequestTypeDefinition_Outputs_Case.ascx";

    private const string m_ebCaseResolution = "ebCaseResolution";
    private const string m_ebCaseType = "ebCaseType";
    private const string m_cbInclAddrInCase = "cbInclAddrInCase";
    private const string m_cbInclLocInCase = "cbInclLocInCase";
    private const string m_cbInclContactInCase = "cbInclContactInCase";
    private const string m_cbInclCommentsInCase = "cbInclCommentsInCase";

    //
    // Asset Management/Water constants
    //
    private const string m_licAssetInsp = "Asset Management";
    /// <summary>
    /// Radio button groups for how and when each output is created; their values are the names of
    /// HowToCreateBusObj and WhenToCreateBusObj members, which SwapOutputs writes with ToString and
    /// the OnChangeHowTo handlers and OnSaveRequestType map back by name.
    /// </summary>
    private const string m_rbaAssetInspection = "rbaAssetInsp";
    private const string m_rbaHowToCreateWO = "rbaHowToCreateWO";
    private const string m_rbaWhenToCreateWO = "rbaWhenToCreateWO";
    private const string m_rbaHowToCreateCase = "rbaHowToCreateCase";
    private const string m_rbaWhenToCreateCase = "rbaWhenToCreateCase";
    private const string m_rbaWhenToCreateInsp = "rbaWhenToCreateInsp";
    private const string m_rbaHowToCreateOOC = "rbaHowToCreateOOC";
    private const string m_rbaWhenToCreateOOC = "rbaWhenToCreateOOC";
               
    private const string m_uccInsp = "uccInsp";
    private const string m_ascxInsp = "RequestTypeDefinition_Outputs_Insp.ascx";

    /// <summary>
    /// Inspection controls; m_ddbAssetType and m_ddbInspType hold asset and inspection type keys,
    /// where the value "1" is the blank entry, and ValidatePageControls treats any key of 1 or less
    /// as nothing chosen.
    /// </summary>
    private const string m_ebInspResolution = "ebInspResolution";
    private const string m_ddbAssetType = "ddbAssetType";
    private const string m_ddbInspType = "ddbInspType";
    private const string m_cbInclAssetInInsp = "cbInclAssetInInsp";
    private const string m_cbInclCommentsInInsp = "cbInclCommentsInInsp";
    /// <summary>
    /// Asset type drop-down on the request type definition page itself, filled by
    /// SetupServiceRequestAssetTypeDropDownBox in InitialLoad and set to the type's stored value or
    /// "1".
    /// </summary>
    private const string m_ddbServiceRequestAssetType = "ddbServiceRequestAssetType";

    //
    // Billing/OC constants
    //
    private const string m_licBilling = "Billing";
    private const string m_uccOOC = "uccOOC";
    private const string m_ascxOOC = "RequestTypeDefinition_Outputs_OOC.ascx";

    /// <summary>
    /// One-off charge controls; m_ebOOCType receives the line item code chosen in the line item
    /// search popup while the matching key goes onto the request type's OOCType.
    /// </summary>
    private const string m_ebOOCResolution = "ebOOCResolution";
    private const string m_ebOOCType = "ebOOCType";
    private const string m_cbInclAcctNumInOOC = "cbInclAcctNumInOOC";
    private const string m_cbInclCommentsInOOC = "cbInclCommentsInOOC";
    private const string m_cbAllowOOC = "cbAllowOOC";
        
    /// <summary>
    /// CompList id of the detail page collection loaded by SetDefaultValues and reloaded after
    /// detail pages are added or removed.
    /// </summary>
    private const string BOUND_DETAILPAGES = "DetailPages";
    /// <summary>
    /// Account required checkbox on the definition page, made visible by InitialLoad only when the
    /// user has the access token it checks.
    /// </summary>
    private const string CONTROL_CHECKBOX_ACCOUNT_REQUIRED = "cbAccountRequired";
    
    //
    // Correspondence constants     
    //
    private const string m_ebGlobalCorrespondenceSetup = "ebGlobalCorrespondenceSetup";
    /// <summary>
    /// Correspondence process setup name boxes: the global one on the global settings dialog and
    /// the per-type one on the definition page. A blank box clears the setup; a typed name is
    /// looked up with GetCorrespondenceProcessSetupByName.
    /// </summary>
    private const string m_ebCorrespondenceSetup = "ebCorrespondenceSetup";		      

		/// <summary>
		/// Search modes for OnSearch, which parses the ddbSearchBy value into this enum with
		/// Enum.Parse, so the drop-down values must be these names or their numbers; All runs the
		/// category, description and type searches in that order.
		/// </summary>
		private enum SearchBy
		{
			All = 1,
			Category = 2,
			Description = 3,
			Type = 4
		}

    /// <summary>
    /// Ids of localized messages loaded through ServerApplication.Strings.LoadLocalString and shown
    /// as validation messages on the standard work order box by OnStandardWorkOrderPopup and
    /// ValidStandardWorkOrder.
    /// </summary>
    private const string _errMsgIdCannotBeSelected = "StandardWorkOrderCannotBeSelected";
    private const string _errMsgIdNotValidForActivity = "StandardWorkOrderNotValidForActivity";
    private const string _errMsgIdSWOInvalid = "StandardWorkOrderInvalid";
    private const string _errMsgIdActivityReqForSWO = "StandardWorkOrderRequiresActivity";

    /// <summary>
    /// Address of the tree page; InitView opens it, and the dialogs are opened relative to the same
    /// PagePath with OpenModalWindow.
    /// </summary>
    protected override string PageUrl
    {
      get
      {
        return PagePath + "/RequestTypes.aspx";
      }
    }

    /// <summary>
    /// Adds checks for the request type dialog to the base page validation. Inspection checks run
    /// only when the request type allows asset inspections and the base checks passed; the
    /// correspondence setup box is synced onto the request type whatever the outcome, and the
    /// return value reports only the validation result. OnSaveCategory and OnSaveRequestType both
    /// call it.
    /// </summary>
    protected bool ValidatePageControls()
    {
      bool bValid = base.ValidatePageControls();
      
      // If the request type is missing from CompList, only the base result is returned and no sync
      // happens.
      IServiceRequestType oServiceRequestType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oServiceRequestType != null)
      {
        if (oServiceRequestType.AllowAssetInsp)
        {
          if (bValid)
          {
            switch (oServiceRequestType.HowToCreateInsp)
            {
              // Automatic creation needs both an asset type and an inspection type. For example
              // asset type 5 with inspection type 1 fails on the inspection type drop-down, while
              // asset type 1 fails on the asset type and skips the second check because bValid is
              // already false.
              case HowToCreateBusObj.Auto:
                if (oServiceRequestType.AssetType.AssetType <= 1)
                {
                  bValid = false;
                  SetValidationMessage(GetDecoratedName(m_ddbAssetType), LoadLocalString("AssetTypeRequired"));
                }

                if (bValid && oServiceRequestType.AssetInspType <= 1)
                {
                  bValid = false;
                  SetValidationMessage(GetDecoratedName(m_ddbInspType), LoadLocalString("InspectionTypeRequired"));
                }

                break;
              // Prompted creation checks only the asset type; None and any other value need
              // neither drop-down.
              case HowToCreateBusObj.Prompt:
                if (oServiceRequestType.AssetType.AssetType <= 1)
                {
                  bValid = false;
                  SetValidationMessage(GetDecoratedName(m_ddbAssetType), LoadLocalString("AssetTypeRequired"));
                }

                break;
              default:
                break;
            }
          }
        }

        // Reads the per-type correspondence box by partial id; a null value skips the sync below.
        string sCorrespondenceSetupName = (string)GetControlValueContaining(m_ebCorrespondenceSetup);
        if (sCorrespondenceSetupName != null)
        {
          // A setup key above 1 means one is set, and a blank box clears it. A key below 2 means
          // none is set, and a typed name is looked up and assigned only if a setup with that name
          // loads. With a setup set and a name typed, nothing changes here.
          if (oServiceRequestType.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey > 1
            && sCorrespondenceSetupName.Trim() == NullDefault.StringDefault)
          {
            oServiceRequestType.CorrespondenceProcessSetup = null;
          }
          else if (oServiceRequestType.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey < 2
            && sCorrespondenceSetupName.Trim() != NullDefault.StringDefault)
          {
            ICorrespondenceProcessSetup oCPS = ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser) as ICorrespondenceProcessSetup;
            if (oCPS != null)
            {
              oCPS.GetCorrespondenceProcessSetupByName(sCorrespondenceSetupName);
              if (oCPS.IsLoaded)
                oServiceRequestType.CorrespondenceProcessSetup = oCPS;
            }
          }
        }
      }

      return bValid;
    }

    /// <summary>
    /// Resets CompList and registers the four shared components: request type and category with
    /// AutoLoad set to false, so the handlers load them with explicit Load, LoadByKey or LoadByID
    /// calls, the global settings loaded at once, and the detail page collection. Load results are
    /// added into the returned Result, so a failed load is reported while the component is still
    /// registered.
    /// </summary>
    protected override Result SetDefaultValues()
    {
      Result res = Result.Success;

      res = base.SetDefaultValues();
      
      if (res.IsSuccess)
      {
        // Each id below is registered into the cleared list; if the clear or the base defaults
        // fail, no component is registered at all.
        res = CompList.Clear();
      }

      if (res.IsSuccess)
      {
        // Set default values for the page controls
        // Add the global setup...
        IServiceRequestType oSrt = (IServiceRequestType)this.NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
        if (oSrt != null)
        {
          oSrt.AutoLoad = false;
          CompList.Add(oSrt, m_ServiceRequestType);
        }
              
        IRequestTypeCategory oRtc = (IRequestTypeCategory)this.NewComponent("Welririx.CRM.RequestTypeCategory", CurrentUser);
        if (oRtc != null)
        {
          oRtc.AutoLoad = false;
          CompList.Add(oRtc, m_RequestTypeCategory);
        }
        
        IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)this.NewComponent("Welririx.CRM.ServiceRequestTypeGlobalSetting", CurrentUser);
        if (oSrtg != null)
        {
          res += oSrtg.LoadGlobalSettingsInstance();
          CompList.Add(oSrtg, m_RequestTypeGlobal);
        }
        
        IDetailPageCollection oDPS = (IDetailPageCollection)this.NewComponent("Welririx.CRM.DetailPageCollection", CurrentUser);
        if (oDPS != null)
        {
          oDPS.MaxRecords = 0;
          res += oDPS.Load();
          CompList.Add(oDPS, BOUND_DETAILPAGES);
        }
      }
      return res;
    }
    
    /// <summary>
    /// Clears the state keys this applet reads, CurrentPage, CurrentMode, ExpandTreeMode and
    /// CategoryParentKey, so no dialog mode or search flag outlives the applet's state.
    /// </summary>
    protected override void CleanUpStateSettings()
    {
      base.CleanUpStateSettings();

      ClearStateValue("CurrentPage");
      ClearStateValue("CurrentMode");
      ClearStateValue("ExpandTreeMode");
      ClearStateValue("CategoryParentKey");
    }
    
    /// <summary>
		/// Overridden to set page and container. Subclasses must override to
		/// show a specific current page on startup.
		/// </summary>
    public override Result InitView()
    {
      // InitialLoad reads this value and builds the tree for RequestTypes.aspx.
      SaveStateValue("CurrentPage", "RequestTypes.aspx");
      return SetViewPage(PageUrl);
    }

    /// <summary>
    /// Called after the initial load to set up the controls of the current page.
    /// </summary>
    protected override Result InitialLoad()
    {
      // Builds whichever page CurrentPage names after the base load: the category tree, the
      // request type definition dialog or the global settings dialog. Any other value, including
      // the category dialog page, adds nothing here.
      Result res = Result.Success;

      res = base.InitialLoad();
      if (res.IsSuccess)
      {
        // A missing state value becomes an empty string, which matches none of the pages.
        object state = GetStateValue("CurrentPage");
        String sPage;
        if (state == null)
          sPage = "";
        else
          sPage = state as string;


        if (sPage != null && sPage.CompareTo("RequestTypes.aspx") == 0)
        {
          // The root's context menu always offers both create commands; category nodes drawn later
          // get theirs only when the user holds the matching access tokens.
          MenuCommandCollection menuCommandSet = new MenuCommandCollection();
          menuCommandSet.Add(new MenuCommand("Create Category", "OnAddCategory"));
          menuCommandSet.Add(new MenuCommand("Create Request Type", "OnCreateRequestType"));
          res = Page.AddCommand(new CmdAddTreeContextMenuCommands(m_Tree_ID, m_Root_ID, false, menuCommandSet));
          
          // An empty root is marked as having no more nodes; otherwise only the root's direct
          // children are drawn now, and deeper levels are filled on expand through GetChildNodes.
          bool bHasChildNodes = HasChildNodes(m_RootNodeKey);
          if (!bHasChildNodes)
          {
            res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, m_Root_ID));
          }
          else
          {
            res = PopulateChildNodes(m_Root_ID);
          }
        }
        else
        {
          if (sPage.CompareTo("RequestTypeDefinition.aspx") == 0)
          {
            RequestTypeDefinition oReqTypeDef;
            TabPane oTabPane;
            TabPage oTabPageToRemove = null;

            // The dialog page is a RequestTypeDefinition whose tab pane holds the tab pages; each
            // tab page naming this applet in Moniker gets this applet's instance id, and its
            // Method names one of the Swap handlers below.
            oReqTypeDef = VContext.Page as RequestTypeDefinition;
            oTabPane = (TabPane)oReqTypeDef.FindControl("tpRequestTypeDefinition");

            foreach (Control ctl in oTabPane.Controls)
            {
              TabPage page = ctl as TabPage;
              if (page.Moniker == "Welririx.CRM.RequestTypeApplet")
              {
                page.AppletId = VContext.InstanceId;
                switch(page.Method)
                {
                  // The associated tab loads the water variant of its control when the server
                  // license named Asset Water is assigned, otherwise the standard control.
                  case "SwapAssociated":
                    if (CurrentUser.HasAssignedServerLicense("Asset Water"))
                    {
                      res = page.LoadContent(PagePath + "/RequestTypeDefinition_Associated_Water.ascx");
                    }
                    else
                    {
                      res = page.LoadContent(PagePath + "/RequestTypeDefinition_Associated.ascx");
                    }
                    break;
                  // The outputs tab is dropped when the user holds none of the four output
                  // licenses. The removal waits until after the loop because removing inside the
                  // foreach would change the collection being enumerated.
                  case "SwapOutputs":
                    if (!CurrentUser.HasLicense(m_licAssetInsp)
                      && !CurrentUser.HasLicense(m_licBilling)
                      && !CurrentUser.HasLicense(m_licCDRCodeEnforcement)
                      && !CurrentUser.HasLicense(m_licWorkMgmt))
                    {
                      oTabPageToRemove = page;
                    }
                    break;
                  default:
                    break;
                }
              }
            }

            if (oTabPageToRemove != null)
            {
              oTabPane.Controls.Remove(oTabPageToRemove);
            }
            
            // The email tab's content is loaded here at once; SwapEmail loads the same control
            // when its tab is clicked.
            res += FillTab("tpRequestTypeDefinition", "tabPage4", PagePath + "/RequestTypeDefinition_Email.ascx");

            // Disable/Enable override global setting items
            IServiceRequestType oSrt = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
            // The request type is loaded from the database here; when override is off, its
            // customer notification flag is replaced with the global value so the dialog shows the
            // setting that applies.
            oSrt.Load();
            if (oSrt != null)
            {
              bool bOverrideGlobalSetting = oSrt.OverrideGlobalSetting;
              bool bCheckForDuplicateRequest = oSrt.CheckDuplicateRequest;
              res += SetEnableOverrideGlobalSettingControls(bOverrideGlobalSetting, bCheckForDuplicateRequest);
              
              IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)CompList.GetByID(m_RequestTypeGlobal);
              if (oSrtg != null && !oSrt.OverrideGlobalSetting)
              {
                oSrt.NotifyCustomerForSRProgress = oSrtg.NotifyCustomerForSRProgress;
              }
            }

						// The account required checkbox is visible only to users with the access
						// token checked here.
						CheckBox oAccountRequired = (CheckBox)FindControl(CONTROL_CHECKBOX_ACCOUNT_REQUIRED);
						if (oAccountRequired != null)
						{
							oAccountRequired.Visible = CurrentUser.HasAccess(17415);
						}

            // The usage checkbox is hidden unless the asset management license has been purchased
            // for the server; with the license it keeps its page setting.
            if (!CurrentUser.HasPurchasedServerLicense(m_licAssetInsp))
            {
              CheckBox oShowUsage = FindControl<CheckBox>("cbShowUsage");
              if (oShowUsage != null)
              {
                oShowUsage.Visible = false;
              }
            }

            // The asset type drop-down is filled before its value is set, and a stored key of 1 or
            // less selects the blank entry whose value is "1".
            res += SetupServiceRequestAssetTypeDropDownBox();

            IServiceRequestType oSRType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
            if (oSRType != null)
            {
              res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(m_ddbServiceRequestAssetType), oSRType.ServiceRequestAssetType > 1 ? oSRType.ServiceRequestAssetType.ToString() : 1.ToString()));
            }
          }
          else if (sPage.CompareTo("RequestTypeGlobalDef.aspx") == 0)
          {
            // The global dialog uses a freshly loaded global settings component registered under
            // m_RequestTypeGlobal, which OnSaveGlobalSetting later reads back and updates.
            IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)this.NewComponent("Welririx.CRM.ServiceRequestTypeGlobalSetting", CurrentUser);
            if (oSrtg != null)
            {
              res += oSrtg.LoadGlobalSettingsInstance();
              CompList.Add(oSrtg, m_RequestTypeGlobal);
            }
            
            if (oSrtg != null)
            {
              // Set the Different Default Options
              res += SetControlValue(GetDecoratedName("cbSearchDuplicateRequest"), oSrtg.CheckDuplicateRequest);
              res += SetControlValue(GetDecoratedName("cbSameRequestType"), oSrtg.SameRequestType);
              res += SetControlValue(GetDecoratedName("cbLocalSearch"), oSrtg.CheckDuplicateLocalOnly);
              res += SetControlValue(GetDecoratedName("ebSearchRadius"), oSrtg.SearchRadius);
              res += SetControlValue(GetDecoratedName("ebCreatedInLastXMin"), oSrtg.CreatedInLastXMin);
              res += SetControlValue(GetDecoratedName("cbNotifyCustomer"), oSrtg.NotifyCustomerForSRProgress);
              res += SetControlValue(GetDecoratedName(m_ebGlobalCorrespondenceSetup), oSrtg.CorrespondenceProcessSetup.Name);

              // Runs after the values are set and reads the duplicate checkbox to enable or
              // disable the dependent search controls to match the stored flag.
              OnSelectCheckDuplicateRequest();

              // Fills the grid of detail pages that no request type links to.
              UpdateGlobalDetailPageGrid();
            }
          }
        }
      }

      return res;
    }
		
    /// <summary>
    /// Opens the detail page popup to add a global detail page; the popup's result comes back to
    /// DelAddDetailOnGrid. Platform exceptions return their own Result, and any other exception
    /// becomes a severe Result.
    /// </summary>
    public Result OnAddGlobalDetailPage()
    {
      Result res = Result.Success;

      try
      {
        EventDelegate oSuccessHandler = new EventDelegate(DelAddDetailOnGrid);

        //
        // Open the Detail page popup applet
        //
        res = CallChildApplet("Welririx.CRM.CallCentre.CallCentreDetailPagePopupApplet", oSuccessHandler, new object[] { 1 });
      }
      catch (WelririxException e)
      {
        return e.Res;
      }
      catch (Exception ex)
      {
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Adds the detail page whose class name the popup returned and gives it a view access item,
    /// inside a transaction begun on the detail page's provider. An empty result array adds and
    /// reloads nothing but still commits; a non-string first item only reloads the collection and
    /// refreshes the grid. A failure thrown by CheckResult or any other exception rolls the
    /// transaction back and is returned.
    /// </summary>
    public Result DelAddDetailOnGrid(params object[] obj)
    {
      // Get the result from the detail page pop up
      Result res = Result.Success;

      IDetailPage oDetailPage = (IDetailPage)this.NewComponent("Welririx.CRM.DetailPage", CurrentUser);
      // The transaction starts before anything is written; the commit at the end or the rollback
      // in the catch blocks closes it.
      oDetailPage.GetProvider().BeginTransaction();
      
      try
      {
        if (obj.Length > 0)
        {
          IDetailPageCollection oDPTS = (IDetailPageCollection)CompList.GetByID(BOUND_DETAILPAGES);
          if (oDPTS != null)
          {
            //get the class name from the detail page poup
            if (obj[0].GetType() == typeof(string))
            {
              oDetailPage.ClassName = (string)obj[0];
              // Need to explicitly enter tab page id -- tab page id is not set from the search screen
              if (oDetailPage.TabPaneID.Trim() == "")
              {
                oDetailPage.TabPaneID = "DetailPage";
              }
              // Add runs first; CreateDetailPageAccessID then finds or creates the access item
              // named after the class and saves it onto the page with Update.
              res = oDetailPage.Add();
              CreateDetailPageAccessID(oDetailPage);
            }

            oDPTS.Load();
            // The collection reload runs before the check, and CheckResult on the Add result
            // throws on failure so the catch blocks roll back; the grid is refreshed only when the
            // Add succeeded.
            CheckResult(res);

            UpdateGlobalDetailPageGrid();
          }
        }
        oDetailPage.CommitTransaction();
      }
      catch (WelririxException e)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return e.Res;
      }
      catch (Exception ex)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Handle a user clicking on the "Edit a record" menu item.
    /// </summary>
    public Result OnPage()
    {
      Result res = Result.Success;

      IServiceRequestType oServiceRequestType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oServiceRequestType != null)
      {
        // Call the Request detail popup
        this.IsClean = false;

        // Only an effective request type opens the detail page wizard, which receives the request
        // type itself and reports back to DetailWizardClosed; otherwise the localized expired
        // message is shown.
        if (oServiceRequestType.IsEffective)
        {
          res = CallChildApplet("Welririx.CRM.RequestTypeDetailPageWizardApplet", new EventDelegate(DetailWizardClosed), new object[] { oServiceRequestType });
        }
        else
        {
          string sMessage = LoadLocalString("ServiceRequestTypeExpiredDetail");
          res += OpenMessageBox(sMessage);
        }
      }
      else
      {
        res = HandleSessionExpiration();
      }

      return res;
    }

    /// <summary>
    /// Handles the detail page wizard's result in two shapes inside one transaction. With more than
    /// two values it removes the request type's links to a page, and the page itself when asked;
    /// with fewer it adds the detail page named by a string first value and links it to the request
    /// type. The detail grid is refreshed after the commit.
    /// </summary>
    public Result DetailWizardClosed(params object[] val)
    {
      Result res = Result.Success;
      IDetailPage oDetailPage = (IDetailPage)this.NewComponent("Welririx.CRM.DetailPage", CurrentUser);
      oDetailPage.GetProvider().BeginTransaction();

      try
      {
        if (val.Length > 0)
        {
          IDetailPageCollection oDPTS = (IDetailPageCollection)CompList.GetByID(BOUND_DETAILPAGES);
          if (oDPTS != null)
          {
            IServiceRequestType oType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
            // Remove returns the page kept, 4 when no other type uses the page, and the page to
            // delete: the type's links to the page go, and the page too when it is deleted.
            if (val.Length > 2)
            {
              string sPage;
              // For example, {"A", 4, "B"} removes the links to page "B" and deletes page "B" with
              // its access item, while {"A", 3, "B"} removes only the links to page "A".
              if (Converter.CastToInt(val[1]) == 4)
              {
                sPage = (string)val[2];
              }
              else
              {
                sPage = (string)val[0];
              }
              IServiceRequestTypeDetailPageCollection oLinks = oType.ServiceRequestType;
              // A saved request type has a key above 0, so its links are reloaded from the
              // database and deleted there; a new one keeps its links only in its in-memory
              // collection, which is edited directly.
              if (oType.RequestTypeKey > 0)
              {
                oLinks = (IServiceRequestTypeDetailPageCollection)this.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPageCollection", CurrentUser);
                oLinks.ServiceRequestType = oType.RequestTypeKey;
                res = oLinks.Load();
              }
              // The loop runs over a copy of the items because Remove changes the in-memory
              // collection while it is being walked.
              foreach (IServiceRequestTypeDetailPage oLink in new ArrayList(oLinks.Items))
              {
                if (oLink.DetailPageKey.ClassName == sPage)
                {
                  if (oType.RequestTypeKey > 0)
                  {
                    res += oLink.Delete();
                  }
                  else
                  {
                    res += oLinks.Remove(oLink);
                  }
                  // The access item is detached while the page still exists, then the page is
                  // deleted.
                  if (Converter.CastToInt(val[1]) == 4)
                  {
                    RemoveDetailPageAccessID(oLink.DetailPageKey);
                    res += oLink.DetailPageKey.Delete();
                  }
                }
              }
              // The request type's DetailPage name is cleared after any removal, whichever page
              // was removed.
              oType.DetailPage = "";
            }
            //get the class name from the detail page poup
            else if (val[0].GetType() == typeof(string))
            {
              oDetailPage.ClassName = (string)val[0];
              // Need to explcitly enter tab page id -- tab page id is not set from the search screen
              if (oDetailPage.TabPaneID.Trim() == "")
              {
                oDetailPage.TabPaneID = "DetailPage";
              }
              res = oDetailPage.Add();
              CreateDetailPageAccessID(oDetailPage);
            }

            oDPTS.Load();
            CheckResult(res);

            base.UpdateGridStates();
          }
          
          // Only the add shape links a page; val.Length below 3 excludes the removal shape, and a
          // failed add skips the link.
          if (res.IsSuccess && val.Length < 3)
          {
            //Note that the service request type detail page has been added just to the 
            // collection and not to the database yet, this will not be saved until the 
            // user clicks "save record"
            IServiceRequestType oServiceRequestType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
            IServiceRequestTypeDetailPage oSRDP = (IServiceRequestTypeDetailPage)this.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPage", CurrentUser);
            oSRDP.DetailPageKey = oDetailPage;
            
            // An existing request type
            if (oServiceRequestType.RequestTypeKey > 0)
            {
              oSRDP.ServiceRequestType = oServiceRequestType;
              oServiceRequestType.DetailPage = oDetailPage.ClassName;

              oSRDP.Add();
            }
            // a new request
            else
            {
              oServiceRequestType.ServiceRequestType.Add(oSRDP);
            }
          }
        }
        // The grid is refreshed after the commit, from the database for a saved type or from the
        // in-memory links for a new one.
        oDetailPage.CommitTransaction();
        res += UpdateSRDetailPageGrid();
      }
      catch (WelririxException e)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return e.Res;
      }
      catch (Exception ex)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Gives a detail page a view access item named after its class name, reusing one that already
    /// exists, so pages with the same class name share an item. The item lives in the access group
    /// named Detail Pages under the parent group id in the filter. Each failed step throws through
    /// CheckResult, which callers inside a transaction turn into a rollback.
    /// </summary>
    private void CreateDetailPageAccessID(IDetailPage oDetailPage)
    {
      Result res = Result.Success;
      // Find the detail page record.
      int AccessGroupKey = 0;
      IAccessGroup oAccGrp = (IAccessGroup)this.NewComponent("Welririx.Core.AccessControl.AccessGroup");
      DBOperativeCollection oDbOps = new DBOperativeCollection();
      oDbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.AccessGroupName", ComparisonOperator.Equal, "Detail Pages"));
      oDbOps.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessGroup.AccessGroupParent", ComparisonOperator.Equal, 1073));
      res = oAccGrp.Load(oDbOps);
      CheckResult(res);
      AccessGroupKey = oAccGrp.AccessGroupKey;

      // Find the corresponding access item.
      IAccessItemCollection oAccItemsCol = ServerApplication.NewComponent("Welririx.Core.AccessControl.AccessItemCollection", CurrentUser) as IAccessItemCollection;
      DBOperativeCollection oDbOps1 = new DBOperativeCollection();
      oDbOps1.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessGroup.AccessGroupKey", ComparisonOperator.Equal, AccessGroupKey));
      oDbOps1.Add(new IDOperativeByCommonID("Core.AccessControl", "AccessItem.AccessName", ComparisonOperator.Equal, oDetailPage.ClassName));
      oAccItemsCol.MaxRecords = 0;
      oAccItemsCol.AutoPage = false;
      res = oAccItemsCol.Load(oDbOps1);
      CheckResult(res);

      IAccessItem oAccItem = null;
      // With no item of this class name in the group, a new one is added; otherwise the first
      // match is reused.
      if (oAccItemsCol.Count == 0)
      {
        oAccItem = (IAccessItem)this.NewComponent("Welririx.Core.AccessControl.AccessItem");
        oAccItem.AccessGroup = oAccGrp;
        oAccItem.AccessName = oDetailPage.ClassName;
        res = oAccItem.Add();
        CheckResult(res);
      }
      else
      {
        oAccItem = oAccItemsCol[0] as IAccessItem;
      }
      oDetailPage.AccessIDView = oAccItem;
      res = oDetailPage.Update();
      CheckResult(res, "Error setting view access id on detail page.");
    }

    /// <summary>
    /// Deletes a page's view access item only when no other detail page refers to it, clearing and
    /// saving the page's reference first. For example, two pages sharing the item give a count of 2
    /// and the item stays; a count of 1 with an access id above 1 detaches and deletes it. Failures
    /// throw through CheckResult.
    /// </summary>
    private void RemoveDetailPageAccessID(IDetailPage oDetailPage)
    {
      Result res = Result.Success;

      if (oDetailPage.AccessIDView != null)
      {
        // Check if the access item is used by another detail page and if not, delete it.
        IDetailPageCollection oCol = ServerApplication.NewComponent("Welririx.CRM.DetailPageCollection", CurrentUser) as IDetailPageCollection;
        DBOperativeCollection oDbOps = new DBOperativeCollection();
        oDbOps.Add(new IDOperativeByCommonID("CRM", "DetailPage.AccessIDView.AccessId", ComparisonOperator.Equal, oDetailPage.AccessIDView.AccessId));
        oCol.MaxRecords = 0;
        oCol.AutoPage = false;
        res = oCol.Load(oDbOps);
        CheckResult(res);

        // If access item id is being used only by this detail page.
        if (oCol.Count == 1 && oDetailPage.AccessIDView.AccessId > 1)
        {
          IAccessItem oAccItem = oDetailPage.AccessIDView;
          oDetailPage.AccessIDView = null;
          res = oDetailPage.Update();
          CheckResult(res);
          res = oAccItem.Delete();
          CheckResult(res);
        }
      }
    }

    /// <summary>
    /// Opens the create-detail-page applet to edit one request type's detail page, given the detail
    /// page key from the grid. The key loads the link first; when the link carries no page or the
    /// key is not positive, the session expiration path runs instead. Closing the popup rebuilds
    /// the grid through DeleteUpdateDetailOnGrid.
    /// </summary>
    public Result OnUpdateDetailPage(object key)
    {
      Result res = Result.Success;

      // The key is unboxed directly, so the grid must pass an int.
      int nDetailKey = (int)key;

      IServiceRequestTypeDetailPage oSRDP = (IServiceRequestTypeDetailPage)this.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPage", CurrentUser);
      oSRDP.DetailPageKey.DetailPageKey = nDetailKey;
      res += oSRDP.Load();

      if (res.IsSuccess)
      {
        // Get the right request type
        IDetailPage oDetailPage = oSRDP.DetailPageKey;

        if (nDetailKey > 0 && oDetailPage != null)
        {
          this.IsClean = false;
          res = CallChildApplet("Welririx.CRM.CallCentre.CallCentreCreateDetailPageApplet", new EventDelegate(DeleteUpdateDetailOnGrid), new object[] { oDetailPage.DetailPageKey, false });
        }
        else
        {
          res = HandleSessionExpiration();
        }
      }

      return res;
    }

    public Result OnUpdateGlobalDetailPage(object key)
    {
      // Updates a global detail page in the popup for editing global detail pages
      Result res = Result.Success;

      try
      {
        // Unlike the per-type edit, the global edit opens the popup straight from the key without
        // loading a link, and its close goes to DelAddDetailOnGrid, which reloads the detail page
        // collection and refreshes the global grid.
        int nDetailKey = (int)key;
        EventDelegate oSuccessDelHandler = new EventDelegate(DelAddDetailOnGrid);

        //
        // Open the Create Detail page applet
        //
        res = CallChildApplet("Welririx.CRM.CallCentre.CallCentreCreateDetailPageApplet", oSuccessDelHandler, new object[] { nDetailKey, false, false });
        CheckResult(res);
      }
      catch (WelririxException e)
      {
        return e.Res;
      }
      catch (Exception ex)
      {
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Deletes, inside one transaction, each detail page the user removed from the request type's
    /// detail grid, together with its access item when no other page shares it. Each deleted key is
    /// a detail page key: the link is loaded by it, then the page, and the component is cleared
    /// before the next key. A thrown failure rolls the transaction back.
    /// </summary>
    public Result OnDeleteDetailPage(object key)
    {
      Result res = Result.Success;
      IDetailPage oDetailPage = (IDetailPage)this.NewComponent("Welririx.CRM.DetailPage", CurrentUser);

      try
      {
        // The grid is read by its decorated name; DeletedKeys lists the rows removed on the
        // client.
        GridState gsDetail = (GridState)GetControlValue(GetDecoratedName("detailListGrid"));

        // Create Transaction
        res += oDetailPage.BeginTransaction();
        CheckResult(res);

        foreach (int i in gsDetail.DeletedKeys)
        {
          //Note that if the delete button is clicked, the service request type detail page will be deleted from the 
          //database as well
          IServiceRequestTypeDetailPage oSRDP = (IServiceRequestTypeDetailPage)this.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPage", CurrentUser);
          oSRDP.DetailPageKey.DetailPageKey = i;
          res += oSRDP.Load();

          if (res.IsSuccess)
          {
            oDetailPage = oSRDP.DetailPageKey;
            res += oDetailPage.Load();
            
            if (res.IsSuccess)
            {
              // The access item is handled before the page is deleted, while the page still refers
              // to it.
              RemoveDetailPageAccessID(oDetailPage);
              res += oDetailPage.Delete();
              CheckResult(res);
            }

            oDetailPage.Clear();
          }
        }

        // Commit Transaction
        res += oDetailPage.CommitTransaction();
        CheckResult(res);
      }
      catch (WelririxException e)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return e.Res;
      }
      catch (Exception ex)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Deletes, inside one transaction, each detail page removed from the global grid, loading it
    /// by primary key. No link lookup is needed because the global grid lists only pages that no
    /// request type links to.
    /// </summary>
    public Result OnDeleteGlobalDetailPage(params object[] args)
    {
      // Deletes the detail pages that the user deleted from the global setup grid
      Result res = Result.Success;
      IDetailPage oDetailPage = (IDetailPage)this.NewComponent("Welririx.CRM.DetailPage", CurrentUser);

      try
      {
        // The global grid is read by its plain id, without GetDecoratedName.
        GridState gsDetail = (GridState)GetControlValue("detailListGridGlobal");

        // Create Transaction
        res = oDetailPage.BeginTransaction();
        CheckResult(res);

        foreach (int i in gsDetail.DeletedKeys)
        {
          oDetailPage.PrimaryKey = i;
          res = oDetailPage.LoadByKey();

          if (res.IsSuccess)
          {
            res = oDetailPage.Delete();
            CheckResult(res);

            RemoveDetailPageAccessID(oDetailPage);
          }
          oDetailPage.Clear();
        }

        // Commit Transaction
        res = oDetailPage.CommitTransaction();
        CheckResult(res);
      }
      catch (WelririxException e)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return e.Res;
      }
      catch (Exception ex)
      {
        try { oDetailPage.RollBackTransaction(); }
        catch { }
        return new Result(0, ResultSeverity.Severe, ex.Message, ex);
      }

      return res;
    }

    /// <summary>
    /// Callback of the per-type detail page edit popup; the returned values are ignored and the
    /// grid is rebuilt.
    /// </summary>
    public Result DeleteUpdateDetailOnGrid(params object[] obj)
    {
      Result res = Result.Success;
      res += UpdateSRDetailPageGrid();
      return res;
    }

    /// <summary>
		/// Handle the user expanding the tree.
		/// </summary>
		public Result GetChildNodes()
		{
      // Each call fills one level under ActionNodeId; PopulateChildNodes marks empty categories
      // and every request type as having no more nodes.
      Result res = Result.Success;

      TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
      if (trState != null)
      {
        string sNodeID = trState.ActionNodeId;
        res = PopulateChildNodes(sNodeID);
      }

      return res;
    }
    
		/// <summary>
    /// Handle the user saving category.
		/// </summary>
    public Result SaveCategory()
    {
      // Adds the category edited in the category dialog under the tree node the user acted on,
      // then redraws that node's children so the new category shows. CurrentPage goes back to the
      // tree page even when nothing was saved.
      Result res = Result.Success;

      TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
      if (trState != null)
      {
        string sNodeID = trState.ActionNodeId;

        int nCategoryKey;
        // Example: acting on "Root" gives parent key 1, and acting on node "42" gives parent key
        // 42.
        if (sNodeID == m_Root_ID)
        {
          nCategoryKey = m_RootNodeKey;
        }
        else
        {
          nCategoryKey = Converter.CastToInt(sNodeID);
        }

        IRequestTypeCategory oRtc = (IRequestTypeCategory)this.CompList.GetByID(m_RequestTypeCategory);
        if (oRtc != null)
        {
          // The parent key is set before IsCategoryNameUnique and Add; a name already in use only
          // shows a message and adds nothing.
          oRtc.ParentCategory.CategoryKey = nCategoryKey;

          //Check that the category name is unique
          if (!oRtc.IsCategoryNameUnique())
          {
            res = OpenMessageBox(m_sServiceRquestTypeCategoryNameExists);
          }
          else
          {
            res = oRtc.Add();

            // Display the newly created node
            if (res.IsSuccess)
            {
              res = PopulateChildNodes(sNodeID);
            }
          }
        }
        else
        {
          res = HandleSessionExpiration();
        }
      }

      SaveStateValue("CurrentPage", "RequestTypes.aspx");

      return res;
    }
    
		/// <summary>
    /// Handle the user updating category.
		/// </summary>
    public Result UpdateCategory()
    {
      // Saves a renamed category from the category dialog and rebuilds its tree node in place with
      // the same id, the new name and an access-based context menu, marking it as having no more
      // nodes when it holds no subcategories or request types.
      Result res = Result.Success;
      
      IRequestTypeCategory oRtc = (IRequestTypeCategory)this.CompList.GetByID(m_RequestTypeCategory);
      if (oRtc != null)
      {
        //Check that the category name is unique
        if (!oRtc.IsCategoryNameUnique())
        {
          res = OpenMessageBox(m_sServiceRquestTypeCategoryNameExists);
        }
        else
        {
          res = oRtc.Update();

          // Update the currently selected node in the tree
          if (res.IsSuccess)
          {
            // Access tokens are read again so the rebuilt node gets the same context menu
            // PopulateChildNodes gives category nodes.
            bool bCreateCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATECATEGORY);
            bool bDeleteCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETECATEGORY);
            bool bRenameCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATECATEGORY);
            bool bCreateRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATE);
            int nParentCategoryKey = oRtc.ParentCategory.CategoryKey;

            // The selected node id is the category key as a string; an empty id, from missing tree
            // state, skips the redraw while the update still stands.
            string sSelectedNodeID = GetSelectedNodeId();
            if (sSelectedNodeID != null && sSelectedNodeID != "")
            {
              int nCategoryNodeID = Converter.CastToInt(sSelectedNodeID);
              string sCategoryName = oRtc.CategoryName;
              TreeNodeWeb oTreeNode = new TreeNodeWeb(sSelectedNodeID, sCategoryName);
              oTreeNode.IconUrl = "folder";
              oTreeNode.IsSortedByText = true;

              if (bCreateCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));
              if (bRenameCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
              if (bDeleteCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
              if (bCreateRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Create Request Type", "OnCreateRequestType"));

              res = Page.AddCommand(new CmdTreeReplaceNode(m_Tree_ID, sSelectedNodeID, oTreeNode));

              if (res.IsSuccess)
              {
                if (!HasChildNodes(nCategoryNodeID))
                {
                  res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, sSelectedNodeID));
                }
              }
            }
          }
        }

        SaveStateValue("CurrentPage", "RequestTypes.aspx");
      }
      else
      {
        res = HandleSessionExpiration();
      }

      return res;
    }
		
    /// <summary>
		/// Handle the user saving request type.
		/// </summary>
		public Result SaveRequestType()
		{
      // Adds the request type from the definition dialog under the category node the user acted
      // on, then redraws that node's children. A failed Add shows a generic failure message and
      // returns the failed Result.
      Result res = Result.Success;

      TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
      if (trState != null)
      {
        string sNodeID = trState.ActionNodeId;

        int nCategoryKey;
        if (sNodeID == m_Root_ID)
        {
          nCategoryKey = m_RootNodeKey;
        }
        else
        {
          nCategoryKey = Converter.CastToInt(sNodeID);
        }

        IServiceRequestType oSrt = (IServiceRequestType)this.CompList.GetByID(m_ServiceRequestType);
        if (oSrt != null)
        {
          // The category key is set before Add so the type is stored under the acted-on category.
          oSrt.Category.CategoryKey = nCategoryKey;

          // An unset effective date is DateTime.MinValue, year 1, January 1; it is replaced with
          // the server's current date so a type saved without a date gets today's.
          DateTime dtMinDateDef = new DateTime(1, 1, 1);
          if (oSrt.EffectiveDate.CompareTo(dtMinDateDef) == 0)
          {
            DateTime dtNow = ServerApplication.GetDateNow();
            oSrt.EffectiveDate = dtNow;
          }
          
          // Set before Add so the collections held on the type, such as the detail page links
          // DetailWizardClosed keeps in memory for a new type, are handled with the save.
          oSrt.ProcessCollectionsRecursively = true;

          res = oSrt.Add();
          if (res.IsSuccess)
          {
            res = PopulateChildNodes(sNodeID);
          }
          else
          {
            OpenMessageBox(m_sFailToCreateServiceRequestType);
          }

          SaveStateValue("CurrentPage", "RequestTypes.aspx");
        }
        else
        {
          res = HandleSessionExpiration();
        }
      }
    
      return res;
		}
		
    /// <summary>
		/// Handle the user updating request type.
		/// </summary>
		public Result UpdateRequestType()
		{
      // Saves the opened request type and refreshes its tree node. After a search, the filtered
      // tree is redrawn by rerunning OnSearch with the posted keyword; otherwise the acted-on node
      // is replaced with one built from the saved code and description. ExpandTreeMode is cleared
      // after a successful save, and CurrentPage returns to the tree either way.
      Result res = Result.Success;

      IServiceRequestType oSrt = (IServiceRequestType)this.CompList.GetByID(m_ServiceRequestType);
      if (oSrt != null)
      {
        res = oSrt.Update();

        // Update the currently selected node in the tree
        if (res.IsSuccess)
        {
          bool bDeleteRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETE);
          bool bOpenRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATE);
          
          string sExpandTreeModeState = GetStateValue("ExpandTreeMode") as string;
          // ExpandTreeMode holds "Search" once PopulateSelectedChildNodes has drawn a matching
          // request type, marking the tree as a filtered search result.
          if (sExpandTreeModeState != null && sExpandTreeModeState != "" && sExpandTreeModeState.CompareTo("Search") == 0)
          {
            res = OnSearch();
          }
          else
          {
            TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
            if (trState != null)
            {
              string sNodeID = trState.ActionNodeId;

              string sRequestType = oSrt.RequestType;
              // The node id is rebuilt from the saved code, keeping the "TYPE_" form that
              // OnOpenRequestType and OnDeleteRequestType strip with Substring(5).
              TreeNodeWeb oTreeNode = new TreeNodeWeb("TYPE_" + sRequestType, sRequestType + " - " + oSrt.RequestDescription);
              oTreeNode.IconUrl = "page";
              oTreeNode.IsSortedByText = true;

              if (bOpenRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Open Request Type", "OnOpenRequestType"));
              if (bDeleteRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Request Type", "OnDeleteRequestType"));

              res = Page.AddCommand(new CmdTreeReplaceNode(m_Tree_ID, sNodeID, oTreeNode));

              if (res.IsSuccess)
              {
                res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + sRequestType));
              }
            }
          }

          SaveStateValue("ExpandTreeMode", "");
        }

        SaveStateValue("CurrentPage", "RequestTypes.aspx");
      }
      else
      {
        res = HandleSessionExpiration();
      }
      
      return res;
		}

    /// <summary>
    /// Returns the acted-on node id from the posted tree state, or "" when there is no tree state;
    /// callers test for "" before casting.
    /// </summary>
    private string GetSelectedNodeId()
    {
      string sNodeId = "";
      TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
      if (trState != null)
      {
        sNodeId = trState.ActionNodeId;
      }
      return sNodeId;
    }

    /// <summary>
    /// Maps the acted-on node to a category key: "" gives 0, "Root" gives 1, and "42" gives 42.
    /// </summary>
    private int GetSelectedNodeKey()
    {
      int nCategoryKey = 0;
      string sNodeId = GetSelectedNodeId();
      if (sNodeId != "")
      {
        if (sNodeId == m_Root_ID)
        {
          nCategoryKey = m_RootNodeKey;
        }
        else
        {
          nCategoryKey = Converter.CastToInt(sNodeId);
        }
      }
      return nCategoryKey;
    }
 
    /// <summary>
    /// Switches CurrentPage to the global settings dialog and opens it as an 800 by 636 modal;
    /// InitialLoad then fills its controls from the stored settings.
    /// </summary>
    public Result OnEditGlobalSetting()
    {
      Result res = Result.Success;
      IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)this.CompList.GetByID(m_RequestTypeGlobal);
      if (oSrtg != null)
      {
        bool bCheckForDuplicateRequest = oSrtg.CheckDuplicateRequest;
        bool bSameRequestType = oSrtg.SameRequestType;
      }

      SaveStateValue("CurrentPage", "RequestTypeGlobalDef.aspx");
      res += OpenModalWindow(PagePath + "/RequestTypeGlobalDef.aspx", 800, 636, "Request Type Global Parameters");

      return res; 
    }

    /// <summary>
    /// Saves the global settings dialog. When base validation fails it returns success without
    /// saving or closing. With duplicate checking off, the dependent fields are reset to false and
    /// 0 instead of read, so no stale search options are stored. The dialog closes with the
    /// SaveGlobalSetting name, matching the handler that returns CurrentPage to the tree.
    /// </summary>
    public Result OnSaveGlobalSetting()
    {
      Result res = Result.Success;
      if (!base.ValidatePageControls())
      {
        return res;
      }
      IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)this.CompList.GetByID(m_RequestTypeGlobal);
      if (oSrtg != null)
      {
        if ((bool)GetControlValue(GetDecoratedName("cbSearchDuplicateRequest")))
        {
          oSrtg.CheckDuplicateRequest = (bool)GetControlValue(GetDecoratedName("cbSearchDuplicateRequest"));
          oSrtg.SameRequestType = (bool)GetControlValue(GetDecoratedName("cbSameRequestType"));
          oSrtg.CheckDuplicateLocalOnly = (bool)GetControlValue(GetDecoratedName("cbLocalSearch"));
          oSrtg.CreatedInLastXMin = Convert.ToInt32(GetControlValue(GetDecoratedName("ebCreatedInLastXMin")));
          oSrtg.SearchRadius = Convert.ToDouble(GetControlValue(GetDecoratedName("ebSearchRadius")));
        }
        else
        {
          oSrtg.CheckDuplicateRequest = (bool)GetControlValue(GetDecoratedName("cbSearchDuplicateRequest"));
          oSrtg.SameRequestType = false;
          oSrtg.CheckDuplicateLocalOnly = false;
          oSrtg.CreatedInLastXMin = 0;
          oSrtg.SearchRadius = 0;
        }

        oSrtg.NotifyCustomerForSRProgress = (bool)GetControlValue(GetDecoratedName("cbNotifyCustomer"));
        
        // A blank name clears the global setup; a typed name is assigned only when a setup with
        // that name loads, so an unknown name leaves the previous setup in place.
        string sCorrespondenceSetupName = (string)GetControlValue(GetDecoratedName(m_ebGlobalCorrespondenceSetup));
        if (sCorrespondenceSetupName.Trim() != NullDefault.StringDefault)
        {
          ICorrespondenceProcessSetup oCPS = (ICorrespondenceProcessSetup)NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser);
          if (oCPS != null)
          {
            res += oCPS.GetCorrespondenceProcessSetupByName(sCorrespondenceSetupName);
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              oSrtg.CorrespondenceProcessSetup = oCPS;
            }
          }
        }
        else
        {
          oSrtg.CorrespondenceProcessSetup = null;
        }

        res += oSrtg.Update();
      }
      res += CloseModalView("SaveGlobalSetting");

      return res;
    }

    /// <summary>
    /// Its name matches the close name OnSaveGlobalSetting passes to CloseModalView; it only
    /// returns CurrentPage to the tree page.
    /// </summary>
    public Result SaveGlobalSetting()
    {
      Result res = Result.Success; 
      SaveStateValue("CurrentPage", "RequestTypes.aspx");
      return res;
    }

    /// <summary>
    /// Enables the duplicate search detail controls when the duplicate checkbox is checked and
    /// disables them otherwise. The attribute name is "Enabled" when the same-type checkbox is
    /// found as a server control, and "enabled", the form the Toggle helpers use, when it is not.
    /// </summary>
    public Result OnSelectCheckDuplicateRequest()
    {
      Result res = Result.Success;
      string sTrue = "Enabled";
      bool bValue = false;
      bValue = (bool)GetControlValue(GetDecoratedName("cbSearchDuplicateRequest"));

      if (FindControl(GetDecoratedName("cbSameRequestType")) == null)
      {
        sTrue = sTrue.ToLower();
      }

      if (bValue)
      {
        res += SetControlAttribute(GetDecoratedName("cbSameRequestType"), sTrue, bValue);
        res += SetControlAttribute(GetDecoratedName("ebSearchRadius"), sTrue, bValue);
        res += SetControlAttribute(GetDecoratedName("ebCreatedInLastXMin"), sTrue, bValue);
        res += SetControlAttribute(GetDecoratedName("cbLocalSearch"), sTrue, bValue);
      }
      else
      {
        res += SetControlAttribute(GetDecoratedName("cbSameRequestType"), sTrue, false);
        res += SetControlAttribute(GetDecoratedName("ebSearchRadius"), sTrue, false);
        res += SetControlAttribute(GetDecoratedName("ebCreatedInLastXMin"), sTrue, false);
        res += SetControlAttribute(GetDecoratedName("cbLocalSearch"), sTrue, false);
      }
      
      return res;
    }

    /// <summary>
    /// Runs when the override checkbox changes: updates which controls are enabled, and clears the
    /// request type's correspondence setup when override is turned on. With override off,
    /// SetEnableOverrideGlobalSettingControls copies the global setup onto the type instead.
    /// </summary>
    public Result OnOverrideGlobalSettingChanged()
    {
      Result res = Result.Success;

      bool bOverrideGlobalSetting = (bool)GetControlValue(GetDecoratedName("cbOverrideGlobalSetting"));
      bool bCheckForDuplicateRequest = (bool)GetControlValue(GetDecoratedName("cbCheckForDuplicateRequest"));
      
      res += SetEnableOverrideGlobalSettingControls(bOverrideGlobalSetting, bCheckForDuplicateRequest);
      IServiceRequestType oSRType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (bOverrideGlobalSetting)
      {
        oSRType.CorrespondenceProcessSetup = null;
      }

      return res;
    }

    /// <summary>
    /// Enables the duplicate checkbox, notification and correspondence controls only when override
    /// is on, and the duplicate detail controls only when override and duplicate checking are both
    /// on. Example: override on with duplicates off enables the duplicate checkbox but disables
    /// same type, local search, radius and minutes. With override off, the global notification flag
    /// is shown and the global correspondence setup is copied onto the request type.
    /// </summary>
    public Result SetEnableOverrideGlobalSettingControls(bool overrideGlobalSetting, bool checkForDuplicateRequest)
    {
      Result res = Result.Success;
      string sSettingId = "Enabled";
      
      // Same casing rule as OnSelectCheckDuplicateRequest: "enabled" is used when the control is
      // not found on the server page.
      if (FindControl(GetDecoratedName("cbCheckForDuplicateRequest")) == null)
      {
        sSettingId = sSettingId.ToLower();
      }

      res += SetControlAttribute(GetDecoratedName("cbCheckForDuplicateRequest"), sSettingId, overrideGlobalSetting);
      res += SetControlAttribute(GetDecoratedName("cbNoticeCustomer"), sSettingId, overrideGlobalSetting);
      res += SetControlAttribute(GetDecoratedName(m_ebCorrespondenceSetup), sSettingId, overrideGlobalSetting);

      IServiceRequestTypeGlobalSetting oSrtg = (IServiceRequestTypeGlobalSetting)CompList.GetByID(m_RequestTypeGlobal);
      
      // Copy the current values of notify customer and correspondence process setup from the global settings object to the current object
      IServiceRequestType oSRType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oSrtg != null && !overrideGlobalSetting)
      {
        res += SetControlValue(GetDecoratedName("cbNoticeCustomer"), oSrtg.NotifyCustomerForSRProgress);
        oSRType.CorrespondenceProcessSetup = oSrtg.CorrespondenceProcessSetup;
      }
      
      if (overrideGlobalSetting)
      {
        res += SetControlAttribute(GetDecoratedName("cbSameRequestType"), sSettingId, checkForDuplicateRequest);
        res += SetControlAttribute(GetDecoratedName("cbLocalSearch"), sSettingId, checkForDuplicateRequest);
        res += SetControlAttribute(GetDecoratedName("ebSearchRadius"), sSettingId, checkForDuplicateRequest);
        res += SetControlAttribute(GetDecoratedName("ebCreatedInTheLastMin"), sSettingId, checkForDuplicateRequest);
      }
      else
      {
        res += SetControlAttribute(GetDecoratedName("cbSameRequestType"), sSettingId, false);
        res += SetControlAttribute(GetDecoratedName("cbLocalSearch"), sSettingId, false);
        res += SetControlAttribute(GetDecoratedName("ebSearchRadius"), sSettingId, false);
        res += SetControlAttribute(GetDecoratedName("ebCreatedInTheLastMin"), sSettingId, false);
      }
      
      return res;
    }

    /// <summary>
    /// Redraws the tree as a search result. The root is reset first, so an empty keyword leaves the
    /// tree cleared with nothing added. Matches go into one list mixing category keys as ints and
    /// request type ids as "TYPE_" strings, plus one ancestor stack per match, and ExpandTree then
    /// draws only those branches.
    /// </summary>
    public Result OnSearch()
    {
      Result res = Result.Success;

      // Clean the tree for a new search
      res = Page.AddCommand(new CmdResetNode(m_Tree_ID, m_Root_ID));

      string strKeyword = "";
      if (GetControlValue("ebSearchContent") != null)
      {
        strKeyword = GetControlValue("ebSearchContent").ToString();
        // Single quotes become %, so "can't" is searched as "can%t".
        strKeyword = strKeyword.Replace("'", "%");
      }
      
      if (strKeyword != "")
      {
        // The result will be a list of matched items.
        ArrayList oMatchList = new ArrayList();
        if (oMatchList != null)
        {
          // The result will a list of parent node lists. And each node list will be a stack 
          // including a series of node IDs.
          ArrayList oParentListArray = new ArrayList();
          if (oParentListArray != null)
          {
            string strSearchBy = "All";
            if (GetControlValue("ddbSearchBy") != null)
            {
              strSearchBy = GetControlValue("ddbSearchBy").ToString();
            }

            // Enum.Parse accepts a member name or a number, so "Category" and "2" both select the
            // category search; a name that is not a member throws ArgumentException.
            SearchBy oSearchBy = (SearchBy)Enum.Parse(typeof(SearchBy), strSearchBy);
            // All runs the three searches in turn into the same lists and stops at the first
            // failure.
            if (oSearchBy == SearchBy.All)
            {
              res = SearchByCategory(strKeyword, oMatchList, oParentListArray);

              if (res.IsSuccess)
              {
                res = SearchByDescription(strKeyword, oMatchList, oParentListArray);
                if (res.IsSuccess)
                {
                  res = SearchByType(strKeyword, oMatchList, oParentListArray);
                }
              }
            }
            else if (oSearchBy == SearchBy.Category)
            {
              res = SearchByCategory(strKeyword, oMatchList, oParentListArray);
            }
            else if (oSearchBy == SearchBy.Type)
            {
              res = SearchByType(strKeyword, oMatchList, oParentListArray);
            }
            else if (oSearchBy == SearchBy.Description)
            {
              res = SearchByDescription(strKeyword, oMatchList, oParentListArray);
            }
            
            if (res.IsSuccess)
            {
              res = ExpandTree(oParentListArray, oMatchList);
            }
          }
          else
          {
            res = new Result(RequestTypeLookupErrors.NoNewParentList, ResultSeverity.Severe, "Could not instantiate a parent list");
          }
        }
        else
        {
          res = new Result(RequestTypeLookupErrors.NoNewMatchList, ResultSeverity.Severe, "Could not instantiate a match list");
        }
      }
      
      return res;
    }

    /// <summary>
    /// Fills the outputs tab, then for each licensed output, work orders, cases, inspections and
    /// one-off charges, swaps in its control, sets the how and when radio buttons from the request
    /// type, and enables or disables the group by the type's Allow flag. Sections the user is not
    /// licensed for are left unswapped.
    /// </summary>
    public Result SwapOutputs(params object[] keys)
    {
      Result res = Result.Success;

      // keys[0] is the tab page id within the tab pane named by VContext.SourceID.
      res = FillTab(VContext.SourceID, keys[0] as string, PagePath + "/RequestTypeDefinition_Outputs.ascx");

      IServiceRequestType oSRType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oSRType != null)
      {
        // Display Work Management Stuffs
        if (CurrentUser.HasLicense(m_licWorkMgmt))
        {
          res += SwapView(GetDecoratedName(m_uccWorkOrders), PagePath + "/" + m_ascxWorkOrders);
          // Stored enum values are cast and written by member name, matching the radio values
          // OnChangeHowToCreateWO and OnSaveRequestType map back.
          res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateWO), ((WhenToCreateBusObj)oSRType.WhenToCreateWO).ToString());
          res += SetControlValue(GetDecoratedName(m_rbaHowToCreateWO), ((HowToCreateBusObj)oSRType.HowToCreateWO).ToString());
          
          // Set enabled status on the "When to Create WO" options
          bool bEnforceCreate = true;

          if (oSRType.AllowWorkOrder)
          {
            res += EnableWOCreateOptionsGroupBox(bEnforceCreate);
          }
          else
          {
            res += DisableWOCreateOptionsGroupBox();
          }
        }

        // Enforce Code
        if (CurrentUser.HasLicense(m_licCDRCodeEnforcement))
        {
          res += SwapView(GetDecoratedName(m_uccCases), PagePath + "/" + m_ascxCases);
          res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateCase), ((WhenToCreateBusObj)oSRType.WhenToCreateCase).ToString());
          res += SetControlValue(GetDecoratedName(m_rbaHowToCreateCase), ((HowToCreateBusObj)oSRType.HowToCreateCase).ToString());
          
          // Set enabled status on the "When to Create Case" options
          bool bEnforceCreate = true;
          
          if (oSRType.AllowCase)
          {
            res += EnableCaseCreateOptionsGroupBox(bEnforceCreate);
          }
          else
          {
            res += DisableCaseCreateOptionsGroupBox();
          }
        }

        // Asset Management
        if (CurrentUser.HasLicense(m_licAssetInsp))
        {
          res += SwapView(GetDecoratedName(m_uccInsp), PagePath + "/" + m_ascxInsp);
          // Both lists are filled before their values are set; a stored key of 1 or less selects
          // the blank entry "1", and the inspection list is hidden when no asset type is set.
          res += SetupAssetTypeDropDownBox();
          res += SetupAssetInspTypeDropDownBox();
          
          res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(m_ddbAssetType), oSRType.AssetType.AssetType > 1 ? oSRType.AssetType.AssetType.ToString() : 1.ToString()));
          res += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(m_ddbInspType), oSRType.AssetInspType > 1 ? oSRType.AssetInspType.ToString() : 1.ToString()));
          res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateInsp), ((WhenToCreateBusObj)oSRType.WhenToCreateInsp).ToString());
          res += SetControlValue(GetDecoratedName(m_rbaAssetInspection), ((HowToCreateBusObj)oSRType.HowToCreateInsp).ToString());
          
          if (oSRType.AllowAssetInsp)
          {
            res += EnableInspCreateOptionsGroupBox(true);
          }
          else
          {
            res += DisableInspCreateOptionsGroupBox();
          }
        }

        // Billing (OOC)
        if (CurrentUser.HasLicense(m_licBilling))
        {
          res += SwapView(GetDecoratedName(m_uccOOC), PagePath + "/" + m_ascxOOC);
          res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateOOC), ((WhenToCreateBusObj)oSRType.WhenToCreateOOC).ToString());
          res += SetControlValue(GetDecoratedName(m_rbaHowToCreateOOC), ((HowToCreateBusObj)oSRType.HowToCreateOOC).ToString());
          
          bool bEnforceCreate = true;
          
          if (oSRType.AllowOOC)
          {
            res += EnableOOCCreateOptionsGroupBox(bEnforceCreate);
          }
          else
          {
            res += DisableOOCCreateOptionsGroupBox();
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Each Swap handler fills the clicked tab, named by VContext.SourceID with the tab page id in
    /// keys[0], with its own control.
    /// </summary>
    public Result SwapSOP(params object[] keys)
    {
      Result res = Result.Success;

      res = FillTab(VContext.SourceID, keys[0] as string, PagePath + "/RequestTypeDefinition_SOP.ascx");
     
      return res;
    }

    public Result SwapEmail(params object[] keys)
    {
      Result res = Result.Success;

      res = FillTab(VContext.SourceID, keys[0] as string, PagePath + "/RequestTypeDefinition_Email.ascx");
      
      return res;
    }

    public Result SwapImpactsSeverities(params object[] keys)
    {
      Result res = Result.Success;
      
      res = FillTab(VContext.SourceID, keys[0] as string, PagePath + "/RequestTypeDefinition_ImpactsSeverities.ascx");
     
      return res;
    }

    /// <summary>
    /// The grid is filled after the tab content so the detailListGrid control exists to receive the
    /// rows when no grid state was posted.
    /// </summary>
    public Result SwapDetails(params object[] keys)
    {
      Result res = Result.Success;
      res += FillTab(VContext.SourceID, keys[0] as string, PagePath + "/RequestTypeDefinition_Details.ascx");
      res += UpdateSRDetailPageGrid();
      return res;
    }
    
    /// <summary>
    /// Rebuilds the request type's detail page grid. A saved type's links are loaded from the
    /// database by its key; a new type's come from its in-memory collection, so pages added before
    /// the first save show too. Each link becomes a row of the page's key, class name, description,
    /// effective and expiry dates and display order.
    /// </summary>
    private Result UpdateSRDetailPageGrid()
    {
      Result res = Result.Success;

      IServiceRequestType oServiceRequestType = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      IServiceRequestTypeDetailPageCollection oSRDPS = (IServiceRequestTypeDetailPageCollection)ServerApplication.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPageCollection", null, CurrentUser);
      if (oServiceRequestType.RequestTypeKey > 0)
      {
        DBOperativeCollection oDboc = new DBOperativeCollection();
        oDboc.Add(new IDOperativeByCommonID("CRM", "ServiceRequestTypeDetailPage.ServiceRequestType", ComparisonOperator.Equal, oServiceRequestType.RequestTypeKey));

        res += oSRDPS.Load(oDboc);
      }
      else
      {
        oSRDPS = oServiceRequestType.ServiceRequestType;
      }

      if (oServiceRequestType != null)
      {
        GridState oGsDetail = GetControlValue(GetDecoratedName("detailListGrid")) as GridState;
        DataTable oDatatablePersits = new DataTable();

        oDatatablePersits.Columns.Add("gridDetailKey", typeof(Int32));
        oDatatablePersits.Columns.Add("gridClassName", typeof(string));
        oDatatablePersits.Columns.Add("gridClassDesc", typeof(string));
        oDatatablePersits.Columns.Add("gridEffDate", typeof(System.DateTime));
        oDatatablePersits.Columns.Add("gridExpDate", typeof(System.DateTime));
        oDatatablePersits.Columns.Add("gridDispOrder", typeof(string));

        foreach (IServiceRequestTypeDetailPage oSrdp in oSRDPS)
        {
          oDatatablePersits.Rows.Add(oSrdp.DetailPageKey.DetailPageKey,
                                              oSrdp.DetailPageKey.ClassName,
                                              oSrdp.DetailPageKey.ClassDescription,
                                              oSrdp.DetailPageKey.EffectiveDate,
                                              oSrdp.DetailPageKey.ExpireDate,
                                              oSrdp.DetailPageKey.DisplayOrder);
        }

        // When no grid state was posted, rows go straight into the Grid control; otherwise the
        // posted state is cleared and refilled so old rows do not remain.
        if (oGsDetail == null)
        {
          Grid oGrid = (Grid)this.FindControl("detailListGrid");
          if (oGrid != null)
          {
            res += oGrid.AddData(oDatatablePersits, false);
          }
        }
        else if (oGsDetail != null)
        {
          res += oGsDetail.ClearData();
          res += oGsDetail.AddData(oDatatablePersits, false);
        }
      }

      return res;
    }

    /// <summary>
    /// Fills the global detail page grid with every detail page that no request type links to.
    /// Example: links to pages 5 and 9 give a NotIn filter on those keys, so all other pages are
    /// listed; with no links at all every page is loaded.
    /// </summary>
    private Result UpdateGlobalDetailPageGrid()
    {
      Result res = Result.Success;
      ArrayList listKeys = new ArrayList();
      IDetailPageCollection oDPS = (IDetailPageCollection)ServerApplication.NewComponent("Welririx.CRM.DetailPageCollection", null, CurrentUser);
      IServiceRequestTypeDetailPageCollection oSRDPS = (IServiceRequestTypeDetailPageCollection)ServerApplication.NewComponent("Welririx.CRM.ServiceRequestTypeDetailPageCollection", null, CurrentUser);
      
      if (oSRDPS != null)
        oSRDPS.Load();

      foreach (IServiceRequestTypeDetailPage oSRDP in oSRDPS)
      {
        listKeys.Add(oSRDP.DetailPageKey.DetailPageKey.ToString());
      }

      DBOperativeCollection oDboc = new DBOperativeCollection();
      if (listKeys.Count > 0)
      {
        oDboc.Add(new IDOperativeByCommonID("CRM", "DetailPage.DetailPageKey", ComparisonOperator.NotIn, listKeys));
        res += oDPS.Load(oDboc);
      }
      else
      {
        // Get all of the global detail pages -- no detail pages to exclude here.
        res += oDPS.Load();
      }

      if (oDPS != null)
      {
        GridState oGsDetail = GetControlValue(GetDecoratedName("detailListGridGlobal")) as GridState;
        DataTable oDatatablePersits = new DataTable();

        oDatatablePersits.Columns.Add("gridDetailKey", typeof(Int32));
        oDatatablePersits.Columns.Add("gridClassName", typeof(string));
        oDatatablePersits.Columns.Add("gridClassDesc", typeof(string));
        oDatatablePersits.Columns.Add("gridEffDate", typeof(System.DateTime));
        oDatatablePersits.Columns.Add("gridExpDate", typeof(System.DateTime));
        oDatatablePersits.Columns.Add("gridDispOrder", typeof(string));

        foreach (IDetailPage oDp in oDPS)
        {
          oDatatablePersits.Rows.Add(oDp.DetailPageKey,
                                              oDp.ClassName,
                                              oDp.ClassDescription,
                                              oDp.EffectiveDate,
                                              oDp.ExpireDate,
                                              oDp.DisplayOrder);
        }

        if (oGsDetail == null)
        {
          Grid oGrid = (Grid)this.FindControl("detailListGridGlobal");
          if (oGrid != null)
          {
            res += oGrid.AddData(oDatatablePersits, false);
          }
        }
        else if (oGsDetail != null)
        {
          res += oGsDetail.ClearData();
          res += oGsDetail.AddData(oDatatablePersits, false);
        }
      }

      return res;
    }

    /// <summary>
    /// Opens the correspondence setup lookup for the request type, passing the current setup key
    /// when one above 1 is set. A missing request type leaves the key at its default, so the second
    /// call is made.
    /// </summary>
    public Result OnCorrespondenceProcessSetupPopup()
    {
      Result res = Result.Success;
      int nIDKey = NullDefault.IntDefault;

      IServiceRequestType oServiceRequestType = CompList.GetByID(m_ServiceRequestType) as IServiceRequestType;
      if (oServiceRequestType != null)
      {
        nIDKey = oServiceRequestType.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey;
      }
      else
      {
        res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "CorrespondenceProcessSetup component is NULL in OnClickCorrespondenceProcessSetup().", res.Exception);
      }

      if (nIDKey != NullDefault.IntDefault && nIDKey > 1)
      {
        res += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet", new EventDelegate(this.OnCorrespondenceProcessSetupPopupClosed), new object[] { true, nIDKey, 0 });
        // 0 in addition to searching for all inactives, we want ALL setup types, 0 = all. No need to define based on process setup key.
      }
      else
      {
        res = Result.Success;
        res += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet", new EventDelegate(this.OnCorrespondenceProcessSetupPopupClosed), new object[] { true, 1, 8 });
        // 1 in addition to searching for all inactives, we want ALL setup keys, 1 = no exclusions. However, defining setup type saves search time.
      }
      return res;
    }

    /// <summary>
    /// Applies the setup chosen in the lookup to the request type and writes its name to the
    /// correspondence box. A returned key of 1 or less loads nothing, so a new, unloaded setup
    /// component is assigned in its place. A null or empty return changes nothing.
    /// </summary>
    public Result OnCorrespondenceProcessSetupPopupClosed(params object[] p_Return)
    {
      Result res = Result.Success;

      if (p_Return != null && p_Return.Length > 0)
      {
        IServiceRequestType oServiceRequestType = CompList.GetByID(m_ServiceRequestType) as IServiceRequestType;
        if (oServiceRequestType != null)
        {
          ICorrespondenceProcessSetup oCPS = ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser) as ICorrespondenceProcessSetup;
          if (oCPS != null)
          {
            int nKey = Converter.CastToInt(p_Return[0]);
            if (nKey != NullDefault.IntDefault && nKey > 1)
            {
              oCPS.CorrespondenceProcessSetupKey = nKey;
              res += oCPS.LoadByKey();
            }

            if (res.IsSuccess)
            {
              oServiceRequestType.CorrespondenceProcessSetup = oCPS;
              res += SetControlValue(m_ebCorrespondenceSetup, oCPS.Name);
            }
          }
          else
          {
            res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "CorrespondenceProcessSetup component is NULL in OnClickCorrespondenceProcessSetupClosed().", res.Exception);
          }
        }
        else
        {
          res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "CorrespondenceProcessSetup component is NULL in OnClickCorrespondenceProcessSetupClosed().", res.Exception);
        }
      }
      
      return res;
    }

    /// <summary>
    /// Global counterpart of OnCorrespondenceProcessSetupPopup, reading the key from the global
    /// settings component and returning through OnGlobalCorrespondenceProcessSetupPopupClosed.
    /// </summary>
    public Result OnGlobalCorrespondenceProcessSetupPopup()
    {
      Result res = Result.Success;
      int nIDKey = NullDefault.IntDefault;

      IServiceRequestTypeGlobalSetting oServiceRequestTypeGlobalSetting = CompList.GetByID(m_RequestTypeGlobal) as IServiceRequestTypeGlobalSetting;
      if (oServiceRequestTypeGlobalSetting != null)
      {
        nIDKey = oServiceRequestTypeGlobalSetting.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey;
      }
      else
      {
        res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "CorrespondenceProcessSetup component is NULL in OnClickCorrespondenceProcessSetup().", res.Exception);
      }

      if (nIDKey != NullDefault.IntDefault && nIDKey > 1)
      {
        res += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet", new EventDelegate(this.OnGlobalCorrespondenceProcessSetupPopupClosed), new object[] { true, nIDKey, 0 });
        // 0 in addition to searching for all inactives, we want ALL setup types, 0 = all. No need to define based on process setup key.
      }
      else
      {
        res = Result.Success;
        res += CallChildApplet("Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet", new EventDelegate(this.OnGlobalCorrespondenceProcessSetupPopupClosed), new object[] { true, 1, 8 });
        // 1 in addition to searching for all inactives, we want ALL setup keys, 1 = no exclusions. However, defining setup type saves search time.
      }
      return res;
    }

    /// <summary>
    /// Global counterpart of OnCorrespondenceProcessSetupPopupClosed: the chosen setup goes onto
    /// the global settings component and its name into the global correspondence box, with the same
    /// rule for keys of 1 or less.
    /// </summary>
    public Result OnGlobalCorrespondenceProcessSetupPopupClosed(params object[] p_Return)
    {
      Result res = Result.Success;

      if (p_Return != null && p_Return.Length > 0)
      {
        IServiceRequestTypeGlobalSetting oServiceRequestTypeGlobalSetting = CompList.GetByID(m_RequestTypeGlobal) as IServiceRequestTypeGlobalSetting;
        if (oServiceRequestTypeGlobalSetting != null)
        {
          ICorrespondenceProcessSetup oCPS = ServerApplication.NewComponent("Welririx.Core.Correspondence.CorrespondenceProcessSetup", CurrentUser) as ICorrespondenceProcessSetup;
          if (oCPS != null)
          {
            int nKey = Converter.CastToInt(p_Return[0]);
            if (nKey != NullDefault.IntDefault && nKey > 1)
            {
              oCPS.CorrespondenceProcessSetupKey = nKey;
              res += oCPS.LoadByKey();
            }

            if (res.IsSuccess)
            {
              oServiceRequestTypeGlobalSetting.CorrespondenceProcessSetup = oCPS;
              res += SetControlValue(m_ebGlobalCorrespondenceSetup, oCPS.Name);
            }
          }
          else
          {
            res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "CorrespondenceProcessSetup component is NULL in OnGlobalCorrespondenceProcessSetupPopupClosed().", res.Exception);
          }
        }
        else
        {
          res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "GlobalServiceRequestType component is NULL in OnGlobalCorrespondenceProcessSetupPopupClosed().", res.Exception);
        }
      }

      return res;
    }

    /// <summary>
    /// Clears the shared category component so the dialog starts blank, then opens the category
    /// dialog in Add mode; SaveCategory later takes the acted-on node as the parent.
    /// </summary>
    public Result OnAddCategory()
    {
      Result res = Result.Success;

      IRequestTypeCategory oRtc = (IRequestTypeCategory)this.CompList.GetByID(m_RequestTypeCategory);
      if (oRtc != null)
      {
        res = oRtc.Clear();

        if (res.IsSuccess)
        {
          SaveStateValue("CurrentPage", "RequestTypeCategoryDef.aspx");
          SaveStateValue("CurrentMode", "Add");
          res = OpenModalWindow(PagePath + "/RequestTypeCategoryDef.aspx", 400, 306, "Request Type Category");
        }
      }
      else
      {
        res = HandleSessionExpiration();
      }

      return res;
    }

    /// <summary>
    /// Loads the selected category into the shared component and opens the dialog in Update mode
    /// only when it is found. Only category nodes carry this command, so the node id is a category
    /// key.
    /// </summary>
    public Result OnUpdateCategory()
    {
      Result res = Result.Success;

      string sSelectedNodeID = GetSelectedNodeId();
      if (sSelectedNodeID != "")
      {
        int nCategoryKey = Converter.CastToInt(sSelectedNodeID);

        IRequestTypeCategory oRtc = (IRequestTypeCategory)this.CompList.GetByID(m_RequestTypeCategory);
        if (oRtc != null)
        {
          res = oRtc.Clear();

          if (res.IsSuccess)
          {
            oRtc.CategoryKey = nCategoryKey;
            // A category that no longer exists returns no data and the dialog is not opened.
            res = oRtc.LoadByKey();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              SaveStateValue("CurrentPage", "RequestTypeCategoryDef.aspx");
              SaveStateValue("CurrentMode", "Update");
              res = OpenModalWindow(PagePath + "/RequestTypeCategoryDef.aspx", 400, 306, "Request Type Category");
            }
          }
        }
        else
        {   
          res = HandleSessionExpiration();
        }
      }

      return res;
    }

    /// <summary>
    /// Deletes the selected category only when it has no subcategories and no request types;
    /// otherwise a message says it is in use. After the delete, the parent node's children are
    /// redrawn, and the parent is marked as having no more nodes if this was its last child.
    /// </summary>
    public Result OnDeleteCategory()
    {
      Result res = Result.Success;

      string sSelectedNodeID = GetSelectedNodeId();
      if (sSelectedNodeID != "")
      {
        int nCategoryKey = Converter.CastToInt(sSelectedNodeID);

        if (HasChildNodes(nCategoryKey))
        {
          res += OpenMessageBox(m_sServiceRequestTypeCategoryInUse);
        }
        else
        {
          IRequestTypeCategory oRtc = (IRequestTypeCategory)this.CompList.GetByID(m_RequestTypeCategory);
          if (oRtc != null)
          {
            res = oRtc.Clear();

            if (res.IsSuccess)
            {
              oRtc.CategoryKey = nCategoryKey;
              res = oRtc.Load();
              if (res.IsSuccess && !res.IsNoDataFound)
              {
                // The parent key is read before Delete and Clear reset the component; key 1 maps
                // back to the "Root" node id.
                int nParentNodeID = oRtc.ParentCategory.CategoryKey;

                res = oRtc.Delete();

                if (res.IsSuccess)
                {
                  res = oRtc.Clear();
                  if (res.IsSuccess)
                  {
                    string sNodeID;
                    if (nParentNodeID == m_RootNodeKey)
                    {
                      sNodeID = m_Root_ID;
                    }
                    else
                    {
                      sNodeID = nParentNodeID.ToString();
                    }
                    
                    res = PopulateChildNodes(sNodeID);
                    if (res.IsSuccess)
                    {
                      if (!HasChildNodes(nParentNodeID))
                      {
                        res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, sNodeID));
                      }
                    }
                  }
                }
              }
            }
          }
          else
          {
            res = HandleSessionExpiration();
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Prepares a blank request type valid on weekdays and opens the definition dialog in Add mode
    /// with an empty ResPool parameter; OnSaveRequestType requires weekdays or weekends, so the
    /// default passes that check unless the user clears it.
    /// </summary>
    public Result OnCreateRequestType()
    {
      Result res = Result.Success;

      IServiceRequestType oSrt = (IServiceRequestType)this.CompList.GetByID(m_ServiceRequestType);
      if (oSrt != null)
      {
        res = oSrt.Clear();

        if (res.IsSuccess)
        {
          oSrt.ValidOnWeekday = true;

          SaveStateValue("CurrentPage", "RequestTypeDefinition.aspx");
          SaveStateValue("CurrentMode", "Add");

          res = OpenModalWindow(PagePath + "/RequestTypeDefinition.aspx?Mode=Add&ResPool=", 800, 800, "Request Type");
        }
      }
      else
      {
        res = HandleSessionExpiration();
      }
      
      return res;
    }

    /// <summary>
    /// Loads the request type of the acted-on node and opens the definition dialog in Update mode.
    /// The "TYPE_" prefix is five characters, so Substring(5) turns "TYPE_ABC" into the code "ABC".
    /// </summary>
    public Result OnOpenRequestType()
    {
      Result res = Result.Success;

      TreeSelectionState trState = GetControlValue(m_Tree_ID) as TreeSelectionState;
      if (trState != null)
      {
        string sNodeID = trState.ActionNodeId;
        string sRequestType = sNodeID.Substring(5);

        IServiceRequestType oSrt = (IServiceRequestType)this.CompList.GetByID(m_ServiceRequestType);
        if (oSrt != null)
        {
          res = oSrt.Clear();
          if (res.IsSuccess)
          {
            // Category auto-loading is turned off for LoadByID, and the category is loaded
            // afterwards only when the type was found; a missing category also keeps the dialog
            // closed.
            oSrt.Category.AutoLoad = false;
            oSrt.RequestType = sRequestType;
            res = oSrt.LoadByID();
          }
          if (res.IsSuccess && !res.IsNoDataFound)
          {
            res = oSrt.Category.Load();
          }
          if (res.IsSuccess && !res.IsNoDataFound)
          {
            SaveStateValue("CurrentPage", "RequestTypeDefinition.aspx");
            SaveStateValue("CurrentMode", "Update");

            res = OpenModalWindow(PagePath + "/RequestTypeDefinition.aspx?Mode=Update", 800, 800, "Request Type");
          }
        }
        else
        {
          res = HandleSessionExpiration();
        }
      }

      return res;
    }

    /// <summary>
    /// Deletes the selected request type unless service requests use it. It then deletes the type's
    /// detail pages, their links and the type itself, and redraws the parent category's children,
    /// marking the parent as having no more nodes if the type was its last child. Each step runs
    /// only while the accumulated Result is a success.
    /// </summary>
    public Result OnDeleteRequestType()
    {
      Result res = Result.Success;

      string sSelectedNodeID = GetSelectedNodeId();
      if (sSelectedNodeID != "")
      {
        // Same "TYPE_" prefix removal as OnOpenRequestType.
        string sRequestType = sSelectedNodeID.Substring(5);

        IServiceRequestType oSrt = (IServiceRequestType)this.CompList.GetByID(m_ServiceRequestType);
        if (oSrt != null)
        {
          int nRequestTypeKey = 0;
          res += oSrt.Clear();
          if (res.IsSuccess)
          {
            oSrt.RequestType = sRequestType;
            res += oSrt.Load();
          }
          if (res.IsSuccess && !res.IsNoDataFound)
          {
            nRequestTypeKey = oSrt.RequestTypeKey;

            // The service request collection is loaded for the type's key; any row found means the
            // type is in use, and only a no-data result allows the delete.
            IServiceRequestCollection oSRS = (IServiceRequestCollection)NewComponent("Welririx.CRM.ServiceRequestCollection", CurrentUser);
            oSRS.RequestType = nRequestTypeKey;
            res += oSRS.Load();

            //Check if the request type is being used by service requests before deleting
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              res += OpenMessageBox(m_sServiceRequestTypeInUseByServiceRequest);
            }
            else if (res.IsSuccess && res.IsNoDataFound)
            {
              int nParentNodeID = oSrt.Category.CategoryKey;

              IServiceRequestTypeDetailPageCollection oSRDPS = (IServiceRequestTypeDetailPageCollection)NewComponent("Welririx.CRM.ServiceRequestTypeDetailPageCollection", CurrentUser);
              oSRDPS.ServiceRequestType = nRequestTypeKey;
              res += oSRDPS.Load();

              // Delete the detail pages of the request type and their links to it
              if (res.IsSuccess)
              {
                foreach (IServiceRequestTypeDetailPage oSRDP in oSRDPS)
                {
                  IDetailPage oDetailPageToDelete = oSRDP.DetailPageKey;
                  res += oDetailPageToDelete.Delete();
                  res += oDetailPageToDelete.Clear();
                }

                res += oSRDPS.Delete();
                res += oSRDPS.Clear();
              }

              if (res.IsSuccess)
              {
                res += oSrt.Delete();
              }
              if (res.IsSuccess)
              {
                res += oSrt.Clear();
              }

              if (res.IsSuccess)
              {
                string sNodeID;
                if (nParentNodeID == m_RootNodeKey)
                {
                  sNodeID = m_Root_ID;
                }
                else
                {
                  sNodeID = nParentNodeID.ToString();
                }

                res += PopulateChildNodes(sNodeID);

                if (res.IsSuccess)
                {
                  if (!HasChildNodes(nParentNodeID))
                  {
                    res += Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, sNodeID));
                  }
                }
              }
            }
          }
        }
        else
        {
          res += HandleSessionExpiration();
        }
      }

      return res;
    }

    /// <summary>
    /// Callback on the OnSaveCategory applet event.
    /// </summary>
    public Result OnSaveCategory()
    {
      // Validates the category dialog, then closes it with UpdateCategory or SaveCategory as the
      // close name according to CurrentMode; those are the names of the handlers that store the
      // category and redraw the tree. Failed validation leaves the dialog open.
      Result res = Result.Success;

      if (ValidatePageControls())
      {
        string sCurrentMode = GetStateValue("CurrentMode") as string;
        if (sCurrentMode != null && sCurrentMode == "Update")
        {
          res = CloseModalView("UpdateCategory");
        }
        else
        {
          res = CloseModalView("SaveCategory");
        }
      }

      return res;
    }

    /// <summary>
    /// Callback on the OnSaveRequestType applet event.
    /// </summary>
    public Result OnSaveRequestType()
    {
      // Validates the definition dialog and its standard work order, requires weekdays or
      // weekends, copies the four when-to-create radio values onto the request type, then closes
      // the dialog. In Add mode a code that already exists shows a message and keeps the dialog
      // open, and a lookup that fails for another reason returns that failure without closing.
      Result res = Result.Success;

      if (ValidatePageControls() && ValidStandardWorkOrder())
      {
        IServiceRequestType oSrt = CompList.GetByID(m_ServiceRequestType) as IServiceRequestType;
        if (oSrt != null)
        {
          // Check wether the weekday/weekend is being checked
          if (!oSrt.ValidOnWeekday && !oSrt.ValidOnWeekend)
          {
            res = OpenMessageBox(m_sSpecifyWeekdaysOrWeekends);
          }
          else
          {
            // How-to-create values are not read here; the OnChangeHowToCreate handlers store them
            // as the radios change.
            if (GetDecoratedName(m_rbaWhenToCreateInsp) != null)
            {
              // Only the three known radio values change the stored value; any other value,
              // including null, falls to default and leaves the setting as it was.
              switch ((string)GetControlValue(GetDecoratedName(m_rbaWhenToCreateInsp)))
              {
                case "InitialSave":
                  oSrt.WhenToCreateInsp = WhenToCreateBusObj.InitialSave;
                  break;

                case "Inspection":
                  oSrt.WhenToCreateInsp = WhenToCreateBusObj.Inspection;
                  break;

                case "Resolution":
                  oSrt.WhenToCreateInsp = WhenToCreateBusObj.Resolution;
                  break;

                default:
                  break;
              }
            }

            if (GetDecoratedName(m_rbaWhenToCreateWO) != null)
            {
              switch ((string)GetControlValue(GetDecoratedName(m_rbaWhenToCreateWO)))
              {
                case "InitialSave":
                  oSrt.WhenToCreateWO = WhenToCreateBusObj.InitialSave;
                  break;

                case "Inspection":
                  oSrt.WhenToCreateWO = WhenToCreateBusObj.Inspection;
                  break;

                case "Resolution":
                  oSrt.WhenToCreateWO = WhenToCreateBusObj.Resolution;
                  break;

                default:
                  break;
              }
            }

            if (GetDecoratedName(m_rbaWhenToCreateCase) != null)
            {
              switch ((string)GetControlValue(GetDecoratedName(m_rbaWhenToCreateCase)))
              {
                case "InitialSave":
                  oSrt.WhenToCreateCase = WhenToCreateBusObj.InitialSave;
                  break;

                case "Inspection":
                  oSrt.WhenToCreateCase = WhenToCreateBusObj.Inspection;
                  break;

                case "Resolution":
                  oSrt.WhenToCreateCase = WhenToCreateBusObj.Resolution;
                  break;

                default:
                  break;
              }
            }

            if (GetDecoratedName(m_rbaWhenToCreateOOC) != null)
            {
              switch ((string)GetControlValue(GetDecoratedName(m_rbaWhenToCreateOOC)))
              {
                case "InitialSave":
                  oSrt.WhenToCreateOOC = WhenToCreateBusObj.InitialSave;
                  break;

                case "Inspection":
                  oSrt.WhenToCreateOOC = WhenToCreateBusObj.Inspection;
                  break;

                case "Resolution":
                  oSrt.WhenToCreateOOC = WhenToCreateBusObj.Resolution;
                  break;

                default:
                  break;
              }
            }

            string sCurrentMode = GetStateValue("CurrentMode") as string;
            if (sCurrentMode != null && sCurrentMode == "Update")
            {
              res = CloseModalView("UpdateRequestType");
            }
            else
            {
              // The duplicate check loads a separate component by code, so the shared request type
              // keeps the dialog's values.
              IServiceRequestType oSrtntDuplicateReqType = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
              if (oSrtntDuplicateReqType != null)
              {
                oSrtntDuplicateReqType.RequestType = oSrt.RequestType;
                res = oSrtntDuplicateReqType.LoadByID();
                if (res.IsSuccess && !res.IsNoDataFound)
                {
                  res = OpenMessageBox(m_sServiceRequestTypeExists);
                }
                else if (res.IsNoDataFound)
                {
                  // No row with this code exists, so the dialog closes with SaveRequestType, the
                  // name of the handler that adds the type under the acted-on node.
                  res = CloseModalView("SaveRequestType");
                }
              }
            }
          }
        }
        else
        {
          res = HandleSessionExpiration();
        }
      }

      return res;
    }

    /// <summary>
    /// Callback on the OnCancelRequestType applet event.
    /// </summary>
    public Result CancelPopupWindow()
    {
      return Result.Success;
    }

		public Result ResourcePoolPopup()
		{
			// Opens the system popup search for the request type's resource pool, bound to that
			// property path.
			return SystemPopupSearch("Welririx.CRM.ServiceRequestType", "ServiceRequestType.ResourcePool.ResourcePoolKey");
		}
		
		/// <summary>
		/// Opens the standard work order lookup only when an activity is entered, passing the
		/// current order and the activity; without an activity a localized validation message is
		/// set on the work order box instead.
		/// </summary>
		public Result OnStandardWorkOrderPopup()
    {
      Result res = Result.Success;
 
      string sActivity = (string)GetControlValContaining(m_ebActivity);
      string sStdWorkOrder = (string)GetControlValContaining(m_ebStandardWorkOrder);

      if (sActivity != null && sActivity.Length > 0)
      {
        res = CallChildApplet("Welririx.WorkManagement.StandardWorkOrderPopupApplet", new EventDelegate(OnStandardWorkOrderPopupClosed), new object[] { sStdWorkOrder , sActivity});
      }
      else
      {
				string sDecoratedName = GetDecoratedName(m_ebStandardWorkOrder);
				string sMessage = NullDefault.StringDefault;
				res += ServerApplication.Strings.LoadLocalString(out sMessage, this, _errMsgIdCannotBeSelected);
				Page.AddCommand(new CmdSetValidationMsg(sDecoratedName, sMessage));
      }

      return res;
    }

    public Result OnStandardWorkOrderPopupClosed(params object[] parameters)
    {
      Result res = Result.Success;

      // parameters[1] is the chosen order's code, written into the work order box; parameters[0]
      // is unboxed as an int key.
      if (parameters != null && parameters.Length > 0)
      {
        int nSWOKey = (int)parameters[0];
        string sCode = parameters[1].ToString();

        string sTemp = GetDecoratedName(m_ebStandardWorkOrder);
        res += SetControlValue(sTemp, sCode);
      }
      return res;
    }

    /// <summary>
    /// Checks the standard work order box against the activity box, returning false and setting a
    /// validation message on the work order box when it fails. An empty work order is valid.
    /// Otherwise an activity is required, the order must load by name, and ValidActivity must
    /// accept the activity. Example: an order entered with no activity fails with the
    /// activity-required message.
    /// </summary>
    private bool ValidStandardWorkOrder()
    {
      Result res = Result.Success;
      bool retval = true;

      string sTemp = GetDecoratedName(m_ebStandardWorkOrder);
      string sTempActivity = GetDecoratedName(m_ebActivity);

      if (sTemp != null && sTempActivity != null)
      {
        string sStdWorkOrder = Welririx.Core.Converter.CastToString(GetControlValueContaining(m_ebStandardWorkOrder));
        string sActivity = Welririx.Core.Converter.CastToString(GetControlValueContaining(m_ebActivity));

        if (sStdWorkOrder != null && sStdWorkOrder.Length > 0)
        {
          if (sActivity != null && sActivity.Length > 0)
          {
						IStandardWorkOrder oStandardWorkOrder = (Welririx.WorkManagement.IStandardWorkOrder)this.NewComponent("Welririx.WorkManagement.StandardWorkOrder", CurrentUser);
            oStandardWorkOrder.Name = sStdWorkOrder;
            res = oStandardWorkOrder.LoadByID();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              if (oStandardWorkOrder.ValidActivity(sActivity))
              {
                retval = true;
              }
              else
              {
                retval = false;

								string sMessage = NullDefault.StringDefault;
								res += ServerApplication.Strings.LoadLocalString(out sMessage, this, _errMsgIdNotValidForActivity);
								Page.AddCommand(new CmdSetValidationMsg(sTemp, sMessage));
              }
            }
            else
            {
              retval = false;

							string sMessage = NullDefault.StringDefault;
							res += ServerApplication.Strings.LoadLocalString(out sMessage, this, _errMsgIdSWOInvalid);
							Page.AddCommand(new CmdSetValidationMsg(sTemp, sMessage));
            }
          }
          else
          {
            retval = false;

						string sMessage = NullDefault.StringDefault;
						res += ServerApplication.Strings.LoadLocalString(out sMessage, this, _errMsgIdActivityReqForSWO);
						Page.AddCommand(new CmdSetValidationMsg(sTemp, sMessage));
          }
        }
      }
      return retval;
    }
    
    /// <summary>
    /// Opens the activity definition lookup with the current text of the control that raised the
    /// event; the chosen code returns to ActvityDefnPopupClosed.
    /// </summary>
    public Result ActivityDefnPopupSearch()
    {
      Result res = Result.Success;
      object[] param = new object[1];
      string app = null;
      app = GetControlValue(VContext.SourceID).ToString();
      param[0] = app;
      res = CallChildApplet("Welririx.WorkManagement.ActivityDefnPopupApplet", new EventDelegate(ActvityDefnPopupClosed), param);
      return res;
    }
    
    /// <summary>
    /// Writes the chosen activity code into the first posted control whose id ends with the
    /// activity box id, then loads that activity definition and, when found, fills the work order
    /// box with its standard work order name. An empty return changes nothing.
    /// </summary>
    public Result ActvityDefnPopupClosed(params object[] val)
    {
      Result res = Result.Success;
      String code = "";
      if (val.Length > 0)
      {
        code = (String)val[0];
        // save the value to the ajax control since no event is raised by the ajax control itself to do the same.
        for (IDictionaryEnumerator ie = VContext.ControlValues.GetEnumerator(); ie.MoveNext(); )
        {
          string controlId = ie.Key.ToString();
          if (controlId.EndsWith(m_ebActivity))
          {
            res = SetControlValue(controlId, code);
            break;
          }
        }
        IActivityDefinition oActDef = (IActivityDefinition)this.NewComponent("Welririx.WorkManagement.ActivityDefinition", CurrentUser);
        oActDef.ActivityCode = code;
        res += oActDef.LoadByID();
        if (res.IsSuccess && !res.IsNoDataFound)
        {
          // Load standard work order and set to text box
          res += SetControlValueContaining(m_ebStandardWorkOrder, oActDef.StandardWorkOrder.Name);
        }
      }
      return res;
    }
    
    public Result OnLineItemPopUp()
		{
			Result res = Result.Success;
      // Opens the line item search in accept-select mode with the source control's value as the
      // starting text; the chosen row returns to OnLineItemSetupPopUpClosed.
      res += CallChildApplet("Welririx.Billing.LineItemSearchApplet", new EventDelegate(OnLineItemSetupPopUpClosed), new object[] { LineItemSetupTypeIndicator.SEARCH_TYPE_ACCEPT_SELECT, GetControlValue(VContext.SourceID).ToString(), true, BillingFamily.UNKNOWN, LineItemSetupOneOffOption.All });
      return res;
		}

		/// <summary>
		/// Takes the first selected row of the returned grid state, writes its code into the
		/// one-off charge type box and its key onto the request type's OOCType. A null return adds
		/// a severe result; an empty return or no selected row changes nothing.
		/// </summary>
		public Result OnLineItemSetupPopUpClosed(params object[] p_Return)
		{
			Result res = Result.Success;

      if (p_Return != null)
      {
        if (p_Return.Length > 0)
        {
          GridState gsSetupSelected = p_Return[0] as GridState;
          if (gsSetupSelected != null && gsSetupSelected.SelectedRows.Count > 0)
          {
            IServiceRequestType oServiceRequestType = CompList.GetByID(m_ServiceRequestType) as IServiceRequestType;
            
            GridState.GridRow gdrSelected = gsSetupSelected.SelectedRows[0];
            object oLineItemCode = gdrSelected.Cells["LineItemSetup.Code"].Value;
            object oLineItemKey = gdrSelected.Cells["LineItemSetup.LineItemSetupKey"].Value;
            string strLineItemCode = Converter.CastToString(oLineItemCode);
            int nLineItemKey = Convert.ToInt32(oLineItemKey);

            res += SetControlValueContaining(m_ebOOCType, strLineItemCode);
            oServiceRequestType.OOCType.LineItemSetupKey = nLineItemKey;
          }
        }
      }
      else
      {
        res += new Result((this), ResultCodesApplet.NULLComponent, ResultSeverity.Severe, "ServiceRequestType component is NULL in OnLineItemSetupPopUpClosed().", res.Exception);
      }

			return res;
		}
    
    /// <summary>
    /// Each OnToggleAllow handler reads the Allow flag from the shared request type: when set it
    /// reapplies the how-to-create radio value and enables the group; when cleared it disables all
    /// of the group's controls.
    /// </summary>
    public Result OnToggleAllowWO()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oSR.AllowWorkOrder)
      {
        res = OnChangeHowToCreateWO();
      }
      else
      {
        res = DisableWOCreateOptionsGroupBox();
      }
      return res;
    }

    /// <summary>
    /// Stores the how-to-create radio value on the request type by name, leaving it unchanged for
    /// unknown values, then enables the whole work order group, even for None, and rewrites the
    /// when-to-create radio from the stored value.
    /// </summary>
    public Result OnChangeHowToCreateWO()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);

      switch ((string)GetControlValueContaining(m_rbaHowToCreateWO))
      {
        case "None":
          oSR.HowToCreateWO = HowToCreateBusObj.None;
          break;

        case "Prompt":
          oSR.HowToCreateWO = HowToCreateBusObj.Prompt;
          break;

        case "Auto":
          oSR.HowToCreateWO = HowToCreateBusObj.Auto;
          break;

        default:
          break;
      }

      res += EnableWOCreateOptionsGroupBox(true);
      res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateWO), ((WhenToCreateBusObj)oSR.WhenToCreateWO).ToString());
      
      return res;
    }

    public Result OnToggleAllowCase()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oSR.AllowCase)
      {
        res = OnChangeHowToCreateCase();
      }
      else
      {
        res = DisableCaseCreateOptionsGroupBox();
      }
      return res;
    }

    /// <summary>
    /// Same steps as OnChangeHowToCreateWO for the case group.
    /// </summary>
    public Result OnChangeHowToCreateCase()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);

      switch ((string)GetControlValueContaining(m_rbaHowToCreateCase))
      {
        case "None":
          oSR.HowToCreateCase = HowToCreateBusObj.None;
          break;

        case "Prompt":
          oSR.HowToCreateCase = HowToCreateBusObj.Prompt;
          break;

        case "Auto":
          oSR.HowToCreateCase = HowToCreateBusObj.Auto;
          break;

        default:
          break;
      }

      res += EnableCaseCreateOptionsGroupBox(true);
      res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateCase), ((WhenToCreateBusObj)oSR.WhenToCreateCase).ToString());
      
      return res;
    }

    public Result OnToggleAllowAssetInsp()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      if (oSR.AllowAssetInsp)
      {
        res = OnChangeHowToCreateInsp();
      }
      else
      {
        res = DisableInspCreateOptionsGroupBox();
      }
      return res;
    }

    /// <summary>
    /// Same steps as OnChangeHowToCreateWO for the inspection group.
    /// </summary>
    public Result OnChangeHowToCreateInsp()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);

      switch ((string)GetControlValueContaining(m_rbaAssetInspection))
      {
        case "None":
          oSR.HowToCreateInsp = HowToCreateBusObj.None;
          break;

        case "Prompt":
          oSR.HowToCreateInsp = HowToCreateBusObj.Prompt;
          break;

        case "Auto":
          oSR.HowToCreateInsp = HowToCreateBusObj.Auto;
          break;

        default:
          break;
      }

      res += EnableInspCreateOptionsGroupBox(true);
      res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateInsp), ((WhenToCreateBusObj)oSR.WhenToCreateInsp).ToString());
      
      return res;
    }

    /// <summary>
    /// A new asset type rebuilds the inspection type list and resets the inspection type to 1, the
    /// blank entry, since the old inspection type came from another asset type's list.
    /// </summary>
    public Result OnSelectAssetType()
    {
      Result res = Result.Success;

      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      res += SetupAssetInspTypeDropDownBox();
      oSR.AssetInspType = 1;

      return res;
    }

    /// <summary>
    /// The blank entry with value "1" goes straight into the server drop-down, while the purchased
    /// asset types, sorted by display name, are added by page commands with their key as value.
    /// </summary>
    private Result SetupServiceRequestAssetTypeDropDownBox()
    {
      Result res = Result.Success;
      IAssetTypeCollection oAssetTypes = ServerApplication.NewComponent<IAssetTypeCollection>();
      res += ((IReadOnlyComponent)oAssetTypes).Load();

      if (res.IsSuccess)
      {
        DropDownBox oDdb = (DropDownBox)this.FindControl(GetDecoratedName(m_ddbServiceRequestAssetType));
        if (oDdb != null)
        {
          oDdb.AddItem(new DropDownItem(string.Empty, 1.ToString(), null));
        }

        var sortedListOfPurchasedAssetTypes = oAssetTypes.PurchasedAssetTypes.OrderBy(x => x.FullDisplayName);
        foreach (var assetType in sortedListOfPurchasedAssetTypes)
        {
          res += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName(m_ddbServiceRequestAssetType), assetType.FullDisplayName, assetType.AssetType.ToString()));
        }
      }

      return res;
    }

    /// <summary>
    /// Same list as SetupServiceRequestAssetTypeDropDownBox for the inspection asset type box, but
    /// the blank "1" entry is added by a page command first and is kept even when the asset types
    /// fail to load.
    /// </summary>
    private Result SetupAssetTypeDropDownBox()
    {
      IAssetTypeCollection oAssetTypes = ServerApplication.NewComponent<IAssetTypeCollection>();
      Result res = Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName(m_ddbAssetType), "", 1.ToString()));
      res += ((IReadOnlyComponent)oAssetTypes).Load();

      if (res.IsSuccess)
      {
        var sortedListOfPurchasedAssetTypes = oAssetTypes.PurchasedAssetTypes.OrderBy(x => x.FullDisplayName);
        foreach (var assetType in sortedListOfPurchasedAssetTypes)
        {
          res += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName(m_ddbAssetType), assetType.FullDisplayName, assetType.AssetType.ToString()));
        }
      }

      return res;
    }

    /// <summary>
    /// Shows the inspection type box only when the request type has an asset type above 1, then
    /// rebuilds its list from that asset type's inspection types: the box is cleared, a blank "1"
    /// entry added, then one entry per hashtable pair with the value as text and the key as value.
    /// Hashtable entries come out in no fixed order.
    /// </summary>
    private Result SetupAssetInspTypeDropDownBox()
    {
      Result res = Result.Success;

      // If no asset type is selected, hide the inspection type drop down field
      IServiceRequestType oSRT = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      bool bShowAssetTypeList = oSRT.AssetType.AssetType > 1;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ddbInspType), "Visible", bShowAssetTypeList));

      if (bShowAssetTypeList)
      {
        Hashtable hshInspTypes = new Hashtable();

        // The collection's moniker comes from BaseClassUtil for the asset type plus "Collection";
        // only non-system asset types get the AssetType filter set on it.
        IComponentCollection oCssis = (IComponentCollection)NewComponent(Welririx.AssetManagement.BaseClassUtil.GetAssetInspectionTypeTableMoniker(oSRT.AssetType.AssetType, "S") + "Collection", CurrentUser);
        if (oCssis != null)
        {
          object[] methodParameters = new object[2];
          methodParameters[0] = true;
          methodParameters[1] = hshInspTypes;

          IAssetType oAssetType = NewComponent<IAssetType>();
          oAssetType.AssetType = oSRT.AssetType.AssetType;
          if (!oAssetType.IsSystemType())
          {
            res += oCssis.SetProperty("AssetType", oSRT.AssetType.AssetType);
          }

          // Find the method that fills the inspection type list and invoke it.
          System.Type oType = oCssis.GetType();
          // The fill method is found by reflection: the first public method named
          // GetServiceInspTypes whose second parameter type name contains Hashtable. It is invoked
          // with true and the hashtable, and the table is read back from the argument array, where
          // Invoke stores any by-reference result. With no such method the list gets only the
          // blank entry.
          MethodInfo[] oMethods = oType.GetMethods();
          foreach (MethodInfo oMethodInfo in oMethods)
          {
            if ((oMethodInfo.Name == "GetServiceInspTypes") && oMethodInfo.GetParameters().Length > 0)
            {
              if (oMethodInfo.GetParameters()[1].ParameterType.FullName.IndexOf("Hashtable") != -1)
              {
                res = (Result)oMethodInfo.Invoke(oCssis, methodParameters);
                hshInspTypes = (Hashtable)methodParameters[1];
                break;
              }
            }
          }
        }

        IDictionaryEnumerator ide = hshInspTypes.GetEnumerator();

        res += Page.AddCommand(new CmdClearDropDownBox(GetDecoratedName(m_ddbInspType)));
        res += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName(m_ddbInspType), "", 1.ToString()));
        while (ide.MoveNext())
        {
          res += Page.AddCommand(new CmdAddDropDownSelection(GetDecoratedName(m_ddbInspType), ide.Value.ToString(), Convert.ToInt32(ide.Key).ToString()));
        }
      }

      return res;
    }

    /// <summary>
    /// Enabling one-off charges on a type that does not require an account first shows a message
    /// that an account number will be needed, then applies the how-to-create value as the other
    /// toggles do.
    /// </summary>
    public Result OnToggleAllowOOC()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);
      
      if (oSR.AllowOOC)
      {
        if (!oSR.IsAccountRequired)
        {
          res = OpenMessageBox("Account Number will be required to generate One-Off-Charge.");
          res = OnChangeHowToCreateOOC();
        }
        else
        {
          res = OnChangeHowToCreateOOC();
        }
      }
      else
      {
        res = DisableOOCCreateOptionsGroupBox();
      }

      return res;
    }

    public Result OnChangeHowToCreateOOC()
    {
      Result res = Result.Success;
      IServiceRequestType oSR = (IServiceRequestType)CompList.GetByID(m_ServiceRequestType);

      switch ((string)GetControlValueContaining(m_rbaHowToCreateOOC))
      {
        case "None":
          oSR.HowToCreateOOC = HowToCreateBusObj.None;
          break;

        case "Prompt":
          oSR.HowToCreateOOC = HowToCreateBusObj.Prompt;
          break;

        case "Auto":
          oSR.HowToCreateOOC = HowToCreateBusObj.Auto;
          break;

        default:
          break;
      }

      res += EnableOOCCreateOptionsGroupBox(true);
      res += SetControlValue(GetDecoratedName(m_rbaWhenToCreateOOC), ((WhenToCreateBusObj)oSR.WhenToCreateOOC).ToString());
      
      return res;
    }
    
    public Result EmployeePopupSearch()
		{
			Result res = Result.Success;
      // Opens the employee email lookup; its result goes to SystemPopupClosed.
      res = CallChildApplet("Welririx.Resources.EmployeeEmailLookupApplet", new EventDelegate(this.SystemPopupClosed));
			return res;
		}

    /// <summary>
    /// Handles a delete in the mailing list grid using its first deleted key. A key above 1 is
    /// looked up: when the row is not in the database, by no data or the result code tested below,
    /// the grid is saved through the base class, otherwise the rows go to DeleteGridRows. A key of
    /// 1 or less is saved through SaveGridData. No deleted keys means no work.
    /// </summary>
    public Result OnDeleteRow()
    {
      Result res = Result.Success;

      // Retrieves actioning GridState
      GridState gsSimpleExample = GetControlValue(VContext.SourceID) as GridState;
      if (gsSimpleExample.DeletedKeys.Count == 0)
      {
        return res;
      }

      int nMailKey = Converter.CastToInt(gsSimpleExample.DeletedKeys[0]);
      if (nMailKey > 1)
      {
        IServiceRequestTypeMailingList oSRTML = (IServiceRequestTypeMailingList)NewComponent("Welririx.CRM.ServiceRequestTypeMailingList", CurrentUser);
        if (oSRTML != null)
        {
          oSRTML.ServiceRequestTypeMailingListKey = nMailKey;
          res = oSRTML.Load();
          if (res.IsNoDataFound || res.Code == 2011)
          {
            res = base.SaveGridData();
          }
          else
          {
            res = DeleteGridRows(gsSimpleExample);
          }
        }
      }
      else
      {
        res = this.SaveGridData();
      }
      

      return res;
    }

    /// <summary>
    /// True when the category has at least one subcategory or, failing that, one request type; the
    /// request type query runs only when no subcategory was found. A failed load counts as no
    /// children.
    /// </summary>
    private bool HasChildNodes(int nNodeKey)
    {
      bool bValue = false;

      IRequestTypeCategoryCollection oRtcs = (IRequestTypeCategoryCollection)NewComponent("Welririx.CRM.RequestTypeCategoryCollection", CurrentUser);
      if (oRtcs != null)
      {
        oRtcs.ParentCategory = nNodeKey;
        Result res = oRtcs.Load();
        if (res.IsSuccess && !res.IsNoDataFound)
        {
          bValue = true;
        }
        else
        {
          IServiceRequestTypeCollection oSrts = (IServiceRequestTypeCollection)NewComponent("Welririx.CRM.ServiceRequestTypeCollection", CurrentUser);
          if (oSrts != null)
          {
            oSrts.Category = nNodeKey;
            res = oSrts.Load();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              bValue = true;
            }
          }
        }
      }

      return bValue;
    }

    /// <summary>
    /// Redraws one level of the tree under the given node id: the node is reset, then its
    /// subcategories and request types are added with context menus limited to the user's access.
    /// Each category is checked with HasChildNodes and marked as having no more nodes when empty,
    /// while request types are always marked that way. A failed category load skips the request
    /// types too.
    /// </summary>
    private Result PopulateChildNodes(string sNodeID)
    {
      Result res = Result.Success;

      bool bCreateCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATECATEGORY);
      bool bDeleteCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETECATEGORY);
      bool bRenameCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATECATEGORY);
      bool bCreateRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATE);
      bool bDeleteRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETE);
      bool bOpenRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATE);
      
      // Example: "Root" queries parent key 1 and "42" queries parent key 42, while the tree
      // commands keep using the id string.
      int nParentNodeID = 0;
      if (sNodeID == m_Root_ID)
      {
        nParentNodeID = m_RootNodeKey;
      }
      else
      {
        nParentNodeID = Converter.CastToInt(sNodeID);
      }

      res = Page.AddCommand(new CmdResetNode(m_Tree_ID, sNodeID));

      if (res.IsSuccess)
      {
        IRequestTypeCategoryCollection oRtcs = (IRequestTypeCategoryCollection)NewComponent("Welririx.CRM.RequestTypeCategoryCollection", CurrentUser);
        if (oRtcs != null)
        {
          oRtcs.ParentCategory = nParentNodeID;
          res = oRtcs.Load();
          if (res.IsSuccess)
          {
            if (!res.IsNoDataFound)
            {
              foreach (IRequestTypeCategory oRtc in oRtcs)
              {
                int nCategoryNodeID = oRtc.CategoryKey;
                string sCategoryName = oRtc.CategoryName;

                TreeNodeWeb oTreeNode = new TreeNodeWeb(nCategoryNodeID.ToString(), sCategoryName);
                oTreeNode.IconUrl = "folder";
                oTreeNode.IsSortedByText = true;

                if (bCreateCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));
                if (bRenameCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
                if (bDeleteCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
                if (bCreateRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Create Request Type", "OnCreateRequestType"));

                res = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oTreeNode));

                if (res.IsSuccess)
                {
                  if (!HasChildNodes(nCategoryNodeID))
                  {
                    res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, nCategoryNodeID.ToString()));
                  }
                }
              }
            }

            IServiceRequestTypeCollection oSrts = (IServiceRequestTypeCollection)NewComponent("Welririx.CRM.ServiceRequestTypeCollection", CurrentUser);
            if (oSrts != null)
            {
              oSrts.Category = nParentNodeID;
              res = oSrts.Load();
              if (res.IsSuccess && !res.IsNoDataFound)
              {
                foreach (IServiceRequestType oSrt in oSrts)
                {
                  string sRequestType = oSrt.RequestType;
                  TreeNodeWeb oTreeNode = new TreeNodeWeb("TYPE_" + sRequestType, sRequestType + " - " + oSrt.RequestDescription);

                  oTreeNode.IconUrl = "page";
                  oTreeNode.IsSortedByText = true;

                  if (bOpenRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Open Request Type", "OnOpenRequestType"));
                  if (bDeleteRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Request Type", "OnDeleteRequestType"));

                  res = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oTreeNode));

                  if (res.IsSuccess)
                  {
                    res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + sRequestType));
                  }
                }
              }
            }
            else
            {
              res = new Result(RequestTypeLookupErrors.BadServiceRequestTypeCollection, ResultSeverity.Severe, "Failed to create ServiceRequestTypeCollection component");
            }
          }
        }
        else
        {
          res = new Result(RequestTypeLookupErrors.BadRequestTypeCategoryCollection, ResultSeverity.Severe, "Failed to create RequestTypeCategoryCollection component");
        }
      }

      return res;
    }
    
    /// <summary>
    /// Loads a request type by code, returning it when found and null when it cannot be created,
    /// fails to load or is not found.
    /// </summary>
    private IServiceRequestType SearchServiceRequest(string sRequestType)
    {
      IServiceRequestType oSrt = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
      if (oSrt != null)
      {
        oSrt.RequestType = sRequestType;
        Result res = oSrt.Load();
        if (res.IsSuccess && !res.IsNoDataFound)
        {
          return oSrt;
        }
        else
        {
          return null;
        }
      }
      else
      {
        return null;
      }
    }

    /// <summary>
    /// Adds the CATKEY value of each category whose name matches the keyword to the match list,
    /// then records its ancestor chain starting from its PARENT value. Only the last row's
    /// SearchParentNodes result is returned.
    /// </summary>
    private Result SearchByCategory(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
    {
      Result res = Result.Success;
            
      IRequestTypeCategory oRtc = (IRequestTypeCategory)NewComponent("Welririx.CRM.RequestTypeCategory", CurrentUser);
      if (oRtc != null)
      {
        // Retrieves the matched categories
        DataSet oDataset = null;
        res = oRtc.SearchByName(strKeyword, out oDataset);
        if (res.IsSuccess && oDataset != null && oDataset.Tables.Count > 0)
        {
          foreach (DataRow oRow in oDataset.Tables[0].Rows)
          {
            int nNodeID = CurrentUser.GetProvider().GetInt(oRow["CATKEY"]);
            oMatchList.Add(nNodeID);

            int nParentNodeID = CurrentUser.UsersDefaultProvider.GetInt(oRow["PARENT"]);
            res = SearchParentNodes(nParentNodeID, oMatchList, oParentListArray);
          }
        }
      }
      
      return res;
    }
    
    /// <summary>
    /// Matches request types by description; each match goes in as "TYPE_" plus its PROBCODE value,
    /// and its ancestor chain starts at its CATEGORY value. SearchByType below does the same for
    /// matches on the code.
    /// </summary>
    private Result SearchByDescription(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
    {
      Result res = Result.Success;
      
      IServiceRequestType oSrt = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
      if (oSrt != null)
      {
        // Retrieves the matched service request types
        DataSet oDataset = null;
        res = oSrt.SearchByDescription(strKeyword, out oDataset);
        if (res.IsSuccess && oDataset != null && oDataset.Tables.Count > 0)
        {
          foreach (DataRow oRow in oDataset.Tables[0].Rows)
          {
            oMatchList.Add("TYPE_" + oRow["PROBCODE"].ToString());

            int nParentNodeID = CurrentUser.GetProvider().GetInt(oRow["CATEGORY"]);
            res = SearchParentNodes(nParentNodeID, oMatchList, oParentListArray);
          }
        }
      }
      
      return res;
    }
    
    private Result SearchByType(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
    {
      Result res = Result.Success;

      IServiceRequestType oSrt = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
      if (oSrt != null)
      {
        // Retrieves the matched service request types
        DataSet oDataset = null;
        res = oSrt.SearchByType(strKeyword, out oDataset);
        if (res.IsSuccess && oDataset != null && oDataset.Tables.Count > 0)
        {
          foreach (DataRow oRow in oDataset.Tables[0].Rows)
          {
            oMatchList.Add("TYPE_" + oRow["PROBCODE"].ToString());
            
            int nParentNodeID = CurrentUser.GetProvider().GetInt(oRow["CATEGORY"]);
            res = SearchParentNodes(nParentNodeID, oMatchList, oParentListArray);
          }
        }
      }
      
      return res;
    }

    /// <summary>
    /// Builds one ancestor stack for a match, from the given category up to the root, and adds each
    /// category on the way to the match list once. Example: category 12 under 7 under root 1 pushes
    /// 12, then 7, then 1, and stops since 1 is not above m_RootNodeKey, so popping gives 1, 7, 12.
    /// A category that fails to load ends the climb early.
    /// </summary>
    private Result SearchParentNodes(int nCategoryNodeID, ArrayList oMatchList, ArrayList oParentListArray)
    {
      Result res = Result.Success;

      // Create a node list which has one item initially
      Stack oNodeList = new Stack();
      if (oNodeList != null)
      {
        oNodeList.Push(nCategoryNodeID);
        // Putting the ancestors on the match list lets PopulateSelectedChildNodes draw the path
        // down to each match.
        if (!oMatchList.Contains(nCategoryNodeID))
        {
          oMatchList.Add(nCategoryNodeID);
        }

        IRequestTypeCategory oRtc = (IRequestTypeCategory)NewComponent("Welririx.CRM.RequestTypeCategory", CurrentUser);
        if (oRtc != null)
        {
          int nLoopCategoryID = nCategoryNodeID;
          while (nLoopCategoryID > m_RootNodeKey)
          {
            oRtc.CategoryKey = nLoopCategoryID;
            res = oRtc.LoadByKey();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              nLoopCategoryID = oRtc.ParentCategory.CategoryKey;
              oNodeList.Push(nLoopCategoryID);
              if (!oMatchList.Contains(nLoopCategoryID))
              {
                oMatchList.Add(nLoopCategoryID);
              }
            }
            else
            {
              break;
            }
          }
        }
        
        oParentListArray.Add(oNodeList);
      }
      else
      {
        res = new Result(RequestTypeLookupErrors.NoSearchParentList, ResultSeverity.Severe, "Failed to instantiate a parent list");
      }

      return res;
    }

    /// <summary>
    /// Draws the search result top-down: each stack is popped root first and each category on it is
    /// populated once, filtered to the match list. In the SearchParentNodes example, Root is
    /// populated showing 7, then 7 showing 12, then 12 showing its matching types; a second stack
    /// through 7 populates only its new categories. The first failure stops both loops.
    /// </summary>
    private Result ExpandTree(ArrayList oParentListArray, ArrayList oMatchList)
    {
      Result res = Result.Success;
      ArrayList oCategoryList = new ArrayList();
      
      for (int i = 0; (res.IsSuccess && i < oParentListArray.Count); i++)
      {
        Stack oNodeList = (Stack)(oParentListArray[i]);
        object oStackItem;
        while (oNodeList.Count > 0)
        {
          oStackItem = oNodeList.Pop();

          if (oStackItem != null)
          {
            int nCategoryNodeID = Converter.CastToInt(oStackItem);
            
            if (!oCategoryList.Contains(nCategoryNodeID))
            {
              string sParentNodeId;
              if (nCategoryNodeID == m_RootNodeKey)
              {
                sParentNodeId = m_Root_ID;
              }
              else
              {
                sParentNodeId = nCategoryNodeID.ToString();
              }

              res = PopulateSelectedChildNodes(sParentNodeId, oMatchList);
              if (!res.IsSuccess)
              {
                break;
              }

              oCategoryList.Add(nCategoryNodeID);
            }
          }
        }
      }

      return res;
    }

    /// <summary>
    /// Before rows are added to the mailing list, impacts or severity grids, the first new row is
    /// checked for a duplicate employee or code, and the base add is skipped when one is found.
    /// Other grids go straight to the base.
    /// </summary>
    protected override Result AddGridRows(GridState grid)
    {
      Result res = Result.Success;
      bool bIsDuplicateKey = NullDefault.BoolDefault;
      if ((grid != null) && (grid.ID.IndexOf("gdMailingList") > -1))
      {
        bIsDuplicateKey = CheckIfDuplicateEmployeeID(grid);
        if (res.IsSuccess && !bIsDuplicateKey)
        {
          res = base.AddGridRows(grid);
        }
      }
      else if ((grid != null) && (grid.ID.IndexOf("gdImpacts") > -1))
      {
        bIsDuplicateKey = CheckIfDuplicateInImpactsSeverities(grid, "gcImpactCode");
        if (res.IsSuccess && !bIsDuplicateKey)
        {
          res = base.AddGridRows(grid);
        }
      }
      else if ((grid != null) && (grid.ID.IndexOf("gdSeverity") > -1))
      {
        bIsDuplicateKey = CheckIfDuplicateInImpactsSeverities(grid, "gcSeverityCode");
        if (res.IsSuccess && !bIsDuplicateKey)
        {
          res = base.AddGridRows(grid);
        }
      }
      else
      {
        res = base.AddGridRows(grid);
      }

      return res;
    }

    /// <summary>
    /// Compares the first added row's employee id, or failing that the first updated row's,
    /// case-insensitively with the trimmed ids in the grid's mailing list collection. A match sets
    /// a validation message on the employee column and returns true; an updated row matching its
    /// own key ends the search with no duplicate.
    /// </summary>
    private bool CheckIfDuplicateEmployeeID(GridState grid)
    {
      bool bIsDuplicateKey = NullDefault.BoolDefault;
      string sAddedEmployeeID = NullDefault.StringDefault;
      int nMailingKeyLoccation = 0;
      if (grid != null)
      {
        if ((grid.AddedRows.Count > 0) || (grid.UpdatedRows.Count > 0))
        {
          if (grid.AddedRows.Count > 0)
          {
            sAddedEmployeeID = Converter.CastToString(grid.AddedRows[0].Cells["gcEmployeeID"].Value);
          }
          else if (grid.UpdatedRows.Count > 0)
          {
            sAddedEmployeeID = Converter.CastToString(grid.UpdatedRows[0].Cells["gcEmployeeID"].Value);
          }

          IServiceRequestTypeMailingListCollection oSRTMLS = (IServiceRequestTypeMailingListCollection)grid.DataSource;
          if (oSRTMLS != null)
          {
            foreach (IServiceRequestTypeMailingList oSRTML in oSRTMLS)
            {
              if (sAddedEmployeeID.ToUpper().Equals(oSRTML.Employee.EmployeeID.Trim().ToUpper()))
              {
                // An updated row that still holds its own employee is not a duplicate
                if (grid.UpdatedRows.Count > 0)
                {
                  nMailingKeyLoccation = Converter.CastToInt(grid.UpdatedRows[0].Cells["gcServiceRequestTypeMailingListKey"].Value);
                  if (nMailingKeyLoccation == oSRTML.ServiceRequestTypeMailingListKey)
                  {
                    break;
                  }
                }

                bIsDuplicateKey = true;
                SetValidationMessage(grid.ID + "!" + "gcEmployeeID", LoadLocalString("DuplicateEmployeeID"));
                break;
              }
            }
          }
        }
      }

      return bIsDuplicateKey;
    }

    /// <summary>
    /// Compares the first added row's code in the given column case-insensitively with the trimmed
    /// codes in the grid's impact or severity collection, chosen by the grid id. Updated rows are
    /// not checked.
    /// </summary>
    private bool CheckIfDuplicateInImpactsSeverities(GridState grid, string codeGridColumn)
    {
      bool bIsDuplicateCode = NullDefault.BoolDefault;
      string sAddedImpactSeverityCode = NullDefault.StringDefault;
      if (grid != null)
      {
        if (grid.AddedRows.Count > 0)
        {
          sAddedImpactSeverityCode = Converter.CastToString(grid.AddedRows[0].Cells[codeGridColumn].Value);

          if (grid != null && grid.ID.IndexOf("gdImpacts") > -1)
          {
            IServiceRequestImpactCollection oSRITS = (IServiceRequestImpactCollection)grid.DataSource;
            if (oSRITS != null)
            {
              foreach (IServiceRequestImpact oSRI in oSRITS)
              {
                if (sAddedImpactSeverityCode.ToUpper().Equals(oSRI.Code.Trim().ToUpper()))
                {
                  bIsDuplicateCode = true;
                  SetValidationMessage(grid.ID + "!" + codeGridColumn, LoadLocalString("DuplicateCode"));
                  break;
                }
              }
            }
          }
          else if (grid != null && grid.ID.IndexOf("gdSeverity") > -1)
          {
            IServiceRequestSeverityCollection oSRITS = (IServiceRequestSeverityCollection)grid.DataSource;
            if (oSRITS != null)
            {
              foreach (IServiceRequestSeverity oSRI in oSRITS)
              {
                if (sAddedImpactSeverityCode.ToUpper().Equals(oSRI.Code.Trim().ToUpper()))
                {
                  bIsDuplicateCode = true;
                  SetValidationMessage(grid.ID + "!" + codeGridColumn, LoadLocalString("DuplicateCode"));
                  break;
                }
              }
            }
          }
        }
      }

      return bIsDuplicateCode;
    }

    /// <summary>
    /// Search variant of PopulateChildNodes: adds only the subcategories and request types on the
    /// match list under the node, with the same access-based menus and no-more-nodes marks. It
    /// issues no reset, since OnSearch resets the root before the expansion.
    /// </summary>
    private Result PopulateSelectedChildNodes(string sNodeID, ArrayList oMatchList)
    {
      Result res = Result.Success;

      bool bCreateCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATECATEGORY);
      bool bDeleteCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETECATEGORY);
      bool bRenameCategory = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATECATEGORY);
      bool bCreateRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_CREATE);
      bool bDeleteRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_DELETE);
      bool bOpenRequestType = CurrentUser.HasAccess((int)Constants.AccessTokens.USER_REQTYPE_UPDATE);
      
      int nCategoryNodeID = 0;
      if (sNodeID == m_Root_ID)
      {
        nCategoryNodeID = m_RootNodeKey;
      }
      else
      {
        nCategoryNodeID = Converter.CastToInt(sNodeID);
      }

      IRequestTypeCategoryCollection oRtcs = (IRequestTypeCategoryCollection)NewComponent("Welririx.CRM.RequestTypeCategoryCollection", CurrentUser);
      if (oRtcs != null)
      {
        oRtcs.ParentCategory = nCategoryNodeID;
        res = oRtcs.Load();
        if (res.IsSuccess)
        {
          if (!res.IsNoDataFound)
          {
            foreach (IRequestTypeCategory oRtc in oRtcs)
            {
              int nNodeId = oRtc.CategoryKey;
              // Categories are matched by key with ArrayList.Contains, which compares boxed ints
              // by value.
              if (oMatchList.Contains(nNodeId))
              {
                string sCategoryName = oRtc.CategoryName;

                TreeNodeWeb oTreeNode = new TreeNodeWeb(nNodeId.ToString(), sCategoryName);
                oTreeNode.IconUrl = "folder";
                oTreeNode.IsSortedByText = true;
                if (bCreateCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));
                if (bRenameCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
                if (bDeleteCategory) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
                if (bCreateRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Create Request Type", "OnCreateRequestType"));

                res = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oTreeNode));

                if (res.IsSuccess)
                {
                  if (!HasChildNodes(nNodeId))
                  {
                    res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, nNodeId.ToString()));
                  }
                }
              }
            }
          }

          IServiceRequestTypeCollection oSrts = (IServiceRequestTypeCollection)NewComponent("Welririx.CRM.ServiceRequestTypeCollection", CurrentUser);
          if (oSrts != null)
          {
            oSrts.Category = nCategoryNodeID;
            res = oSrts.Load();
            if (res.IsSuccess && !res.IsNoDataFound)
            {
              foreach (IServiceRequestType oSrt in oSrts)
              {
                string sRequestType = oSrt.RequestType;
                // InsensitiveContains lets "TYPE_abc" match "TYPE_ABC" from the search results.
                if (InsensitiveContains(oMatchList, "TYPE_" + sRequestType))
                {
                  TreeNodeWeb oTreeNode = new TreeNodeWeb("TYPE_" + sRequestType, sRequestType + " - " + oSrt.RequestDescription);
                  oTreeNode.IconUrl = "page";
                  oTreeNode.IsSortedByText = true;
                  if (bOpenRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Open Request Type", "OnOpenRequestType"));
                  if (bDeleteRequestType) oTreeNode.ContextMenu.Add(new MenuCommand("Delete Request Type", "OnDeleteRequestType"));
                  
                  res = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oTreeNode));

                  if (res.IsSuccess)
                  {
                    res = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + sRequestType));
                  }
                  
                  // Save the expanded state in order to control search result after continuing to perform other operation
                  SaveStateValue("ExpandTreeMode", "Search");
                }
              }
            }
          }
          else
          {
            res = new Result(RequestTypeLookupErrors.BadServiceRequestTypeCollection, ResultSeverity.Severe, "Failed to create ServiceRequestTypeCollection component");
          }
        }
      }
      else
      {
        res = new Result(RequestTypeLookupErrors.BadRequestTypeCategoryCollection, ResultSeverity.Severe, "Failed to create RequestTypeCategoryCollection component");
      }

      return res;
    }
    
    /// <summary>
    /// Compares the upper-cased ToString of the value with that of each item, so ints and strings
    /// both work; for example 7 matches 7 and "type_a" matches "TYPE_A".
    /// </summary>
    private bool InsensitiveContains(ArrayList objList, object objVal)
    {
      string val = objVal.ToString().ToUpper();
      foreach (object obj in objList)
      {
        if (val == obj.ToString().ToUpper())
          return true;
      }
      return false;
    }

    /// <summary>
    /// Helper method to handle session expiration.
    /// </summary>
    private Result HandleSessionExpiration()
    {
      // Used whenever a shared component is missing from CompList, which the handlers treat as an
      // expired session.
      Result res = Result.Success;

      // By selecting OK on the message box this applet will close itself.
      res = OpenMessageBox("Your session has expired.");
      if (res.IsSuccess)
      {
        // Dirty is not set so this applet will close.
        res = CloseView();
      }
      return res;
    }

    [Obsolete("CSR #90437, This process is no longer required, it's now handled by the AgencyUtils Applet.")]
    private Result RemoveAgencyPageExtension(string PageClass)
    {
      Result res = Result.Success;
     
      return res;
    }

    /// <summary>
    /// Each Disable helper turns off a group's how, when and included-item controls; each Enable
    /// helper turns on the how and included-item controls and sets the when controls from
    /// enforceCreate, which every caller passes as true.
    /// </summary>
    private Result DisableWOCreateOptionsGroupBox()
    {
      Result res = Result.Success;

      bool bEnable = false;
      res += ToggleWOHowToCreateOptions(bEnable);
      res += ToggleWOWhenToCreateOptions(bEnable);
      res += ToggleWOItemsToInclCreateOptions(bEnable);

      return res;
    }

    private Result EnableWOCreateOptionsGroupBox(bool enforceCreate)
    {
      Result res = Result.Success;

      res += ToggleWOHowToCreateOptions(true);
      res += ToggleWOWhenToCreateOptions(enforceCreate);
      res += ToggleWOItemsToInclCreateOptions(true);

      return res;
    }

    private Result ToggleWOHowToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaHowToCreateWO), "enabled", enable));
      return res;
    }

    /// <summary>
    /// The resolution box is switched together with the when-to-create radios.
    /// </summary>
    private Result ToggleWOWhenToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaWhenToCreateWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebWOResolution), "enabled", enable));
      return res;
    }

    /// <summary>
    /// The activity and standard work order boxes switch with the include checkboxes, so a disabled
    /// group also locks the boxes ValidStandardWorkOrder reads.
    /// </summary>
    private Result ToggleWOItemsToInclCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebActivity), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclAddrInWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclLocInWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclAssetInWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclContactInWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclCommentsInWO), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebStandardWorkOrder), "enabled", enable));
      
      return res;
    }

    private Result DisableCaseCreateOptionsGroupBox()
    {
      Result res = Result.Success;

      bool bEnable = false;
      res += ToggleCaseHowToCreateOptions(bEnable);
      res += ToggleCaseWhenToCreateOptions(bEnable);
      res += ToggleCaseItemsToInclCreateOptions(bEnable);

      return res;
    }

    private Result EnableCaseCreateOptionsGroupBox(bool enforceCreate)
    {
      Result res = Result.Success;

      res += ToggleCaseHowToCreateOptions(true);
      res += ToggleCaseWhenToCreateOptions(enforceCreate);
      res += ToggleCaseItemsToInclCreateOptions(true);

      return res;
    }

    private Result ToggleCaseWhenToCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaWhenToCreateCase), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebCaseResolution), "enabled", enable));

      return res;
    }

    private Result ToggleCaseHowToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaHowToCreateCase), "enabled", enable));
      return res;
    }

    private Result ToggleCaseItemsToInclCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebCaseType), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclAddrInCase), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclLocInCase), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclContactInCase), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclCommentsInCase), "enabled", enable));

      return res;
    }

    private Result DisableInspCreateOptionsGroupBox()
    {
      Result res = Result.Success;

      bool bEnable = false;
      res += ToggleInspHowToCreateOptions(bEnable);
      res += ToggleInspWhenToCreateOptions(bEnable);
      res += ToggleInspItemsToInclCreateOptions(bEnable);

      return res;
    }

    private Result EnableInspCreateOptionsGroupBox(bool enforceCreate)
    {
      Result res = Result.Success;

      res += ToggleInspHowToCreateOptions(true);
      res += ToggleInspWhenToCreateOptions(enforceCreate);
      res += ToggleInspItemsToInclCreateOptions(true);

      return res;
    }

    private Result ToggleInspWhenToCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaWhenToCreateInsp), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebInspResolution), "enabled", enable));

      return res;
    }

    private Result ToggleInspHowToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaAssetInspection), "enabled", enable));
      return res;
    }

    /// <summary>
    /// The asset and inspection type boxes switch with the include checkboxes, so a disabled group
    /// also locks the drop-downs ValidatePageControls checks.
    /// </summary>
    private Result ToggleInspItemsToInclCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ddbAssetType), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ddbInspType), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclAssetInInsp), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclCommentsInInsp), "enabled", enable));

      return res;
    }

    private Result DisableOOCCreateOptionsGroupBox()
    {
      Result res = Result.Success;

      bool bEnable = false;
      res += ToggleOOCHowToCreateOptions(bEnable);
      res += ToggleOOCWhenToCreateOptions(bEnable);
      res += ToggleOOCItemsToInclCreateOptions(bEnable);
      
      return res;
    }

    private Result EnableOOCCreateOptionsGroupBox(bool enforceCreate)
    {
      Result res = Result.Success;

      res += ToggleOOCHowToCreateOptions(true);
      res += ToggleOOCWhenToCreateOptions(enforceCreate);
      res += ToggleOOCItemsToInclCreateOptions(true);

      return res;
    }

    private Result ToggleOOCWhenToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaWhenToCreateOOC), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebOOCResolution), "enabled", enable));

      return res;
    }

    private Result ToggleOOCHowToCreateOptions(bool enable)
    {
      Result res = Result.Success;
      Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_rbaHowToCreateOOC), "enabled", enable));
      return res;
    }

    private Result ToggleOOCItemsToInclCreateOptions(bool enable)
    {
      Result res = Result.Success;

      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_ebOOCType), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclAcctNumInOOC), "enabled", enable));
      res += Page.AddCommand(new CmdSetControlAttribute(GetDecoratedName(m_cbInclCommentsInOOC), "enabled", enable));

      return res;
    }

    /// <summary>
    /// Throws an WelririxException built from a failed result, with Message placed in front of the
    /// description. The outer handlers catch it and return its Result, so in the transaction
    /// methods a failure goes to the rollback.
    /// </summary>
    private void CheckResult(Result res, string Message)
    {
      // Example: Message "Error setting view access id on detail page." with description "Load
      // failed" gives the message, a blank line, then "Load failed"; an empty Message keeps the
      // description as it is. Code, severity and exception are carried over and the original
      // result is added on.
      if (!res.IsSuccess)
      {
        string newDesc = null;
        if (Message.Length > 0)
        {
          newDesc = Message + "\r\n\r\n" + res.Description;
        }
        else
        {
          newDesc = res.Description;
        }
        Result newRes = new Result(res.Code, res.Severity, newDesc, res.Exception);
        newRes += res;
        throw new WelririxException(newRes);
      }
    }

    private void CheckResult(Result res)
    {
      // Same check with no prefix message.
      CheckResult(res, "");
    }
  }
}
