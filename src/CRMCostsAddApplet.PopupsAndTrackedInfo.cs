/*
 * Handles the popup round trips of a cost-entry applet and the serial and lot data that come back
 * from them. Each Open or Pre method starts a child applet through CallChildApplet and passes an
 * EventDelegate, and the matching Return or Closed method receives the child's result and writes
 * it into a control or onto the IssueTransaction component. The grid-column contractor lookup
 * keeps the triggering control's ID in the "SV_SourceId" state value between its two halves.
 * PreAddMaterialsUsageAutoRecord checks stock area, location and part on a separate search
 * component, then opens a tracked-part popup or calls RuleAddMaterialsUsageAutoRecord directly.
 * ClearBudgetNumbers and ClearAssetControl find matching child applets among ChildDelegates and
 * tell each one to clear itself.
 */
using System;
using System.Collections.Generic;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.Resources;
using Welririx.Inventory;
using Welririx.UI.Web.Events;
using Welririx.ComponentLibrary;
using Welririx.AssetManagement;
using Welririx.Property;
using Welririx.Core.Business;

namespace Welririx.CRM
{
    public partial class CRMCostsAddApplet : VisualApplet
    {
        #region PageURL
        /// <summary>
        /// Protected and static, so one value is shared by every instance and is visible to derived
        /// applets.
        /// </summary>
        protected static string PAGEURL = "/CRMCostsAdd.aspx";
        #endregion PageURL

        #region AppletErrorCode
        /// <summary>
        /// Each value is cast to long and used as the code of a Result, as the contractor callbacks
        /// do with FAILEDOperation.
        /// </summary>
        public enum AppletErrorCode
        {
            NEEDChargeFrom = 1,
            NEEDWorkTime = 2,
            DATESIncorrect = 3,
            FAILEDOperation = 4,
        }
        #endregion AppletErrorCode

        /// <summary>
        /// LPR00007187: ClearBudgetNumbers()
        /// 
        /// </summary>
        private Welririx.Core.Result ClearBudgetNumbers()
        {
            // oRes is reassigned rather than added to for each matching child, so the returned
            // Result reflects only the last matching child applet's instance lookup and its
            // Execute call.
            Welririx.Core.Result oRes = Welririx.Core.Result.Success;

            Welririx.UI.Web.VisualApplet oChildApplet;

            // Fetched from the component list by ID and cast directly, so a component of another
            // type under "persist" throws InvalidCastException before any child is touched.
            Welririx.Resources.ILaborInspectionCost i_cost = (Welririx.Resources.ILaborInspectionCost)CompList.GetByID("persist");


            ValidateChildApplets();
            // Applets are matched by substring, so any applet ID that contains the budget-number
            // control type name is cleared, whichever moniker it has.
            foreach (Welririx.UI.Web.VisualDelegate delegateChild in (List<VisualDelegate>)this.ChildDelegates)
            {
                if (delegateChild.AppletID.Contains("Welririx.Resources.BudgetNumberControlApplet"))
                {
                    // The child is built from the delegate's own AppletID and Moniker but shares
                    // this applet's VContext.Data, so the clear works on the same data as the
                    // parent.
                    oRes = Welririx.UI.Web.VisualApplet.GetAppletInstance(
                        out oChildApplet,
                        new Welririx.UI.Web.VisualContext(
                            null,
                            this.Page,
                            null,
                            delegateChild.AppletID,
                            delegateChild.Moniker,
                            this.VContext.Data));

                    if (oRes.IsSuccess)
                    {
                        oRes += oChildApplet.Execute("ClearBudgetNumber");
                    }
                }
            }
            // These resets run whatever the children returned, so both budget keys end up at 0
            // even when a child applet could not be created or cleared.
            i_cost.DestinationBudgetKey.BudgetNumberKey = 0;
            i_cost.SourceBudgetKey.BudgetNumberKey = 0;


            return oRes;

        }//private Result ClearBudgetNumbers()

