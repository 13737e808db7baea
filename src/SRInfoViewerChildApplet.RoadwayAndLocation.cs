/*
 * Builds roadway history rows for a service request, handles locations picked on the map, and sets
 * which action-button commands and asset settings the viewer shows. RoadwayHistoryGrid loads the
 * request's history records dated up to now. It turns each record that is not a reversal into a
 * row of dates, roadway ID, localized description and percentage, then puts a row for the request
 * itself on top. The map and XY handlers fetch the service request from CompList by
 * m_ServiceRequest, copy the chosen key or coordinates onto it and save it.
 * SetAccessActionButtonItems and SetAssetTypesToControl add commands to the page, the second after
 * swapping in a fresh asset control view.
 */
#region namespaces

using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;

#region Welririx

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Property;
using Welririx.ThematicMapping;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Segments;
using Welririx.AssetManagement.Systems;
using Welririx.AssetManagement.Roadway;
using Welririx.Core.Data;
using Welririx.CDR.Document;
using System.ServiceModel;
using Welririx.HWC.Service;
using Welririx.HWC.Service.Contracts;
using Welririx.HWC.Service.DataContracts;
using Welririx.HWC.Service.MessageContracts;
using Welririx.Menu;
using Welririx.CRM.Common;
using Welririx.CDR.Applet.UI;
using Welririx.Criteria;

#endregion

#endregion

namespace Welririx.CRM
{
    public partial class SRInfoViewerChildApplet : Welririx.UI.Web.InfoViewerApplet
    {
        #region Protected Members
        protected short m_initMonth = 1;
        protected short m_initDay = 1;
        protected short m_blankYear = 1; // SRINetworkEnhancements, 6-30-2011
        #endregion

        #region private methods

