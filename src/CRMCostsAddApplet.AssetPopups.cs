/*
 * Adds asset lookup popups for vehicle, plant equipment and fleet equipment cost entry on the
 * applet. Each Event method reads the text of the control that raised the event, turns non-empty
 * text into a Like filter on Asset.ID, and opens the asset lookup child applet with a callback
 * delegate. The callbacks receive a GridState holding the chosen row, find which of two grids
 * exists through GetDecoratedName, and write the asset ID, key, unit type and rate into that
 * grid's editor record or controls. The inline vehicle path sets
 * m_bSetVehicleFieldsAfterAssetInlinePopup, and RuleUpdateVehicleGrid reads it to decide whether
 * to keep the grid's rate or look the rate up again, then clears it. Cost components are shared
 * between these methods through CompList under ids such as "VehicleInspectionCost" and "persist".
 */
using System;
using System.Web.UI;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Fleet;
using Welririx.AssetManagement.Plant;
using Welririx.Resources;
using Welririx.WorkManagement;
using AssetId = Welririx.AssetManagement.IAssetBase;

namespace Welririx.CRM
{
	///--------------------------------------------------------------------------------------
	/// <summary>
	/// This is the code behind for the CRMCostsAddApplet.  It is used
	/// to add costs to a Service Request.
	/// </summary>
	///--------------------------------------------------------------------------------------
	///
	public partial class CRMCostsAddApplet : VisualApplet
	{
		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Will pop-up the asset query window for the vehicle
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------
		public Result EventAssetInlinePopupVeh()
		{
			//Id list to be passed to calling applet.  
			DBOperativeCollection IdList = new DBOperativeCollection();

			// SourceID names the control that fired the event, so its current text seeds the
			// lookup; the cast throws InvalidCastException if that control's value is not a
			// string.
			string sArea = (string) GetControlValue(this.VContext.SourceID);
			// Null or empty text leaves IdList empty, so no Asset.ID filter is added here.
			if (sArea != null && sArea.Length > 0)
			{
				IDOperative o = new IDOperativeByCommonID("AssetManagement", "Asset.ID", ComparisonOperator.Like, sArea);
				IdList.Add(o);
			}

			// The object array is handed to the lookup applet unchanged: the filter list, a
			// number, the path of the single-field control and a caption; the delegate runs when
			// the child applet closes.
			return CallChildApplet("Welririx.AssetManagement.AssetControlLookupApplet",
				new EventDelegate(this.OnAssocInlinePopupCloseVeh),
				new object[] { IdList, 37, PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx", "Vehicle" } );
		}
	
		/// <summary>
		/// Returns NoDataFound when info carries no GridState or when neither vehicle grid resolves
		/// to a decorated name.
		/// </summary>
		public Result OnAssocInlinePopupCloseVeh(params object[] info)
		{
			Result r = Result.NoDataFound;

			//we must ensure that the parameter type passed by the function is valid
			if( info != null && info.Length > 0 && info[0] is GridState )
			{
				GridState resultGridState = info[0] as GridState;

				// When both names resolve, the type-usage grid is used and the other is ignored.
				string vehDecoratedName = GetDecoratedName("gridVehicleTypeUsage");
				string plantDecoratedName = GetDecoratedName("gridVehicleUsage");

				if (vehDecoratedName != null)
				{
					r = SetVehicleFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,vehDecoratedName);
				}
				else if (plantDecoratedName != null)
				{
					r=     SetVehicleFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,plantDecoratedName);
				}
			}

			return r;
		}

