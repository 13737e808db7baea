/*
 * Handles part selection, reserve and direct-shipment lookups, part details and inline
 * material-cost edits for a cost entry applet. Each lookup opens a child applet with a callback,
 * and the callback reads the returned GridState or string and copies the chosen values into
 * controls. Several methods share the "IssueTransaction" component from CompList: the part popup
 * callback writes part, area and location into it, and OnLoadPartInfo and OpenReserveTransaction
 * read those values back. The material grid rule writes the first updated grid row into the
 * service request's material costs inside a named "UpdateCost" transaction.
 */
using System;
using System.Linq;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Inventory;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CRM
{
    public partial class CRMCostsAddApplet : VisualApplet
    {
        /// <summary>
        /// Chooses between two child applets, and both report back through PartPopupClosed. Any
        /// exception is shown in an error box, and the result gathered so far is returned.
        /// </summary>
        public Result OpenPartPopup()
        {
            Result result = Result.Success;
            try
            {
                bool partPopUp = true; // this will decide if we should use the original part popup, or the one from stockinformation

                // First, look at the costing method that was configured, since this will determine what to show
                string method = GetStateValue("CostingMethod").ToString();
                // The comparisons are exact and case-sensitive, so a costing method other than the
                // three named here keeps the default and opens the original part popup.
                if (method == "No Checks")
                {
                    partPopUp = true;
                }
                else if (method == "Auto Record" || method == "Check Issues")
                {
                    // The radio value is compared after ToUpper, so "True" and "true" both select
                    // the stock-information popup.
                    string issue = GetControlValueContaining("rbIssue").ToString();
                    if (issue.ToUpper() == "TRUE")
                        partPopUp = false;
                    else
                        partPopUp = true;
                }

                // The part number is read before branching so that either popup receives it: first
                // argument to the part popup, third to the stock-information popup.
                string part = GetControlValue(GetDecoratedName("ebPartNumber")).ToString();

                if (partPopUp)
                    result += CallChildApplet("Welririx.Inventory.Setup.PartPopupApplet", new EventDelegate(PartPopupClosed), new object[] { part });
                else
                {
                    string area = GetControlValue(GetDecoratedName("ebStockArea")).ToString();
                    string location = GetControlValue(GetDecoratedName("ebLocationName")).ToString();

                    // Arguments go in the order area, location, part, then a title string. The
                    // callback is the same one the part popup uses; PartPopupClosed tells the two
                    // apart by the type of info[0].
                    result += CallChildApplet("Welririx.Inventory.Transactions.ShowAreaPartLocationApplet", 
                        new EventDelegate(PartPopupClosed), new object[] { area, location, part, "Part Number Popup" });
                }
            }
            catch (Exception e) { OpenErrorBox(e); }

            return result;
        }

        /// <summary>
        /// A GridState argument must have exactly one selected row; its location, area, part and
        /// description are copied into the shared IssueTransaction, and units of issue are then
        /// set. A string argument only puts the part number into its control. Null, empty or any
        /// other argument does nothing, and the method returns Success.
        /// </summary>
        public Result PartPopupClosed(params object[] info)
        {
            Result result = Result.Success;

            // If we're coming from the original part popup
            if (info != null && info.Length > 0 && info[0] is GridState)
            {
                GridState state = info[0] as GridState;

                // Zero or several selected rows are ignored without any message.
                if (state != null && state.SelectedRows.Count == 1)
                {
                    try
                    {
                        // We're actually only interested in anything but the stocklocation / stockarea / part information 
                        // Issue Units & Issue Factor
                        // Part Description
                        string location = state.SelectedRows[0].Cells["StockInformation.StockLocation.LocationName"].Value.ToString();
                        // This component is shared state: OnLoadPartInfo and
                        // OpenReserveTransaction later read the part, area and location written
                        // here.
                        IIssueTransaction oIT = (IIssueTransaction)CompList.GetByID("IssueTransaction");

                        // The location goes through StockInformation.StockLocation, while area and
                        // part are set directly on the transaction; OnLoadPartInfo reads them back
                        // from these same paths.
                        oIT.StockInformation.StockLocation.LocationName = location;

                        string area = state.SelectedRows[0].Cells["StockInformation.StockArea.StockArea"].Value.ToString();

                        oIT.StockArea.StockArea = area;

                        string part = state.SelectedRows[0].Cells["StockInformation.Part.PartNumber"].Value.ToString();

                        oIT.Part.PartNumber = part;

                        string partDescription = state.SelectedRows[0].Cells["StockInformation.Part.Description"].Value.ToString();
                            // PartDescription / load
                        result += SetControlValue(GetDecoratedName("ebPartDescription"), partDescription);
                        oIT.Part.Description = partDescription;

                        // Called with the values from the row just selected rather than from the
                        // controls.
                        result += SetUnitsOfIssue(part, area, location);                        
                    }
                    catch (Exception e) { OpenErrorBox(e); }
                }
            }
                // Otherwise, from the new part popup (stocktgrouppolicy list grid) which has already populated the info.  We just need to update controls.
            else if (info != null && info.Length > 0 && info[0] is string)
            {
                string part = info[0].ToString();

                result += SetControlValueContaining("ebPartNumber", part);
            }

            return result;
        }

        #region ISSUE PART, DESCRIPTION, UNITS OF ISSUE RULES
        /// <summary>
        /// Builds a fresh StockInformation from the IssueTransaction's part, area and location
        /// names, loading each with IsDeleted = 0, and fills unit of issue and description only if
        /// every load succeeded. Load failures just leave the controls unchanged, because the
        /// method returns Result.Success whatever the accumulated result holds.
        /// </summary>
        public Result OnLoadPartInfo()
        {
            Result result = Result.Success;
            IIssueTransaction oTran = (IIssueTransaction)CompList.GetByID("IssueTransaction");

            IStockInformation oInfo = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, base.CurrentUser);

            if (oInfo != null && oTran != null)
            {
                // only stockinformation where not deleted; make sure this is still an issueable hit
                if (oTran.Part.PartNumber.Trim() != "" && oTran.StockArea.StockArea.Trim() != "")
                {
                    oInfo.Part.PartNumber = oTran.Part.PartNumber;
                    oInfo.Part.IsDeleted = 0;
                    result += oInfo.Part.LoadByID();

                    oInfo.StockArea.StockArea = oTran.StockArea.StockArea;
                    oInfo.StockArea.IsDeleted = 0;
                    result += oInfo.StockArea.LoadByID();

                    oInfo.StockLocation.LocationName = oTran.StockInformation.StockLocation.LocationName;
                    // The location is assigned the area that was just loaded before its own
                    // LoadByID, since a location is matched within its area.
                    oInfo.StockLocation.StockArea = oInfo.StockArea;
                    oInfo.StockLocation.IsDeleted = 0;
                    result += oInfo.StockLocation.LoadByID();

                    oInfo.IsDeleted = 0;
                    // The stock information record itself is loaded last, after its part, area and
                    // location have been filled in.
                    result += oInfo.LoadByID();

                    // Results are accumulated with +=, so one failed load among the four skips
                    // both control updates.
                    if (result.IsSuccess)
                    {
                        result += SetControlValue(GetDecoratedName("ebUnitOfIssue"), oInfo.IssueUnitOfMeasure.Code);
                        result += SetControlValue(GetDecoratedName("ebPartDescription"), oInfo.Part.Description);
                    }
                }
                else
                {
                    // Blank part or area clears both dependent controls, so stale values are not
                    // left showing.
                    result += SetControlValue(GetDecoratedName("ebUnitOfIssue"), "");
                    result += SetControlValue(GetDecoratedName("ebPartDescription"), "");
                }
            }

            return Result.Success;
        }
        #endregion

        #region [RESERVE TRANSACTION] RULES
        /// <summary>
        /// Resolves the stock information for the part, area and location typed in the controls,
        /// and opens the reserve lookup for that record only when a matching record exists.
        /// </summary>
        public Result OpenReserveTransaction()
        {
            Result result = Result.Success;

            string partNum = (string)GetControlValueContaining("ebPartNumber");
            string stockArea = (string)GetControlValueContaining("ebStockArea");
            string sLocation = (string)GetControlValueContaining("ebLocationName");

            IIssueTransaction oIT = (IIssueTransaction)CompList.GetByID("IssueTransaction");

            if (oIT != null)
            {
                // An empty area or part skips its load, so the transaction keeps whatever area or
                // part it already held, and the key queries below use those keys.
                if (stockArea != null && stockArea.ToString().Length > 0)
                {
                    oIT.StockArea.IsDeleted = 0;
                    oIT.StockArea.StockArea = stockArea;
                    result += oIT.StockArea.LoadByID();
                }

                if (partNum != null && partNum.ToString().Length > 0)
                {
                    oIT.Part.IsDeleted = 0;
                    oIT.Part.PartNumber = Converter.CastToString(partNum);
                    result += oIT.Part.LoadByID();
                }
                
                // A null or empty location becomes a single space, so the query compares against
                // the name " " rather than an empty name.
                sLocation = string.IsNullOrEmpty(sLocation) ? " " : sLocation;
                IStockLocation oLocation = NewComponent<IStockLocation>();
                // The location query uses the area key loaded above. The stock information query
                // below then needs that location's key together with the part and area keys.
                result += oLocation.Load(location => location.StockArea.StockAreaKey == oIT.StockArea.StockAreaKey
                                                    && location.LocationName == sLocation
                                                    && location.IsDeleted == 0);
                result += oIT.StockInformation.Load(info => info.Part.PartKey == oIT.Part.PartKey
                                                    && info.StockArea.StockAreaKey == oIT.StockArea.StockAreaKey
                                                    && info.StockLocation.StockLocationKey == oLocation.StockLocationKey
                                                    && info.IsDeleted == 0);


                // If no stock information matches, nothing opens and that result goes back to the
                // caller. Otherwise result is replaced by the child-applet call's own result.
                if (result.IsSuccess && !result.IsNoDataFound)
                {
                    result = CallChildApplet("Welririx.Inventory.Transactions.ReserveTransactionLookupApplet", new EventDelegate(OnReserveTransactionSelected)
                                                , new object[] { oIT.StockInformation.StockInformationKey });                   
                }
            }

            return result;
        }
        /// <summary>
        /// The reserve lookup calls back here. It loads the chosen reserve transaction, then loads
        /// its stock information by key, and fills five controls from them.
        /// </summary>
        public Result OnReserveTransactionSelected(params object[] obj)
        {
            Result result = Result.Success;

            if (obj != null && obj.Length > 0 && obj[0] is GridState)
            {
                GridState state = (GridState)obj[0];
                if (state != null && state.SelectedRows.Count > 0)
                {
                    IPartReserveTransaction oRT = (IPartReserveTransaction)ServerApplication.NewComponent("Welririx.Inventory.PartReserveTransaction", null, CurrentUser);
                    if (oRT != null)
                    {
                        try
                        {
                            // Each row overwrites TransactionNumber, so with rows "12" and "15"
                            // selected only 15 is loaded.
                            foreach (GridState.GridRow row in state.SelectedRows)
                            {
                                // A cell value that is not an integer makes int.Parse throw; the
                                // catch below shows the error and the controls stay unchanged.
                                oRT.TransactionNumber = int.Parse(row.Cells["PartReserveTransaction.TransactionNumber"].Value.ToString());
                            }

                            result = oRT.LoadByKey();

                            if (result.IsSuccess)
                            {
                                IStockInformation oSI = (IStockInformation)ServerApplication.NewComponent("Welririx.Inventory.StockInformation", null, CurrentUser);
                                if (oSI != null)
                                {
                                    oSI.StockInformationKey = oRT.StockInformation.StockInformationKey;
                                    result = oSI.LoadByKey();

                                    if (result.IsSuccess)
                                    {
                                        string stockArea = oSI.StockArea.StockArea;
                                        string partNumber = oSI.Part.PartNumber;
                                        string partDescription = oSI.Part.Description;
                                        string locationName = oSI.StockLocation.LocationName;

                                        SetControlValueContaining("ebResTransNumber", oRT.TransactionNumber.ToString());
                                        SetControlValueContaining("ebStockArea", stockArea);
                                        SetControlValueContaining("ebPartNumber", partNumber);
                                        SetControlValueContaining("ebPartDescription", partDescription);
                                        SetControlValueContaining("ebLocationName", locationName);

                                        IIssueTransaction oIT = (IIssueTransaction)CompList.GetByID("IssueTransaction");
                                        // Only the location name is written back to the shared
                                        // transaction; area and part go into the controls only.
                                        oIT.StockInformation.StockLocation.LocationName = locationName;
                                    }
                                }
                            }
                        }
                        catch (Exception e) { OpenErrorBox(e); }
                    }
                }
            }
            // Set on every path, including when nothing was selected or a load failed.
            PerformToWindow = false;
            return result;
        }
        #endregion

        #region [DIRECT SHIPMENT] RULES
        /// <summary>
        /// Reads part and area from the controls but passes them to the lookup as area first, then
        /// part.
        /// </summary>
        public Result OpenDirectShipmentTransaction()
        {
            Result result = Result.Success;

            string partNum = GetControlValueContaining("ebPartNumber").ToString();
            string stockArea = GetControlValueContaining("ebStockArea").ToString();

            result = CallChildApplet("Welririx.Inventory.Transactions.DirectShipmentLookupApplet", new EventDelegate(OnDirectShipmentTransactionSelected)
                                        , new object[] { stockArea, partNum });           

            return result;
        }
        /// <summary>
        /// Works like the reserve callback but loads a TransactionListing. It fills four controls
        /// and writes nothing to the shared IssueTransaction or the location control.
        /// </summary>
        public Result OnDirectShipmentTransactionSelected(params object[] obj)
        {
            Result result = Result.Success;
            if (obj != null && obj.Length > 0 && obj[0] is GridState)
            {
                GridState state = (GridState)obj[0];
                if (state != null && state.SelectedRows.Count > 0)
                {
                    ITransactionListing oTL = (ITransactionListing)ServerApplication.NewComponent("Welririx.Inventory.TransactionListing", null, CurrentUser);
                    if (oTL != null)
                    {
                        try
                        {
                            // With several selected rows, the last row's transaction number wins.
                            foreach (GridState.GridRow row in state.SelectedRows)
                            {
                                oTL.TransactionNumber = Converter.CastToInt(row.Cells["TransactionListing.TransactionNumber"].Value);
                            }

                            result = oTL.LoadByKey();

                            if (result.IsSuccess)
                            {
                                string stockArea = oTL.StockArea.StockArea;
                                string partNumber = oTL.Part.PartNumber;
                                string partDescription = oTL.Part.Description;

                                SetControlValueContaining("ebDirectShip", oTL.TransactionNumber.ToString());
                                SetControlValueContaining("ebStockArea", stockArea);
                                SetControlValueContaining("ebPartNumber", partNumber);
                                SetControlValueContaining("ebPartDescription", partDescription);     
                            }
                        }
                        catch (Exception e) { OpenErrorBox(e); }
                    }
                }
            }
            // Set on every path, as in the reserve callback.
            PerformToWindow = false;
            return result;
        }
        #endregion

        #region INLINE GRID RULES
        /// <summary>
        /// After a grid edit, update the cost component 
        /// </summary>
        /// <param name="info">inline context</param>
        /// <returns> Result </returns>
        public Result RuleUpdateMaterialGrid(params object[] info)
        {
            // Only the first updated row is processed. Its gcCostKey is looked up in the service
            // request's MaterialInspectionCosts; if a match is found that component is edited,
            // otherwise the freshly created input receives the values.
            Result result = Result.Success;
            string gridName = GetDecoratedName("gridMaterialsUsage");
            GridState gridState = null;
            if (gridName != null)
                gridState = (GridState)GetControlValue(gridName);

            if (gridState != null)
            {
                IServiceRequest sr = (IServiceRequest)CompList.GetByID("ServiceRequest");
                IMaterialInspectionCost input = (IMaterialInspectionCost)this.NewComponent("Welririx.CRM.MaterialInspectionCost");

                int updateKey = 1;
                int updateCnt = 0;
                IComponent updateCost = null;

                // Needs at least one updated row and a gcCostKey cell that holds an int, since the
                // value is cast directly.
                updateKey = (int)gridState.UpdatedRows[0].Cells["gcCostKey"].Value;
                result = sr.MaterialInspectionCosts.FindByKey(updateKey, ref updateCost, ref updateCnt);
                if (updateCost != null)
                {
                    input = (IMaterialInspectionCost)updateCost;
                }

                if (result.IsSuccess && input != null)
                {
                    input.Part.PartNumber = (string)gridState.UpdatedRows[0].Cells["gcStocklessPart"].Value;
                    // An empty or single-space part number skips the part load and sets PartKey to
                    // 1 instead.
                    if (!input.Part.PartNumber.Equals("") && !input.Part.PartNumber.Equals(" "))
                    {
                        result = input.Part.LoadByID();
                    }
                    else
                    {
                        input.Part.PartKey = 1;
                    }
                    // These direct casts need the cells to hold a double, a DateTime and a string
                    // respectively.
                    input.QuantityUsed = (double)gridState.UpdatedRows[0].Cells["gcQuantityUsed"].Value;
                    input.ChargeDateTime = (System.DateTime)gridState.UpdatedRows[0].Cells["gcChargeFrom"].Value;
                    input.Comments = (string)gridState.UpdatedRows[0].Cells["gcComments"].Value;

                    // Each budget gets a new BudgetNumber component looked up by code. The Load
                    // results are not added to result, so an unmatched code does not stop the
                    // update.
                    input.SourceBudgetKey = (Welririx.Resources.IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
                    input.SourceBudgetKey.Code = gridState.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();
                    input.SourceBudgetKey.Load();

                    input.DestinationBudgetKey = (Welririx.Resources.IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
                    input.DestinationBudgetKey.Code = gridState.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
                    input.DestinationBudgetKey.Load();

                    // The rate is found by scanning column IDs; if no gcRate column is present,
                    // Rate keeps its previous value.
                    foreach (GridState.GridCell cell in gridState.UpdatedRows[0].Cells)
                    {
                        if (cell.Column.ID.Equals("gcRate"))
                        {
                            input.Rate = (decimal)(cell.Value);
                        }
                    }


                    // The "UpdateCost" transaction begins only if the part load, when it ran,
                    // succeeded.
                    if (result.IsSuccess)
                        result = input.BeginTransaction("UpdateCost");

                    if (result.IsSuccess)
                    {
                        result = input.Update();
                        // The collection reload and grid refresh run even when Update failed, and
                        // both happen before the commit or rollback below.
                        sr.MaterialInspectionCosts.Load();
                        gridState.Refresh(true);
                    }

                    // Commits when both begin and update succeeded. Otherwise it rolls back,
                    // including when BeginTransaction itself failed.
                    if (result.IsSuccess)
                        result = input.CommitTransaction("UpdateCost");
                    else
                        input.RollBackTransaction("UpdateCost");
                }
            }

            return result;
        }

        #endregion
    }
}
