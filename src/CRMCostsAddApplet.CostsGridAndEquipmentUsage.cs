/*
 * Builds the service-request cost menu from the ResourceUsage configuration and records extra
 * item, fleet equipment, plant equipment and labor usage against the current service request. The
 * extra item, fleet and plant paths follow one pattern: check the charge fields, open a
 * service-request transaction named by CostTransactionName, and pass a ResourceUsageParams plus a
 * record callback to ResourceUsageUtils.ResourceUsageDateAndTimeCosting. That helper calls back
 * with a charge start and end, a day count and an hour percentage, and the callback builds one
 * cost component from a template held in CompList, derives its quantity, rate and total, and adds
 * it in its own transaction. The CompList components "persist" (charge dates, rate, hours, budget
 * keys) and "persist2" (charge times) are read by every path, and the state values DateChargeTo
 * and TimeCharge decide which of them are blanked afterwards.
 */
using System;
using System.Web.UI;
using Welririx.AssetManagement;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.ConfigurationNew.Derived.ResourceUsage;
using Welririx.Core.Security;
using Welririx.Core.Util;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.WorkManagement;

namespace Welririx.CRM
{
	public partial class CRMCostsAddApplet : VisualApplet
	{
        #region Dropdown Handlers
        
        /// <summary>
        /// Fills the cost-type dropdown from the service-request section of the ResourceUsage
        /// config, keeping the configured menu order. If the config or the section is missing,
        /// nothing is added, no page is swapped and Success is returned.
        /// </summary>
        private Result AddDropdownItems(DropDownBox ddb)
        {
            Result res = Result.Success;
            
            ResourceUsageConfig resourceUsageConfig = (ResourceUsageConfig)ServerApplication.ConfigContext.GetConfig("ResourceUsage");
            if (resourceUsageConfig != null)
            {
                SectionConfigElement serviceRequestSection = resourceUsageConfig.Config.GetSectionServiceRequest();
                if (serviceRequestSection != null)
                {
                    string costingMethod = serviceRequestSection.CostingMethod.Type;
                    // A null or empty costing method is treated as "No Checks", so the Materials
                    // rule below only applies when the config explicitly says "Auto Record".
                    if (costingMethod == null || costingMethod == "")
                    {
                        costingMethod = "No Checks";
                    }
                    
                    // Stored in applet state under CostingMethod so other handlers can read the
                    // resolved value, including the "No Checks" default.
                    SaveStateValue("CostingMethod", costingMethod);

                    foreach (ItemConfigElement configuredItem in serviceRequestSection.Menu.Items)
                    {
                        string name = configuredItem.Name;
                        string id = configuredItem.Id;
                        int accessId = configuredItem.AccessId;
                        DropDownItem item = new DropDownItem(name, id, null);

                        // Only add items that the user has permissions for.
                        if (name == "Materials" && costingMethod == "Auto Record" && !CurrentUser.HasAccess(CreateIssTranAccessID))
                        {
                            // dont add Materials
                        }
                        else if (CurrentUser.HasAccess(accessId))
                        {
                            // An item is added only when the user has its configured AccessId.
                            // Materials additionally needs CreateIssTranAccessID when the costing
                            // method is "Auto Record", even if its own AccessId passes.
                            ddb.AddItem(item);
                        }
                    }
                }
            }

            // res is never changed above, so this depends only on whether any item survived the
            // access checks; with an empty list the details page stays as it is.
            if (res.IsSuccess && ddb.Items.Count > 0)
            {
                // Shows the first added item's page, when at least one item passed the access
                // checks.
                res = SwapDetailsPage(ddb.Items[0].Value);
            }

            return res;
        }
        #endregion

        #region XML Handling
        
