/*
 * Records tool usage costs, checks and saves edits made in the cost grids, recalculates totals on
 * tool and extra item rows, and resets the entry form for each cost type. UpdateGridRows picks a
 * branch by looking for grid names inside the grid ID. Each branch checks only the first updated
 * row and reports problems as validation messages keyed "gridID!column". It saves through a rule
 * or the base grid update only when the checks pass. Components fetched from CompList hold the
 * shared state, above all "persist", "persist2", "ServiceRequest" and the per-type default cost
 * components. Results are combined with +=, so each step's outcome adds to the one returned.
 */
using Welririx.AssetManagement;
using Welririx.AssetManagement.Fleet;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.AssetManagement.Plant;
using Welririx.Resources;
using Welririx.WorkManagement;
using Welririx.Core.Business;

namespace Welririx.CRM
{
	public partial class CRMCostsAddApplet : VisualApplet
	{
		/// <summary>
		/// Builds a new tool cost by copying the "ToolInspectionCost" template, then sets the tool,
		/// usage, comments, charge window and service request number on the copy. Rate and budget
		/// keys come from the "persist" component, and the record is inserted inside its own named
		/// transaction. Returns the combined transaction and add outcome.
		/// </summary>
		private Result AddToolUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams toolParams)
		{
			var result = Result.Success;

			var sr = (IServiceRequest)CompList.GetByID("ServiceRequest");

			var oStart = (ILaborInspectionCost)CompList.GetByID("persist");

			var defaultTool = (IToolInspectionCost)CompList.GetByID("ToolInspectionCost");
			var newTool = (IToolInspectionCost)NewComponent("Welririx.CRM.ToolInspectionCost");

			result += newTool.CopyFrom(defaultTool);

			// dUsage starts as the raw usage, so when days is zero or negative the entered usage
			// is stored unchanged. Otherwise CalculateUsagePercentage overwrites it through the
			// ref argument.
			Double dUsage = toolParams.Usage;
			if (days > 0)
			{
				result += ResourceUsageUtils.CalculateUsagePercentage(toolParams.Usage, days, percentageHours, ref dUsage);
			}

			newTool.Tool.Code = toolParams.ToolCode;
			newTool.QuantityUsed = dUsage;
			newTool.Comments = toolParams.Comments;
			newTool.ChargeDateTimeStart = chargeStart;
			newTool.ChargeDateTimeEnd = chargeEnd;
			newTool.ServiceRequest.ServiceRequestNumber = sr.ServiceRequestNumber;
			// A nonzero rate on the "persist" component counts as a user-entered rate and takes
			// priority. A rate of zero falls back to the tool's own rate.
			if (oStart.Rate != 0)
			{ //user entered rate
				newTool.Rate = oStart.Rate;
			}
			else
			{
				newTool.Rate = newTool.Tool.Rate;
			}

			// The decimal rate is multiplied as a double with the double quantity, then cast back
			// to decimal. For example, rate 12.5 and quantity 4 give a total cost of 50.
			newTool.TotalCost = (decimal)((double)newTool.Rate * newTool.QuantityUsed);
			// A budget number key of 1 or less counts as no budget, so the field is set to null
			// instead of copying the key.
			newTool.DestinationBudgetKey = (oStart.DestinationBudgetKey.BudgetNumberKey > 1) ? oStart.DestinationBudgetKey : null;
			newTool.SourceBudgetKey = (oStart.SourceBudgetKey.BudgetNumberKey > 1) ? oStart.SourceBudgetKey : null;

			// Plain assignment here replaces the results collected so far from CopyFrom and the
			// usage calculation. From this point only the transaction steps decide the returned
			// result.
			result = newTool.BeginTransaction("AddToolCosts");
			if (result.IsSuccess)
			{
				result = newTool.Add();
			}
			// This check also covers a failed BeginTransaction, which then goes to the rollback
			// branch without calling Add. The rollback's own result is not added to the returned
			// result.
			if (result.IsSuccess)
			{
				result += newTool.CommitTransaction("AddToolCosts");
			}
			else
			{
				newTool.RollBackTransaction("AddToolCosts");
			}

			return result;
		}