        /// <summary>
        /// Opens the Job Class Popup
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result OpenJobClassPopup(params object[] parameters)
        {
            Result retRes = Result.Success;
            // An empty employee box sends the user to the general search. Otherwise the job-class
            // popup receives the employee value as its argument.
            string sEmployee = ((object)GetControlValueContaining("editboxEmployee")).ToString();
            if (sEmployee.Length > 0)
            {
                // The popup's selection reaches ReturnFromJobClassPopup later, through the
                // EventDelegate, so this call only opens it.
                retRes += CallChildApplet("Welririx.Resources.JobClassForEmployeePopupApplet", new EventDelegate(ReturnFromJobClassPopup), sEmployee);
            }
            else
            {
                retRes += SystemPopupSearch();
            }
            return retRes;

        }// public Result OpenJobClassPopup


        /// <summary>
        /// Returns the information from the Job Class Popup
        /// </summary>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public Result ReturnFromJobClassPopup(params object[] parameters)
        {
            Result reqRes = Result.Success;
            // Any callback argument other than a GridState leaves the job classification box
            // unchanged and still returns Success.
            if (parameters != null && parameters.Length > 0 && parameters[0] is GridState)
            {
                GridState gs = (GridState)parameters[0];
                if (gs.SelectedRows.Count > 0)
                {
                    // Only the first cell of the first selected row is used. Further selected rows
                    // are ignored.
                    string sID = ((object)gs.SelectedRows[0].Cells[0].Value).ToString();
                    reqRes += SetControlValueContaining("editboxJobClassification", sID);
                }
            }
            return reqRes;
        }


        public Result OnContractorPopup()
        {
            Result res = Result.Success;
            // The current contractor box value is handed to the lookup. The assignment that
            // follows replaces the initial Success with the CallChildApplet result.
            string sContractorID = (string)GetControlValContaining("editboxContractor");
            res = CallChildApplet("Welririx.Resources.ContractorLookupApplet", new EventDelegate(OnContractorPopupClosed), sContractorID);
            return res;
        }

        /// <summary>
        /// Accepts two shapes of callback argument: a GridState from the lookup grid, or an integer
        /// contact identity key that has to be resolved to a contractor ID.
        /// </summary>
        public Result OnContractorPopupClosed(params Object[] val)
        {
            Result oResult = Result.Success;
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                GridState gs = val[0] as GridState;
                if (gs != null)
                {
                    foreach (GridState.GridRow row in gs.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            // The break leaves only the cell loop, so when several rows are
                            // selected each row writes its ContractorId in turn and the last
                            // selected row wins.
                            if (cell.Column.Bind.CompareTo("ContactIdentity.ContractorId") == 0)
                            {
                                // Success
                                string sContractorId = cell.Value.ToString();
                                // The Result of this write is discarded, so the grid path always
                                // returns Success.
                                SetControlValueContaining("editboxContractor", sContractorId);
                                break;
                            }
                        }
                    }
                }
            }
            else if (val != null && val.Length > 0 && (int)val[0] > 1)
            {
                //It is Contact Name's contact identity key, not contractor ID.
                Welririx.Resources.IContactIdentity oIContactIdentity = (Welririx.Resources.IContactIdentity)NewComponent(typeof(Welririx.Resources.ContactIdentity).FullName);
                if (oIContactIdentity != null)
                {
                    // The branch is entered only when the raw value is above 1. This check repeats
                    // that test after conversion and also excludes NullDefault.IntDefault before
                    // LoadByKey runs.
                    int iContactKey = Welririx.Core.Converter.CastToInt(val[0]);
                    if (iContactKey != Welririx.Core.Business.NullDefault.IntDefault && iContactKey > 1)
                    {
                        oIContactIdentity.IdentityKey = iContactKey;
                        oResult += oIContactIdentity.LoadByKey();
                    }
                    // Runs whenever no load failed. If the key check above skipped LoadByKey, this
                    // writes the ContractorId of a freshly created component.
                    if (oResult.IsSuccess)
                        oResult += SetControlValueContaining("editboxContractor", Welririx.Core.Converter.CastToString(oIContactIdentity.ContractorId));
                }
                else
                {
                    // Error code 2988999 carries any exception already attached to oResult.
                    oResult += new Welririx.Core.Result(this, 2988999L, Welririx.Core.ResultSeverity.Error, "ContactIdentity component is NULL in OnContractorPopupClosed().", oResult.Exception);
                }
                // Any failure in the key branch adds a second, FAILEDOperation error, so the
                // caller sees the underlying error and this summary together.
                if (!oResult.IsSuccess)
                {
                    oResult += new Welririx.Core.Result(this, (long)AppletErrorCode.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Unable to set editboxContractor control's value in OnSelectCorrespondenceSetup().");
                }
            }
            return oResult;
        } //public Result OnContractorPopupClosed