        /// <summary>
        /// Maps the virtual path with Server.MapPath and loads it into a new XmlDocument. Failures
        /// are returned as Results rather than thrown: 46002 when the file does not exist, 46001
        /// when opening fails, 46000 when the XML does not parse.
        /// </summary>
        private Result LoadXMLDomFromFile(string FileName, ref System.Xml.XmlDocument OutDoc)
		{
			Result res = Result.Success;
			// Cleared first so a caller sees null when the file is missing or cannot be opened. On
			// a parse failure OutDoc has already been replaced by the new, unloaded document, so
			// callers should check the Result, not only null.
			OutDoc = null;

			string fullPath = Page.Server.MapPath(FileName);

            if (System.IO.File.Exists(fullPath))
			{
				// Open the file and read the XML into an XML doc.
				try
				{	
					System.IO.FileStream Fstream = null;
					// FileShare.ReadWrite lets the file be opened even while another process has
					// it open for writing.
					Fstream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                    try
                    {
                        OutDoc = new System.Xml.XmlDocument();
                        // With no resolver, external DTDs and entities referenced by the file are
                        // not fetched while loading.
                        OutDoc.XmlResolver = null;
                        OutDoc.Load(Fstream);
                    }
                    catch (System.Xml.XmlException x)
                    {
						res = new Result(46000L,
										 ResultSeverity.Error,
										 "Menu configuration error: Failed to parse xml from "+ fullPath +" ."+ x.Message, x);
                    }
                    Fstream.Close();
				}
				catch (System.Exception x)
				{
					// Catches open failures and any exception from Load other than XmlException,
					// since those pass out of the inner try unhandled.
					res = new Result(46001L,
									 ResultSeverity.Error,
									 "Menu configuration error: Failed to open "+ fullPath +" ."+ x.Message, x);
				}
			}
			else
			{
				res = new Result(46002L,
								 ResultSeverity.Error,
								 "Menu configuration error: File " + fullPath + " not found.");
			}

			return res;
		}
        #endregion

        #region Event Handlers

        /// <summary>
        /// Looks up the grid's state under the decorated control name and refreshes it; a missing
        /// grid is silently ignored.
        /// </summary>
        private void UpdateCostsGrid(string stringCostGridName)
        {
            GridState grid = (GridState)GetControlValue(GetDecoratedName(stringCostGridName));

            if (grid != null)
            {
                grid.Refresh(true); 
            }
        }
        #endregion

        #region Helper functions
        
        private int GetCurrentTaskKey()
        {
            // A fixed key of 1 is returned whatever the applet's state.
            int key = 1;
            return key;
        }
        #endregion

        #region ExtraItem Usage
        
        /// <summary>
        /// Records extra item usage for the current service request. Unlike the equipment and labor
        /// paths it calls CheckChargeFields with false, and it reads the charge end straight from
        /// persist instead of going through TakeChargeDateEnd.
        /// </summary>
        private Result AddNewExtraItemUsage(string extraItem, double quantity, string comments, int taskKey)
		{
			Result res = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
            ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

            res = CheckChargeFields(false);

            if (res.IsSuccess)
            {
                ResourceUsageParams usageParams = new ResourceUsageParams();
                usageParams.ExtraItemCode = extraItem;
                usageParams.Usage = quantity;
                usageParams.Comments = comments;
                usageParams.TaskDefinitionKey = taskKey;

                // Every record the callback adds runs inside this service-request transaction, so
                // the commit or rollback below applies to the whole batch.
                res += serviceRequest.BeginTransaction(CostTransactionName);

                if (res.IsSuccess)
                {
                    // The date range comes from persist and the time range from persist2;
                    // AddExtraItemUsageRecord is invoked with the split charge period and
                    // usageParams.
                    res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(laborCost.ChargeDateTimeStart, laborCost.ChargeDateTimeEnd, laborCost2.ChargeDateTimeStart, laborCost2.ChargeDateTimeEnd, usageParams, AddExtraItemUsageRecord, CurrentUser);
                }

                if (res.IsSuccess)
                {
                    res += serviceRequest.CommitTransaction(CostTransactionName);
                    // Reloading the extra item cost collection after the commit makes the service
                    // request show the newly committed rows.
                    res += serviceRequest.ExtraItemInspectionCosts.Load();
                }
                else
                {
                    // Any failure from the transaction start or the costing call lands here; the
                    // rollback's own Result is added to res as well.
                    res += serviceRequest.RollBackTransaction(CostTransactionName);
                }
            }
            
            // set the charge end or start to empty so that it wont be displayed.
            if ((string)GetStateValue("DateChargeTo") == "No")
            {
                // Runs even when validation or saving failed, so the blanking depends only on the
                // DateChargeTo state value.
                laborCost.ChargeDateTimeEnd = DateTime.MinValue;
            }

            if ((string)GetStateValue("TimeCharge") == "No")
            {
                // When TimeCharge is "No", both ends of the time range on persist2 are blanked,
                // not just one.
                laborCost2.ChargeDateTimeStart = DateTime.MinValue;
                laborCost2.ChargeDateTimeEnd = DateTime.MinValue;
            }

            return res;
        }