		/// <summary>
		/// Picks the validation and save path from substrings of the grid ID, and the branches are
		/// tested in this order. Each branch reads cells from UpdatedRows[0] only. bSave turns
		/// false as soon as any check fails, and that stops the save step of the branch.
		/// </summary>
		protected override Result UpdateGridRows(GridState gs)
		{
			var result = Result.Success;
			bool bSave = true;

			if (gs.ID.Contains("gridProfessionalUsage"))
			{
				if (result.IsSuccess)
				{
					// The editor key names the contractor cost record. The record is reloaded so
					// the entered rate can be compared with the stored charge rate.
					int iCostKey = Converter.CastToInt(gs.EditorKey);
					var costs = (IContractorInspectionCost)NewComponent("Welririx.CRM.ContractorInspectionCost");
					costs.CostKey = iCostKey;

					result += costs.Load();

					// A contract key greater than 1 means the row is priced from a contract line
					// item. Otherwise it uses the surplus rate, which has no variable-rate check.
					if (costs.Contract.ContractKey > 1)
					{ //not surplus rate
						if (result.IsSuccess && !result.IsNoDataFound)
						{ //validate changes in rate
							// A changed rate is accepted only when the contract line item is
							// variable-rate. For example, stored rate 40 and entered 45 on a fixed
							// line item gives a "NonVariableRate" message on gcRate and nothing is
							// saved. Entering 40 again saves normally.
							var vRate = decimal.Parse(gs.UpdatedRows[0].Cells["gcRate"].Value.ToString());

							if (vRate != costs.ChargeRate)
							{ //user entered rate
								if (costs.ContractRate.ContractLineItem.IsVariableRate == true)
								{
									result += base.UpdateGridRows(gs);
								}
								else
								{ //cannot be saved, display error message
									string strError = "";
									result += LoadLocalString(ref strError, "NonVariableRate");
									result += SetValidationMessage(gs.ID + "!" + "gcRate", strError);
								}
							}
							else
							{
								result += base.UpdateGridRows(gs);
							}
						}
					}
					else
					{ //surplus rate, no variable
						if (result.IsSuccess && !result.IsNoDataFound)
						{
							result += base.UpdateGridRows(gs);
						}
					}

					// A failure with this specific code is turned into a validation message on the
					// contractor column using the failure's description. The validation call's
					// result then replaces the failure.
					if (!result.IsSuccess && result.Code == 1229011)
						result = SetValidationMessage(gs.ID + "!" + "gcContractor", result.Description);

				}
			}
			else if (gs.ID.Contains("gridFleetEqUsage") || gs.ID.Contains("gridFleetEqTypeUsage"))
			{
				// One BudgetNumber component serves both checks: its Code is overwritten before
				// the second Load. A Load that succeeds but finds no data means the entered budget
				// number is invalid.
				IBudgetNumber budgetNumberUpdatedRows = (IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
				var destBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
				var sourceBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();
				var idFleetEquipmentUpdatedRows = gs.UpdatedRows[0].Cells["gcEquipment"].Value.ToString();

				// An empty budget number cell is skipped, so leaving a budget number blank never
				// blocks the save.
				if (destBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = destBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						String strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcDestBudgetNum", strUrl);
					}
				}

				if (sourceBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = sourceBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						String strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcSourceBudgetNum", strUrl);
					}
				}

				if (idFleetEquipmentUpdatedRows !="")
				{
					IFleetEquipment pp1 = (IFleetEquipment)base.NewComponent("Welririx.AssetManagement.Fleet.FleetEquipment");
					pp1.ID = idFleetEquipmentUpdatedRows;
					result += pp1.LoadByID();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strInvalidFleetEquipmentID = "InvalidFleetEquipmentID";
						// The variable starts as the resource key and receives the localized text
						// through the ref argument. This call's Result is not added to the
						// returned result.
						LoadLocalString(ref strInvalidFleetEquipmentID, strInvalidFleetEquipmentID);
						result += SetValidationMessage(gs.ID + "!" + "gcEquipment", strInvalidFleetEquipmentID);
					}
				}
				// Saving for this grid goes through the fleet equipment rule instead of the base
				// grid update. It runs only when all three lookups passed.
				if (bSave)
				{
					result += this.RuleUpdateFleetEquipmentGrid();
				}
			}
			else if (gs.ID.Contains("gridPlantEqUsage") || gs.ID.Contains("gridPlantEqTypeUsage"))
			{
				// Same checks as the fleet branch, but the equipment ID is looked up as plant
				// equipment.
				IBudgetNumber budgetNumberUpdatedRows = (IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
				var destBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
				var sourceBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();
				var idPlantEquipmentUpdatedRows = gs.UpdatedRows[0].Cells["gcEquipment"].Value.ToString();

				if (destBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = destBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						String strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcDestBudgetNum", strUrl);
					}
				}

				if (sourceBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = sourceBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						String strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcSourceBudgetNum", strUrl);
					}
				}

				if (idPlantEquipmentUpdatedRows!="")
				{
					IPlantEquipment pp1 = (IPlantEquipment)base.NewComponent("Welririx.AssetManagement.Plant.PlantEquipment");
					pp1.ID = idPlantEquipmentUpdatedRows;
					result += pp1.LoadByID();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strInvalidPlantEquipmentID = "InvalidPlantEquipmentID";
						LoadLocalString(ref strInvalidPlantEquipmentID, strInvalidPlantEquipmentID);
						result += SetValidationMessage(gs.ID + "!" + "gcEquipment", strInvalidPlantEquipmentID);
					}
				}
				if (bSave)
				{
					result += this.RuleUpdatePlantEquipmentGrid();
				}
			}
			else if (gs.ID.Contains("gridVehicleUsage") || gs.ID.Contains("gridVehicleTypeUsage"))
			{
				// Same budget checks as the equipment branches, but the ID is read from the
				// gcVehicle column and looked up as a vehicle.
				IBudgetNumber budgetNumberUpdatedRows = (IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
				var destBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
				var sourceBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();
				var idVehicleUpdatedRows = gs.UpdatedRows[0].Cells["gcVehicle"].Value.ToString();

				if (destBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = destBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcDestBudgetNum", strUrl);
					}
				}

				if (sourceBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = sourceBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						String strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcSourceBudgetNum", strUrl);
					}
				}

				if (idVehicleUpdatedRows !="")
				{
					IVehicle pp1 = (IVehicle)base.NewComponent("Welririx.AssetManagement.Fleet.Vehicle");
					pp1.ID = idVehicleUpdatedRows;
					result += pp1.LoadByID();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strInvalidVehicleID = "InvalidVehicleID";
						LoadLocalString(ref strInvalidVehicleID, strInvalidVehicleID);
						result += SetValidationMessage(gs.ID + "!" + "gcVehicle", strInvalidVehicleID);
					}
				}
				if (bSave)
				{
					result += this.RuleUpdateVehicleGrid();
				}
			}
			else if (gs.ID.Contains("gridMaterialsUsage"))
			{
				// Materials rows have no asset column, so only the two budget numbers are checked
				// before the material rule runs.
				IBudgetNumber budgetNumberUpdatedRows = (IBudgetNumber)this.NewComponent("Welririx.Resources.BudgetNumber");
				var destBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
				var sourceBudgetNumUpdatedRows = gs.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();

				if (destBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = destBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcDestBudgetNum", strUrl);
					}
				}

				if (sourceBudgetNumUpdatedRows!="")
				{
					budgetNumberUpdatedRows.Code = sourceBudgetNumUpdatedRows;
					result += budgetNumberUpdatedRows.Load();
					if (result.IsSuccess && result.IsNoDataFound)
					{
						bSave = false;
						string strUrl = "";
						result += LoadLocalString(ref strUrl, "InvalidBudgetNumber");
						result += SetValidationMessage(gs.ID + "!" + "gcSourceBudgetNum", strUrl);
					}
				}

				if (bSave)
				{
					result += this.RuleUpdateMaterialGrid();
				}
			}
			else if (gs.ID.Contains("gridLaborUsage") || gs.ID.Contains("gridJobClassUsage"))
			{
				var employeeCode = gs.UpdatedRows[0].Cells["gcEmployee"].Value.ToString();
				var jobClassCode = gs.UpdatedRows[0].Cells["gcJobClass"].Value.ToString();
				var payTypeCode = gs.UpdatedRows[0].Cells["gcPayType"].Value.ToString();
				var hour = Converter.CastToDouble(gs.UpdatedRows[0].Cells["gcHoursWorked"].Value);

				var chargeStart = (DateTime)gs.UpdatedRows[0].Cells["gcChargeFrom"].Value;
				var chargeEnd = (DateTime)gs.UpdatedRows[0].Cells["gcChargeTo"].Value;
				DateTime[] days = null;

				// The checks are chained with else-if, so only one message appears at a time. A
				// missing employee and job class is reported first, and the pay type is checked
				// only when one of them is present.
				if (employeeCode.Trim() == "" && jobClassCode.Trim() == "")
				{
					bSave = false;
					string strEmpOrJobRequired = "EmpOrClassRequired";
					strEmpOrJobRequired = LoadLocalString(strEmpOrJobRequired);
					result += SetValidationMessage(gs.ID + "!" + "gcEmployee", strEmpOrJobRequired);
				}
				else if (payTypeCode.Trim() == "")
				{
					bSave = false;
					String strPayReq = "Required";
					strPayReq = LoadLocalString(strPayReq);
					result += SetValidationMessage(gs.ID + "!" + "gcPayType", strPayReq);
				}

				if (bSave)
				{
					// Adding a day makes the span include both ends. For example, a start of the
					// 1st and an end of the 3rd, both at midnight, give 3 days. TimeSpan.Days
					// drops any partial day when the times of day differ.
					var quantity = chargeEnd.AddDays(1) - chargeStart;

					// GetDays fills the days array through the ref argument. Its length is then
					// used as the day count for the hours check below.
					result += DateUtils.GetDays(ref days, chargeStart, 0, quantity.Days, false, true, true, CurrentUser);
					var outHours = hour;

					if (!Component.IsEmptyValue(chargeStart) && !Component.IsEmptyValue(chargeEnd))
					{
						var tempLaborCost = (ILaborCost)NewComponent("Welririx.WorkManagement.LaborCost");
						tempLaborCost.JobClassification.Code = jobClassCode;
						// A job classification is loaded only by code on a temporary labor cost to
						// validate the hours over the counted days. Only the success of this call
						// is checked here, and a failure blocks the save.
						result += tempLaborCost.CalculateHoursWorked(hour, days.Length, 1.0, ref outHours);
						if (!result.IsSuccess) bSave = false;
					}

				}
				if (bSave)
				{
					result += base.UpdateGridRows(gs);
				}
			}
			else
			{
				// Grids without a dedicated branch, including tool and extra item grids, are saved
				// by the base update first. Their stored total is recalculated afterwards.
				int iCostKey = 0;
				iCostKey = Converter.CastToInt(gs.EditorKey);
				result += base.UpdateGridRows(gs);
				result += this.UpdateTotalCost(gs, iCostKey);
			}
			return result;
		}

		/// <summary>
		/// Reloads the cost row by key and recomputes TotalCost as Rate times QuantityUsed. It
		/// saves inside a transaction, then reloads the service request's cost collection and
		/// refreshes the grid. For example, rate 10 and quantity 2.5 store a total of 25. Grid IDs
		/// matching neither name leave everything unchanged and return success.
		/// </summary>
		private Result UpdateTotalCost(GridState gs, int iCostKey)
		{
			var result = Result.Success;
			var someSR = base.CompList.GetById<IServiceRequest>("ServiceRequest");

			if (gs.ID.Contains("gridToolUsage"))
			{
				var costs = (IToolInspectionCost)NewComponent("Welririx.CRM.ToolInspectionCost");
				costs.CostKey = iCostKey;

				result += costs.Load();

				// A missing row, shown by a success with no data found, skips the recalculation.
				// No error is added in that case.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// QuantityUsed is turned into decimal by formatting it as text and parsing
					// that text back.
					costs.TotalCost = costs.Rate * decimal.Parse(costs.QuantityUsed.ToString());

					result += costs.BeginTransaction("UpdateTotalCost");
					if (result.IsSuccess)
					{
						result += costs.Update();
						if (result.IsSuccess)
						{
							// The collection reload and grid refresh happen before the commit, so
							// their results become part of the returned result.
							result += someSR.ToolInspectionCosts.Load();
							result += gs.Refresh(true);
							result += costs.CommitTransaction("UpdateTotalCost");
						}
						else
						{
							// Only a failed Update rolls back. A failed BeginTransaction leaves
							// this block without a rollback call.
							result += costs.RollBackTransaction("UpdateTotalCost");
						}
					}
				}
			}
			else if (gs.ID.Contains("gridExtraItemUsage"))
			{
				// Mirrors the tool branch for extra item costs and reloads the
				// ExtraItemInspectionCosts collection instead.
				var costs = (IExtraItemInspectionCost)NewComponent("Welririx.CRM.ExtraItemInspectionCost");
				costs.CostKey = iCostKey;

				result += costs.Load();

				if (result.IsSuccess && !result.IsNoDataFound)
				{
					costs.TotalCost = costs.Rate * decimal.Parse(costs.QuantityUsed.ToString());

					result += costs.BeginTransaction("UpdateTotalCost");
					if (result.IsSuccess)
					{
						result += costs.Update();
						if (result.IsSuccess)
						{
							result += someSR.ExtraItemInspectionCosts.Load();
							result += gs.Refresh(true);
							result += costs.CommitTransaction("UpdateTotalCost");
						}
						else
						{
							result += costs.RollBackTransaction("UpdateTotalCost");
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Resets the entry form for the cost type selected in DropDownBoxCostType. Most cases
		/// clear the type's default cost component plus "persist" and "persist2", set the start
		/// date back to today and clear the budget numbers. A value that matches no case changes
		/// nothing. The result is never reassigned, so it always returns success.
		/// </summary>
		public Result OnClear()
		{
			Result result = Result.Success;

			String sCode = (string)this.GetControlValue("DropDownBoxCostType");
			switch (sCode)
			{
				case "Labor":
					{
						var laborCosts = (ILaborInspectionCost)CompList.GetByID("LaborInspectionCost");
						var laborCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var laborCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						laborCosts.Clear();
						laborCostState.Clear();
						laborCostState2.Clear();

						// The start date is set after Clear because clearing would otherwise wipe
						// it.
						laborCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "ServiceContract":
					{
						// Service contract entries share the "ContractorInspectionCost" component
						// with the Professional case, so clearing either one resets the same
						// state.
						var laborCosts = (IContractorInspectionCost)CompList.GetByID("ContractorInspectionCost");
						var laborCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var laborCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						laborCosts.Clear();
						laborCostState.Clear();
						laborCostState2.Clear();

						laborCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}

				case "ExtraItem":
					{
						var extraItemCosts = (IExtraItemInspectionCost)CompList.GetByID("ExtraItemInspectionCost");
						var extraItemCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var extraItemCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						extraItemCosts.Clear();
						extraItemCostState.Clear();
						extraItemCostState2.Clear();

						extraItemCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}

				case "FleetEquipment":
					{
						var fleetEqCosts = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");
						var fleetEqCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var fleetEqCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						fleetEqCosts.Clear();
						fleetEqCostState.Clear();
						fleetEqCostState2.Clear();

						fleetEqCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						// Only the FleetEquipment, PlantEquipment and Vehicle cases also clear the
						// asset control. The matching "Type" cases leave it alone.
						this.ClearAssetControl();
						break;
					}

				case "FleetEquipmentType":
					{
						var fleetEqCosts = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");
						var fleetEqCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var fleetEqCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						fleetEqCosts.Clear();
						fleetEqCostState.Clear();
						fleetEqCostState2.Clear();

						fleetEqCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}

				case "LaborJobClass":
					{
						var laborCosts = (ILaborInspectionCost)CompList.GetByID("LaborInspectionCost");
						var laborCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var laborCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						laborCosts.Clear();
						laborCostState.Clear();
						laborCostState2.Clear();

						laborCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "Materials":
					{
						var materialsCosts = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");
						var materialsCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var materialsCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						materialsCosts.Clear();
						materialsCostState.Clear();
						materialsCostState2.Clear();

						materialsCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "PlantEquipment":
					{
						var plantEqCosts = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");
						var plantEqCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var plantEqCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						plantEqCosts.Clear();
						plantEqCostState.Clear();
						plantEqCostState2.Clear();

						plantEqCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						this.ClearAssetControl();
						break;
					}
				case "PlantEquipmentType":
					{
						var plantEqCosts = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");
						var plantEqCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var plantEqCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						plantEqCosts.Clear();
						plantEqCostState.Clear();
						plantEqCostState2.Clear();

						plantEqCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "Professional":
					{
						var contractorCosts = (IContractorInspectionCost)CompList.GetByID("ContractorInspectionCost");
						var contractorCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var contractorCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						contractorCosts.Clear();
						contractorCostState.Clear();
						contractorCostState2.Clear();

						contractorCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "Schedules":
					{
						// Schedules clears only "persist" and the usage box, and leaves the charge
						// start date empty instead of setting it to today.
						var scheduleCostState = (ILaborInspectionCost)CompList.GetByID("persist");

						scheduleCostState.Clear();
						this.SetControlValue(this.GetDecoratedName("ebUsage"), "");
						this.ClearBudgetNumbers();
						break;
					}
				case "Tool":
					{
						var toolCosts = (IToolInspectionCost)CompList.GetByID("ToolInspectionCost");
						var toolCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var toolCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						toolCosts.Clear();
						toolCostState.Clear();
						toolCostState2.Clear();


						toolCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "UsageGroup":
					{
						// UsageGroup has no type-specific cost component, so only the two shared
						// state components and the usage box are cleared before the start date is
						// reset.
						var laborCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var laborCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						laborCostState.Clear();
						laborCostState2.Clear();
						this.SetControlValue(this.GetDecoratedName("ebUsage"), "");

						laborCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
				case "Vehicle":
					{
						var vehicleCosts = (IVehicleInspectionCost)CompList.GetByID("VehicleInspectionCost");
						var vehicleCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var vehicleCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						vehicleCosts.Clear();
						vehicleCostState.Clear();
						vehicleCostState2.Clear();

						vehicleCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						this.ClearAssetControl();
						break;
					}
				case "VehicleType":
					{
						var vehicleCosts = (IVehicleInspectionCost)CompList.GetByID("VehicleInspectionCost");
						var vehicleCostState = (ILaborInspectionCost)CompList.GetByID("persist");
						var vehicleCostState2 = (ILaborInspectionCost)CompList.GetByID("persist2");

						vehicleCosts.Clear();
						vehicleCostState.Clear();
						vehicleCostState2.Clear();

						vehicleCostState.ChargeDateTimeStart=ServerApplication.GetDateToday();
						this.ClearBudgetNumbers();
						break;
					}
			}

			return result;
		}
	}
}