        /// <summary>
        /// Pop up the ContractorLookuppage that is related to the selected grid cell.
        /// </summary>
        public Welririx.Core.Result OnGridColumnContractorPopup()
        {
            Welririx.Core.Result oRes = Welririx.Core.Result.Success;


            // SourceID names the grid cell control that raised the event. The same string is used
            // below as the control to read.
            string targetContractor = this.VContext.SourceID;

            // Saved before the popup opens because OnGridColumnContractorPopupClosed gets only the
            // popup's result and reads the target control ID back from this state value.
            this.SaveStateValue("SV_SourceId", targetContractor);

            string sContractorID = (string)GetControlValContaining(targetContractor);
            // The closing callback writes to the control stored in SV_SourceId, not to
            // editboxContractor.
            oRes = CallChildApplet("Welririx.Resources.ContractorLookupApplet", new EventDelegate(OnGridColumnContractorPopupClosed), sContractorID);

            return oRes;

        }//public Welririx.Core.Result OnGridColumnContractorPopup()

        /// <summary>
        /// For specific grid "Edit Hauler" column, sample $owner:grid:WorkOrderHaulerCostGrid:column_ContractorId:0:cell_B@1
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public Welririx.Core.Result OnGridColumnContractorPopupClosed(params Object[] val)
        {
            Welririx.Core.Result oResult = Welririx.Core.Result.Success;
            if (val != null && val.Length > 0 && val[0] is GridState)
            {
                Welririx.UI.Web.Controls.GridState gs = (GridState)val[0];
                if (gs != null)
                {
                    foreach (GridState.GridRow row in gs.SelectedRows)
                    {
                        foreach (GridState.GridCell cell in row.Cells)
                        {
                            if (cell.Column.Bind.CompareTo("ContactIdentity.ContractorId") == 0)
                            {
                                // Success
                                string sContractorId = cell.Value.ToString();
                                // A missing state value means there is no target cell, so the row
                                // is skipped without writing anything.
                                object objTargetContractorId = GetStateValue("SV_SourceId");
                                if (objTargetContractorId == null)
                                {
                                    break;
                                }
                                else
                                {
                                    // SetControlValue is given the exact stored ID, because
                                    // SV_SourceId holds the full decorated name taken from
                                    // SourceID.
                                    SetControlValue((string)(objTargetContractorId), sContractorId);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            else if (val != null && val.Length > 0 && (int)val[0] > 1)
            {
                //It is Contact Name's contact identity key, not contractor ID.
                Welririx.Resources.IContactIdentity oIContactIdentity = (Welririx.Resources.IContactIdentity)NewComponent(typeof(Welririx.Resources.ContactIdentity).FullName);
                if (oIContactIdentity != null)
                {
                    int iContactKey = Welririx.Core.Converter.CastToInt(val[0]);
                    if (iContactKey != Welririx.Core.Business.NullDefault.IntDefault && iContactKey > 1)
                    {
                        oIContactIdentity.IdentityKey = iContactKey;
                        oResult += oIContactIdentity.LoadByKey();
                    }
                    if (oResult.IsSuccess)
                    {
                        // If SV_SourceId is absent, the contractor is loaded but never written,
                        // and the Result stays successful.
                        object objTargetContractorId = GetStateValue("SV_SourceId");
                        if (objTargetContractorId != null)
                        {
                            oResult += SetControlValue((string)(objTargetContractorId), Welririx.Core.Converter.CastToString(oIContactIdentity.ContractorId));
                        }
                    }
                        
                }
                else
                {
                    // Uses the same error code and text as the editboxContractor callback, so the
                    // message alone does not show which callback failed.
                    oResult += new Welririx.Core.Result(this, 2988999L, Welririx.Core.ResultSeverity.Error, "ContactIdentity component is NULL in OnContractorPopupClosed().", oResult.Exception);
                }
                if (!oResult.IsSuccess)
                {
                    oResult += new Welririx.Core.Result(this, (long)AppletErrorCode.FAILEDOperation, Welririx.Core.ResultSeverity.Error, "Unable to set editboxContractor control's value in OnSelectCorrespondenceSetup().");
                }
            }
            return oResult;
        } //public Result OnGridColumnContractorPopupClosed

        /// <summary>
        /// Checks the entered values before a materials-usage record is added, and decides whether
        /// tracked-part details must be collected first.
        /// </summary>
        public Welririx.Core.Result PreAddMaterialsUsageAutoRecord()
        {
            Result oRes = Result.Success;
            // Each failed check sets a validation message on its field and clears this flag, but
            // checking goes on, so every invalid field is flagged in one pass.
            bool bLocationValide = true;

            // oIT is the component bound to the page. All lookups are done on oIT_search, so oIT
            // keeps the values the user typed.
            Welririx.Inventory.IIssueTransaction oIT = (Welririx.Inventory.IIssueTransaction)CompList.GetByID("IssueTransaction");
            Welririx.Inventory.IIssueTransaction oIT_search = (Welririx.Inventory.IIssueTransaction)NewComponent(typeof(Welririx.Inventory.IssueTransaction).FullName);

            // If either component is missing, nothing is checked and Success is returned.
            if (null != oIT && null != oIT_search)
            {
                // find the records that these strings satrt with if YES.
                String sRBChecked = (GetControlValueContaining("rbIssue")).ToString();
                // The rbIssue value is compared in upper case. TRUE checks stock area, location,
                // part and stock information, FALSE checks only stock area and part, and any other
                // value does nothing.
                if (sRBChecked.ToUpper() == "TRUE")
                {
                    // find the record that match exactly
                    // StockArea
                    oIT_search.StockArea.StockArea = oIT.StockArea.StockArea;
                    // IsDeleted
                    oIT_search.StockArea.IsDeleted = 0;
                    // Assigned with =, so this load starts a fresh result chain. Later lookups add
                    // their results to it.
                    oRes = oIT_search.StockArea.Load();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        // A stock area with no record gets InvalidStockArea. A stock area that
                        // exists but fails HasStockAreaAccess gets NoStockAreaAccess.
                        SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("InvalidStockArea"));
                    }
                    else if (false == oIT_search.StockArea.HasStockAreaAccess())
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("NoStockAreaAccess"));
                    }

                    // Location
                    oIT_search.StockInformation.StockArea = oIT_search.StockArea;
                    // The location is looked up by name within the stock area just loaded, so the
                    // same name under another area does not match.
                    oIT_search.StockInformation.StockLocation.LocationName = oIT.StockInformation.StockLocation.LocationName;
                    oIT_search.StockInformation.StockLocation.IsDeleted = 0;
                    oIT_search.StockInformation.StockLocation.StockArea = oIT_search.StockArea;
                    oRes += oIT_search.StockInformation.StockLocation.LoadByID();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebLocationName"), LoadLocalString("InvalidLocation"));
                    }

                    // Part
                    oIT_search.StockInformation.Part.IsDeleted = 0;
                    // The part number comes from the stock information part on oIT, not from
                    // oIT.Part.
                    oIT_search.StockInformation.Part.PartNumber = oIT.StockInformation.Part.PartNumber;
                    oRes += oIT_search.StockInformation.Part.LoadByID();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPart"));
                    }

                    ///Part
                    oIT_search.Part.IsDeleted = 0;
                    oIT_search.Part.PartNumber = oIT.StockInformation.Part.PartNumber;
                    // This loads the top-level Part with the same number. Its result joins oRes,
                    // but no message of its own is set.
                    oRes += oIT_search.Part.LoadByID();

                    //StockInformation
                    oIT_search.StockInformation.IsDeleted = 0;
                    // Runs after stock area, location and part are set on StockInformation. No
                    // data here is reported on the part number field as InvalidPartLocation.
                    oRes += oIT_search.StockInformation.LoadByID();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPartLocation"));
                    }

                    // A popup opens or the record is added only if every load succeeded and every
                    // validation passed.
                    if (oRes.IsSuccess)
                    {
                        if (bLocationValide)
                        {
                            bool bIsSerialized = oIT_search.StockInformation.Part.IsSerialized;
                            bool bIsLotTracked = oIT_search.StockInformation.Part.IsTrackedByLotNumber;
                            // Serialized only, lot only and both each open their own popup keyed
                            // by StockInformationKey, and all of them return to
                            // ReturnFromPreAddMatUsageAutoRecord.
                            if (bIsSerialized && !bIsLotTracked)
                            {
                                oRes += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartPopupApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), oIT_search.StockInformation.StockInformationKey);
                            }
                            else if (!bIsSerialized && bIsLotTracked && bIsLotTracked)
                            {
                                oRes += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartPopupApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), oIT_search.StockInformation.StockInformationKey);
                            }
                            else if (bIsSerialized && bIsLotTracked && bIsLotTracked)
                            {
                                oRes += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPopupApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), oIT_search.StockInformation.StockInformationKey);
                            }
                            else
                            {
                                // Parts with neither kind of tracking need no popup, so the record
                                // is added at once and oRes is replaced by the rule's result.
                                oRes = RuleAddMaterialsUsageAutoRecord();
                            }
                        }
                    }



                }//if (sRBChecked.ToUpper() == "TRUE")
                else if (sRBChecked.ToUpper() == "FALSE")
                {
                    // StockArea
                    oIT_search.StockArea.StockArea = oIT.StockArea.StockArea;
                    oIT_search.StockArea.IsDeleted = 0;
                    // The non-issue path checks the same stock area rules but skips location and
                    // stock information, and reads the part number from oIT.Part.
                    oRes = oIT_search.StockArea.Load();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("InvalidStockArea"));
                    }
                    else if (false == oIT_search.StockArea.HasStockAreaAccess())
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebStockArea"), LoadLocalString("NoStockAreaAccess"));
                    }
                    // Part
                    oIT_search.Part.PartNumber = oIT.Part.PartNumber;
                    oIT_search.Part.IsDeleted = 0;
                    oRes += oIT_search.Part.LoadByID();
                    if (true == oRes.IsNoDataFound)
                    {
                        bLocationValide = false;
                        SetValidationMessage(GetDecoratedName("ebPartNumber"), LoadLocalString("InvalidPart"));
                    }

                    if (oRes.IsSuccess)
                    {
                        if (bLocationValide)
                        {
                            bool bIsSerialized = oIT_search.Part.IsSerialized;
                            bool bIsLotTracked = oIT_search.Part.IsTrackedByLotNumber;
                            if (bIsSerialized || bIsLotTracked)
                            {
                                // The quantity entered on oIT is passed with the PartKey, so the
                                // tracked-part applet receives both the part and the quantity
                                // recorded.
                                double dRecordedTotalQuantity = oIT.Quantity;
                                if (bIsSerialized && !bIsLotTracked)
                                {
                                    oRes += CallChildApplet("Welririx.Inventory.Transactions.SerializedPartApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), dRecordedTotalQuantity, oIT_search.Part.PartKey);
                                }
                                else if (!bIsSerialized && bIsLotTracked && bIsLotTracked)
                                {
                                    oRes += CallChildApplet("Welririx.Inventory.Transactions.LotTrackedPartApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), dRecordedTotalQuantity, oIT_search.Part.PartKey);
                                }
                                else if (bIsSerialized && bIsLotTracked != false)
                                {
                                    // Reached only when both flags are set, so the
                                    // serialized-and-lot-tracked applet opens here.
                                    if (bIsLotTracked)
                                    {
                                        oRes += CallChildApplet("Welririx.Inventory.Transactions.SerializedLotTrackedPartApplet", new EventDelegate(ReturnFromPreAddMatUsageAutoRecord), dRecordedTotalQuantity, oIT_search.Part.PartKey);
                                    }
                                }

                            }
                            else
                            {
                                // Untracked parts skip the popup and go straight to
                                // RuleAddMaterialsUsageAutoRecord.
                                oRes = RuleAddMaterialsUsageAutoRecord();
                            }
                        }

                    }
                }//else if (sRBChecked.ToUpper() == "FALSE")


            }

            return oRes;
        }


        /// <summary>
        /// Completes PreAddMaterialsUsageAutoRecord after a tracked-part popup. The rbIssue setting
        /// decides the shape of the argument: a GridState when TRUE, a session key string when
        /// FALSE.
        /// </summary>
        public Welririx.Core.Result ReturnFromPreAddMatUsageAutoRecord(params object[] info)
        {
            Result oRes = Result.Success;
            String sRBChecked = (GetControlValueContaining("rbIssue")).ToString();
            if (sRBChecked.ToUpper() == "TRUE")
            {
                // Serialized one .
                if (info != null && info.Length > 0 && info[0] is GridState)
                {
                    GridState gs = (GridState)info[0];
                    if (gs != null && gs.SelectedRows.Count > 0)
                    {
                        IIssueTransaction oIT = (IIssueTransaction)CompList.GetByID("IssueTransaction");
                        if (null != oIT)
                        {
                            object[,] grids_PSN;

                            bool bSerial, bLotTracked;

                            // The part's flags are read again from the part catalog by
                            // oIT.Part.PartNumber, so the grid columns are read in the layout that
                            // matches that part's tracking.
                            oRes = LoadTrackedInfo(oIT.Part.PartNumber, out bSerial, out bLotTracked);
                            grids_PSN = GetTrackedInfo(gs, bSerial, bLotTracked);

                            // grids_PSN is null when the part is neither serialized nor lot
                            // tracked, or when the part was not found. In that case TrackedParts
                            // is not set and no record is added.
                            if (oRes.IsSuccess && grids_PSN != null)
                            {
                                oIT.TrackedParts = grids_PSN;
                                oRes = RuleAddMaterialsUsageAutoRecord();
                            }

                        }//if (null != oIT)
                    }//if (gs != null && gs.SelectedRows.Count > 0)
                }//if (info != null && info.Length > 0 && info[0] is GridState)
            }//if (sRBChecked.ToUpper() == "TRUE")
            else if (sRBChecked.ToUpper() == "FALSE")
            {
                if (info != null && info.Length > 0 && info[0] is string)
                {
                    String sTransactionSessionKey = (String)info[0];
                    // The popup returns only a key. The tracked-part array itself is fetched from
                    // the database session under that key and cast to object[,].
                    object objTrackedParts = UI.Web.SessionUtils.GetDatabaseSessionValue(this.VContext.Session, this.CurrentUser, sTransactionSessionKey);

                    IIssueTransaction oIT = (IIssueTransaction)CompList.GetByID("IssueTransaction");
                    if (objTrackedParts != null && null != oIT)
                    {
                        object[,] grids_PSN = (object[,])objTrackedParts;
                        // OverrideSerial is set before TrackedParts is assigned and the rule runs.
                        oIT.OverrideSerial = true;
                        oIT.TrackedParts = grids_PSN;
                        // oRes has not changed since it was initialised, so this test always
                        // passes and the rule runs whenever the array and oIT are present.
                        if (oRes.IsSuccess)
                        {
                            oRes = RuleAddMaterialsUsageAutoRecord();
                        }
                    }

                }//if (info != null && info.Length > 0 && info[0] is string)
            }//else if (sRBChecked.ToUpper() == "FALSE")

            return oRes;
        }


        /// <summary>
        /// With the input gs, fill a 2D data member[,] to store the Serial Number and Lot number based on bIsSerialized and bIsLotTracked
        /// 
        /// </summary>
        /// <param name="gs"></param>
        /// <param name="bIsSerialized"></param>
        /// <param name="bIsLotTracked"></param>
        /// <returns></returns>
        private object[,] GetTrackedInfo(GridState gs, bool bIsSerialized, bool bIsLotTracked)
        {
            // Stays null until a row matches one of the tracking cases. An empty selection, or a
            // part with neither flag, returns null.
            object[,] grids = null;
            int iIndex = 0;

            // iIndex rises once per selected row, so row n of the selection fills row n of the
            // array. Cell 0 of each grid row is never read.
            foreach (GridState.GridRow row in gs.SelectedRows)
            {
                if (bIsSerialized && !bIsLotTracked)
                {
                    if (grids == null)
                    {
                        // The array is allocated on the first row and sized by SelectedRows.Count.
                        // For example, two serialized rows give a [2,2] array in which grids[1,0]
                        // is the second serial number.
                        grids = new Object[gs.SelectedRows.Count, 2]; // Serial Number + Expiration Date
                    }
                    string sSerNumber = Core.Converter.CastToString(row.Cells[1].Value);
                    grids[iIndex, 0] = sSerNumber;

                    object objExpirationDate = row.Cells[2].Value;
                    // An empty or null expiration leaves that slot null. Only non-empty values are
                    // converted to DateTime.
                    if (null != objExpirationDate && objExpirationDate.ToString() != "")
                    {
                        grids[iIndex, 1] = Convert.ToDateTime(objExpirationDate);
                    }
                }
                else if (!bIsSerialized && bIsLotTracked != false)
                {
                    if (grids == null)
                    {
                        // For lot-only parts the grid columns are read as lot at cell 1, quantity
                        // at cell 3 and expiration at cell 4, and cell 2 is skipped.
                        grids = new Object[gs.SelectedRows.Count, 3]; // Lot Number + Quantity + Expiration Date
                    }
                    string sLotNumber = Core.Converter.CastToString(row.Cells[1].Value);
                    double dQuantity = Core.Converter.CastToDouble(row.Cells[3].Value);
                    grids[iIndex, 0] = sLotNumber;
                    grids[iIndex, 1] = dQuantity;

                    object objExpirationDate = row.Cells[4].Value;
                    if (null != objExpirationDate && objExpirationDate.ToString() != "")
                    {
                        grids[iIndex, 2] = Convert.ToDateTime(objExpirationDate);
                    }
                }
                else if (bIsSerialized != false)
                {
                    if (bIsLotTracked != false)
                    {
                        if (grids == null)
                        {
                            // For parts that are both serialized and lot tracked, the row holds
                            // serial at cell 1, lot at cell 2 and expiration at cell 3.
                            grids = new Object[gs.SelectedRows.Count, 3]; // Serial Number + Lot Number + Expiration Date
                        }
                        string sSerNumber = Core.Converter.CastToString(row.Cells[1].Value);
                        string sLotNumber = Core.Converter.CastToString(row.Cells[2].Value);
                        grids[iIndex, 0] = sSerNumber;
                        grids[iIndex, 1] = sLotNumber;

                        object objExpirationDate = row.Cells[3].Value;
                        if (null != objExpirationDate && objExpirationDate.ToString() != "")
                        {
                            grids[iIndex, 2] = Convert.ToDateTime(objExpirationDate);
                        }
                    }
                }

                iIndex++;
            }


            return grids;
        }

        protected Result LoadTrackedInfo(string sPartNumber, out bool bIsSerialized, out bool bIsLotTracked)
        {
            Welririx.Core.Result oRes = Welririx.Core.Result.Success;
            // Both flags default to false, so an unknown or deleted part is treated as untracked,
            // and GetTrackedInfo then returns null.
            bIsSerialized = false;
            bIsLotTracked = false;

            IPartCatalog oPartCatalog_search = (IPartCatalog)NewComponent(typeof(PartCatalog).FullName);


            oPartCatalog_search.PartNumber = sPartNumber;
            oPartCatalog_search.IsDeleted = 0;
            // Only non-deleted catalog entries with this part number are looked up. The load
            // result is returned so the caller can check it.
            oRes = oPartCatalog_search.LoadByID();
            // The flags are copied only when the load succeeded and actually found a row.
            if (oRes.IsSuccess && !oRes.IsNoDataFound)
            {
                bIsSerialized = oPartCatalog_search.IsSerialized;
                bIsLotTracked = oPartCatalog_search.IsTrackedByLotNumber;
            }
            return oRes;
        }

        private Welririx.Core.Result ClearAssetControl()
        {
            Result oRes = Result.Success;
            // Follows the same pattern as ClearBudgetNumbers: each child delegate whose applet ID
            // contains the AssetControl type name is instantiated and sent the ClearAssetControl
            // command.
            ValidateChildApplets();
            VisualApplet oChildApplet;
            foreach (VisualDelegate delegateChild in (List<VisualDelegate>)this.ChildDelegates)
            {
                if (delegateChild.AppletID.Contains("Welririx.AssetManagement.AssetControl"))
                {
                    // Reassigned for each match, so the result returned belongs to the last
                    // matching child applet.
                    oRes = VisualApplet.GetAppletInstance(
                        out oChildApplet,
                        new Welririx.UI.Web.VisualContext(
                            null,
                            this.Page,
                            null,
                            delegateChild.AppletID,
                            delegateChild.Moniker,
                            this.VContext.Data));

                    if (oRes.IsSuccess)
                    {
                        oRes += oChildApplet.Execute("ClearAssetControl");
                    }
                }
            }

            return oRes;
        }


    }//public class CRMCostsAddApplet : VisualApplet
}//namespace 
