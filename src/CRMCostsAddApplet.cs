/*
 * Backs a web page for recording costs against a service request. InitView puts the service
 * request into CompList under "ServiceRequest" and opens either the general costing page or the
 * new-schedules-only page. SetDefaultValues clears CompList, registers blank cost components, an
 * issue transaction and the usage group types valid today, and seeds state values such as
 * CostingMethod. InitialLoad picks the page mode from m_bCostNewScheduleOnly, which is kept in
 * state values by SaveStateSettings and RetrieveStateSettings. The grid loaders turn the request's
 * costs into DataTables for the page grids, RuleAddResource and RuleAddAll dispatch on the
 * cost-type dropdown, and BudgetPopup with its close callback writes a chosen budget number into
 * the control that opened the popup.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Linq.Expressions;

using Welririx.Collections;
using Welririx.UI.Web.Applets;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.Core.Business;
using Core.Security;
using Welririx.Core.Configuration;
using CRM.Events;
using Welririx.Inventory;
using Welririx.Resources;
using Welririx.Reporting;
using Welririx.Core.Data;
using Welririx.ResourcesManager.Scheduling;

namespace Welririx.CRM
{
    /// <summary>
    /// Information about the CRMCostsAdd Applet
    /// </summary>
    public partial class CRMCostsAddApplet : VisualApplet
    {
        #region Constant Variables
        protected const int CreateIssTranAccessID = 6971;
        protected const int ReturnFromIssTranAccessID = 6978;
        protected const string CostTransactionName = "AddSRCost";
        #endregion

        #region Applet Members
        /// <summary>
        /// True only after InitView(int) has opened the new-schedules-only page; InitialLoad reads
        /// it to run schedule selection instead of filling the cost-type dropdown. It is written to
        /// state in SaveStateSettings and read back in RetrieveStateSettings.
        /// </summary>
        private bool m_bCostNewScheduleOnly;
        /// <summary>
        /// This class only round-trips this flag through state in SaveStateSettings and
        /// RetrieveStateSettings; it never sets or reads it otherwise.
        /// </summary>
        private bool m_bSetVehicleFieldsAfterAssetInlinePopup;
        #endregion

        #region Applet Constructor
        /// <summary>
        /// Public Constructor - Instantiates the Applet
        /// </summary>
        public CRMCostsAddApplet()
        {
        }
        #endregion

        #region View Properties

        /// <summary>
        /// Gets the configuration file to use for the menu controller
        /// </summary>
        protected string MenuConfigFile
        {
            get { return "CRMCosting.config"; }
        }

        /// <summary>
        /// Saved State value to determine pop-up source
        /// </summary>
        protected string SessionPopupSource
        {
            get
            {
                // Appending "_SOURCE" to the context's InstanceId gives each applet instance its
                // own state key, so two open costing pages do not share one pop-up source value.
                return ((Welririx.Core.Context)VContext).InstanceId + "_SOURCE";
            }
        }
        #endregion

        #region PageInitialisation
        /// <summary>
        /// Loads the service request and shows the costing page.
        /// </summary>
        /// <param name="bNewWindow">Whether to open the page in a new window</param>
        /// <param name="sr">A service request or a service request number</param>
        /// <returns>Result</returns>
        public Result InitView(bool bNewWindow, object sr)
        {
            Result result = Result.Success;

            // An IServiceRequest argument is loaded by its own key and registered as is. An int
            // argument is taken as a service request number for a new component. Any other type,
            // including null, registers nothing, but the page is still opened below.
            if (sr is IServiceRequest)
            {
                ((IComponent)(IServiceRequest)sr).LoadByKey();
                // The Result from LoadByKey is not kept in this overload, so a failed load still
                // opens the page.
                this.CompList.Add((IComponent)(IServiceRequest)sr, "ServiceRequest");
            }
            else if (sr is int)
            {
                IServiceRequest oSR = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest");
                oSR.ServiceRequestNumber = (int)sr;
                ((IComponent)oSR).LoadByKey();

                this.CompList.Add((IComponent)oSR, "ServiceRequest");
            }

            if (bNewWindow)
            {
                // A new 800 by 636 window is opened; otherwise the current view is switched to the
                // same page.
                result = OpenWindow(PagePath + PAGEURL, 800, 636);
            }
            else
            {
                result = SetViewPage(PagePath + PAGEURL);
            }
            return result;
        }

        /// <summary>
        /// Loads the service request and opens the new schedules only costing page.
        /// </summary>
        /// <param name="iServiceRequestNumber">The service request number</param>
        /// <returns>Result</returns>
        public Result InitView(int iServiceRequestNumber)
        {
            Result result = Result.Success;

            IServiceRequest oSR = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest");
            oSR.ServiceRequestNumber = iServiceRequestNumber;
            // Unlike the two-argument overload, load failures are added into the returned Result
            // here, though the page is still opened afterwards.
            result += ((IComponent)oSR).LoadByKey();

            this.CompList.Add((IComponent)oSR, "ServiceRequest");

            result += OpenWindow(PagePath + "/CRMCostNewSchedulesOnly.aspx", 800, 636);
            // Set after the window is requested; InitialLoad reads this flag to choose the
            // schedules-only path rather than building the cost-type dropdown.
            m_bCostNewScheduleOnly = true;

            return result;
        }

        /// <summary>
        /// Sets the display page for Editability
        /// </summary>
        /// <returns>Result</returns>
        public override Result InitView()
        {
            Result result = Result.Success;

            result = SetViewPage(PagePath + PAGEURL);

            return result;
        }
        #endregion

        #region RuleSet Sequences

        /// <summary>
        /// 1.13.1. Sets Default Values
        /// </summary>
        /// <returns></returns>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;

            try
            {
                // Each later step runs only if everything before it succeeded, so a failed base
                // call leaves CompList untouched.
                res = base.SetDefaultValues();

                // Clearing CompList removes every component registered earlier, so anything added
                // before this call, such as a service request, is gone afterwards.
                if (res.IsSuccess)
                    res = CompList.Clear();

                if (res.IsSuccess)
                {
                    // "No Checks" is the default costing method. RuleAddResource reads it to
                    // choose among the three material-adding rules, and LoadCurrentUsagesGrid
                    // passes it to SummarizeServiceRequestCosts.
                    SaveStateValue("CostingMethod", "No Checks");
                    SaveStateValue("SelectToBeDeletedMatCost", null);
                    SaveStateValue("CheckIssuesIssueTransaction", null);
                    // The remaining keys start empty, zero or false; CleanUpStateSettings clears
                    // all of them again.
                    SaveStateValue("CheckIssuesIssueTransactionQuantity", 0);
                    SaveStateValue("InUsageGroupGrid", false);
                    ILaborInspectionCost oLabor = (ILaborInspectionCost)NewComponent("Welririx.CRM.LaborInspectionCost");
                    CompList.Add(oLabor, "LaborInspectionCost");

                    IVehicleInspectionCost oVehilce = (IVehicleInspectionCost)NewComponent("Welririx.CRM.VehicleInspectionCost");
                    CompList.Add(oVehilce, "VehicleInspectionCost");

                    IPlantEquipmentInspectionCost oEquiment = (IPlantEquipmentInspectionCost)NewComponent("Welririx.CRM.PlantEquipmentInspectionCost");
                    CompList.Add(oEquiment, "PlantEquipmentInspectionCost");

                    IFleetEquipmentInspectionCost oFEquiment = (IFleetEquipmentInspectionCost)NewComponent("Welririx.CRM.FleetEquipmentInspectionCost");
                    CompList.Add(oFEquiment, "FleetEquipmentInspectionCost");

                    IContractorInspectionCost oContractor = (IContractorInspectionCost)NewComponent("Welririx.CRM.ContractorInspectionCost");
                    CompList.Add(oContractor, "ContractorInspectionCost");

                    IToolInspectionCost oTool = (IToolInspectionCost)NewComponent("Welririx.CRM.ToolInspectionCost");
                    CompList.Add(oTool, "ToolInspectionCost");

                    IExtraItemInspectionCost oExtraItem = (IExtraItemInspectionCost)NewComponent("Welririx.CRM.ExtraItemInspectionCost");
                    CompList.Add(oExtraItem, "ExtraItemInspectionCost");

                    IMaterialInspectionCost oMaterials = (IMaterialInspectionCost)NewComponent("Welririx.CRM.MaterialInspectionCost");
                    // The ID is "MaterialsInspectionCost", not "MaterialInspectionCost", so code
                    // looking this component up must use this exact spelling.
                    CompList.Add(oMaterials, "MaterialsInspectionCost");

                    IIssueTransaction oIssueTran = (IIssueTransaction)NewComponent("Welririx.Inventory.IssueTransaction");
                    CompList.Add(oIssueTran, "IssueTransaction");

                    // Two further labor cost components are registered under "persist" and
                    // "persist2"; only the first gets a start date, set to today with the time at
                    // midnight.
                    ILaborInspectionCost oPersist = (ILaborInspectionCost)NewComponent("Welririx.CRM.LaborInspectionCost");
                    CompList.Add(oPersist, "persist");
                    ILaborInspectionCost oPersist2 = (ILaborInspectionCost)NewComponent("Welririx.CRM.LaborInspectionCost");
                    CompList.Add(oPersist2, "persist2");
                    oPersist.ChargeDateTimeStart = DateTime.Today;

                    // Loads the usage group types in force today and registers them as
                    // "UsageGroups". Each nested group pairs a null test with a date test joined
                    // by Concatinator.Or: EffectiveDate unset or on or before today, and
                    // ExpireDate unset or after today. A type effective last month with no expiry
                    // date passes both groups, while one that expired yesterday fails the second.
                    IUsageGroupTypeCollection oUsageGroupTypes = (IUsageGroupTypeCollection)NewComponent("Welririx.ResourcesManager.Scheduling.UsageGroupTypeCollection");
                    DBOperativeCollection dboCollection = new DBOperativeCollection();
                    DBOperativeCollection dboEffDate = new DBOperativeCollection();
                    DBOperativeCollection dboExpDate = new DBOperativeCollection();
                    dboEffDate.Add<IUsageGroupType>(x => x.EffectiveDate == null);
                    dboEffDate.Add<IUsageGroupType>(x => x.EffectiveDate <= ServerApplication.GetDateToday());
                    dboCollection.Add(new IDOpNestCollection(dboEffDate, Concatinator.Or, Concatinator.None));
                    dboExpDate.Add<IUsageGroupType>(x => x.ExpireDate == null);
                    dboExpDate.Add<IUsageGroupType>(x => x.ExpireDate > ServerApplication.GetDateToday());
                    dboCollection.Add(new IDOpNestCollection(dboExpDate, Concatinator.Or, Concatinator.None));
                    oUsageGroupTypes.Load(dboCollection);
                    CompList.Add(oUsageGroupTypes, "UsageGroups");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above is turned into an error Result with code 1026
                // that carries the exception; components registered before the failure stay in
                // CompList.
                res = new Result(
                    this,
                    1026,
                    ResultSeverity.Error,
                    "There was an error while setting the Default Values on this page",
                    ex
                );
            }
            return res;
        }

        /// <summary>
        /// Customize the Page Loading Sequence
        /// </summary>
        /// <returns>Result</returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;

            result = base.InitialLoad();

            // In schedules-only mode both steps run even when the base load failed, because no
            // IsSuccess check guards them; their Results are added into the base Result.
            if (m_bCostNewScheduleOnly)
            {
                result += RuleSelectSchedules();
                result += LoadCurrentUsagesGrid();
            }
            else
            {
                if (result.IsSuccess)
                {
                    // The dropdown is filled only when the base load succeeded and the control
                    // exists on the page; a missing control leaves the result unchanged.
                    DropDownBox ddl = (DropDownBox)FindControl("DropDownBoxCostType");
                    if (ddl != null)
                    {
                        result = AddDropdownItems(ddl);
                    }
                }
            }
            return result;
        }
        #endregion

        #region StateSettings
        protected override void SaveStateSettings()
        {
            // Both fields are written before the base call, so they are stored under their own
            // names next to whatever the base class saves.
            SaveStateValue("m_bCostNewScheduleOnly", m_bCostNewScheduleOnly);
            SaveStateValue("m_bSetVehicleFieldsAfterAssetInlinePopup", m_bSetVehicleFieldsAfterAssetInlinePopup);
            base.SaveStateSettings();
        }

        protected override Result RetrieveStateSettings()
        {
            // A missing value leaves m_bCostNewScheduleOnly as it is. This keeps the true that
            // InitView(int) set when nothing has been stored yet.
            if (GetStateValue("m_bCostNewScheduleOnly") != null)
                m_bCostNewScheduleOnly = (bool)GetStateValue("m_bCostNewScheduleOnly");
            m_bSetVehicleFieldsAfterAssetInlinePopup = (bool)GetStateValue("m_bSetVehicleFieldsAfterAssetInlinePopup");
            return base.RetrieveStateSettings();
        }

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Clears every key this class writes, plus keys such as DateChargeTo, TimeCharge and
            // SV_SourceId that are not written in this class; BudgetControlID is the one
            // BudgetPopup sets.
            ClearStateValue("CostingMethod");
            ClearStateValue("SelectToBeDeletedMatCost");
            ClearStateValue("CheckIssuesIssueTransaction");
            ClearStateValue("CheckIssuesIssueTransactionQuantity");
            ClearStateValue("InUsageGroupGrid");
            ClearStateValue("m_bCostNewScheduleOnly");
            ClearStateValue("DateChargeTo");
            ClearStateValue("TimeCharge");
            ClearStateValue("SV_SourceId");
            ClearStateValue("BudgetControlID");
            ClearStateValue("m_bSetVehicleFieldsAfterAssetInlinePopup");
        }
        #endregion

        #region Load Grid Methods

        /// <summary>
        /// To get the costs that exists directly on the transaction.
        /// </summary>
        /// <returns></returns>
        public Result LoadCurrentUsagesGrid()
        {
            Result result = Result.Success;

            // A null service request leaves both paths below without work, and the method returns
            // Success.
            IServiceRequest oIServReq = (IServiceRequest)CompList.GetByID("ServiceRequest");

            bool blGridSet = false;
            // The first path uses the grid's saved GridState value found through its decorated
            // name. The Grid control found by ID is used only when that path did not apply.
            string sDecorateName = GetDecoratedName("gridResourceUsage");
            if (sDecorateName != null && sDecorateName.Length > 0)
            {
                object o = GetControlValue(sDecorateName);
                if (o is GridState && oIServReq != null)
                {
                    DataSet dsGrid;
                    // Reads the CostingMethod value seeded by SetDefaultValues, so the summary
                    // follows the same costing method as the add rules.
                    string strCostingMethod = GetStateValue("CostingMethod").ToString();
                    result += oIServReq.SummarizeServiceRequestCosts(out dsGrid, strCostingMethod);
                    if (o != null && result.IsSuccess && dsGrid != null && dsGrid.Tables.Count > 0)
                        result = ((GridState)o).AddData(dsGrid.Tables[0], false);
                    // Set even when summarizing failed, so a failed first path does not fall
                    // through to the Grid control path.
                    blGridSet = true;
                }
            }
            if (!blGridSet)
            {
                Grid oGrid = (Grid)this.FindControl("gridResourceUsage");
                if (oGrid != null && oIServReq != null)
                {
                    DataSet dsGrid;
                    string strCostingMethod = GetStateValue("CostingMethod").ToString();
                    result += oIServReq.SummarizeServiceRequestCosts(out dsGrid, strCostingMethod);
                    if (oGrid != null && result.IsSuccess && dsGrid != null && dsGrid.Tables.Count > 0)
                        result = oGrid.AddData(dsGrid.Tables[0], false);
                }
            }
            return result;
        }

        /// <summary>
        /// Populates the 'gridMaterialsUsage' grid on the Cost Details screen with all the materials to be costed.
        /// </summary>
        /// <returns></returns>
        public Result LoadAutoRecordGrid()
        {
            Result result = Result.Success;

            // Builds a 12-column table whose column names must match the gridMaterialsUsage grid.
            // gcTransactionNum is the column not in LoadCheckIssuesGrid's table.
            DataSet ds = new DataSet();
            ds.Tables.Add();
            ds.Tables[0].Columns.Add("gcCostKey", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("gcTransactionNum", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("gcStockArea", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcLocation", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcPart", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcQuantityUsed", System.Type.GetType("System.Double"));
            ds.Tables[0].Columns.Add("gcUOM", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcRate", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("gcChargeFrom", System.Type.GetType("System.DateTime"));
            ds.Tables[0].Columns.Add("gcSourceBudgetNum", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcDestBudgetNum", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcComments", System.Type.GetType("System.String"));

            DataRow row;

            IServiceRequest oSvReq = (IServiceRequest)CompList.GetByID("ServiceRequest");
            if (oSvReq != null)
            {
                bool blMixedMatCost = false;
                // Iterates the material costs already loaded on the request; unlike
                // LoadCheckIssuesGrid, this method does not call Load on the collection first.
                foreach (IMaterialInspectionCost oMatCost in oSvReq.MaterialInspectionCosts)
                {
                    row = ds.Tables[0].NewRow();
                    // A direct shipment transaction number above 1 sends the row down the
                    // direct-shipment branch. For example 5 does, while 0 or 1 uses the cost's
                    // stock information. The flag is reset on every pass, so one row's branch
                    // never carries into the next.
                    if (oMatCost.DirectShipmentTransaction.TransactionNumber > 1)
                        blMixedMatCost = true;
                    else
                        blMixedMatCost = false;

                    row["gcCostKey"] = oMatCost.CostKey;
                    row["gcPart"] = oMatCost.Part.PartNumber;
                    row["gcQuantityUsed"] = oMatCost.QuantityUsed;
                    row["gcRate"] = oMatCost.Rate;
                    row["gcChargeFrom"] = oMatCost.ChargeDateTime;
                    row["gcSourceBudgetNum"] = oMatCost.SourceBudgetKey.Code;
                    row["gcDestBudgetNum"] = oMatCost.DestinationBudgetKey.Code;
                    row["gcComments"] = oMatCost.Comments;
                    if (blMixedMatCost)
                    {
                        // Direct-shipment rows take their stock area from the shipment transaction
                        // and their unit from the part's stock unit of measure; they have no stock
                        // location, so an empty string is stored.
                        row["gcStockArea"] = oMatCost.DirectShipmentTransaction.StockArea.StockArea;
                        row["gcLocation"] = "";
                        row["gcUOM"] = oMatCost.Part.StockUnitOfMeasure.Code;
                        row["gcTransactionNum"] = oMatCost.DirectShipmentTransaction.TransactionNumber;
                    }
                    else
                    {
                        // Stock rows take area, location and issue unit of measure from the cost's
                        // stock information, and the transaction number from the cost itself.
                        row["gcStockArea"] = oMatCost.StockInformation.StockArea.StockArea;
                        row["gcLocation"] = oMatCost.StockInformation.StockLocation.LocationName;
                        row["gcUOM"] = oMatCost.StockInformation.IssueUnitOfMeasure.Code;
                        row["gcTransactionNum"] = oMatCost.TransactionNumber.TransactionNumber;
                    }
                    ds.Tables[0].Rows.Add(row);
                }

                // A live Grid control is preferred; otherwise the data goes into the grid state
                // found by a control value whose name contains "gridMaterialsUsage". Neither
                // AddData Result is kept, so the method always returns Success.
                Grid oGrid = (Grid)FindControl("gridMaterialsUsage");
                if (oGrid != null)
                    oGrid.AddData(ds.Tables[0], false);
                else
                {
                    GridState oGridState = (GridState)GetControlValueContaining("gridMaterialsUsage");
                    if (oGridState != null)
                        oGridState.AddData(ds.Tables[0], false);
                }
            }

            return result;
        }

        /// <summary>
        /// Populates the 'gridMaterialsUsage' grid with the material costs of the service request for checking issues.
        /// </summary>
        /// <returns></returns>
        public Result LoadCheckIssuesGrid()
        {
            Result result = Result.Success;
            DataSet ds = new DataSet();
            ds.Tables.Add();
            ds.Tables[0].Columns.Add("gcCostKey", System.Type.GetType("System.Int32"));
            ds.Tables[0].Columns.Add("gcStockArea", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcLocation", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcPart", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcQuantityUsed", System.Type.GetType("System.Double"));
            ds.Tables[0].Columns.Add("gcUOM", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcRate", System.Type.GetType("System.Decimal"));
            ds.Tables[0].Columns.Add("gcChargeFrom", System.Type.GetType("System.DateTime"));
            ds.Tables[0].Columns.Add("gcSourceBudgetNum", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcDestBudgetNum", System.Type.GetType("System.String"));
            ds.Tables[0].Columns.Add("gcComments", System.Type.GetType("System.String"));

            DataRow row;

            IServiceRequest oSvReq = (IServiceRequest)CompList.GetByID("ServiceRequest");
            if (oSvReq != null)
            {
                // Reloads the material costs before building rows, so the grid shows the stored
                // costs rather than what was already in memory.
                oSvReq.MaterialInspectionCosts.Load();
                bool blMixedMatCost = false;
                foreach (IMaterialInspectionCost oMatCost in oSvReq.MaterialInspectionCosts)
                {
                    row = ds.Tables[0].NewRow();
                    // The same test as in LoadAutoRecordGrid chooses direct-shipment or
                    // stock-information values, but no transaction number column is filled here.
                    if (oMatCost.DirectShipmentTransaction.TransactionNumber > 1)
                        blMixedMatCost = true;
                    else
                        blMixedMatCost = false;

                    row["gcCostKey"] = oMatCost.CostKey;
                    row["gcPart"] = oMatCost.Part.PartNumber;
                    row["gcQuantityUsed"] = oMatCost.QuantityUsed;
                    row["gcRate"] = oMatCost.Rate;
                    row["gcChargeFrom"] = oMatCost.ChargeDateTime;
                    row["gcSourceBudgetNum"] = oMatCost.SourceBudgetKey.Code;
                    row["gcDestBudgetNum"] = oMatCost.DestinationBudgetKey.Code;
                    row["gcComments"] = oMatCost.Comments;
                    if (blMixedMatCost)
                    {
                        row["gcStockArea"] = oMatCost.DirectShipmentTransaction.StockArea.StockArea;
                        row["gcLocation"] = "";
                        row["gcUOM"] = oMatCost.Part.StockUnitOfMeasure.Code;
                    }
                    else
                    {
                        row["gcStockArea"] = oMatCost.StockInformation.StockArea.StockArea;
                        row["gcLocation"] = oMatCost.StockInformation.StockLocation.LocationName;
                        row["gcUOM"] = oMatCost.StockInformation.IssueUnitOfMeasure.Code;
                    }
                    ds.Tables[0].Rows.Add(row);
                }

                // As in LoadAutoRecordGrid, the Grid control is tried first and the grid state
                // second, and the Result is Success whatever AddData returns.
                Grid oGrid = (Grid)FindControl("gridMaterialsUsage");
                if (oGrid != null)
                    oGrid.AddData(ds.Tables[0], false);
                else
                {
                    GridState oGridState = (GridState)GetControlValueContaining("gridMaterialsUsage");
                    if (oGridState != null)
                        oGridState.AddData(ds.Tables[0], false);
                }
            }

            return result;
        }
        #endregion

        #region Click Methods

        public Result RuleAddResource()
        {
            Result result = Result.Success;
            // The cost-type dropdown value picks one add rule. A value with no matching case adds
            // nothing and returns Success.
            string sresourceType = GetControlValue("DropDownBoxCostType").ToString();
            string blCheckIssuesToIssueCost;

            switch (sresourceType)
            {
                case "ServiceContract":
                    result += RuleAddContractedServicesUsage();
                    break;
                case "DirectDelivery":
                    result += RuleAddDirectDeliveryUsage();
                    break;
                case "Labor":
                    result += RuleAddLaborUsage();
                    break;
                case "ExtraItem":
                    result += RuleAddExtraItemUsage();
                    break;
                case "FleetEquipment":
                    result += RuleAddFleetEquipmentUsage();
                    break;
                case "FleetEquipmentType":
                    result += RuleAddFleetEquipmentTypeUsage();
                    break;
                case "LaborJobClass":
                    result += RuleAddJobClassUsage();
                    break;
                case "Materials":
                    // For materials, the CostingMethod state value picks the rule: "No Checks",
                    // "Auto Record" or "Check Issues". Any other value adds nothing.
                    blCheckIssuesToIssueCost = GetStateValue("CostingMethod").ToString();
                    if (blCheckIssuesToIssueCost.Equals("No Checks"))
                    {
                        result += RuleAddMaterialsUsage();
                    }
                    else if (blCheckIssuesToIssueCost.Equals("Auto Record"))
                    {
                        result += PreAddMaterialsUsageAutoRecord();
                    }
                    else if (blCheckIssuesToIssueCost.Equals("Check Issues"))
                    {
                        result += RuleAddMaterialsUsageCheckIssues();
                    }
                    break;
                case "PlantEquipment":
                    result += RuleAddPlantEquipmentUsage();
                    break;
                case "PlantEquipmentType":
                    result += RuleAddPlantEquipmentTypeUsage();
                    break;
                case "Professional":
                    result += RuleAddProfessionalUsage();
                    break;
                case "Schedules":
                    result += RuleAddSelectedSchedules();
                    break;
                case "Tool":
                    result += RuleAddToolUsage();
                    break;
                case "UsageGroup":
                    result += RuleAddSelectedGroupUsages();
                    break;
                case "Vehicle":
                    result += RuleAddVehicleUsage();
                    break;
                case "VehicleType":
                    result += RuleAddVehicleTypeUsage();
                    break;
            }

            return result;
        }

        public Result RuleAddAll()
        {
            Result result = Result.Success;

            // Only "Schedules" and "UsageGroup" have an add-all rule; any other cost type returns
            // Success without doing anything.
            String resourceType = GetControlValue("DropDownBoxCostType").ToString();
            switch (resourceType)
            {
                case "Schedules":
                    result += RuleAddAllSchedules();
                    break;
                case "UsageGroup":
                    result += RuleAddAllGroupUsages();
                    break;
            }

            return result;
        }

        public Result BudgetPopup()
        {
            Result result = Result.Success;
            // The ID of the control that raised this event is saved so that
            // OnBudgetNumberPopupAppletClosed knows which control to fill; CleanUpStateSettings
            // clears it.
            SaveStateValue("BudgetControlID", VContext.SourceID);
            // The popup receives that control's current value, and OnBudgetNumberPopupAppletClosed
            // is registered to run when it closes.
            result = CallChildApplet("Welririx.Resources.BudgetNumberPopupApplet", new EventDelegate(OnBudgetNumberPopupAppletClosed),
               GetControlValue(VContext.SourceID));
            return result;
        }

        public Result OnBudgetNumberPopupAppletClosed(params object[] keys)
        {
            Result result = Result.Success;

            // Acts only when the popup returns a GridState with at least one selected row.
            // Otherwise nothing is set and Success is returned.
            if (keys.Length > 0 && keys[0] is GridState)
            {
                GridState gridState = keys[0] as GridState;
                if (gridState.SelectedRows.Count > 0)
                {
                    // Cell index 1 of the first selected row is written into the control saved
                    // under BudgetControlID; any further selected rows are ignored.
                    result = SetControlValue((string)GetStateValue("BudgetControlID"), gridState.SelectedRows[0].Cells[1].Value);
                }
            }
            return result;
        }
        #endregion
    }
}
