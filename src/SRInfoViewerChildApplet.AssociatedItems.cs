/*
 * Manages the items linked to the open service request: the usage readings tab, work orders, asset
 * inspections, one-off charges and incidents, along with duplication and validation hooks. Most
 * add and link handlers read the service request component from CompList through m_ServiceRequest,
 * or its number from the "ServiceRequestNumber" state value. They then open a child applet with
 * CallChildApplet and pass a reload method as the close callback. Each reload method re-queries
 * the related collection and refreshes the grid bound to it. The unlink handlers read the first
 * deleted key from the grid's GridState, delete the matching link record, drop it from the cached
 * collections and refresh the grid. Step results are combined with + or += into one Result.
 */
using Welririx.AssetManagement;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ChangeLog;
using Welririx.Core.Enterprise;
using Welririx.Core.Framework;
using Welririx.Core.Framework.XmlConfig;
using Welririx.CRM.HtmlReport.Reports;
using Welririx.CRM.ViewData;
using Welririx.CRM.Wizard;
using Welririx.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Welririx.CRM
{
    public partial class SRInfoViewerChildApplet : Welririx.UI.Web.InfoViewerApplet
    {
        //tab
        private Result ReloadUsageReadingsTabDetail()
        {
            Result result = Result.Success;

            // Monikers of the child applets that can host readings in the usage tab. Any child
            // whose moniker is in this list is treated as the current readings applet.
            List<string> lstTemplateMonikers = new List<string>()
            { 
                "Welririx.AssetManagement.AssetUsageApplet",
                "Welririx.AssetManagement.SMTRReadingsApplet",//SMTR
                "Welririx.AssetManagement.SewerMeterReadingsApplet",
                "Welririx.AssetManagement.STMTReadingsApplet",//STMTR
                "Welririx.AssetManagement.StormMeterReadingsApplet",
                "Welririx.AssetManagement.WMTRReadingsApplet",//WMTR
                "Welririx.AssetManagement.WaterMeterReadingsApplet"
            };
            string vContextId = "";
            // All child delegates are scanned, and a later match overwrites an earlier one. If
            // several readings applets are children, only the AppletID of the last one is kept and
            // removed.
            foreach (VisualDelegate vdChild in this.ChildDelegates)
            {
                if (lstTemplateMonikers.Contains(vdChild.Moniker))
                {
                    vContextId = vdChild.AppletID;
                }
            }

            // The existing readings child is removed before the tab is filled or swapped below, so
            // the tab is rebuilt without the applet it held before. An empty id means no readings
            // child was found, and nothing is removed.
            if (!string.IsNullOrWhiteSpace(vContextId))
            {
                // Silently remove child
                RemoveChild(vContextId);
            }

            IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
            // When readings are not to be displayed, the tab is still filled with the usage
            // readings user control and then hidden. Otherwise the tab is shown and its readings
            // are reloaded for this request.
            if (!this.DisplayUsageReadings(serviceRequest))
            {
                CmdFillTab cmdFillTab = new CmdFillTab("tpSRInfoViewer"
                    , "tpUsage", this.PagePath + "/SRInfoViewer_UsageReadings.ascx"
                    , true, "");
                // This assignment replaces the initial Success. The hide command that follows is
                // added to that result.
                result = this.Page.AddCommand(cmdFillTab);
                result = result + this.Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tpUsage", false));
            }
            else
            {
                result = result + this.Page.AddCommand(new CmdShowTab("tpSRInfoViewer", "tpUsage", true));

                // The readings grid can have any of three control ids, and they are tried in
                // order. The first one that yields a GridState has its data cleared, so
                // SwapTab_Usage starts from an empty grid.
                GridState state = GetControlValContaining<GridState>("gridReading");
                if (state == null) state = GetControlValContaining<GridState>("gUsage");
                if (state == null) state = GetControlValContaining<GridState>("grdReading");
                if (state != null)
                   state.ClearData();

                // SwapTab_Usage receives the tab id and the service request number, which selects
                // the readings shown.
                result = result + this.SwapTab_Usage("tpUsage", serviceRequest.ServiceRequestNumber);
            }

            return result;
        }

        //work order tab
        public Result OnAddWorkOrder()
        {
            Result result = Result.Success;

            // The whole service request component is passed to the create applet.
            // LoadWorkOrderCollection runs when that applet closes, so the new work order appears
            // in the grid.
            IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
            result = this.CallChildApplet("Welririx.WorkManagement.CreateWorkOrderApplet", LoadWorkOrderCollection, serviceRequest, false/*not modal*/);

            return result;
        }

        public Result OnAddExistWorkOrder()
        {
            Result result = Result.Success;

            // The lookup applet gets only the request number from state, not the component. It
            // opens modally and reloads the work order collection on close.
            int serviceRequestNumber = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));

            result = this.CallChildApplet("Welririx.WorkManagement.WorkOrderLookupApplet", LoadWorkOrderCollection, serviceRequestNumber, true/*modal*/);

            return result;
        }

        public Result OnUnlinkWorkOrder()
        {
            Result result = Result.Success;

            // m_WorkOrdersGrid holds a control id. GetControlName maps it to the name that
            // GetControlValue expects. A null or empty name means the grid is not on the page, and
            // the method returns Success.
            string gridName = this.GetControlName(m_WorkOrdersGrid);
            if (gridName != null && gridName.Length > 0)
            {
                GridState gsWorkOrders = this.GetControlValue(gridName) as GridState;
                if (gsWorkOrders != null && gsWorkOrders.DeletedKeys.Count > 0)
                {
                    // Only the first deleted key is handled. Other deleted keys in the same
                    // postback are ignored.
                    int deleteWorkOrderNumber = Converter.CastToInt(gsWorkOrders.DeletedKeys[0]);
                    // Unlinking does not delete the work order. A fresh WorkOrder component is
                    // loaded by the deleted key, and its service request reference is cleared and
                    // saved.
                    Welririx.WorkManagement.IWorkOrder workOrder = this.NewComponent("Welririx.WorkManagement.WorkOrder", this.CurrentUser) as Welririx.WorkManagement.IWorkOrder;
                    if (workOrder != null)
                    {
                        workOrder.WorkOrderNumber = deleteWorkOrderNumber;
                        result = workOrder.Load();
                        // A load that finds no row still reports success, so IsNoDataFound is
                        // checked as well. A missing work order leaves the grid untouched and
                        // returns that result.
                        if (result.IsSuccess && !result.IsNoDataFound)
                        {
                            // The Clear result starts the chain, and BeginTransaction is added to
                            // it. Update runs only if both succeed. A failed update is rolled
                            // back, and a successful one is committed.
                            result = workOrder.ServiceRequest.Clear();
                            result = result + workOrder.BeginTransaction();
                            if (result.IsSuccess)
                                result = workOrder.Update();
                            if (result.IsSuccess)
                                result = result + workOrder.CommitTransaction();
                            else
                                result = result + workOrder.RollBackTransaction();

                            // The collection and its grid are reloaded only after the commit
                            // succeeds. On failure the result of the rollback is returned.
                            if (result.IsSuccess)
                                result = this.LoadWorkOrderCollection();
                        }
                    }
                }
            }

            return result;
        }
        
        /// <summary>
        /// Sets a grid's CanAdd and CanDelete flags. Each flag is p_enabled only when the user
        /// holds the matching access right, and false otherwise. Example: p_enabled true, the add
        /// right held and the delete right missing gives CanAdd true and CanDelete false. With
        /// p_enabled false, both flags are false whatever the rights.
        /// </summary>
        private Result SetGridAccess(string p_gridID, bool p_enabled, int addAccessId, int deleteAccessId)
        {
            Result result = Result.Success;
            Grid grid = FindControl(p_gridID) as Grid;
            string gridName = GetControlName(p_gridID);

            // The method does nothing and returns Success only when both the control lookup and
            // the name lookup fail.
            if (grid == null && (gridName == null || gridName.Length == 0))
                return result;

            IServiceRequest sr = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
            // Access flags are applied only while the service request component is present in
            // CompList.
            if (sr != null)
            {
                // The posted control value is preferred. The Grid control's own State is used only
                // when no GridState comes back by name.
                GridState gs = this.GetControlValue(gridName) as GridState;
                if (gs == null && grid != null)
                    gs = grid.State;

                if (gs != null)
                {
                    gs.CanAdd = (this.HasRight(addAccessId) ? p_enabled : false);
                    gs.CanDelete = (this.HasRight(deleteAccessId) ? p_enabled : false);
                }
            }

            return result;
        }

        /// <summary>
        /// Load Work Order collection.
        /// </summary>
        /// <param name="oParameter"></param> 
        /// <returns></returns>
        public Result LoadWorkOrderCollection(params object[] oParameter)
        {
            // The params signature lets this method serve as an EventDelegate close callback. Any
            // arguments passed in are ignored, and the request number is always read from state.
            Result result = Result.Success;
            int serviceRequestNumber = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));

            //reload workOrder collection.
            Welririx.WorkManagement.IWorkOrderCollection woCollection =
                this.CompList.GetByID(m_WorkOrderCollection) as Welririx.WorkManagement.IWorkOrderCollection;
            // A missing collection in CompList is handled as an expired session, not as an empty
            // list.
            if (woCollection != null)
            {
                // The collection is cleared first, and the request number is set as its filter
                // before Load queries the database. A failed Clear skips the load and the grid
                // refresh.
                result = woCollection.Clear();
                if (result.IsSuccess)
                {
                    //using remote clean filtering and property to query db and load result
                    woCollection.ServiceRequest = serviceRequestNumber;
                    //load db
                    result = woCollection.Load();
                }

                // After a successful load, the work orders grid is refreshed so it shows the
                // reloaded collection. If the grid is not on the page, the refresh is skipped and
                // the result stays as the load left it.
                if (result.IsSuccess)
                {
                    //refresh grid that bind to workOrders
                    string workOrdersGrid = GetControlName(m_WorkOrdersGrid);
                    if (workOrdersGrid != null && workOrdersGrid.Length > 0)
                    {
                        GridState gsWorkOrders = this.GetControlValue(workOrdersGrid) as GridState;
                        if (gsWorkOrders != null)
                        {
                            result = gsWorkOrders.Refresh(true);
                        }
                    }
                }

                // When this viewer was opened from the work order viewer, judged by the
                // VContext.SourceID prefix, the service request itself is reloaded as well as the
                // collection.
                if (result.IsSuccess)
                {
                    string context = VContext.SourceID;
                    if (context != null && context.StartsWith("Welririx.WorkManagement.WorkOrderViewerApplet"))
                        result = this.LoadServiceRequest();
                }
            }
            else
            {
                result = this.HandleSessionExpiration();
            }

            return result;
        }

        /// <summary>
        /// Starts an inspection for a request handed in by the caller, not the one in CompList. No
        /// close callback is passed, so no grid is reloaded afterward. A null request returns
        /// Success without action.
        /// </summary>
        public Result OnCreateAssetInspectionFromGIS(IServiceRequest serviceRequest)
        {
            Result res = Result.Success;
            if (serviceRequest != null)
            {
                // Request types that disallow asset inspections get a localized message instead of
                // an applet.
                if (serviceRequest.RequestType.AllowAssetInsp)
                {
                    // A key of 1 or less counts as no asset. In that case the request type's asset
                    // type is tried next. If neither is above 1, nothing opens and Success is
                    // returned.
                    if (serviceRequest.Asset.AssetKey > 1)
                    {
                        res += this.CallChildApplet(serviceRequest.Asset.AssetType.InspectionCreateAppletMoniker, null, serviceRequest, false);
                    }
                    else if (serviceRequest.RequestType.AssetType.AssetType > 1)
                    {
                        res += this.CallChildApplet(serviceRequest.RequestType.AssetType.InspectionCreateAppletMoniker, null, serviceRequest, false);
                    }
                }
                else
                {
                    string message = "";
                    // LoadLocalString fills message by reference. Its result is added to res
                    // before the message box opens.
                    res += Welririx.Core.ServerApplication.Strings.LoadLocalString(ref message, this, "CannotCreateInspectionForSR");
					res += this.OpenMessageBox(message);
                }
            }

            return res;
        }

        public Result OnAddAssetInsp()
        {
            // Unlike the GIS path, the inspection moniker comes from BaseClassUtil rather than
            // from the asset type. The inspection grid is reloaded when the child closes.
            Result res = Result.Success;
            IServiceRequest serviceRequest = this.CompList.GetByID(m_ServiceRequest) as IServiceRequest;
            if (serviceRequest != null)
            {
                if (serviceRequest.Asset.AssetKey > 1)
                {
                    // The attached asset is loaded by key before its AssetType is read. If the
                    // asset row is missing, no applet opens.
                    res += serviceRequest.Asset.LoadByKey();
                    if (res.IsSuccess && !res.IsNoDataFound)
                    {
                        res += this.CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(serviceRequest.Asset.AssetType.AssetType, "S"), ReloadAssetInspServiceRequestCollection, serviceRequest, false);
                    }
                }
                else if (serviceRequest.RequestType.AssetType.AssetType > 1)
                {
                    // With no asset attached, the request type's asset type chooses the create
                    // applet. The asset is not loaded on this path.
                    res += this.CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetAssetCreateInspectionAppletMoniker(serviceRequest.RequestType.AssetType.AssetType, "S"), ReloadAssetInspServiceRequestCollection, serviceRequest, false);
                }
                else
                {
                    // A localized message is shown when neither an asset nor a request type asset
                    // type is available.
                    res += this.OpenMessageBox(LoadLocalString("AssetMissingAtAddAssetInsp"));
                }
            }

            return res;
        }

        public Result OnAddExistAssetInsp()
        {
            // Mirrors OnAddAssetInsp but opens the lookup applet. The asset type component and two
            // flags are passed along with the request. The asset is not loaded first on either
            // branch.
            Result res = Result.Success;
            IServiceRequest serviceRequest = this.CompList.GetByID(m_ServiceRequest) as IServiceRequest;
            if (serviceRequest != null)
            {
                if (serviceRequest.Asset.AssetKey > 1)
                {
                    res += this.CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetLookupAssetInspectionAppletMoniker(serviceRequest.Asset.AssetType.AssetType, "S"), ReloadAssetInspServiceRequestCollection, serviceRequest, serviceRequest.Asset.AssetType, true, false);
                }
                else if (serviceRequest.RequestType.AssetType.AssetType > 1)
                {
                    res += this.CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetLookupAssetInspectionAppletMoniker(serviceRequest.RequestType.AssetType.AssetType, "S"), ReloadAssetInspServiceRequestCollection, serviceRequest, serviceRequest.RequestType.AssetType, true, false);
                }
                else
                {
                    res += this.OpenMessageBox(LoadLocalString("AssetMissingAtAddAssetInsp"));
                }
            }

            return res;
        }

        public Result OnUnlinkAssetInsp()
        {
            // Unlinks one inspection from the request. Only the first deleted key in the grid
            // state is handled, and keys of 1 or less are ignored.
            Result res = Result.Success;

            string strControlGridIDValue = GetControlName(m_AssetInspGrid);
            if (strControlGridIDValue != null && strControlGridIDValue.Length > 0)
            {
                GridState gsAssetInspSR = this.GetControlValue(strControlGridIDValue) as GridState;
                if (gsAssetInspSR != null && gsAssetInspSR.DeletedKeys.Count > 0)
                {
                    int deleteAssetInspNumber = Converter.CastToInt(gsAssetInspSR.DeletedKeys[0]);
                    if (deleteAssetInspNumber > 1)
                    {
                        int serviceRequestNumber = Converter.CastToInt(this.GetStateValue("ServiceRequestNumber"));
                        IAssetInspectionServiceRequestCollection assetInspectionSRs = (IAssetInspectionServiceRequestCollection)this.CompList.GetByID(m_AssetInspectionServiceRequestCollection);
                        if (assetInspectionSRs != null)
                        {
                            // Only the first link matching both the request number and the
                            // inspection key is processed. Its link record is deleted, then it is
                            // removed from the link collection and from the inspection collection.
                            foreach (IAssetInspectionServiceRequest assetInspectionSR in assetInspectionSRs)
                            {
                                IServiceRequest sr = assetInspectionSR.ServiceRequest;
                                if (sr.ServiceRequestNumber == serviceRequestNumber && assetInspectionSR.AssetInspection.CommonInspectionKey == deleteAssetInspNumber)
                                {
                                    res = assetInspectionSR.Delete();
                                    if (!res.IsSuccess)
                                        break;

                                    // The collection Remove runs only after the database Delete
                                    // succeeds. A failure at either step stops the loop with that
                                    // result.
                                    res = assetInspectionSRs.Remove(assetInspectionSR);
                                    if (!res.IsSuccess)
                                        break;

                                    IAssetInspectionCollection assetInspections = (IAssetInspectionCollection)this.CompList.GetByID(m_AssetInspectionCollection);
                                    if (assetInspections != null)
                                    {
                                        // The inner and outer break statements end both loops
                                        // right after the removals. Enumeration therefore never
                                        // continues over a collection that was just changed.
                                        foreach (IAssetInspection ai in assetInspections)
                                        {
                                            if (ai.CommonInspectionKey == deleteAssetInspNumber)
                                            {
                                                res = assetInspections.Remove(ai);
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                    // This line is reached only when the inspection collection is
                                    // missing from CompList, and it is handled as an expired
                                    // session.
                                    res = this.HandleSessionExpiration();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            res = this.HandleSessionExpiration();
                        }
                    }
                    // The grid is refreshed whenever a deleted key was present, even when nothing
                    // matched or a step failed. The refresh result is not added to res.
                    gsAssetInspSR.Refresh(true);
                }
            }

            return res;
        }

        /// <summary>
        /// Adapts the close event to the reload method. The returned key is discarded.
        /// </summary>
        public Result AssetInspClose(params object[] key)
        {
            return ReloadAssetInspServiceRequestCollection(null);
        }

        /// <summary>
        /// Opens the viewer for an inspection picked in the grid. The key is converted to an int
        /// and must be above 1, and the service request must be in CompList.
        /// </summary>
        public Result OpenAssetInspInfoViewer(object key)
        {
            Result res = Result.Success;
            int inspectionId = Converter.ConvertToInt32(key);
            IServiceRequest serviceRequest = CompList.GetByID(m_ServiceRequest) as IServiceRequest;
            if (serviceRequest != null && key != null && inspectionId > 1)
            {
                IAssetInspection assetInspection = (IAssetInspection)this.NewComponent("Welririx.AssetManagement.AssetInspection", this.CurrentUser);
                // The inspection is loaded by CommonInspectionKey, but the viewer is opened with
                // its InspectionNumber. AssetInspClose reloads the grid when the viewer closes.
                assetInspection.CommonInspectionKey = inspectionId;
                res = assetInspection.LoadByKey();
                if (res.IsSuccess)
                {
                    res = this.CallChildApplet(Welririx.AssetManagement.BaseClassUtil.GetAssetInspectionAppletMoniker(assetInspection.AssetType.AssetType, "S"), new EventDelegate(this.AssetInspClose), assetInspection.InspectionNumber);
                }
            }

            return res;
        }

        /// <summary>
        /// Reloads through the shared helper, which receives the link collection id, the inspection
        /// collection id and the grid id.
        /// </summary>
        public Result ReloadAssetInspServiceRequestCollection(params object[] keys)
        {
            return this.ReloadComponentServiceRequestCollection(m_AssetInspectionServiceRequestCollection, m_AssetInspectionCollection, m_AssetInspGrid);
        }

        public Result OnAddOneOffCharge()
        {
            Result res = Result.Success;
            IServiceRequest serviceRequest = this.CompList.GetByID(m_ServiceRequest) as IServiceRequest;
            if (serviceRequest != null)
            {
                // The user must hold the one-off charge license, and the request must have an
                // account key above 1, before the add applet opens.
                if (CurrentUser.HasLicense(m_licOneOffCharge))
                {
                    if (serviceRequest.Account.AccountKey > 1)
                    {
                        // The child receives the account key, the request number and the CompList
                        // id of the request component. The non-modal flag comes last.
                        // LoadWorkOrderCollection is registered as the close callback.
                        res = this.CallChildApplet("Welririx.Billing.AddOneoffChargeApplet", new EventDelegate(this.LoadWorkOrderCollection), serviceRequest.Account.AccountKey, serviceRequest.ServiceRequestNumber, m_ServiceRequest, false);
                    }
                    else
                    {
                        res = this.OpenMessageBox(LoadLocalString("AcctNumRequiredDueToOOC"));
                    }
                }
                else
                {
                    res = this.OpenMessageBox("User does not have Billing License to add One-Off-Charge");
                }
            }

            return res;
        }

        public Result OnAddOneOffChargeClosed(params object[] p_Return)
        {
            Result result = Result.Success;

            // p_Return[0] is cast to an int and used as the new charge's key. A null or empty
            // return array yields a severe failure result.
            if (p_Return != null && p_Return.Length > 0)
            {
                IServiceRequest serviceRequest = this.CompList.GetByID(m_ServiceRequest) as IServiceRequest;

                if (serviceRequest != null)
                {
                    // The link component is created through ServerApplication.NewComponent, and
                    // CreateOOCServiceRequest ties the returned charge key to this request number.
                    Welririx.Billing.IOOCServiceRequest newOOCService = (Welririx.Billing.IOOCServiceRequest)Welririx.Core.ServerApplication.NewComponent("Welririx.Billing.OOCServiceRequest", null, this.CurrentUser);
                    if (newOOCService != null)
                    {
                        result = result + newOOCService.CreateOOCServiceRequest(Converter.CastToInt(p_Return[0]), serviceRequest.ServiceRequestNumber);
                    }
                    else
                    {
                        result = result + new Result(this, 9390009, ResultSeverity.Severe, "Failed to add  OneoffCharge Service Request in OnAddOneOffChargeClosed().", result.Exception);
                    }

                    // The one-off charge grid is reloaded only when the link was created.
                    // Otherwise a second severe result is added.
                    if (result.IsSuccess)
                    {
                        result = result + this.ReloadOOCServiceRequestCollection(null);
                    }
                    else
                    {
                        result = result + new Result(this, 9390009, ResultSeverity.Severe, "Failed to add  OneoffCharge Service Request in OnAddOneOffChargeClosed().", result.Exception);
                    }
                }
                else
                {
                    // Reached when the service request component is not in CompList.
                    result = result + new Result(this, 1053998, ResultSeverity.Severe, "ServiceRequest component is NULL in OnClickCorrespondenceProcessSetupClosed().", result.Exception);
                }
            }
            else
            {
                result = result + new Result(1053998, ResultSeverity.Severe, "Failed to Add One-Off-Charge in OnAddOneOffChargeClosed()");
            }

            return result;
        }

        public Result OnAddExistOneOffCharge()
        {
            return Result.Success;
        }

        public Result OnUnlinkOneOffCharge()
        {
            // Same unlink flow as OnUnlinkAssetInsp, keyed by OneoffChargeKey. Only the first
            // deleted key is handled, and keys of 1 or less are ignored.
            Result res = Result.Success;

            string strControlGridIDValue = GetControlName(m_OneOffChargeGrid);
            if (strControlGridIDValue != null && strControlGridIDValue.Length > 0)
            {
                GridState gsOneOffChargeSR = this.GetControlValue(strControlGridIDValue) as GridState;
                if (gsOneOffChargeSR != null && gsOneOffChargeSR.DeletedKeys.Count > 0)
                {
                    int deleteOneOffChargeKey = Converter.CastToInt(gsOneOffChargeSR.DeletedKeys[0]);
                    if (deleteOneOffChargeKey > 1)
                    {
                        int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
                        IOOCServiceRequestCollection oocServiceReqList = (IOOCServiceRequestCollection)this.CompList.GetByID(m_OOCServiceRequestCollection);
                        if (oocServiceReqList != null)
                        {
                            foreach (IOOCServiceRequest curOOCSR in oocServiceReqList)
                            {
                                IServiceRequest curSR = curOOCSR.ServiceRequest;

                                // The link must belong to the request number in state and
                                // reference the deleted charge key. Only the first such link is
                                // processed.
                                if (curSR.ServiceRequestNumber == serviceRequestNumber && curOOCSR.OneoffCharge.OneoffChargeKey == deleteOneOffChargeKey)
                                {
                                    // The link row is deleted before the in-memory removals. A
                                    // failure at any step breaks out with that result.
                                    res = curOOCSR.Delete();
                                    if (!res.IsSuccess)
                                        break;

                                    res = oocServiceReqList.Remove(curOOCSR);
                                    if (!res.IsSuccess)
                                        break;

                                    IOneoffChargeCollection oneoffCharges = (IOneoffChargeCollection)this.CompList.GetByID(m_OneOffChargeCollection);
                                    if (oneoffCharges != null)
                                    {
                                        foreach (IOneoffCharge ooc in oneoffCharges)
                                        {
                                            if (ooc.OneoffChargeKey == deleteOneOffChargeKey)
                                            {
                                                res = oneoffCharges.Remove(ooc);
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                    // Reached only when the one-off charge collection is missing,
                                    // and it is handled as an expired session.
                                    res = this.HandleSessionExpiration();
                                    break;
                                }
                            }
                        }
                        else
                        {
                            res = this.HandleSessionExpiration();
                        }
                    }
                    // The grid is refreshed after any attempt that had a deleted key, whatever the
                    // outcome.
                    gsOneOffChargeSR.Refresh(true);
                }
            }

            return res;
        }

        public Result OpenOneOffChargeInfoViewer(object key)
        {
            return Result.Success;
        }

        /// <summary>
        /// Reloads the one-off charge link collection and its grid through the shared helper.
        /// </summary>
        public Result ReloadOOCServiceRequestCollection(params object[] keys)
        {
            return this.ReloadComponentServiceRequestCollection(m_OOCServiceRequestCollection, m_OneOffChargeCollection, m_OneOffChargeGrid);
        }

        /// <summary>
        /// Entry point from GIS for the request passed in. It is gated first by the request type's
        /// AllowOOC flag, then by an account key above 1. No close callback is passed, so the
        /// charge grid is not reloaded here.
        /// </summary>
        public Result OnCreateOneOffChargeFromGIS(IServiceRequest serviceRequest)
        {
            Result res = Result.Success;
            if (serviceRequest.RequestType.AllowOOC)
            {
                if (serviceRequest.Account.AccountKey > 1)
                {
                    res = this.CallChildApplet("Welririx.Billing.AddOneoffChargeApplet", null, serviceRequest.Account.AccountKey, serviceRequest.ServiceRequestNumber, m_ServiceRequest, false);
                }
                else
                {
                    res = this.OpenMessageBox(LoadLocalString("AcctNumRequiredDueToOOC"));
                }
            }
            else
            {
                res = this.OpenMessageBox(LoadLocalString("CannotCreateOOCForSR"));
            }

            return res;
        }

        /// <summary>
        /// The incident lookup receives the request number and the CompList id of the request. The
        /// incident grid reloads when the lookup closes.
        /// </summary>
        public Result OnLinkIncident()
        {
            Result res = Result.Success;
            int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            res = this.CallChildApplet("Welririx.Incident.LookupIncidentApplet", ReloadIncidentServiceRequestCollection, serviceRequestNumber, m_ServiceRequest);

            return res;
        }

        /// <summary>
        /// Unlike the other reload methods, the item collection is addressed by the literal
        /// CompList id "Incident". RemoveLinkedIncident uses the same literal id.
        /// </summary>
        public Result ReloadIncidentServiceRequestCollection(params object[] keys)
        {
            return this.ReloadComponentServiceRequestCollection(m_IncidentServiceRequestCollection, "Incident", m_IncidentGrid);
        }

        /// <summary>
        /// Unlinks the first deleted incident key from the grid. The incident must exist in the
        /// database before any link is touched.
        /// </summary>
        public Result RemoveLinkedIncident()
        {
            Result res = Result.Success;
            string strControlGridIDValue = GetControlName(m_IncidentGrid);
            if (strControlGridIDValue != null && strControlGridIDValue.Length > 0)
            {
                GridState gsIncidentSR = this.GetControlValue(strControlGridIDValue) as GridState;
                if (gsIncidentSR != null && gsIncidentSR.DeletedKeys.Count > 0)
                {
                    int deleteIncidentKey = Converter.CastToInt(gsIncidentSR.DeletedKeys[0]);
                    if (deleteIncidentKey > 1)
                    {
                        Welririx.Incident.IIncident deleteIncident = (Welririx.Incident.IIncident)this.NewComponent("Welririx.Incident.Incident", this.CurrentUser);
                        if (deleteIncident != null)
                        {
                            deleteIncident.IncidentKey = deleteIncidentKey;
                            res = deleteIncident.LoadByKey();
                            // If the incident row is missing or fails to load, no link is
                            // processed, but the grid is still refreshed below.
                            if (res.IsSuccess && !res.IsNoDataFound)
                            {
                                int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
                                IIncidentServiceRequestCollection oocServiceReqList = (IIncidentServiceRequestCollection)this.CompList.GetByID(m_IncidentServiceRequestCollection);
                                if (oocServiceReqList != null)
                                {
                                    foreach (IIncidentServiceRequest curOOCSR in oocServiceReqList)
                                    {
                                        IServiceRequest curSR = curOOCSR.ServiceRequest;

                                        if (curSR.ServiceRequestNumber == serviceRequestNumber && curOOCSR.Incident.IncidentKey == deleteIncidentKey)
                                        {
                                            // A separate link component is loaded by the matched
                                            // link's IncidentSRKey and deleted inside the named
                                            // "DeleteLink" transaction. A failed Delete rolls back
                                            // under the same name.
                                            IIncidentServiceRequest deleteIncidentLink = (IIncidentServiceRequest)this.NewComponent("Welririx.CRM.IncidentServiceRequest", this.CurrentUser);
                                            // If the link component cannot be created, the loop
                                            // ends and res keeps the incident load result.
                                            if (deleteIncidentLink == null)
                                                break;
                                            deleteIncidentLink.IncidentSRKey = curOOCSR.IncidentSRKey;
                                            res = res + deleteIncidentLink.LoadByKey();
                                            if (res.IsSuccess)
                                            {
                                                //delete link
                                                res = res + deleteIncidentLink.BeginTransaction("DeleteLink");
                                                if (res.IsSuccess)
                                                {
                                                    res = res + deleteIncidentLink.Delete();
                                                    if (res.IsSuccess)
                                                        res = res + deleteIncidentLink.CommitTransaction("DeleteLink");
                                                    else
                                                        res = res + deleteIncidentLink.RollBackTransaction("DeleteLink");
                                                }
                                            }

                                            if (!res.IsSuccess)
                                                break;

                                            // The loaded link component is removed from the cached
                                            // link collection. The matching incident is then
                                            // removed from the "Incident" collection. Both loops
                                            // end after the first match.
                                            res = oocServiceReqList.Remove(deleteIncidentLink);
                                            if (!res.IsSuccess)
                                                break;

                                            Welririx.Incident.IIncidentCollection incidents = (Welririx.Incident.IIncidentCollection)this.CompList.GetByID("Incident");
                                            if (incidents != null)
                                            {
                                                foreach (Welririx.Incident.IIncident ooc in incidents)
                                                {
                                                    if (ooc.IncidentKey == deleteIncidentKey)
                                                    {
                                                        res = incidents.Remove(ooc);
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The grid is refreshed whenever a deleted key was present, whatever the
                    // outcome above.
                    gsIncidentSR.Refresh(true);
                }
            }

            return res;
        }

        public Result OnAddIncident()
        {
            Result res = Result.Success;
            // The create applet receives only the request number. The incident grid reloads
            // through ReloadIncidentServiceRequestCollection when it closes.
            int serviceRequestNumber = Converter.CastToInt(GetStateValue("ServiceRequestNumber"));
            res = this.CallChildApplet("Welririx.Incident.CreateIncidentApplet", new EventDelegate(this.ReloadIncidentServiceRequestCollection), serviceRequestNumber);

            return res;
        }

        /// <summary>
        /// Open the current service request in TakeACall for duplication.
        /// </summary>
        /// <returns></returns>
        public Result OnDuplicateServiceRequest()
        {
            Result result = Result.Success;

            // The current request component is handed to the TakeACall applet. If it is not in
            // CompList, Success is returned without opening anything.
            IServiceRequest idupSR = (IServiceRequest)this.CompList.GetByID(m_ServiceRequest);
            if (idupSR != null)
            {
                result = this.OpenApplet("Welririx.CRM.TakeACallApplet", idupSR);
            }
            return result;
        }

        // added override for delayed validation on process
        protected override Result CheckContinue()
        {
            Result oResult = Result.Success;
            // The state value is unboxed straight to int, so m_STATE_ProcessFlag must hold a boxed
            // int when this runs. A zero flag skips processing.
            int processFlag = (int)this.GetStateValue(m_STATE_ProcessFlag);

            // We allow processing of SR even if invalid sometime. See SR25486. Specific will be checked in ProcessSR method
            if (processFlag != 0)
            {
                // ProcessServiceRequest is called with false, and its result becomes the continue
                // result.
                oResult = this.ProcessServiceRequest(false);
            }

            return oResult;
        }

        /// <summary>
        /// Validates the address child applet by moniker through ValidateChildControl.
        /// </summary>
        private Result ValidateAddress()
        {
            return this.ValidateChildControl("Welririx.Property.AddressFullApplet");
        }

        /// <summary>
        /// Validates the contact child applet by moniker through ValidateChildControl.
        /// </summary>
        private Result ValidateContact()
        {
            return this.ValidateChildControl("Welririx.Resources.ContactDisableCanEditApplet");
        }

        /// <summary>
        /// sChildMonitor is the moniker used to find the child delegate. A child that is not
        /// present counts as valid. A present one has its OnValidate handler called, and that
        /// result is returned.
        /// </summary>
        private Result ValidateChildControl(string sChildMonitor)
        {
            Result oResult = Result.Success;
            VisualDelegate vd = FindChild(sChildMonitor);
            if (vd != null)
            {
                oResult = this.CallChildApplet(vd, "OnValidate");
            }

            return oResult;
        }

    }

}
