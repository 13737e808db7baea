/*
 * Tracks, for each service request number, which follow-up transactions are still pending: work
 * order, case, asset inspection and one-off charge. It then opens the child applets or message
 * boxes those transactions need. SetSRTxGenMatrix fills a Hashtable keyed by service request
 * number with a four-slot array per request. GetItemsToDisplay counts the slots still pending.
 * ShowSinglePrompt walks every stored request for one slot position and calls
 * HandleSingleItemPrompt for each pending slot. The VisualContext given to the constructor
 * supplies the user, page, data and source ID for the child applet calls and string lookups.
 */
using System;
using System.Collections.Generic;
using Welririx.UI.Web;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core.Strings;
using Welririx.Core.Business;
using Welririx.Workflow.WorkFlowTransactions;
using Welririx.Resources;
using Welririx.Security.ResourceManagement;
using Welririx.Security.ResourceManagement.ChildApplets;
using Welririx.Core.Data;
using Welririx.Core.Data.Conversion;
using Welririx.Core.AccessControl;
using System.Collections;



namespace Welririx.CRM
{
    public class AssociatedItemsHandler
    {
        private const string m_Component_ServiceRequest = "Welririx.CRM.ServiceRequest";
        private const string InitViewMethodName = "InitView";
        /// <summary>
        /// Maps a service request number to an object[4] whose slots are, in order, work order,
        /// case, inspection and one-off charge. Each slot holds a HowToCreateBusObj setting, a
        /// created object, or a one-element array wrapping a failure Result.
        /// </summary>
        private Hashtable m_oServiceRequestNumbersWithTxGen;
        private VisualContext m_context;
        /// <summary>
        /// Set by ShowSinglePrompt and handed to each child applet opened from
        /// HandleSingleItemPrompt, so it must be set before that method runs.
        /// </summary>
        private EventDelegate m_closeDelegate;

        public AssociatedItemsHandler(VisualContext context)
        {
            m_context = context;
            m_oServiceRequestNumbersWithTxGen = new Hashtable();
        }

        private Result CallChildApplet(string moniker, EventDelegate closeDelegate, params object[] args)
        {
            Result result = Result.Success;
            // Opens the applet named by moniker through its InitView method, passing the context's
            // data, source ID and page plus the close delegate; args are forwarded as that
            // applet's own parameters.
            result = VisualApplet.CallEventProc(null, moniker, InitViewMethodName, m_context.Data, m_context.SourceID, m_context.Page, closeDelegate, args);
            return result;
        }

        private string LoadLocalString(string id, params string[] args)
        {
            Result result = Result.Success;
            // When no string service is available this default is returned in place of a localized
            // text.
            string resultString = NullDefault.StringDefault;

            if (ServerApplication.Strings != null)
            {
                ServerApplication.Strings.LoadLocalString(ref resultString, m_context.Instance, id, args);
            }
            return resultString;
        }

        private Result OpenMessageBox(string msgText)
        {
            // Adds a user-information message box command to the page instead of stopping
            // processing; the returned Result is that of adding the command.
            Result result = m_context.Page.AddCommand(new CmdShowMessageBox(CmdShowMessageBox.MessageBoxType.UserInformation, null, msgText, null, -1, -1, false, null, null));
            return result;
        }