        /// <summary>
        /// Callback for one extra item charge period. Fields not set here keep the values copied
        /// from the ExtraItemInspectionCost template held in CompList.
        /// </summary>
        private Result AddExtraItemUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams extraParams)
        {
            Result res = Result.Success;

            // Components needed
            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
            IExtraItemInspectionCost extraCost = (IExtraItemInspectionCost)CompList.GetByID("ExtraItemInspectionCost");
            IExtraItemInspectionCost newExtraCost = (IExtraItemInspectionCost)NewComponent("Welririx.CRM.ExtraItemInspectionCost");

            res += newExtraCost.CopyFrom(extraCost);

            // Without a day count the raw usage is kept; with days greater than zero,
            // CalculateUsagePercentage rewrites quantity from the usage, days and hour percentage.
            double quantity = extraParams.Usage;

            if (days > 0)
            {
                res += ResourceUsageUtils.CalculateUsagePercentage(extraParams.Usage, days, percentageHours, ref quantity);
            }

            newExtraCost.ExtraItem.Code = extraParams.ExtraItemCode;
            newExtraCost.QuantityUsed = quantity;
            newExtraCost.Comments = extraParams.Comments;
            newExtraCost.ChargeDateTimeStart = chargeStart;
            newExtraCost.ChargeDateTimeEnd = chargeEnd;
            newExtraCost.ServiceRequest.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;

            // Derive rate.
            if (laborCost.Rate != 0)
            {
                // rate explicitly defined. We'll use this.
                newExtraCost.Rate = (decimal)laborCost.Rate;
            }
            else
            {
                // Falls back to the extra item's own rate only when persist has no rate (zero).
                newExtraCost.Rate = newExtraCost.ExtraItem.Rate;
            }


            // Derived properties
            newExtraCost.TotalCost = (decimal)((double)newExtraCost.Rate * newExtraCost.QuantityUsed);
            // Budget keys with a BudgetNumberKey of 1 or less are treated as not chosen and left
            // null on the new cost.
            newExtraCost.DestinationBudgetKey = (laborCost.DestinationBudgetKey.BudgetNumberKey > 1 ? laborCost.DestinationBudgetKey : null);
            newExtraCost.SourceBudgetKey = (laborCost.SourceBudgetKey.BudgetNumberKey > 1 ? laborCost.SourceBudgetKey : null);


            res = newExtraCost.BeginTransaction("AddExtraCosts");

            if (res.IsSuccess)
            {
                res = newExtraCost.Add();
            }

            if (res.IsSuccess)
            {
                res += newExtraCost.CommitTransaction("AddExtraCosts");
            }
            else
            {
                // The rollback's Result is not added, so res still carries the failure from
                // BeginTransaction or Add.
                newExtraCost.RollBackTransaction("AddExtraCosts");
            }

            return res;
        }
        #endregion

        #region Fleet Equipment Usage
        
        /// <summary>
        /// Validates the charge fields, then passes the persist date range (end taken through
        /// TakeChargeDateEnd) and the persist2 time range to the overload that takes explicit
        /// dates.
        /// </summary>
        private Result AddNewFleetEquipmentUsage(string fleetUnitID, string equipmentType, string operatorID, double usage, double totalUsage, string comments, int taskKey)
		{
			Result res = Result.Success;

            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
            ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

            res = CheckChargeFields(true);

            if (res.IsSuccess)
            {
                res = AddNewFleetEquipmentUsage(fleetUnitID, equipmentType, operatorID, usage, totalUsage, comments, taskKey, laborCost.ChargeDateTimeStart, TakeChargeDateEnd(laborCost), laborCost2.ChargeDateTimeStart, laborCost2.ChargeDateTimeEnd);
            }
            
            return res;
        }
        