		/// <summary>
		/// Unlike the plant and fleet versions, the chosen Asset.ID goes into the gcVehicle cell of
		/// the grid's "_EDITOR_RECORD_" row rather than into the source control. The key is then
		/// stored on the shared VehicleInspectionCost component, and from that the unit type and
		/// rate controls are filled.
		/// </summary>
		private Result SetVehicleFieldsAfterAssetInlinePopup(GridState state, string unitIDFieldName, string compkeyGridName)
		{
			Result r = Result.NoDataFound;

			// With no selection nothing is written, NoDataFound is returned and the popup flag
			// stays unset.
			if (state.SelectedKey != null)
			{
				GridState compkeyGrid;
				GridColumn compKeyGridColumn;
				
				compkeyGrid=(GridState)GetControlValue(compkeyGridName);
				if(compkeyGrid  != null)
				{
					// HContext popups 'bleed' across applets, so we need to check for a null value
					compKeyGridColumn=compkeyGrid.Columns["gcVehicle"];
					if(compKeyGridColumn != null)
					{
						// Reads only the first selected row, so a non-null SelectedKey is taken to
						// mean at least one row is selected.
						compkeyGrid.SetCellValue("_EDITOR_RECORD_",compkeyGrid.Columns["gcVehicle"],Converter.CastToString(state.SelectedRows[0].Cells["Asset.ID"].Value));
					}
				}

				if(compkeyGridName  != null && compkeyGrid  != null)
				{
					// HContext popups 'bleed' across applets, so we need to check for a null value
					compKeyGridColumn=compkeyGrid.Columns["gcCompKey"];
					if(compKeyGridColumn != null)
					{
						IVehicleInspectionCost vehInspectionCost = (IVehicleInspectionCost) CompList.GetByID("VehicleInspectionCost");
						// The UnitType and Detail reads below go through this shared component, so
						// the key must be set before them.
						vehInspectionCost.Vehicle.AssetKey = Converter.CastToInt(state.SelectedKey);

						compkeyGrid.SetCellValue("_EDITOR_RECORD_",compkeyGrid.Columns["gcCompKey"],Converter.CastToInt(state.SelectedKey));

						/// Set Unit Type value and refresh the control
						r = this.SetControlValue(unitIDFieldName.Replace("gcVehicle","gcVehicleType"), Converter.CastToString(vehInspectionCost.Vehicle.UnitType));

						IVehicleType vehicleType = (IVehicleType)NewComponent("Welririx.AssetManagement.Fleet.VehicleType");
						vehicleType.Code = vehInspectionCost.Vehicle.UnitType;
						// Adding the load result to r keeps a failure from the earlier
						// SetControlValue visible in the combined result.
						r = r + vehicleType.LoadByID();
						// When the vehicle type record loads, its Rate is used; otherwise the rate
						// falls back to the one reached through the vehicle's Detail.UnitType.
						if (r.IsSuccess && !r.IsNoDataFound)
						{
							// Sibling control IDs come from text replacement on the source ID; for
							// example "row_gcVehicle" becomes "row_gcVehicleType" above and
							// "row_gcRate" here.
							r = this.SetControlValue(unitIDFieldName.Replace("gcVehicle","gcRate"), Converter.CastToDouble(vehicleType.Rate));
						}
						else
						{
							r = this.SetControlValue(unitIDFieldName.Replace("gcVehicle","gcRate"), Converter.CastToDouble(vehInspectionCost.Vehicle.Detail.UnitType.Rate));
						}
					}
				}

				// Set whenever a selection exists, even if the grid or columns were missing;
				// RuleUpdateVehicleGrid then keeps the grid's own rate instead of looking it up
				// again.
				m_bSetVehicleFieldsAfterAssetInlinePopup = true;
			}
			
			return r;
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Will pop-up the asset query window for the Plant Equipment
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------
		public Result EventAssetInlinePopupPlantEQ()
		{
			//Id list to be passed to calling applet.  
			DBOperativeCollection IdList = new DBOperativeCollection();

			string sArea = (string) GetControlValue(this.VContext.SourceID);
			if (sArea != null && sArea.Length > 0)
			{
				IDOperative o = new IDOperativeByCommonID("AssetManagement", "Asset.ID", ComparisonOperator.Like, sArea);
				IdList.Add(o);
			}

			return CallChildApplet("Welririx.AssetManagement.AssetControlLookupApplet",
				new EventDelegate(this.OnAssocInlinePopupClosePlantEQ),
				new object[] { IdList, 3, PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx", "Plant Equipment" } );
		}

		public Result OnAssocInlinePopupClosePlantEQ(params object[] info)
		{
			// Starts at Success, so a close without a GridState or without either grid reports
			// success, unlike the vehicle callback.
			Result r = Result.Success;

			//we must ensure that the parameter type passed by the function is valid
			if( info != null && info.Length > 0 && info[0] is GridState )
			{
				GridState resultGridState = info[0] as GridState;

				string vehDecoratedName = GetDecoratedName("gridPlantEqTypeUsage");
				string plantDecoratedName = GetDecoratedName("gridPlantEqUsage");

				if (vehDecoratedName != null)
				{
					r = SetPlantFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,vehDecoratedName);
				}
				else if (plantDecoratedName != null)
				{
					r=     SetPlantFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,plantDecoratedName);
				}
			}

			return r;
		}

		/// <summary>
		/// Writes the chosen Asset.ID straight into the source control, stores the key in the
		/// grid's editor record and on the shared PlantEquipmentInspectionCost, fills type and
		/// rate, then moves focus back to the field.
		/// </summary>
		private Result SetPlantFieldsAfterAssetInlinePopup(GridState state, string unitIDFieldName, string compkeyGridName)
		{
			Result r = Result.NoDataFound;

			if (state.SelectedKey != null)
			{
				// Only this result decides the focus step below; the results of the later
				// SetControlValue calls are ignored.
				r = this.SetControlValue(unitIDFieldName, Converter.CastToString(state.SelectedRows[0].Cells["Asset.ID"].Value));

				if(compkeyGridName  != null)
				{
					GridState compkeyGrid;
					GridColumn compKeyGridColumn;
					
					compkeyGrid=(GridState)GetControlValue(compkeyGridName);
					if(compkeyGrid  != null)
					{
						// HContext popups 'bleed' across applets, so we need to check for a null value
						compKeyGridColumn=compkeyGrid.Columns["gcCompKey"];
						if(compKeyGridColumn != null)
						{
							IPlantEquipmentInspectionCost plantInspectionCost = (IPlantEquipmentInspectionCost)CompList.GetByID("PlantEquipmentInspectionCost");
							plantInspectionCost.EquipmentUnit.AssetKey = Converter.CastToInt(state.SelectedKey);

							compkeyGrid.SetCellValue("_EDITOR_RECORD_",compkeyGrid.Columns["gcCompKey"],Converter.CastToInt(state.SelectedKey));

							/// Set Unit Type value and refresh the control
							this.SetControlValue(unitIDFieldName.Replace("gcEquipment","gcEquipmentType"), Converter.CastToString(plantInspectionCost.EquipmentUnit.UnitType));

							// The rate always comes from the unit's Detail.UnitType; there is no
							// separate type lookup as in the vehicle path.
							this.SetControlValue(unitIDFieldName.Replace("gcEquipment","gcRate"), Converter.CastToDouble(plantInspectionCost.EquipmentUnit.Detail.UnitType.Rate));
						}
					}
				}

				// Focus returns to the field only when writing the asset ID succeeded and found
				// data.
				if (r.IsSuccess && !r.IsNoDataFound)
				{
					r = Page.AddCommand(new CmdSetFocus(unitIDFieldName));
				}
			}
			
			return r;
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Will pop-up the asset query window for the Fleet Equipment
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------
		public Result EventAssetInlinePopupFleetEQ()
		{
			//Id list to be passed to calling applet.  
			DBOperativeCollection IdList = new DBOperativeCollection();

			string sArea = (string) GetControlValue(this.VContext.SourceID);
			if (sArea != null && sArea.Length > 0)
			{
				IDOperative o = new IDOperativeByCommonID("AssetManagement", "Asset.ID", ComparisonOperator.Like, sArea);
				IdList.Add(o);
			}

			return CallChildApplet("Welririx.AssetManagement.AssetControlLookupApplet",
				new EventDelegate(this.OnAssocInlinePopupCloseFleetEQ),
				new object[] { IdList, 110, PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx", "Fleet Equipment" } );
		}

		public Result OnAssocInlinePopupCloseFleetEQ(params object[] info)
		{
			// Same flow as the plant callback, using the fleet equipment grids.
			Result r = Result.Success;

			//we must ensure that the parameter type passed by the function is valid
			if( info != null && info.Length > 0 && info[0] is GridState )
			{
				GridState resultGridState = info[0] as GridState;

				string vehDecoratedName = GetDecoratedName("gridFleetEqTypeUsage");
				string plantDecoratedName = GetDecoratedName("gridFleetEqUsage");

				if (vehDecoratedName != null)
				{
					r = SetFleetFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,vehDecoratedName);
				}
				else if (plantDecoratedName != null)
				{
					r=     SetFleetFieldsAfterAssetInlinePopup(resultGridState, this.VContext.SourceID,plantDecoratedName);
				}
			}
			return r;
		}


		/// <summary>
		/// Follows the same steps as the plant version, but works on the shared
		/// FleetEquipmentInspectionCost component.
		/// </summary>
		private Result SetFleetFieldsAfterAssetInlinePopup(GridState state, string unitIDFieldName, string compkeyGridName)
		{
			Result r = Result.NoDataFound;

			if (state.SelectedKey != null)
			{
				r = this.SetControlValue(unitIDFieldName, Converter.CastToString(state.SelectedRows[0].Cells["Asset.ID"].Value));

				if(compkeyGridName  != null)
				{
					GridState compkeyGrid;
					GridColumn compKeyGridColumn;
					
					compkeyGrid=(GridState)GetControlValue(compkeyGridName);
					if(compkeyGrid  != null)
					{
						// HContext popups 'bleed' across applets, so we need to check for a null value
						compKeyGridColumn=compkeyGrid.Columns["gcCompKey"];
						if(compKeyGridColumn != null)
						{
							IFleetEquipmentInspectionCost fleetInspectionCost = (IFleetEquipmentInspectionCost)CompList.GetByID("FleetEquipmentInspectionCost");
							fleetInspectionCost.EquipmentUnit.AssetKey = Converter.CastToInt(state.SelectedKey);

							compkeyGrid.SetCellValue("_EDITOR_RECORD_",compkeyGrid.Columns["gcCompKey"],Converter.CastToInt(state.SelectedKey));

							/// Set Unit Type value and refresh the control
							this.SetControlValue(unitIDFieldName.Replace("gcEquipment","gcEquipmentType"), Converter.CastToString(fleetInspectionCost.EquipmentUnit.UnitType));

							this.SetControlValue(unitIDFieldName.Replace("gcEquipment","gcRate"), Converter.CastToDouble(fleetInspectionCost.EquipmentUnit.Detail.UnitType.Rate));
						}
					}
				}

				// The focus command is queued only when writing the asset ID succeeded with data.
				if (r.IsSuccess && !r.IsNoDataFound)
				{
					r = Page.AddCommand(new CmdSetFocus(unitIDFieldName));
				}
			}
			
			return r;
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Will pop-up the asset query window for the vehicle
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------
		public Result EventAssetPopupVeh()
		{
			//Id list to be passed to calling applet.  
			DBOperativeCollection IdList = new DBOperativeCollection();
			string sArea = (string) GetControlValue(this.VContext.SourceID);
			if (sArea != null && sArea.Length > 0)
			{
				IDOperative o = new IDOperativeByCommonID("AssetManagement", "Asset.ID", ComparisonOperator.Like, sArea);
				IdList.Add(o);
			}

			return CallChildApplet("Welririx.AssetManagement.AssetControlLookupApplet", 
								new EventDelegate(this.OnAssocPopupCloseVeh),
								new object[] { IdList, 37, PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx", "Vehicle" } );
		}

		/// <summary>
		/// The non-inline vehicle close does not touch any grid. It points the shared
		/// VehicleInspectionCost at the chosen asset, copies the vehicle's total usage into the
		/// "persist" labor cost's HoursWorked, and loads the vehicle type.
		/// </summary>
		public Result OnAssocPopupCloseVeh(params object[] keys)
		{
			Result r = Result.Success;

			// Set Labor Hours Worked to the total hours driven
			ILaborInspectionCost laborInspectionCost = (ILaborInspectionCost)CompList.GetByID("persist");
			// keys is read without a null check, so this relies on the caller always passing an
			// array.
			if (keys.Length > 0 && keys[0] is GridState)
			{
				GridState costsState = (GridState)keys[0];

				// Get the VehicleInspectionCost and find out the Vehicle Asset key of the Service Request record being displayed
				IVehicleInspectionCost vehInspectionCost = (IVehicleInspectionCost) CompList.GetByID("VehicleInspectionCost");
				if (vehInspectionCost != null)
				{
					// The key may arrive as an int or as numeric text; any other type leaves
					// AssetKey unchanged, and the reads below use whatever key was already set.
					if (costsState.SelectedKey is int)
					{
						vehInspectionCost.Vehicle.AssetKey = (int)costsState.SelectedKey;
					}
					else if (costsState.SelectedKey is string)
					{
						// int.Parse throws FormatException if the selected key text is not a whole
						// number.
						vehInspectionCost.Vehicle.AssetKey = int.Parse(costsState.SelectedKey.ToString());
					}
					//  Load the asset and Set IVehicle's Total Usage to ILaborInspectionCost's Hours Worked.
					laborInspectionCost.HoursWorked = vehInspectionCost.Vehicle.Detail.TotalUsage;

					// Find out the Vehicle Type of the Vehicle
					vehInspectionCost.VehicleType.Code = vehInspectionCost.Vehicle.UnitType;
					// Only the vehicle type load decides the result; HoursWorked is already set by
					// this point.
					r = vehInspectionCost.VehicleType.LoadByKey();
				}
			}
			return r;
		}
		/// <summary>
		/// Saves the first updated row of whichever vehicle grid exists into the matching
		/// VehicleInspectionCost of the service request, all inside an "UpdateCosts" transaction,
		/// and clears the inline-popup flag at the end.
		/// </summary>
		public Result RuleUpdateVehicleGrid(params object[] info)
		{
			Result r = Result.Success;
			string vehDecoratedName = GetDecoratedName("gridVehicleTypeUsage");
			string vehDecoratedName1 = GetDecoratedName("gridVehicleUsage");
			GridState resultGridState = null;
			if (vehDecoratedName != null)
			{
				resultGridState = (GridState) GetControlValue(vehDecoratedName);
			}
			else if ( vehDecoratedName1 != null)
			{
				resultGridState = (GridState)GetControlValue(vehDecoratedName1);
			}
			if (resultGridState != null)
			{
				IServiceRequest svcReq = (IServiceRequest)CompList.GetByID("ServiceRequest");
				
				IVehicleInspectionCost svcRequestVehCost = (IVehicleInspectionCost) NewComponent("Welririx.CRM.VehicleInspectionCost");
				IComponent foundCost = null;
				int iKey = 1;
				int rowIndex = 0;
				// Only UpdatedRows[0] is handled; the cast throws if the cost key cell does not
				// hold an int.
				iKey = (int)resultGridState.UpdatedRows[0].Cells["gcCostVehicleKey"].Value;
				// If no cost with this key is found, the blank component from NewComponent stays
				// in use and is the one updated.
				r = svcReq.VehicleInspectionCosts.FindByKey(iKey, ref foundCost, ref rowIndex);
				if (foundCost != null)
				{
					svcRequestVehCost = (IVehicleInspectionCost)foundCost;
				}
				if (r.IsSuccess && svcRequestVehCost != null && r.IsSuccess)
				{
					svcRequestVehCost.QuantityUsed = (double)resultGridState.UpdatedRows[0].Cells["gcQuantityUsed"].Value;
					svcRequestVehCost.VehicleType.Code = (string)resultGridState.UpdatedRows[0].Cells["gcVehicleType"].Value;
					svcRequestVehCost.ChargeDateTimeStart  = (DateTime)resultGridState.UpdatedRows[0].Cells["gcChargeFrom"].Value;
					svcRequestVehCost.ChargeDateTimeEnd  = (DateTime)resultGridState.UpdatedRows[0].Cells["gcChargeTo"].Value;
					svcRequestVehCost.Comments  = (string)resultGridState.UpdatedRows[0].Cells["gcComments"].Value;

					// Each budget number is a fresh component found by the code in its cell; the
					// Load results are not checked and do not affect r.
					svcRequestVehCost.SourceBudgetKey = (IBudgetNumber)NewComponent("Welririx.Resources.BudgetNumber");
					svcRequestVehCost.SourceBudgetKey.Code = resultGridState.UpdatedRows[0].Cells["gcSourceBudgetNum"].Value.ToString();
					svcRequestVehCost.SourceBudgetKey.Load();
					svcRequestVehCost.DestinationBudgetKey = (IBudgetNumber)NewComponent("Welririx.Resources.BudgetNumber");
					svcRequestVehCost.DestinationBudgetKey.Code = resultGridState.UpdatedRows[0].Cells["gcDestBudgetNum"].Value.ToString();
					svcRequestVehCost.DestinationBudgetKey.Load();

					svcRequestVehCost.Operator.EmployeeID = (string)resultGridState.UpdatedRows[0].Cells["gcOperator"].Value;
					// A vehicle cell holding "" or a single space sets AssetKey to 1 and skips the
					// ID lookup, so r keeps the result of FindByKey.
					if (((string)resultGridState.UpdatedRows[0].Cells["gcVehicle"].Value).Equals("")
						|| (resultGridState.UpdatedRows[0].Cells["gcVehicle"].Value).Equals(" ") )
					{
						svcRequestVehCost.Vehicle.AssetKey  = 1;
					}
					else 
					{
						svcRequestVehCost.Vehicle.ID  = (string)resultGridState.UpdatedRows[0].Cells["gcVehicle"].Value;
						r = svcRequestVehCost.Vehicle.LoadAssetByIDandType();
					}
					// The stored cost is loaded so that its previous vehicle ID can be compared
					// with the one now in the grid.
					IVehicleCost editVehCost = (IVehicleCost) NewComponent("Welririx.WorkManagement.VehicleCost");
					editVehCost.CostKey = iKey;
					editVehCost.LoadByKey();
					// The rate is looked up again only when the user typed a different vehicle
					// without the inline popup. For example, stored "V1", cell "V2" and the flag
					// false means V2's type and rate are loaded; otherwise the gcRate cell is
					// copied as it is.
					if (!m_bSetVehicleFieldsAfterAssetInlinePopup && editVehCost.Vehicle.ID != svcRequestVehCost.Vehicle.ID)
					{
						if (r.IsSuccess && !(r.IsNoDataFound))
						{
							IVehicle vehicleObj = (IVehicle) NewComponent("Welririx.AssetManagement.Fleet.Vehicle");
							vehicleObj.ID = svcRequestVehCost.Vehicle.ID;
							r = r + vehicleObj.LoadByID();
							if (r.IsSuccess && !(r.IsNoDataFound))
							{
								svcRequestVehCost.VehicleType.Code = vehicleObj.UnitType.Code;
							}
						}
						// If the typed vehicle is not found but r still counts as success, the
						// type code taken from the gcVehicleType cell is used for the rate lookup.
						if (r.IsSuccess)
						{
							IVehicleType vehicleType = (IVehicleType)NewComponent("Welririx.AssetManagement.Fleet.VehicleType");
							vehicleType.Code = svcRequestVehCost.VehicleType.Code;
							r = r + vehicleType.LoadByID();
							if (r.IsSuccess && !r.IsNoDataFound)
							{
								svcRequestVehCost.Rate  = vehicleType.Rate;
							}
						}
					}
					else
					{
						// Finds the rate cell by the ID of its column control; the cast throws if
						// the value is not a decimal.
						foreach (GridState.GridCell cell in resultGridState.UpdatedRows[0].Cells)
						{
							if(((System.Web.UI.Control)cell.Column).ID.Equals("gcRate"))
							{
								svcRequestVehCost.Rate  = (decimal)cell.Value;
							}
						}
					}
				}
				if (r.IsSuccess)
				{
					// A failed begin skips the update and falls through to the rollback below.
					r = svcRequestVehCost.BeginTransaction("UpdateCosts");
				}
				if (r.IsSuccess)
				{
					r = svcRequestVehCost.Update();
					// The collection reload and grid refresh happen before commit, and their
					// results are not checked.
					svcReq.VehicleInspectionCosts.Load();
					resultGridState.Refresh(true);
				}
				if (r.IsSuccess)
				{
					r = svcRequestVehCost.CommitTransaction("UpdateCosts");
				}
				else
				{
					// Any failure from FindByKey, the loads, the begin or the update ends here.
					svcRequestVehCost.RollBackTransaction("UpdateCosts");
				}
			}
			// Cleared on every path, even when no grid was found, so the flag covers only one grid
			// update.
			m_bSetVehicleFieldsAfterAssetInlinePopup = false;
			return r;
		}

		//--------------------------------------------------------------------------------------
		/// <summary>
		/// Will pop-up the asset query window for the Plant Equipment
		/// </summary>
		/// <returns></returns>
		//--------------------------------------------------------------------------------------
		public Result EventAssetPopupPlantEQ()
		{
			//Id list to be passed to calling applet.  
			DBOperativeCollection IdList = new DBOperativeCollection();

			string sArea = (string) GetControlValue(this.VContext.SourceID);
			if (sArea != null && sArea.Length > 0)
			{
				IDOperative o = new IDOperativeByCommonID("AssetManagement", "Asset.ID", ComparisonOperator.Like, sArea);
				IdList.Add(o);
			}

			return CallChildApplet("Welririx.AssetManagement.AssetControlLookupApplet", 
				new EventDelegate(this.OnAssocPopupClosePlantEQ),
				new object[] { IdList, 3, PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx", "Plant Equipment" } );
		}
	
		/// <summary>
		/// Same flow as the non-inline vehicle close, but for plant equipment: HoursWorked is taken
		/// from the equipment unit's total usage, and the equipment type is loaded.
		/// </summary>
		public Result OnAssocPopupClosePlantEQ(params object[] keys)
		{
			Result r = Result.Success;

			// Set Labor Hours Worked to the total hours driven
			ILaborInspectionCost laborInspectionCost = (ILaborInspectionCost)CompList.GetByID("persist");
			if (keys.Length > 0 && keys[0] is GridState)
			{
				GridState costsState = (GridState)keys[0];

				// Get the PlantEquipmentInspectionCost and find out the PlantEquipment Asset key of the Service Request record being displayed
				IPlantEquipmentInspectionCost plantEquipmentInspectionCost = (IPlantEquipmentInspectionCost) CompList.GetByID("PlantEquipmentInspectionCost");
				if (plantEquipmentInspectionCost != null)
				{
					// A key that is neither an int nor a string leaves AssetKey as it was.
					if (costsState.SelectedKey is int)
					{
						plantEquipmentInspectionCost.EquipmentUnit.AssetKey = (int)costsState.SelectedKey;
					}
					else if (costsState.SelectedKey is string)
					{
						plantEquipmentInspectionCost.EquipmentUnit.AssetKey = int.Parse(costsState.SelectedKey.ToString());
					}

					//  Load the asset and Set IPlantEquipment's Total Usage to ILaborInspectionCost's Hours Worked.
					laborInspectionCost.HoursWorked = plantEquipmentInspectionCost.EquipmentUnit.Detail.TotalUsage;

					// Find out the PlantEquipment Type of the PlantEquipment
					plantEquipmentInspectionCost.EquipmentType.Code = plantEquipmentInspectionCost.EquipmentUnit.UnitType;
					// The equipment type load alone decides the returned result.
					r = plantEquipmentInspectionCost.EquipmentType.LoadByKey();
				}
			}
			return r;
		}
	}
}