        #region Roadway History Grid
        /// <summary>
        /// Builds Roadway History Grid based on parent roadway
        /// </summary>
        /// <param name="oSR">servicerequest</param>
        /// <param name="sUOM">unit of measure</param>
        /// <param name="dFtMultiplier">ft multiplier</param>
        /// <param name="alHistory">arraylist of data for the grid</param>
        private Result RoadwayHistoryGrid(IServiceRequest oSR, string sUOM, double dFtMultiplier, out ArrayList alHistory)
        {
            Result result = Result.Success;
            // The capacity of 1 is only a starting size; the list grows as each history row and
            // the request row are added.
            alHistory = new ArrayList(1); //cache 1
            DateTime SRInitiatedDate = NullDefault.DateTimeDefault;
            Data.DBOperativeCollection dboList = new Data.DBOperativeCollection();
            Data.DBOperativeCollection dboPopulate = new Data.DBOperativeCollection();
            Data.DBOperativeCollection dboOrder = new Data.DBOperativeCollection();

            string cc = "AssetManagement.Roadway";
            string cp = "RoadwayHistory.ServiceRequest";
            // Restricts the load to history records whose service request matches this request's
            // number.
            dboList.Add(new Data.IDOperativeByCommonID(cc, cp, ComparisonOperator.Equal, oSR.ServiceRequestNumber));

            cp = "RoadwayHistory.OperationDate";
            // Only operations dated up to the current server time are loaded, so future-dated
            // history stays out of the grid.
            dboList.Add(new Data.IDOperativeByCommonID(cc, cp, ComparisonOperator.LessThanOrEqual, ServerApplication.GetDateNow()));

            cp = "RoadwayHistory";
            dboPopulate.Add(new Data.IDOperativeByCommonID(cc, cp));

            string cpO = "RoadwayHistory.OperationDate";
            // Newest operation first; the earliest-date tracking further down depends on this
            // order.
            dboOrder.Add(new Data.IDOperativeByCommonID(cc, cpO, Data.OrderByDirection.Descending));


            IRoadwayHistoryCollection coll = (IRoadwayHistoryCollection)base.NewComponent("Welririx.AssetManagement.Roadway.RoadwayHistoryCollection"); 
            // Results are combined with +=, so a failed load or a failed localized-string lookup
            // is carried into the returned result.
            result += coll.Load(dboPopulate, dboList, dboOrder);

            // A successful load with no data skips the loop, leaving only the request row that is
            // inserted at the end.
            if (result.IsSuccess && (result.IsNotNoDataFoundOrEmpty || result.IsOneOrMoreWarnings))
            {
                IRoadway oldrw = (IRoadway)base.NewComponent("Welririx.AssetManagement.Roadway.Roadway");

                string SRDesc = "";
                double dFrom = 0;
                double dTo = 0;
                ArrayList alOneRow;

                foreach (IRoadwayHistory rwh in coll)
                {
                    // default in shell is to not show reversed line items
                    if (rwh.OperationType != "Reverse")
                    {
                        alOneRow = new ArrayList();
                        alOneRow.Add(rwh.OperationDate);
                        alOneRow.Add(rwh.ExpireDate);
                        // Each row holds five columns in this order: operation date, expire date,
                        // roadway ID, description and percentage, matching the request row built
                        // below.
                        alOneRow.Add(rwh.Roadway.ID);

                        // Stored from and to positions are scaled by dFtMultiplier before display;
                        // for example, 0.25 with a multiplier of 4 is shown as 1.
                        dFrom = rwh.RoadwayFrom * dFtMultiplier;
                        dTo = rwh.RoadwayTo * dFtMultiplier;

                        // Add, Remove and Split share one template filled with from, to, unit and
                        // roadway ID, while Merge names the roadway and the roadway it merged
                        // with.
                        switch (rwh.OperationType)
                        {
                            case "Add":
                                result += base.LoadLocalString(ref SRDesc, "LengthAdjustedDesc", new string[] { dFrom.ToString(), dTo.ToString(), sUOM, rwh.RoadwayID });
                                break;
                            case "Remove":
                                result += base.LoadLocalString(ref SRDesc, "LengthAdjustedDesc", new string[] { dFrom.ToString(), dTo.ToString(), sUOM, rwh.RoadwayID });
                                break;
                            case "Split":
                                result += base.LoadLocalString(ref SRDesc, "LengthAdjustedDesc", new string[] { dFrom.ToString(), dTo.ToString(), sUOM, rwh.RoadwayID });
                                break;
                            case "Merge":
                                result += base.LoadLocalString(ref SRDesc, "RoadwayMerge", new string[] { rwh.RoadwayID, rwh.RoadwayIDMerge });
                                break;
                        }


                        alOneRow.Add(SRDesc);
                        alOneRow.Add(rwh.Percentage);
                        alHistory.Add(alOneRow);   //generates the search hit grid

                        // Rows arrive in descending OperationDate order; a later row kept with an
                        // earlier date replaces it, so the earliest operation date is kept.
                        if (SRInitiatedDate == NullDefault.DateTimeDefault || rwh.OperationDate < SRInitiatedDate)
                        {
                            SRInitiatedDate = rwh.OperationDate;
                        }
                    }
                }
            }

            // The request row uses the request's initiated date, the earliest history date, the
            // asset ID, an empty description and a full 100 percent.
            ArrayList alOneRowSR = new ArrayList();
            alOneRowSR.Add(oSR.InitiatedDateTime);
            alOneRowSR.Add(SRInitiatedDate);
            alOneRowSR.Add(oSR.Asset.ID);
            alOneRowSR.Add("");
            alOneRowSR.Add(100d);
            // The request's own row always goes first, above the history rows that were sorted
            // newest first. It is added even when no history loads, so alHistory is never empty;
            // its second column is the earliest kept history date, or the null default when there is
            // none.
            alHistory.Insert(0, alOneRowSR);
            return result;
        }
        #endregion

        /// <summary>
        /// Comparison that orders detail pages by DisplayOrder ascending; for example, 2 against 5
        /// gives a negative value, so 2 sorts first. Both arguments must be IDetailPage, or the
        /// cast throws InvalidCastException.
        /// </summary>
        private static int CompareByDisplayOrder(IComponent x, IComponent y)
        {
            return ((IDetailPage)x).DisplayOrder.CompareTo(((IDetailPage)y).DisplayOrder);
        }
        #endregion

        #region Public methods
        public Result OnAddressPopupClosed(Int32 key)
        {
            // Stores the chosen address key in session under SessionAddressKey, replacing any key
            // stored earlier.
            base.VContext.Session[SessionAddressKey] = key;
            return Result.Success;
        }