        /// <summary>
        /// promptType is cast to WorkFlowPromptType, so the slot index chosen in ShowSinglePrompt
        /// selects the transaction. A new service request component gets only its number; the
        /// inspection and one-off charge cases load it by key, while the work order and case
        /// applets receive it unloaded or as just the number.
        /// </summary>
        protected Result HandleSingleItemPrompt(int servno, int promptType)
        {
            Result result = Result.Success;
            IServiceRequest oServiceRequest = (IServiceRequest)(ServerApplication.NewComponent(m_Component_ServiceRequest, m_context.CurrentUser));
            oServiceRequest.ServiceRequestNumber = servno;
            if (oServiceRequest != null)
            {
                switch ((WorkFlowPromptType)promptType)
                {
                    case WorkFlowPromptType.WorkOrder:
                        result = CallChildApplet("Welririx.WorkManagement.CreateWorkOrderApplet", m_closeDelegate, oServiceRequest, true);

                        break;
                    case WorkFlowPromptType.Case:
                        result = CallChildApplet("Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", m_closeDelegate, oServiceRequest.ServiceRequestNumber, false);
                        break;
                    case WorkFlowPromptType.Inspection:
                        result = oServiceRequest.LoadByKey();
                        // A failed or empty load returns the LoadByKey result and opens nothing.
                        if (!result.IsSuccess || result.IsNoDataFound)
                        {
                            break;
                        }
                        // Keys of 1 or less count as no asset. Example: asset key 0 with request
                        // type asset type 5 falls to the next branch and uses type 5; if both are
                        // 1 or less the user gets a message naming the missing asset type.
                        if (oServiceRequest.Asset.AssetKey > 1)
                        {
                            int assetType = oServiceRequest.Asset.AssetType.AssetType;
                            // The service inspection type character is turned into a string to
                            // pick the create-inspection applet moniker for that asset type.
                            char insType = (char)Welririx.AssetManagement.AssetInspectionType.Service;
                            result = CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(assetType, insType.ToString()), m_closeDelegate, oServiceRequest, false); //put in conditional moniker
                        }
                        else if (oServiceRequest.RequestType.AssetType.AssetType > 1)
                        {
                            int assetType = oServiceRequest.RequestType.AssetType.AssetType;
                            char insType = (char)Welririx.AssetManagement.AssetInspectionType.Service;
                            result = CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(assetType, insType.ToString()), m_closeDelegate, oServiceRequest, false); //put in conditional moniker
                        }
                        else
                        {
                            result = OpenMessageBox(LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreatedHeader", oServiceRequest.ServiceRequestNumber.ToString()) + Environment.NewLine + Environment.NewLine + LoadLocalString("AssetCreateServiceInspApplet_SRAssocTxNotCreated-AssetTypeMissing"));
                        }
                        break;
                    case WorkFlowPromptType.BillingOneOff:
                        result = oServiceRequest.LoadByKey();//to get account from SR
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // Same key rule: an account key of 1 or less counts as missing, and a
                            // message box is shown instead of the charge applet.
                            if (oServiceRequest.Account.AccountKey > 1)
                            {
                                result = CallChildApplet("Welririx.Billing.AddOneoffChargeApplet", m_closeDelegate, oServiceRequest.Account.AccountKey, oServiceRequest.ServiceRequestNumber, "ServiceRequest", false);
                            }
                            else
                            {
                                result = OpenMessageBox("One-Off-Charge cannot be created for Service Request: " + oServiceRequest.ServiceRequestNumber.ToString() + Environment.NewLine + Environment.NewLine + "Valid Account Number is missing.");
                            }
                        }
                        break;
                    // Other prompt types open nothing and return success.
                    default:
                        break;
                }
            }