		/// <summary>
		/// Same transaction pattern as the extra item path, with fleet equipment fields in the
		/// params and AddFEQUsageRecord as the callback. The charge fields are checked again here,
		/// and the committed result reloads FleetEquipmentInspectionCosts.
		/// </summary>
		private Result AddNewFleetEquipmentUsage(string fleetUnitID, string equipmentType, string operatorID, double usage, double totalUsage, string comments, int taskKey, DateTime ChargeDate, DateTime ChargeDateEnd, DateTime ChargeTime, DateTime ChargeTimeEnd)
		{
			Result res = Result.Success;

            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
            ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

            ResourceUsageParams usageParams = new ResourceUsageParams();
            usageParams.EquipmentAssetID = fleetUnitID;
            usageParams.EquipmentType = equipmentType;
            usageParams.OperatorID = operatorID;
            usageParams.Usage = usage;
            usageParams.Comments = comments;
            usageParams.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;

            res += CheckChargeFields(true);

            if (res.IsSuccess)
            {
                res += serviceRequest.BeginTransaction(CostTransactionName);

                if (res.IsSuccess)
                {
                    res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(ChargeDate, ChargeDateEnd, ChargeTime, ChargeTimeEnd, usageParams, AddFEQUsageRecord, CurrentUser);
                }

                if (res.IsSuccess)
                {
                    res += serviceRequest.CommitTransaction(CostTransactionName);
                    res += serviceRequest.FleetEquipmentInspectionCosts.Load();
                }
                else
                {
                    res += serviceRequest.RollBackTransaction(CostTransactionName);
                }
            }

            // set the charge end or start to empty so that it wont be displayed.
            if ((string)GetStateValue("DateChargeTo") == "No")
            {
                laborCost.ChargeDateTimeEnd = DateTime.MinValue;
            }

            if ((string)GetStateValue("TimeCharge") == "No")
            {
                laborCost2.ChargeDateTimeStart = DateTime.MinValue;
                laborCost2.ChargeDateTimeEnd = DateTime.MinValue;
            }

            // Applet needs refreshing if usage has been added
            if (fleetUnitID.Length > 0)
            {
                // Only when a unit ID was given, the fleet equipment change handler is run with no
                // arguments so the applet shows updated unit data; its Result is added to res.
                res += OnFEQChange(new object[0]);
            }

            return res;
		}