        // Mapping Changes
        public Result OnMapDrawerSetLocation(IComponent SelectedComp)
        {
            Result result = Result.Success;
            // The service request is looked up by m_ServiceRequest; a missing entry gives null and
            // takes the message-box branch.
            IServiceRequest sr = (IServiceRequest)(base.CompList.GetByID(m_ServiceRequest));

            if (sr == null)
            {
                // Only a message is shown here, and the method still returns Success because
                // result is unchanged.
                base.OpenMessageBox("Unable to get Application from the CompList.");
            }
            else
            {
                if (SelectedComp != null && SelectedComp.IsLoaded)
                {
                    // Acts only on loaded components whose primary key is an int above 1; a key of
                    // 0 or 1, or a key of another type, leaves the request untouched.
                    if (SelectedComp.PrimaryKey is int && Welririx.Core.Converter.CastToInt(SelectedComp.PrimaryKey) > 1)
                    {
                        // Types are tested in this order and the first match wins, so a component
                        // that implements several of these interfaces is handled only as the first
                        // one.
                        if (SelectedComp is IAddress)
                        {
                            int addrKey = ((IAddress)SelectedComp).AddressKey;
                            // The new key goes onto the request's address, and the address child
                            // applet, when one is found, receives the same key through
                            // OnAddrPopupClose.
                            sr.Address.AddressKey = addrKey;

                            VisualDelegate AddrAppletVD;
                            AddrAppletVD = FindChild("Welririx.Property.AddressFullApplet");
                            if (AddrAppletVD != null)
                            {
                                result = this.CallChildApplet(AddrAppletVD, "OnAddrPopupClose", addrKey);
                            }

                        }
                        else if (SelectedComp is IBaseAsset)
                        {
                            IBaseAsset tempAsset = (IBaseAsset)SelectedComp;
                            // Both the asset type and the asset key are copied, and the asset
                            // child applet, when present, is given the key through LoadPrimaryKey.
                            sr.Asset.AssetType.AssetType = tempAsset.AssetType.AssetType;
                            sr.Asset.AssetKey = tempAsset.AssetKey;

                            VisualDelegate AssetAppletVD;
                            AssetAppletVD = FindChild("Welririx.AssetManagement.Asset");
                            if (AssetAppletVD != null)
                            {
                                result = this.CallChildApplet(AssetAppletVD, "LoadPrimaryKey", tempAsset.AssetKey);
                            }

                        }
                        else if (SelectedComp is IParcel)
                        {
                            sr.Parcel.ParcelKey = ((IParcel)SelectedComp).ParcelKey;
                        }
                        else if (SelectedComp is IPropertyInformation)
                        {
                            sr.PropertyKey.PropertyKey = ((IPropertyInformation)SelectedComp).PropertyKey;
                        }

                        // Outside edit mode the request is saved and the view refreshed at once;
                        // in edit mode the new keys stay only on the in-memory request here.
                        if (!EditMode)
                        {
                            result += sr.Update();
                            result += this.RefreshServiceRequest();
                        }
                    }
                }
            }
            return result;
        }

        /// <param name="X">Longitude</param>
        /// <param name="Y">Latitude</param>
        /// <returns>Result success/fail</returns>
        public Result SetServiceRequestLocationXY(double X, double Y)
        {
            Result result = Result.Success;

            IServiceRequest sr = (IServiceRequest)(base.CompList.GetByID(m_ServiceRequest));

            if (sr != null)
            {
                // The coordinates are stored as given, with no range check.
                sr.XCoordinate = X;
                sr.YCoordinate = Y;
                // When the request is not found, nothing is saved and Success is returned.
                result += this.UpdateServiceRequest();
            }

            return result;
        }
        #endregion

    
        #region Action Button Controls

        private Result SetAccessActionButtonItems(params bool[] isVisibleOverrideArray)
        {
            Result result = Result.Success;

            IServiceRequest sr = base.CompList.GetByID(m_ServiceRequest) as IServiceRequest;

            // Commands are set only for requests whose request type key is above 1; otherwise no
            // command is added and Success is returned.
            if (sr != null && sr.RequestType.RequestTypeKey > 1)
            {
                // Without overrides, each command is visible when the request type allows it and
                // the user holds both the licence and the access right. Incident and Duplicate
                // Service Request depend on the user alone, not on the request type.
                if (isVisibleOverrideArray == null || isVisibleOverrideArray.Length == 0)
                {
                    // Work Order
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewWO, sr.RequestType.AllowWorkOrder &&
                        base.CurrentUser.HasLicense(m_licWorkMgmt) &&
                        base.CurrentUser.HasAccess(m_AddNewWO)));  //added access to Add New WO cmd.

                    // Case
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewCase, sr.RequestType.AllowCase &&
                        base.CurrentUser.HasLicense(m_licCDRCodeEnforcement) &&
                        base.CurrentUser.HasAccess(m_AddNewCase)));  // added access to Add New Case cmd.

