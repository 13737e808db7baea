/*
 * Records material, vehicle and tool usage costs against the service request held in the applet's
 * component list, and handles deleting material usage by sending the parts back through an
 * inventory transactions child applet. The add paths fill a cost component, either from an issue
 * or receipt transaction or from the charge date and time fields on the "persist" and "persist2"
 * components. They add it inside a named transaction that is committed only when every step
 * succeeded and rolled back otherwise. Vehicle and tool usage first pass through
 * CheckChargeFields, which fills empty end dates and times and records that in the state values
 * "DateChargeTo" and "TimeCharge"; the callers read those flags afterwards to empty the defaulted
 * fields again. The delete paths load the cost for the first deleted grid key, may confirm with a
 * message box, then open the child applet, whose save callback reloads the usage grid.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Forms;
using Welririx.UI.Web.Controls;
using Welririx.Inventory;
using Welririx.AssetManagement;

using Welririx.WorkManagement;

namespace Welririx.CRM
{
    public partial class CRMCostsAddApplet : VisualApplet
	{

		/// <summary>
		/// The issue transaction is read in both branches for transaction number, quantity, cost
		/// and part, so it is needed even for a direct shipment; the receipt transaction is only
		/// read for a direct shipment. "persist" supplies the budget keys.
		/// </summary>
		private Result AddNewMaterialUsageAutoRecord(IIssueTransaction issueTransaction, IReceiptTransaction oReceiptTransaction, bool bIsDirectShip)
		{
			Result oResult = Result.Success;

			ILaborInspectionCost Persist = (ILaborInspectionCost)CompList.GetByID("persist");
			
			IServiceRequest ocServiceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");
			IMaterialInspectionCost oMatCost = (IMaterialInspectionCost)CompList.GetByID("MaterialsInspectionCost");

			// A direct shipment links the cost to the receipt transaction and its part. Otherwise
			// the stock area, location, part and stock information are loaded from the issue
			// transaction; every load result is added to oResult, so a failed lookup stops the Add
			// further down.
			if (bIsDirectShip == true)
			{
				oMatCost.DirectShipmentTransaction.TransactionNumber = oReceiptTransaction.TransactionNumber;
				oMatCost.Part.PartKey = oReceiptTransaction.Part.PartKey;
			}
			else
			{
				oMatCost.StockInformation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
				oMatCost.StockInformation.StockArea.IsDeleted = 0;
				oResult += oMatCost.StockInformation.StockArea.LoadByID();

				string strLocation = issueTransaction.StockInformation.StockLocation.LocationName;
				// An empty location name skips the location lookup, and the stock information is
				// then resolved from area and part alone.
				if (strLocation.Length > 0)
				{
					oMatCost.StockInformation.StockLocation.IsDeleted = 0;
					oMatCost.StockInformation.StockLocation.LocationName = strLocation;

					oMatCost.StockInformation.StockLocation.StockArea.IsDeleted = 0;
					// The location's own stock area name and key are set with it so that LoadByID
					// finds the location within that area.
					oMatCost.StockInformation.StockLocation.StockArea.StockArea = issueTransaction.StockInformation.StockArea.StockArea;
					oMatCost.StockInformation.StockLocation.StockArea.StockAreaKey = issueTransaction.StockInformation.StockLocation.StockArea.StockAreaKey;
				
					oResult += oMatCost.StockInformation.StockLocation.LoadByID();
				}

				oMatCost.StockInformation.Part.PartNumber = issueTransaction.Part.PartNumber;
				oMatCost.StockInformation.Part.IsDeleted = 0;
				oResult += oMatCost.StockInformation.Part.LoadByID();

				oMatCost.StockInformation.IsDeleted = 0;
				oResult += oMatCost.StockInformation.LoadByID();
			}

			oMatCost.TransactionNumber.TransactionNumber = issueTransaction.TransactionNumber;

			double dQuantity = issueTransaction.Quantity;

			oMatCost.QuantityUsed = dQuantity;
			oMatCost.Comments = issueTransaction.Comments;
			oMatCost.ChargeDateTime = issueTransaction.TransactionDateTime;
			oMatCost.ServiceRequest.ServiceRequestNumber = ocServiceRequest.ServiceRequestNumber;
			oMatCost.Rate = issueTransaction.UnitCost;
			// The cost is rate times quantity, computed in double; a rate of 2.5 and a quantity of
			// 4 give a total of 10.
			oMatCost.TotalCost = (decimal)(double)((double)oMatCost.Rate * oMatCost.QuantityUsed);
			// Budget keys whose BudgetNumberKey is 1 or less are stored as null, so only keys
			// above 1 reach the cost.
			oMatCost.DestinationBudgetKey = Persist.DestinationBudgetKey.BudgetNumberKey > 1 ? Persist.DestinationBudgetKey : null;
			oMatCost.SourceBudgetKey = Persist.SourceBudgetKey.BudgetNumberKey > 1 ? Persist.SourceBudgetKey : null;
			oMatCost.Part.PartNumber = issueTransaction.Part.PartNumber;

			// The cost is added and then attached to the service request's collection under the
			// transaction "AddMatCost". A failure in either step rolls it back; if
			// BeginTransaction itself fails, nothing is added.
			oResult += oMatCost.BeginTransaction("AddMatCost");
			if (oResult.IsSuccess)
			{
				oResult += oMatCost.Add();
				if (oResult.IsSuccess)
				{
					oResult += ocServiceRequest.MaterialInspectionCosts.Add(oMatCost);
				
					if (oResult.IsSuccess)
					{
						oResult += oMatCost.CommitTransaction("AddMatCost");
					}
					else
					{
						oMatCost.RollBackTransaction("AddMatCost");
					}
				}
				else
				{
					oMatCost.RollBackTransaction("AddMatCost");
				}
			}
			
			return oResult;
		}


		/// <summary>
		/// Occurs when the user is deleting a usage record.
		/// </summary>
		public Result DeleteMaterialUsageAutoRecord()
		{
			Result oResult = Result.Success;

			GridState grdState = null;

			string strGridName = GetDecoratedName("gridMaterialsUsage");
			
			if (strGridName !=null)
			{
				// Only the first deleted key is handled here; other keys in the same grid state
				// are not processed.
				grdState = (GridState)GetControlValue(strGridName);
				if (grdState != null && grdState.DeletedKeys.Count > 0)
				{
					int key;
					key = Converter.CastToInt(grdState.DeletedKeys[0]);

					IMaterialInspectionCost ocMatCost;

					ocMatCost = (IMaterialInspectionCost)NewComponent("Welririx.CRM.MaterialInspectionCost");
					ocMatCost.CostKey = key;
					oResult += ocMatCost.LoadByKey();

					if (oResult.IsSuccess)
					{
						// The loaded cost and this instance's id go to the transactions applet,
						// and OnSaveReturnFromIssueForm runs when that applet saves.
						oResult += CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", 
							new EventDelegate(OnSaveReturnFromIssueForm),
							ocMatCost, VContext.InstanceId); 
					}
				}
			}

			return oResult;
		}

		public Result OnSaveReturnFromIssueForm(params object[] objs)
		{
			Result oResult = Result.Success;

			// The state value "InUsageGroupGrid" must hold a bool, because the unboxing cast
			// throws on null. When true, the service request is reloaded and the usage group grid
			// is rebuilt; otherwise the materials grid is reloaded by costing method.
			bool bInUsageGroupGrid = (bool)GetStateValue("InUsageGroupGrid");
			if (bInUsageGroupGrid)
			{				
				IServiceRequest ocServiceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest");

				oResult += ocServiceRequest.LoadByKey();

				if (oResult.IsSuccess)
				{
					LoadCurrentUsagesGrid();
				}
			}
			else
			{
				oResult += ReloadMaterialsUsageGrid();
			}
			
			return oResult;
		}

		/// <summary>
		/// Occurs when the user is deleting a usage record.
		/// </summary>
		public Result DeleteMaterialUsageCheckIssues()
		{
			Result oResult = Result.Success;

			GridState grdState = null;

			string strGridName = GetDecoratedName("gridMaterialsUsage");
			
			if (strGridName !=null)
			{
				grdState = (GridState)GetControlValue(strGridName);
				if (grdState != null && grdState.DeletedKeys.Count > 0)
				{
					// A user without the return-from-issue access gets the "PartsMustBeReturned"
					// message, and the grid is reloaded from the stored costs, so the cost is not
					// removed.
					if ((CurrentUser.HasAccess(ReturnFromIssTranAccessID)))
					{
						int key;
						key = Converter.CastToInt(grdState.DeletedKeys[0]);

						IMaterialInspectionCost ocMatCost;

						ocMatCost = (IMaterialInspectionCost)NewComponent("Welririx.CRM.MaterialInspectionCost");
						ocMatCost.CostKey = key;
						oResult += ocMatCost.LoadByKey();

						if (oResult.IsSuccess)
						{
							// The cost is kept in state across the message box round trip, and
							// OnCheckIssuesReturnPartsConfirmationClose reads it back when the box
							// closes.
							this.SaveStateValue("SelectToBeDeletedMatCost", ocMatCost);
							string strPrompt = "ReturnParts";
							LoadLocalString(ref strPrompt, strPrompt);		
							oResult += OpenMessageBox(strPrompt, 
								CmdShowMessageBox.MessageBoxType.EntryOkCancel, 
								new EventDelegate(OnCheckIssuesReturnPartsConfirmationClose),
								CmdShowMessageBox.MessageBoxButton.OKC);							
						}
					}
					else
					{
						string errString = "PartsMustBeReturned";
						LoadLocalString(ref errString, errString);		
						oResult += OpenMessageBox(errString);
						oResult += ReloadMaterialsUsageGrid();
					}
				}
			}

			return oResult;
		}

		public Result OnCheckIssuesReturnPartsConfirmationClose(params object[] p_ButtonPressed)
		{
			Result oResult = Result.Success;

			if (p_ButtonPressed != null)
			{
				// Only the first element is read. A true value opens the transactions applet with
				// the stored cost. Any other value clears the stored cost and reloads the grid. A
				// null array does nothing and leaves the state value in place.
				bool b = Converter.StringToBoolean(Converter.CastToString(p_ButtonPressed[0]));
				if (b)
				{
					IMaterialInspectionCost ocMatCost = (IMaterialInspectionCost)GetStateValue("SelectToBeDeletedMatCost");

					oResult += CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", 
						new EventDelegate(OnSaveReturnFromIssueForm),
						ocMatCost, VContext.InstanceId);							

					// The state value can be cleared straight away because the cost was already
					// handed to the child applet.
					this.ClearStateValue("SelectToBeDeletedMatCost");
				}
				else
				{
					this.ClearStateValue("SelectToBeDeletedMatCost");

					oResult += ReloadMaterialsUsageGrid();
				}
			}

			return oResult;
		}

		public Result ReloadMaterialsUsageGrid()
		{
				Result oResult = Result.Success;

				//reload usage grid
				if (oResult.IsSuccess)
				{
					IServiceRequest ocServiceRequest = (IServiceRequest)CompList.GetByID("ServiceRequest"); 
					if (ocServiceRequest != null)
					{
						// The result of reloading the collection is not added to oResult.
						ocServiceRequest.MaterialInspectionCosts.Load();
					}

					//reload data grid
					String strCostingMethod = GetStateValue("CostingMethod").ToString();
					
					if (strCostingMethod == "Auto Record")
					{
						oResult += LoadAutoRecordGrid();
					}
					else if (strCostingMethod == "Check Issues")
					{
						oResult += LoadCheckIssuesGrid();
					}
					else
					{
						UpdateCostsGrid("gridMaterialsUsage"); 
					}					
				}
			return oResult;
		}


		/// <summary>
		/// Methood to add new vehicle usage using Resource Usage
		/// </summary>
		private Result AddNewVehicleUsage(string vehicleID, string vehicleType, string operatorID, double usage, double totalUsage, string comments, int taskKey)
		{
			Result oResult = Result.Success;

			ILaborInspectionCost persist1 = (ILaborInspectionCost)CompList.GetByID("persist");
			ILaborInspectionCost persist2 = (ILaborInspectionCost)CompList.GetByID("persist2");

			// This validates the charge fields first, then forwards the dates from "persist" and
			// "persist2". TakeChargeDateEnd passes the defaulted end date on while emptying it in
			// "persist", so the overload's own check defaults it again and sets the same flags.
			oResult = CheckChargeFields(true);

			if (oResult.IsSuccess)
			{
				oResult = AddNewVehicleUsage(vehicleID, vehicleType, operatorID, usage, totalUsage, comments, taskKey, persist1.ChargeDateTimeStart, TakeChargeDateEnd(persist1), persist2.ChargeDateTimeStart, persist2.ChargeDateTimeEnd); 
			}

			return oResult;
		}

		private Result AddNewVehicleUsage(string vehicleID, string vehicleType, string operatorID, double usage, double totalUsage, string comments, int taskKey, DateTime ChargeDate, DateTime ChargeDateEnd, DateTime ChargeTime, DateTime ChargeTimeEnd)
		{
			Result oResult = Result.Success;

			IServiceRequest sr = (IServiceRequest)CompList.GetByID("ServiceRequest");

			ILaborInspectionCost persist1 = (ILaborInspectionCost)CompList.GetByID("persist");
			ILaborInspectionCost persist2 = (ILaborInspectionCost)CompList.GetByID("persist2");

			// These parameters are handed to ResourceUsageUtils, which creates the records through
			// AddVehicleUsageRecord via the AddUsageRecord delegate.
			ResourceUsageParams vehParams = new ResourceUsageParams();
			vehParams.EquipmentAssetID = vehicleID;
			vehParams.EquipmentType = vehicleType;
			vehParams.OperatorID = operatorID;
			vehParams.Usage = usage;
			vehParams.Comments = comments;
			vehParams.ServiceRequestNumber = sr.ServiceRequestNumber;

			oResult += CheckChargeFields(true);

			if (oResult.IsSuccess)
			{
				// All records are created under the service request transaction
				// CostTransactionName. On success it is committed and the vehicle cost collection
				// is reloaded; any failure rolls back every record.
				oResult += sr.BeginTransaction(CostTransactionName);
				if (oResult.IsSuccess == true)
				{
					//do record creation in ResourceUsage class
					oResult += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(ChargeDate, ChargeDateEnd, 
						ChargeTime, ChargeTimeEnd, vehParams,
						new ResourceUsageUtils.AddUsageRecord(AddVehicleUsageRecord), CurrentUser);
				}


				if (oResult.IsSuccess == true)
				{
					oResult += sr.CommitTransaction(CostTransactionName);
					// The reload result is added to the result of the commit.
					oResult += sr.VehicleInspectionCosts.Load();
				}
				else
				{
					oResult += sr.RollBackTransaction(CostTransactionName);
				}
			}

			// The end date and time fields that CheckChargeFields filled are emptied again, so the
			// form keeps showing them as unset. This runs even when the check or the save failed.
			if ((string)GetStateValue("DateChargeTo") == "No" )
			{
				persist1.ChargeDateTimeEnd = DateTime.MinValue;	
			}	
			
			if ((string)GetStateValue("TimeCharge")== "No" )
			{
				persist2.ChargeDateTimeStart = DateTime.MinValue;
				persist2.ChargeDateTimeEnd = DateTime.MinValue;
			}		

			// A non-empty vehicle ID refreshes the vehicle fields through OnVEHChange, and its
			// result is added.
			if (vehicleID.Length > 0)
			{
				oResult += OnVEHChange();
			}

			return oResult;
		}

		/// <summary>
		/// Delegate method: must match ResourceUsageUtils.AddUsageRecord delegate.  
		/// Adds the vehicle usage record
		/// </summary>
		private Result AddVehicleUsageRecord(DateTime chargeStart, DateTime chargeEnd, 
			double days, double percentageHours, ResourceUsageParams vehParams)
		{
			Result oResult = Result.Success;

			IVehicleInspectionCost vehCost = (IVehicleInspectionCost)CompList.GetByID("VehicleInspectionCost");
			ILaborInspectionCost persist1 = (ILaborInspectionCost)CompList.GetByID("persist");
			
			Welririx.AssetManagement.Fleet.IVehicle vehicle 
				= (Welririx.AssetManagement.Fleet.IVehicle)NewComponent("Welririx.AssetManagement.Fleet.Vehicle");

			// When days is positive, usage starts as the entered usage and is rewritten through
			// the ref argument by CalculateUsagePercentage.
			double usage = vehParams.Usage;

			if (days > 0)
			{
				oResult += ResourceUsageUtils.CalculateUsagePercentage(vehParams.Usage, days, percentageHours, ref usage);
			}

			if (vehParams.EquipmentAssetID.Length > 0)
			{
				vehicle.ID = vehParams.EquipmentAssetID;	
				// A failed vehicle load is not recorded in the result. Later steps
				// check vehicle.IsLoaded instead.
				vehicle.LoadByID();
			}


			// create vehicle cost
			IVehicleInspectionCost newCost = (IVehicleInspectionCost)NewComponent("Welririx.CRM.VehicleInspectionCost");
			// The new cost starts as a copy of the "VehicleInspectionCost" component, so fields
			// not set below, including Rate, keep the copied values.
			oResult += newCost.CopyFrom(vehCost);

			// For a loaded vehicle, usage is added to its meter total, but a positive HoursWorked
			// replaces the total. For example, a total of 1000 with a usage of 5 becomes 1005, and
			// a HoursWorked of 1200 makes it 1200. Without a loaded vehicle, the asset key is 1
			// and the type comes from the parameters.
			if (vehicle.IsLoaded == true)
			{
				vehicle.TotalUsage += usage;
				
				if (persist1.HoursWorked>0)
				{
					vehicle.TotalUsage = persist1.HoursWorked; 
				}

				newCost.Vehicle.AssetKey = vehicle.AssetKey;
				newCost.VehicleType.Code = vehicle.UnitType.Code;
			}
			else
			{
				newCost.Vehicle.AssetKey = 1;
				newCost.VehicleType.Code = vehParams.EquipmentType;
			}

			newCost.Operator.EmployeeID = vehParams.OperatorID;
			newCost.QuantityUsed = usage;
			newCost.Comments = vehParams.Comments;
			newCost.ChargeDateTimeStart = chargeStart;
			newCost.ChargeDateTimeEnd = chargeEnd;

			newCost.ServiceRequest.ServiceRequestNumber = vehParams.ServiceRequestNumber;

			// The rate is chosen in order: the rate on "persist" when non-zero, then the vehicle
			// type's rate when its code is neither empty nor a single space, then the vehicle unit
			// type's rate when the asset key is above 1. If none applies, the copied rate stays.
			if (persist1.Rate != 0)
			{
				newCost.Rate = persist1.Rate;
			}
			else if (newCost.VehicleType != null && newCost.VehicleType.Code.Length >0
				&& (newCost.VehicleType.Code.Equals(" ")==false))
			{
				newCost.Rate = newCost.VehicleType.Rate;
			}
			else if (vehicle.AssetKey > 1)
			{
				newCost.Rate = vehicle.UnitType.Rate;
			}
			newCost.TotalCost = (decimal)((double)newCost.Rate * (double)newCost.QuantityUsed);
			newCost.DestinationBudgetKey = persist1.DestinationBudgetKey.BudgetNumberKey > 1 ? persist1.DestinationBudgetKey : null;
			newCost.SourceBudgetKey = persist1.SourceBudgetKey.BudgetNumberKey > 1 ? persist1.SourceBudgetKey : null;

			// Any earlier error in oResult is kept, so the cost is rolled back.
			oResult += newCost.BeginTransaction("AddVehCosts");
			if (oResult.IsSuccess)
			{
				oResult = newCost.Add();
			}
			//If the cost record is for a vehicle with a tracked meter and TotalUsage with a
			//greater value, then update the meter with the new value
			//Also check that the user has the correct license to modify the vehicle TotalUsage
			//If not then do not try to update the Totalusage as it will cause a no access
			//message to appear even though the code has worked
			if (oResult.IsSuccess == true)
			{
				// The meter is updated only for a real asset (key above 1) with a positive total
				// when the user holds the vehicle's license. The update is dated with chargeStart
				// and sourced to the service request, and its result is not added to oResult.
				if (vehicle.AssetKey > 1 && vehicle.TotalUsage>0 && CurrentUser.HasLicense(vehicle.SystemLicense)==true)
				{
					vehicle.TotalUsageSource = vehParams.ServiceRequestNumber;
					vehicle.TotalUsageSourceType = TotalUsageSourceType.ServiceRequest;
					vehicle.Update(chargeStart);
				}
			}

			// The cost is committed only when Add succeeded.
			if (oResult.IsSuccess == true)
			{
				oResult += newCost.CommitTransaction("AddVehCosts");
			}
			else
			{
				newCost.RollBackTransaction("AddVehCosts");
			}
			return oResult;
		}
		#region PPR 5773
		private Result CheckChargeFields(bool fromLaborOrProfessionalCost)
		{
			Result oResult = Result.Success;

			ILaborInspectionCost persist1 = (ILaborInspectionCost)CompList.GetByID("persist");
			ILaborInspectionCost persist2 = (ILaborInspectionCost)CompList.GetByID("persist2");
			string msg = "";

			this.SaveStateValue("DateChargeTo", "Yes");
			this.SaveStateValue("TimeCharge", "Yes");
			//Added the check for time zero i.e. Time is not specified along with date
			if (persist1.ChargeDateTimeEnd.Ticks ==0)
			{ 
				// For example, a start at 08:00 with no end gives an end equal to the start, and
				// "DateChargeTo" becomes "No".
				persist1.ChargeDateTimeEnd = new DateTime(persist1.ChargeDateTimeStart.Year, persist1.ChargeDateTimeStart.Month
												, persist1.ChargeDateTimeStart.Day, persist1.ChargeDateTimeStart.Hour
												, persist1.ChargeDateTimeStart.Minute, persist1.ChargeDateTimeStart.Second, persist1.ChargeDateTimeStart.Millisecond);
				this.SaveStateValue("DateChargeTo", "No");
			}
			// When a start date exists but no start time is given, and the end date has no time of
			// day, the time range is widened to end at 23:59:59.999 and "TimeCharge" becomes "No".
			if (persist1.ChargeDateTimeStart.Ticks !=0 && persist2.ChargeDateTimeStart.TimeOfDay.Ticks == 0)
			{
				if (persist1.ChargeDateTimeEnd.TimeOfDay.Ticks == 0)
				{
					persist2.ChargeDateTimeEnd = new DateTime(persist2.ChargeDateTimeEnd.Year, persist2.ChargeDateTimeEnd.Month, persist2.ChargeDateTimeEnd.Day
											, 23, 59, 59, 999);
					this.SaveStateValue("TimeCharge", "No");
				}
			}
			// Each failed check yields an error result carrying the localized message.
			if (persist1.ChargeDateTimeEnd < persist1.ChargeDateTimeStart)
			{
				oResult = LoadLocalString(ref msg, "ChargeToLessThanChargeFrom");	
				oResult += new Result((long)Errors.CRMGENERICERROR , ResultSeverity.Error , msg);				
			}

			if (persist2.ChargeDateTimeStart > persist2.ChargeDateTimeEnd)
			{
				// When the dates span more than one day and the caller is a labor or professional
				// cost, a start time later than the end time is allowed. Tool usage passes false,
				// so an inverted time range is always an error there.
				if (!(fromLaborOrProfessionalCost==true && !persist1.ChargeDateTimeStart.Date.Equals(persist1.ChargeDateTimeEnd.Date) ))
				{
					oResult = LoadLocalString(ref msg, "ChargeToLessThanChargeFromTime");	
					oResult += new Result((long)Errors.CRMGENERICERROR , ResultSeverity.Error , msg);				
				}
			}
			return oResult;
		}

		/// <summary>
		/// The charge end date that CheckChargeFields left in "persist", for a full overload. A
		/// defaulted end date is emptied there again, so the overload's own check defaults it once
		/// more and clears it after saving.
		/// </summary>
		private DateTime TakeChargeDateEnd(ILaborInspectionCost persist1)
		{
			// The end date is read before it is emptied, so the caller still receives the
			// defaulted value.
			DateTime dtChargeDateEnd = persist1.ChargeDateTimeEnd;
			if ((string)GetStateValue("DateChargeTo") == "No")
			{
				persist1.ChargeDateTimeEnd = DateTime.MinValue;
			}
			return dtChargeDateEnd;
		}
		#endregion
		/// <summary>
		/// method to add new tool usage
		/// </summary>
		private Result AddNewToolUsage(string toolID, double quantity, string comments, int taskKey)
		{
			Result oResult = Result.Success;

			IServiceRequest sr = (IServiceRequest)CompList.GetByID("ServiceRequest");
	
			ILaborInspectionCost persist1 = (ILaborInspectionCost)CompList.GetByID("persist");
			ILaborInspectionCost persist2 = (ILaborInspectionCost)CompList.GetByID("persist2");

			// Unlike the vehicle path, the checked and defaulted values are passed straight to the
			// costing call, and taskKey becomes the task definition key.
			oResult = CheckChargeFields(false);

			if (oResult.IsSuccess)
			{
				#region PPR 5176
				Welririx.WorkManagement.ResourceUsageParams toolParams = new Welririx.WorkManagement.ResourceUsageParams();
				toolParams.ToolCode = toolID;
				toolParams.Usage = quantity;
				toolParams.Comments = comments;
				toolParams.TaskDefinitionKey = taskKey;

			
				oResult += sr.BeginTransaction(CostTransactionName);
					if (oResult.IsSuccess == true)
					{
						//do record creation in ResourceUsage class
						oResult += ResourceUsageUtils.ResourceUsageDateAndTimeCosting(persist1.ChargeDateTimeStart, persist1.ChargeDateTimeEnd, 
							persist2.ChargeDateTimeStart, persist2.ChargeDateTimeEnd, toolParams,
							new ResourceUsageUtils.AddUsageRecord(AddToolUsageRecord), CurrentUser);
					}


					if (oResult.IsSuccess == true)
					{
						// On commit the tool cost collection is reloaded, and its result is added.
						oResult += sr.CommitTransaction(CostTransactionName);
						oResult += sr.ToolInspectionCosts.Load();
					}
					else
					{
						oResult += sr.RollBackTransaction(CostTransactionName);
					}
				#endregion
			}

			// As in the vehicle path, the defaulted end date and the time fields are emptied
			// again, whether or not the save succeeded.
			if ((string)GetStateValue("DateChargeTo") == "No" )
			{
				persist1.ChargeDateTimeEnd = DateTime.MinValue;	
			}	
			
			if ((string)GetStateValue("TimeCharge")== "No" )
			{
				persist2.ChargeDateTimeStart = DateTime.MinValue;	
				persist2.ChargeDateTimeEnd = DateTime.MinValue;	
			}		
			return oResult;
		}
	}
}