        /// <summary>
        /// Callback for one fleet equipment charge period. It builds the cost row from the
        /// FleetEquipmentInspectionCost template and, for a known unit, may also update the unit's
        /// total usage inside the same AddFEQCosts transaction.
        /// </summary>
        private Result AddFEQUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams feqParams)
        {
            Result res = Result.Success;

            IFleetEquipmentInspectionCost feqCost = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");
            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
           
            Welririx.AssetManagement.Fleet.IFleetEquipment feq = (Welririx.AssetManagement.Fleet.IFleetEquipment)NewComponent("Welririx.AssetManagement.Fleet.FleetEquipment");
            // The unit is loaded only when an asset ID was supplied; otherwise feq stays unloaded
            // and the cost falls back to the type code passed in.
            if (feqParams.EquipmentAssetID.Length > 0)
            {
                feq.ID = feqParams.EquipmentAssetID;
                res = feq.LoadByID();              
            }

            IFleetEquipmentInspectionCost newFleetCost = (IFleetEquipmentInspectionCost)NewComponent("Welririx.CRM.FleetEquipmentInspectionCost");
            res += newFleetCost.CopyFrom(feqCost);

            double quantity = feqParams.Usage;

            if (days > 0)
            {
                res += ResourceUsageUtils.CalculateUsagePercentage(feqParams.Usage, days, percentageHours, ref quantity);
            }

            if (feq.IsLoaded)
            {
                // For example, a TotalUsage of 100 and a quantity of 3 give 103, but if persist
                // has HoursWorked of 8 the next line replaces it with 8.
                feq.TotalUsage = feq.TotalUsage + quantity;

                if (laborCost.HoursWorked > 0)
                {
                    feq.TotalUsage = laborCost.HoursWorked;
                }


                newFleetCost.EquipmentUnit.AssetKey = feq.AssetKey;
                newFleetCost.EquipmentType.Code = feq.UnitType.Code;
            }
            else
            {
                // With no loaded unit the cost gets asset key 1, the same value the budget and
                // update checks treat as not set.
                newFleetCost.EquipmentUnit.AssetKey = 1;
                newFleetCost.EquipmentType.Code = feqParams.EquipmentType;
            }

            newFleetCost.Operator.EmployeeID = feqParams.OperatorID;
            newFleetCost.QuantityUsed = quantity;
            newFleetCost.Comments = feqParams.Comments;
            newFleetCost.ChargeDateTimeStart = chargeStart;
            newFleetCost.ChargeDateTimeEnd = chargeEnd;

            newFleetCost.ServiceRequest.ServiceRequestNumber = feqParams.ServiceRequestNumber;

            // Derive rate.
            if (laborCost.Rate != 0)
            {
                // rate explicitly defined. We'll use this.
                newFleetCost.Rate = (decimal)laborCost.Rate;
            }
            else if (newFleetCost.EquipmentType != null && 
                     newFleetCost.EquipmentType.Code.Length > 0 && 
                     !newFleetCost.EquipmentType.Code.Equals(" "))
            {
                // The rate is picked in order: a non-zero persist rate, then the equipment type's
                // rate when its code is neither empty nor a single space, then the unit type's
                // rate for a real asset (key above 1). If none applies, the rate copied from the
                // template stays.
                newFleetCost.Rate = newFleetCost.EquipmentType.Rate;
            }
                else if (feq.AssetKey > 1)
                {
                    newFleetCost.Rate = feq.UnitType.Rate;
                }

            // Derived properties
            newFleetCost.TotalCost = (decimal)((double)newFleetCost.Rate * newFleetCost.QuantityUsed);
            newFleetCost.DestinationBudgetKey = (laborCost.DestinationBudgetKey.BudgetNumberKey > 1 ? laborCost.DestinationBudgetKey : null);
            newFleetCost.SourceBudgetKey = (laborCost.SourceBudgetKey.BudgetNumberKey > 1 ? laborCost.SourceBudgetKey : null);


            res = newFleetCost.BeginTransaction("AddFEQCosts");

            if (res.IsSuccess)
            {
                res = newFleetCost.Add();
            }

            // Update the total usage now
            if (res.IsSuccess && feq.AssetKey > 1 && feq.TotalUsage > 0 && CurrentUser.HasLicense(feq.SystemLicense))
            {
                // Runs only when Add succeeded, the unit has a real asset key, its total usage is
                // positive and the user holds the unit's system license. The usage is attributed
                // to this service request as an Inspection source and dated at chargeStart.
                feq.TotalUsageSource = feqParams.ServiceRequestNumber;
                feq.TotalUsageSourceType = TotalUsageSourceType.Inspection;
                // The update's Result replaces res, so a failed usage update rolls back the cost
                // row below as well.
                res = feq.Update(chargeStart);
                
            }

            if (res.IsSuccess)
            {
                res += newFleetCost.CommitTransaction("AddFEQCosts");
            }
            else
            {
                newFleetCost.RollBackTransaction("AddFEQCosts");
            }

            return res;
        }
		#endregion

	#region Plant Equipment Usage
    
    /// <summary>
    /// Validates the charge fields, then passes the persist date range (end taken through
    /// TakeChargeDateEnd) and the persist2 time range to the overload that takes explicit dates.
    /// </summary>
    private Result AddNewPlantEquipmentUsage(string plantUnitID, string equipmentType, string operatorID, double usage, double totalUsage, string comments, int taskKey)
    {
        Result res = Result.Success;

        ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
        ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

        res = CheckChargeFields(true);

        if (res.IsSuccess)
        {
            res = AddNewPlantEquipmentUsage(plantUnitID, equipmentType, operatorID, usage, totalUsage, comments, taskKey, laborCost.ChargeDateTimeStart, TakeChargeDateEnd(laborCost), laborCost2.ChargeDateTimeStart, laborCost2.ChargeDateTimeEnd);
        }

        return res;
    }
    
    /// <summary>
    /// INF: Adds a new plant equipment usage entry to the db.
    /// </summary>
    private Result AddNewPlantEquipmentUsage(string plantUnitID, string equipmentType, string operatorID, double usage, double totalUsage, string comments, int taskKey, DateTime ChargeDate, DateTime ChargeDateEnd, DateTime ChargeTime, DateTime ChargeTimeEnd)
    {
        // Mirrors the fleet overload with AddPEQUsageRecord as the callback, a reload of
        // PlantEquipmentInspectionCosts after commit, and OnPEQChange to refresh the applet when a
        // unit ID was given.
        Result res = Result.Success;

        IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
        ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
        ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

        ResourceUsageParams usageParams = new ResourceUsageParams();
        usageParams.EquipmentAssetID = plantUnitID;
        usageParams.EquipmentType = equipmentType;
        usageParams.OperatorID = operatorID;
        usageParams.Usage = usage;
        usageParams.Comments = comments;
        usageParams.ServiceRequestNumber = serviceRequest.ServiceRequestNumber;

        res += CheckChargeFields(true);

        if (res.IsSuccess)
        {
            res += serviceRequest.BeginTransaction(CostTransactionName);

            if (res.IsSuccess)
            {
                res += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(ChargeDate, ChargeDateEnd, ChargeTime, ChargeTimeEnd, usageParams, AddPEQUsageRecord, CurrentUser);
            }

            if (res.IsSuccess)
            {
                res += serviceRequest.CommitTransaction(CostTransactionName);
                res += serviceRequest.PlantEquipmentInspectionCosts.Load();
            }
            else
            {
                res += serviceRequest.RollBackTransaction(CostTransactionName);
            }
        }

        // set the charge end or start to empty so that it wont be displayed.
        if ((string)GetStateValue("DateChargeTo") == "No")
        {
            laborCost.ChargeDateTimeEnd = DateTime.MinValue;
        }

        if ((string)GetStateValue("TimeCharge") == "No")
        {
            laborCost2.ChargeDateTimeStart = DateTime.MinValue;
            laborCost2.ChargeDateTimeEnd = DateTime.MinValue;
        }

        // Applet needs refreshing if usage has been added
        if (plantUnitID.Length > 0)
        {
            // Skipped when plantUnitID is empty, since no unit data can have changed.
            res += OnPEQChange(new object[0]);
        }
        
        return res;
    }


        /// <summary>
        /// Callback for one plant equipment charge period; it follows the same steps as
        /// AddFEQUsageRecord but uses the PlantEquipmentInspectionCost template and the AddPEQCosts
        /// transaction.
        /// </summary>
        private Result AddPEQUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams peqParams)
        {
            Result res = Result.Success;

            IPlantEquipmentInspectionCost peqCost = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");
            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");

            Welririx.AssetManagement.Plant.IPlantEquipment peq = (Welririx.AssetManagement.Plant.IPlantEquipment)NewComponent("Welririx.AssetManagement.Plant.PlantEquipment");
            if (peqParams.EquipmentAssetID.Length > 0)
            {
                peq.ID = peqParams.EquipmentAssetID;
                // The unit is loaded only for a non-empty asset ID; its Result is assigned, and
                // later steps add to it.
                res = peq.LoadByID();
            }

            IPlantEquipmentInspectionCost newPlantCost = (IPlantEquipmentInspectionCost)NewComponent("Welririx.CRM.PlantEquipmentInspectionCost");
            res += newPlantCost.CopyFrom(peqCost);

            double quantity = peqParams.Usage;

            if (days > 0)
            {
                res += ResourceUsageUtils.CalculateUsagePercentage(peqParams.Usage, days, percentageHours, ref quantity);
            }

            if (peq.IsLoaded)
            {
                // The usage accumulated from quantity is overwritten by persist's HoursWorked
                // whenever that is positive, so hours worked take precedence over the summed
                // usage.
                peq.TotalUsage = peq.TotalUsage + quantity;

                if (laborCost.HoursWorked > 0)
                {
                    peq.TotalUsage = laborCost.HoursWorked;
                }

                newPlantCost.EquipmentUnit.AssetKey = peq.AssetKey;
                newPlantCost.EquipmentType.Code = peq.UnitType.Code;
            }
            else
            {
                newPlantCost.EquipmentUnit.AssetKey = 1;
                newPlantCost.EquipmentType.Code = peqParams.EquipmentType;
            }

            newPlantCost.Operator.EmployeeID = peqParams.OperatorID;
            newPlantCost.QuantityUsed = quantity;
            newPlantCost.Comments = peqParams.Comments;
            newPlantCost.ChargeDateTimeStart = chargeStart;
            newPlantCost.ChargeDateTimeEnd = chargeEnd;

            newPlantCost.ServiceRequest.ServiceRequestNumber = peqParams.ServiceRequestNumber;

            // Derive rate.
            if (laborCost.Rate != 0)
            {
                // rate explicitly defined. We'll use this.
                newPlantCost.Rate = (decimal)laborCost.Rate;
            }
            else if (newPlantCost.EquipmentType != null &&
                     newPlantCost.EquipmentType.Code.Length > 0 &&
                     !newPlantCost.EquipmentType.Code.Equals(" "))
            {
                newPlantCost.Rate = newPlantCost.EquipmentType.Rate;
            }
            else if (peq.AssetKey > 1)
            {
                // Reached only when persist has no rate and the cost's type code is empty or a
                // single space.
                newPlantCost.Rate = peq.UnitType.Rate;
            }

            // Derived properties
            newPlantCost.TotalCost = (decimal)((double)newPlantCost.Rate * newPlantCost.QuantityUsed);
            newPlantCost.DestinationBudgetKey = (laborCost.DestinationBudgetKey.BudgetNumberKey > 1 ? laborCost.DestinationBudgetKey : null);
            newPlantCost.SourceBudgetKey = (laborCost.SourceBudgetKey.BudgetNumberKey > 1 ? laborCost.SourceBudgetKey : null);


            res = newPlantCost.BeginTransaction("AddPEQCosts");

            if (res.IsSuccess)
            {
                res = newPlantCost.Add();
            }
              

            // The plant unit's total usage is written back only for a real, loaded-key asset with
            // positive usage and a licensed user, with this service request recorded as the
            // Inspection source.
            if (res.IsSuccess && peq.AssetKey > 1 && peq.TotalUsage > 0 && CurrentUser.HasLicense(peq.SystemLicense))
            {
                peq.TotalUsageSource = peqParams.ServiceRequestNumber;
                peq.TotalUsageSourceType = TotalUsageSourceType.Inspection;
                // A failure here replaces res and causes the new plant cost to be rolled back
                // below.
                res = peq.Update(chargeStart);
            }

            if (res.IsSuccess)
            {
                res += newPlantCost.CommitTransaction("AddPEQCosts");
            }
            else
            {
                newPlantCost.RollBackTransaction("AddPEQCosts");
            }

            return res;
        }

		#endregion

    #region Labor Usage
        
        /// <summary>
        /// INF: Adds a new labor usage to the database.
        /// </summary>
        private Result AddNewLaborUsage(string employeeID, string jobClassification, double hoursWorked, string comments, int taskKey)
        {
            // Validates the charge fields, then passes the persist date range (end through
            // TakeChargeDateEnd) and the persist2 time range to the labor overload that takes
            // explicit dates.
            Result res = Result.Success;

            ILaborInspectionCost laborCost = (ILaborInspectionCost)CompList.GetByID("persist");
            ILaborInspectionCost laborCost2 = (ILaborInspectionCost)CompList.GetByID("persist2");

            res = CheckChargeFields(true);

            if (res.IsSuccess)
            {
                res = AddNewLaborUsage(employeeID, jobClassification, hoursWorked, comments, taskKey, laborCost.ChargeDateTimeStart, TakeChargeDateEnd(laborCost), laborCost2.ChargeDateTimeStart, laborCost2.ChargeDateTimeEnd);
            }

            return res;
        }
        #endregion
    }
}