                    // Asset Inspection
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewAssetInsp, sr.RequestType.AllowAssetInsp &&
                        base.CurrentUser.HasLicense(m_licAssetInsp) &&
                        base.CurrentUser.HasAccess(m_AddNewAssetInsp))); // Added to get security on Add New Asset Inspection cmd.

                    // One-off charge
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewOneOffCharge, sr.RequestType.AllowOOC &&
                        base.CurrentUser.HasLicense(m_licOneOffCharge) && base.CurrentUser.HasAccess(m_AddNewOneOffCharge)));// Added to get security on Add New OneOffCharge cmd.

                    // Incident
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewIncident, base.CurrentUser.HasLicense("Incident") && base.CurrentUser.HasAccess(m_AddNewIncident)));
                    // Duplicate Service Request
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdDuplicateServiceRequest, base.CurrentUser.HasAccess(_duplicateServiceRequest)));
                }
                else
                {
                    // Work Order
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewWO, isVisibleOverrideArray[0]));

                    // Case
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewCase, isVisibleOverrideArray[1]));

                    // Asset Inspection
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewAssetInsp, isVisibleOverrideArray[2]));

                    // One-off charge
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewOneOffCharge, isVisibleOverrideArray[3]));

                    // Incident
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdAddNewIncident, isVisibleOverrideArray[4]));

                    // Duplicate Service Request
                    result += base.Page.AddCommand(new CmdSetActionButtonCommandsVisibility(m_ActionButtonID, true,
                        m_ActionCmdDuplicateServiceRequest, isVisibleOverrideArray[5]));
                }
            }

            return result;
        }

        private Result SetAssetTypesToControl(bool bSRTypeNotExists, IServiceRequest oServiceRequest)
        {
            Result result = Result.Success;
            // Child applets whose ID matches RemoveAssetControlChildDelegate are cancelled before
            // the asset control view is swapped in.
            base.CancelChildApplets(new Func<VisualDelegate, bool>(RemoveAssetControlChildDelegate));
            // Assignment rather than += is used here, which loses nothing because result was still
            // Success.
            result = this.SwapView(UCC_AssetControl, base.PagePath + "/SRInfoViewer_AssetControl.ascx");
            // PerformToWindow is set whether or not the swap succeeded.
            base.PerformToWindow = true;
            if (result.IsSuccess)
            {
                // The control may be missing, so every use of ac below is guarded by a null check.
                Welririx.UI.Web.Controls.AssetControl ac = (FindControl(GetDecoratedName(AC_AssetControl)) as Welririx.UI.Web.Controls.AssetControl);
                if (bSRTypeNotExists)
                {
                    if (ac != null)
                    {
                        // With no request type, the asset type is cleared to -1, an asset is not
                        // required, and the description box is emptied.
                        ac.AssetTypeValue = -1;
                        ac.AssetRequired = false;
                    }
                    if (GetDecoratedName(EB_RequestDescription) != null)
                    {
                        result += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(EB_RequestDescription), String.Empty));
                    }
                }
                else
                {

                    if (ac != null)
                    {
                        ac.AssetRequired = oServiceRequest.RequestType.IsAssetRequired;
                        // Only an asset type above 1 narrows the control to that single type; for
                        // example, type 7 sets AssetTypeList to "7" with list ID
                        // "DirectlySpecified".
                        if (oServiceRequest.RequestType.ServiceRequestAssetType > 1)
                        {
                            ac.AssetTypeValue = oServiceRequest.RequestType.ServiceRequestAssetType;
                            ac.AssetTypeList = oServiceRequest.RequestType.ServiceRequestAssetType.ToString();
                            ac.AssetListID = "DirectlySpecified";
                        }
                    }
                    if (GetDecoratedName(EB_RequestType) != null)
                    {
                        // Fills the request type and description boxes from the request type.
                        result += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(EB_RequestType), oServiceRequest.RequestType.RequestType));
                    }
                    if (GetDecoratedName(EB_RequestDescription) != null)
                    {
                        result += Page.AddCommand(new CmdSetControlValue(GetDecoratedName(EB_RequestDescription), oServiceRequest.RequestType.RequestDescription));
                    }
                }
            }
            return result;
        }

        private bool RemoveAssetControlChildDelegate(VisualDelegate acVisualDelegate)
        {
            // This is a substring match, so any applet ID containing this text is cancelled.
            if (acVisualDelegate.AppletID.Contains("Welririx.AssetManagement.AssetControl"))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