            return result;
        }

        public Result ShowSinglePrompt(int displayCount, int index, EventDelegate closeDelegate)
        {
            Result result = Result.Success;
            m_closeDelegate = closeDelegate;
            // One prompt attempt per stored service request, all for the same slot position.
            foreach (int servno in ItemsHash.Keys)
            {
                object[] objArray = (object[])ItemsHash[servno];
                object slot = objArray[index];
                // A HowToCreateBusObj slot is skipped unless it is Ask; any other slot is skipped
                // only when it is an IComponent, so wrapped failure Results are prompted again.
                // Example: with slots {DoOverride, Ask, ...}, index 1 prompts and index 0 skips.
                if (slot is HowToCreateBusObj ? (HowToCreateBusObj)slot != HowToCreateBusObj.Ask : slot is IComponent)
                {
                    continue;
                }
                result = HandleSingleItemPrompt(servno, index);
                if (!result.IsSuccess)
                {
                    // The first failing prompt ends the loop and its Result is returned; requests
                    // later in the hash enumeration are not handled.
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Counts pending slots across all stored requests, meaning Ask settings and non-component
        /// values. index ends as the position of the last pending slot met in hash order. Example:
        /// one request holding {DoOverride, Ask, [Result], DoOverride} returns 2 with index 2; when
        /// exactly one slot is pending, index is its position.
        /// </summary>
        public int GetItemsToDisplay(out int index)
        {
            int itemsToDisplay = 0;
            index = 0;
            foreach (int srvno in ItemsHash.Keys)
            {
                object[] objArray = (object[])ItemsHash[srvno];
                for (int i = 0; (i < objArray.Length); i++)
                {
                    if (objArray[i].GetType() == typeof(HowToCreateBusObj))
                    {
                        if ((HowToCreateBusObj)objArray[i] == HowToCreateBusObj.Ask)
                        {
                            index = i;
                            itemsToDisplay++;
                        }
                    }
                    else
                    {
                        //cast as component to see if it was a successfully created or not. (unsuccessful were cast as results)
                        IComponent component = objArray[i] as IComponent;
                        if (component == null)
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
        /// Items are recorded in turn, so a later item with the same service request number
        /// replaces the earlier entry.
        /// </summary>
        public Result SetSRTxGenMatrix(List<AssociatedItems> items)
        {
            Result result = Result.Success;
            foreach (AssociatedItems item in items)
            {
                result = SetSRTxGenMatrix(item.oServiceRequest, item.oWorkOrder, item.oResWorkOrder, item.oCase, item.oResCase, item.oAssetInsp,
                                item.oResAssetInsp, item.oOneoffCharge, item.oResOneoffCharge);
            }
            return result;
        }

        /// <summary>
        /// For each transaction, a null result with an existing object keyed 1 or less takes the
        /// request type's HowToCreate setting. A result with a missing or unkeyed object becomes a
        /// wrapped Result. A result with a keyed object stores that object. Any other combination
        /// stays DoOverride.
        /// </summary>
        private Result SetSRTxGenMatrix(IServiceRequest oServiceRequest, Welririx.WorkManagement.IWorkOrder oWorkOrder, Result oResWorkOrder,
                                Welririx.CDR.CodeEnforcement.ICase oCase, Result oResCase,
                                Welririx.AssetManagement.IAssetInspection oAssetInsp, Result oResAssetInsp,
                                Welririx.Billing.IOneoffCharge oOneoffCharge, Result oResOneoffCharge)
        {
            Result result = Result.Success;
            try
            {
                if (ItemsHash == null)
                {
                    throw new Exception("oServiceRequestNumbersWithTxGen is null");
                }

                // DoOverride marks a slot with nothing to do; a request whose four slots all stay
                // DoOverride is not stored.
                object[] objSRTransaction = new object[] { HowToCreateBusObj.DoOverride, 
													HowToCreateBusObj.DoOverride, 
													HowToCreateBusObj.DoOverride, 
													HowToCreateBusObj.DoOverride
												   };

                //pre-populate the local objects from the ServiceRequestType object
                IServiceRequestType srqType = oServiceRequest.RequestType;

                //WO logic
                if (oResWorkOrder == null)
                {
                    if (oWorkOrder != null && oWorkOrder.WorkOrderNumber <= 1)
                        objSRTransaction[0] = srqType.HowToCreateWO;
                }
                else if (oWorkOrder == null || oWorkOrder.WorkOrderNumber <= 1)
                {
                    // Wrapping the Result in an array makes the slot a non-component, which the
                    // counting and prompting methods treat as pending.
                    objSRTransaction[0] = new object[1] { oResWorkOrder };
                }
                else
                    objSRTransaction[0] = oWorkOrder;

                //CASE logic
                if (oResCase == null)
                {
                    if (oCase != null && oCase.CaseKey <= 1)
                        objSRTransaction[1] = srqType.HowToCreateCase;
                }
                else if (oCase == null || oCase.CaseKey <= 1)
                {
                    objSRTransaction[1] = new object[1] { oResCase };
                }
                else
                    objSRTransaction[1] = oCase;

                //INSP logic
                if (oResAssetInsp == null)
                {
                    if (oAssetInsp != null && oAssetInsp.CommonInspectionKey <= 1)
                        objSRTransaction[2] = srqType.HowToCreateInsp;
                }
                else if (oAssetInsp == null || oAssetInsp.CommonInspectionKey <= 1)
                {
                    objSRTransaction[2] = new object[1] { oResAssetInsp };
                }
                else
                    objSRTransaction[2] = oAssetInsp;

                //OOC logic
                if (oResOneoffCharge == null)
                {
                    if (oOneoffCharge != null && oOneoffCharge.OneoffChargeKey <= 1)
                        objSRTransaction[3] = srqType.HowToCreateOOC;
                }
                else if (oOneoffCharge == null || oOneoffCharge.OneoffChargeKey <= 1)
                {
                    // An error Result with code 1053000 leaves the slot at DoOverride, so that
                    // failure produces no prompt.
                    if (!(oResOneoffCharge.Severity == ResultSeverity.Error && oResOneoffCharge.Code == 1053000))
                        objSRTransaction[3] = new object[1] { oResOneoffCharge };
                }
                else
                    objSRTransaction[3] = oOneoffCharge;

                foreach (object resultObj in objSRTransaction)
                {
                    // The whole array is stored as soon as any slot differs from DoOverride; if
                    // none does, an existing entry for that number is left as it was.
                    if (!((resultObj is HowToCreateBusObj) && (HowToCreateBusObj)resultObj == HowToCreateBusObj.DoOverride))
                    {
                        ItemsHash[oServiceRequest.ServiceRequestNumber] = objSRTransaction;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a null request or request type, becomes a -1 error
                // Result; the table is not changed because storing happens last.
                result = new Result(-1, ResultSeverity.Error, ex);
            }

            return result;
        }

        /// <summary>
        /// Returns the live table, not a copy, so changes made through it are seen by the prompt
        /// methods.
        /// </summary>
        public Hashtable ItemsHash
        {
            get { return m_oServiceRequestNumbersWithTxGen; }
        }
    }
}
