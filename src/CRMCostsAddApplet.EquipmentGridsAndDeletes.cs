/*
 * Handles a cost-entry screen's edits to plant and fleet equipment usage rows, deletion of any
 * cost row from the combined resource usage grid, switching the detail view when the cost type
 * changes, the fleet equipment lookup popup, and adding extra item usage. The methods share the
 * applet's component list, taking the 'ServiceRequest', 'persist' and per-type cost components
 * from it, and read grid edits through GridState values fetched by decorated control name. Writes
 * follow one pattern: begin a named transaction on the cost component, update or delete it, then
 * commit on success or roll back otherwise. Updates reload the owning collection and refresh the
 * grid before the commit, while deletes remove the component from its collection after the commit
 * call. Lookups and usage-group material deletions hand off to child applets and resume in
 * callback methods.
 */
namespace Welririx.CRM
{
	using System;
	using System.Data;
	using System.Web.UI;
	using System.Web.UI.WebControls;

	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Common;
	using Welririx.Core.Metadata;
	using Welririx.Core.Trace;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.LocationManagement;

	/// <summary>
	///		Summary description for CRMCostsAddApplet.
	/// </summary>
	public partial class CRMCostsAddApplet : VisualApplet
	{
		/// <summary>
		/// Updates the plant equipment usage grid.
		/// </summary>
		public Result RuleUpdatePlantEquipmentGrid( params System.Object[] info )
		{
			// Only the first updated row is applied: its gcCostKey cell picks which plant
			// equipment cost in the service request to edit, and its other cells are copied onto
			// that component before it is saved.
			Result r = Result.Success;
			// The plant equipment and plant equipment type views use different grid names, and
			// whichever resolves first supplies the grid; if neither resolves, the method returns
			// Success without changing anything.
			string gridName = GetDecoratedName( "gridPlantEqUsage" );
			if ( gridName == null )
				gridName = GetDecoratedName( "gridPlantEqTypeUsage" );

			GridState gridState = null;
			if ( gridName != null )
				gridState = ( GridState )GetControlValue( gridName );

			if ( gridState != null )			
			{
				IServiceRequest request = ( IServiceRequest )CompList.GetByID( "ServiceRequest" );				
				// This new component is populated and updated only if FindByKey returns no
				// component; a match replaces it below.
				IPlantEquipmentInspectionCost plantEquipCost = ( IPlantEquipmentInspectionCost )NewComponent( "Welririx.CRM.PlantEquipmentInspectionCost" );
				
				int key = 1;
				int index = 0;
				Component foundComp = null;

				// The row's cost key, e.g. 57, is looked up in the request's plant equipment
				// costs, and the lookup's result also gates all the edits that follow.
				key = ( int )gridState.UpdatedRows[ 0 ].Cells[ "gcCostKey" ].Value;
				r = request.PlantEquipmentInspectionCosts.FindByKey( key, out foundComp, out index );
				if ( foundComp != null )
					plantEquipCost = ( IPlantEquipmentInspectionCost )foundComp;
				
				if ( r.IsSuccess && plantEquipCost != null )
				{
					if ( r.IsSuccess )
					{
				
						// Cell values are cast straight to the component's types, so gcUsage must
						// hold a double, the charge cells DateTime values and the text cells
						// strings.
						plantEquipCost.QuantityUsed = ( double )gridState.UpdatedRows[ 0 ].Cells[ "gcUsage" ].Value;
						plantEquipCost.EquipmentType.Code = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipmentType" ].Value;
						plantEquipCost.ChargeDateTimeStart = ( DateTime )gridState.UpdatedRows[ 0 ].Cells[ "gcChargeFrom" ].Value;
						plantEquipCost.ChargeDateTimeEnd = ( DateTime )gridState.UpdatedRows[ 0 ].Cells[ "gcChargeTo" ].Value;
						plantEquipCost.Comments = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcComments" ].Value;
						// Each budget key is a new BudgetNumber component whose Code is the cell's
						// text, and it is loaded by that code before the cost is saved.
						plantEquipCost.SourceBudgetKey = (Welririx.Resources.BudgetNumber)this.NewComponent( "Welririx.Resources.BudgetNumber" );
						plantEquipCost.SourceBudgetKey.Code = gridState.UpdatedRows[ 0 ].Cells[ "gcSourceBudgetNum" ].Value.ToString();	
						plantEquipCost.SourceBudgetKey.Load();
						plantEquipCost.DestinationBudgetKey = (Welririx.Resources.BudgetNumber)this.NewComponent( "Welririx.Resources.BudgetNumber" );
						plantEquipCost.DestinationBudgetKey.Code = gridState.UpdatedRows[ 0 ].Cells[ "gcDestBudgetNum" ].Value.ToString();
						plantEquipCost.DestinationBudgetKey.Load();
						plantEquipCost.Operator.EmployeeID = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcOperator" ].Value;
						// A blank or single-space equipment cell means no unit was chosen: the
						// asset key is set to 1 and no unit is loaded. Otherwise gcCompKey
						// supplies the key, the unit is loaded, and that load result is added into
						// r.
						bool noEquipment = ( ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipment" ].Value ).Equals( "" ) || ( ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipment" ].Value ).Equals( " " );
						if ( noEquipment )
						{
							plantEquipCost.EquipmentUnit.AssetKey = 1;
						}
						else
						{
							plantEquipCost.EquipmentUnit.AssetKey = ( int )gridState.UpdatedRows[ 0 ].Cells[ "gcCompKey" ].Value;
							r += ( ( Welririx.Core.Business.Component )plantEquipCost.EquipmentUnit ).LoadByKey( );
						}						

						// The rate is found by matching the column ID while scanning the cells; if
						// no gcRate column is present, the component keeps the rate it already
						// had.
						foreach ( GridState.GridCell cell in gridState.UpdatedRows[ 0 ].Cells )
						{
							if ( cell.Column.ID.Equals( "gcRate" ) )
								plantEquipCost.Rate = ( decimal )cell.Value;
						}
						// The total is rate times hours, e.g. 2.5 hours at rate 40 gives 100.00.
						plantEquipCost.TotalCost = plantEquipCost.Rate * ( decimal )plantEquipCost.QuantityUsed;
					}

					// Each step runs only if every earlier one succeeded, and r carries the first
					// failure forward to the commit-or-rollback choice below.
					if ( r.IsSuccess )
						r = plantEquipCost.BeginTransaction( "UpdateCosts" );

					if ( r.IsSuccess )
						r = plantEquipCost.Update( );

					if ( r.IsSuccess )
					{
						// The collection is reloaded and the grid refreshed while the transaction
						// is still open, so a failed refresh also rolls the update back.
						request.PlantEquipmentInspectionCosts.Load( );
						r = gridState.Refresh( true );
					}

					// The rollback's own result is not assigned, so the caller receives the
					// failure that led to the rollback.
					if ( r.IsSuccess )
						r = plantEquipCost.CommitTransaction( "UpdateCosts" );
					else
						plantEquipCost.RollBackTransaction( "UpdateCosts" );
				}
			}
			return r;
		}

		public Result EventAssetPopupFleetEQ( )
		{
			// Text in the control that raised the event becomes an Asset.ID "contains" filter for
			// the lookup, e.g. "TR" matches any asset ID containing TR; a null or empty value
			// sends an empty filter collection.
			DBOperativeCollection dbOperativeCollection = new DBOperativeCollection( );
			string value = ( string ) GetControlValue( VContext.SourceID );
			bool hasValue = value != null && value.Length > 0;
			if ( hasValue )
			{
				dbOperativeCollection.Add(new IDOperativeByCommonID( "AssetManagement", "Asset.ID", ComparisonOperator.Contains, value ) );
			}
			// The lookup applet receives the filter, the asset table ID, the single-field lookup
			// control path and the title, and it returns through OnAssocPopupCloseFleetEQ.
			return CallChildApplet( "Welririx.AssetManagement.AssetControlLookupApplet", new EventDelegate( this.OnAssocPopupCloseFleetEQ ),
				new object[]
				{
					dbOperativeCollection,
					(int) TableID.ASSET,
					this.PagePath + "/../AssetManagement/AssetManagementApplet/AssetControl/AssetControlLookup_SingleField.ascx",
					"Fleet Equipment"
				} );
		}

		public Result OnAssocPopupCloseFleetEQ( params System.Object[] keys )
		{
			// Runs when the fleet equipment lookup closes. keys[0] must be the lookup's GridState;
			// without one, nothing is changed and Success is returned.
			Result result = Result.Success;
			ILaborInspectionCost laborCost = (ILaborInspectionCost)( ( FixedIDComponentCollection )this.CompList).GetByID("persist");
			bool hasGridState = keys.Length > 0 && keys[ 0 ] is GridState;
			if ( hasGridState )
			{
				GridState gridState = (GridState)keys[ 0 ];				
				IFleetEquipmentInspectionCost fleetEquipment = (IFleetEquipmentInspectionCost)( ( FixedIDComponentCollection )this.CompList).GetByID("FleetEquipmentInspectionCost");

				if (fleetEquipment != null)
				{
					// The selected key may arrive as an int or as numeric text such as "1234".
					// Text is parsed with int.Parse, which throws on non-numeric input, and any
					// other type leaves the previous AssetKey in place.
					if (gridState.SelectedKey is int)
						fleetEquipment.EquipmentUnit.AssetKey = (int)gridState.SelectedKey;
					else if (gridState.SelectedKey is string)
						fleetEquipment.EquipmentUnit.AssetKey = int.Parse( gridState.SelectedKey.ToString() );
					// After the unit loads, its fleet detail's TotalUsage becomes the HoursWorked
					// of the 'persist' labor cost. Its UnitType becomes the equipment type code,
					// and that type is loaded; both load results are added into result.
					result += ( ( Welririx.Core.Business.Component )fleetEquipment.EquipmentUnit ).LoadByKey( );

					laborCost.HoursWorked = ( (Welririx.AssetManagement.Fleet.IFleetEquipment)(fleetEquipment.EquipmentUnit.Detail) ).TotalUsage;										
					fleetEquipment.EquipmentType.Code = fleetEquipment.EquipmentUnit.UnitType;
					result += fleetEquipment.EquipmentType.LoadByKey( );
				}
			}
			return result;
		} 

		/// <summary>
		/// Updates the Fleet Equipment Usage grid.
		/// </summary>
		public Result RuleUpdateFleetEquipmentGrid( params System.Object[] info )
		{
			// Mirrors the plant equipment update for the fleet equipment and fleet equipment type
			// views, reading the same cell IDs from the first updated row.
			Result r = Result.Success;
			string gridName = GetDecoratedName( "gridFleetEqUsage" );
			if ( gridName == null )
				gridName = GetDecoratedName( "gridFleetEqTypeUsage" );

			GridState gridState = null;
			if ( gridName != null )
				gridState = ( GridState )GetControlValue( gridName );

			if ( gridState != null )			
			{
				IServiceRequest request = ( IServiceRequest )CompList.GetByID( "ServiceRequest" );				
				IFleetEquipmentInspectionCost fleetEquipCost = ( IFleetEquipmentInspectionCost )NewComponent( "Welririx.CRM.FleetEquipmentInspectionCost" );
				
				int key = 1;
				int index = 0;
				Component foundComp = null;

				// The fleet cost key is looked up in the request's fleet equipment costs; a match
				// replaces the new component created above, and the lookup's result gates every
				// later step.
				key = ( int )gridState.UpdatedRows[ 0 ].Cells[ "gcCostKey" ].Value;
				r = request.FleetEquipmentInspectionCosts.FindByKey( key, out foundComp, out index );
				if ( foundComp != null )
					fleetEquipCost = ( IFleetEquipmentInspectionCost )foundComp;
				
				if ( r.IsSuccess && fleetEquipCost != null )
				{
					if ( r.IsSuccess )
					{
				
						fleetEquipCost.QuantityUsed = ( double )gridState.UpdatedRows[ 0 ].Cells[ "gcUsage" ].Value;
						fleetEquipCost.EquipmentType.Code = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipmentType" ].Value;
						fleetEquipCost.ChargeDateTimeStart = ( DateTime )gridState.UpdatedRows[ 0 ].Cells[ "gcChargeFrom" ].Value;
						fleetEquipCost.ChargeDateTimeEnd = ( DateTime )gridState.UpdatedRows[ 0 ].Cells[ "gcChargeTo" ].Value;
						fleetEquipCost.Comments = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcComments" ].Value;
						fleetEquipCost.SourceBudgetKey = (Welririx.Resources.BudgetNumber)this.NewComponent( "Welririx.Resources.BudgetNumber" );
						fleetEquipCost.SourceBudgetKey.Code = gridState.UpdatedRows[ 0 ].Cells[ "gcSourceBudgetNum" ].Value.ToString();	
						fleetEquipCost.SourceBudgetKey.Load();
						fleetEquipCost.DestinationBudgetKey = (Welririx.Resources.BudgetNumber)this.NewComponent( "Welririx.Resources.BudgetNumber" );
						fleetEquipCost.DestinationBudgetKey.Code = gridState.UpdatedRows[ 0 ].Cells[ "gcDestBudgetNum" ].Value.ToString();
						fleetEquipCost.DestinationBudgetKey.Load();
						fleetEquipCost.Operator.EmployeeID = ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcOperator" ].Value;
						// The same blank-or-space rule applies: no equipment sets asset key 1
						// without a load, otherwise gcCompKey is loaded and its result is added
						// into r.
						bool noEquipment = ( ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipment" ].Value ).Equals( "" ) || ( ( string )gridState.UpdatedRows[ 0 ].Cells[ "gcEquipment" ].Value ).Equals( " " );
						if ( noEquipment )
						{
							fleetEquipCost.EquipmentUnit.AssetKey = 1;
						}
						else
						{
							fleetEquipCost.EquipmentUnit.AssetKey = ( int )gridState.UpdatedRows[ 0 ].Cells[ "gcCompKey" ].Value;
							r += ( ( Welririx.Core.Business.Component )fleetEquipCost.EquipmentUnit ).LoadByKey( );
						}						

						foreach ( GridState.GridCell cell in gridState.UpdatedRows[ 0 ].Cells )
						{
							if ( cell.Column.ID.Equals( "gcRate" ) )
								fleetEquipCost.Rate = ( decimal )cell.Value;
						}
						// The total is rate times quantity, e.g. 3 hours at 25 gives 75.
						fleetEquipCost.TotalCost = fleetEquipCost.Rate * ( decimal )fleetEquipCost.QuantityUsed;
					}

					// Begin, update, reload and refresh, then commit or roll back, with each step
					// gated on the previous one exactly as in the plant equipment update.
					if ( r.IsSuccess )
						r = fleetEquipCost.BeginTransaction( "UpdateCosts" );

					if ( r.IsSuccess )
						r = fleetEquipCost.Update( );

					if ( r.IsSuccess )
					{
						request.FleetEquipmentInspectionCosts.Load( );
						r = gridState.Refresh( true );
					}

					if ( r.IsSuccess )
						r = fleetEquipCost.CommitTransaction( "UpdateCosts" );
					else
						fleetEquipCost.RollBackTransaction( "UpdateCosts" );
				}
			}
			return r;
		}

		public Result RuleDropdownSelect( params System.Object[] keys )
		{			

			// Fires when the cost type dropdown changes. The 'persist' labor cost's rate and hours
			// are zeroed before the view for the selected type is loaded, so the new view does not
			// start from the previous type's values.
			Result result = Result.Success;
			ILaborInspectionCost laborCost = (ILaborInspectionCost)( ( FixedIDComponentCollection )this.CompList).GetByID("persist");
			laborCost.Rate = new Decimal(0);
			laborCost.HoursWorked = 0;
			object value = this.GetControlValue( "DropDownBoxCostType" );
			result = this.SwapDetailsPage( value );
			return result;
		}

		private Result SwapDetailsPage( object page )
		{
			// Maps the selected cost type text to the user control loaded into
			// UserControlContainer1, and records whether the current user holds the access right
			// tied to that type.
			Result result = Result.Success;
			// Both flags start false, so a null or unlisted type, or DirectDelivery, leaves Add
			// disabled and Add All hidden.
			bool includeServiceAllButtonVisible = false;
			bool includeAddAccess = false;
			
			IContractorInspectionCost contractorInspCost = (IContractorInspectionCost)((FixedIDComponentCollection)this.CompList).GetByID("ContractorInspectionCost");

			// The cast requires the control value to be a string or null; a null matches no case.
			switch ((String) page)
			{
				// The professional and contracted-services views both clear the shared contractor
				// cost component, when it exists, before the new view is used.
				case "Professional":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewProfessional.ascx");					
					if (contractorInspCost != null)
						contractorInspCost.Clear();
					// Each case checks its own access right number, and that check decides only
					// whether the Add button is enabled.
					includeAddAccess = this.CurrentUser.HasAccess(1326);
					break;
				case "ServiceContract":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewContractedServices.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(41742);
					if (contractorInspCost != null)
						contractorInspCost.Clear();
					break;
				case "DirectDelivery":
					this.SwapView("UserControlContainer1", this.PagePath + "/CostNewDirectDelivery.ascx");
					break;
				case "Labor":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewLabor.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(1332);
					break;
				case "Tool":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewTool.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(1335);
					break;
				case "Materials":
					// Materials chooses its view through SwapCorrectCostNewMaterialsPage instead
					// of a fixed control path.
					this.SwapCorrectCostNewMaterialsPage();
					includeAddAccess = this.CurrentUser.HasAccess(41727);
					break;
				case "Vehicle":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewVehicle.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(7030);
					break;
				case "VehicleType":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewVehicleType.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(41739);
					break;
				case "PlantEquipment":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewPlantEquipment.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(9556);
					break;
				case "FleetEquipment":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewFleetEquipment.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(7026);
					break;
				case "PlantEquipmentType":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewPlantEquipmentType.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(41730);
					break;
				case "FleetEquipmentType":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewFleetEquipmentType.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(41721);
					break;
				case "LaborJobClass":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewJobClass.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(41724);
					break;
				case "UsageGroup":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewUsageGroups.ascx");
					// Only the usage group and schedule views run an extra rule after swapping,
					// and that rule's result replaces result. They are also the only views that
					// can show Add All, which appears exactly when the Add right is held.
					result = this.RuleSelectUsageGroup( );
					includeAddAccess = this.CurrentUser.HasAccess(41736);
					if (includeAddAccess == true)
						includeServiceAllButtonVisible = true;
					break;
				case "Schedules":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewSchedules.ascx");
					result = this.RuleSelectSchedules();
					includeAddAccess = this.CurrentUser.HasAccess(41829);
					if (includeAddAccess == true)
						includeServiceAllButtonVisible = true;
					break;
				case "ExtraItem":
					this.SwapView("UserControlContainer1", this.PagePath + "/CRMCostNewExtraItem.ascx");
					includeAddAccess = this.CurrentUser.HasAccess(1329);
					break;


			}

			// The button commands are queued even when the swap rule failed, and their results are
			// added into result.
			result += this.Page.AddCommand(new CmdSetInternalButtonVisible("AddAllButton", includeServiceAllButtonVisible));
			result += this.Page.AddCommand(new CmdSetInternalButtonDisabled("AddButton", !includeAddAccess));
			return result;
		}

		public Result EventDeleteCost( params System.Object[] keys )
		{
			// Deletes one cost row removed from the combined resource usage grid, then summarizes
			// the request's costs again and loads them into the same grid.
			Result result = Result.Success;
			IServiceRequest serviceRequest = (IServiceRequest)this.CompList.GetByID("ServiceRequest");
			object value = this.GetControlValue(this.GetDecoratedName("gridResourceUsage"));
			bool isGridState = value != null && value is GridState;
			if (isGridState)
			{
				GridState gridState = (GridState)value;

				// Only the first deleted key is processed. Keys carry a one-letter type prefix and
				// a numeric cost key, so "L42" selects the labor case with costKey 42; int.Parse
				// throws if the rest is not numeric.
				bool hasDeletedKeys = gridState.DeletedKeys.Count > 0;
				if (hasDeletedKeys)
				{
					string deletedKey = (string)gridState.DeletedKeys[0];
					int costKey = int.Parse(deletedKey.Substring(1));
					// A prefix outside the listed letters matches no case, so nothing is deleted,
					// but the grid is still summarized again below.
					switch (deletedKey.Substring(0, 1))
					{
						case "C":
							{
								// The collection is reloaded before the lookup, and both results
								// are added into result, which then gates the transaction, delete
								// and commit steps.
								result += serviceRequest.ContractorInspectionCosts.Load();
								result += serviceRequest.ContractorInspectionCosts.FindByKey(costKey, out Component contractorCost);
								if (result.IsSuccess)
								{
									result = contractorCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = contractorCost.Delete();
									if (result.IsSuccess)
									{
										// The component is removed from the in-memory collection
										// right after the commit call.
										result = contractorCost.CommitTransaction("DeleteCost");
										serviceRequest.ContractorInspectionCosts.Remove(contractorCost);
									}
									else
									{
										contractorCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "L":
							{
								// The labor, fleet, plant, tool, extra item and vehicle cases
								// repeat the contractor sequence, each on its own collection and
								// each using the DeleteCost transaction name.
								result += serviceRequest.LaborInspectionCosts.Load();
								result += serviceRequest.LaborInspectionCosts.FindByKey(costKey, out Component laborCost);
								if (result.IsSuccess)
								{
									result = laborCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = laborCost.Delete();
									if (result.IsSuccess)
									{
										result = laborCost.CommitTransaction("DeleteCost");
										serviceRequest.LaborInspectionCosts.Remove(laborCost);
									}
									else
									{
										laborCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "F":
							{
								result += serviceRequest.FleetEquipmentInspectionCosts.Load();
								result += serviceRequest.FleetEquipmentInspectionCosts.FindByKey(costKey, out Component fleetCost);
								if (result.IsSuccess)
								{
									result = fleetCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = fleetCost.Delete();
									if (result.IsSuccess)
									{
										result = fleetCost.CommitTransaction("DeleteCost");
										serviceRequest.FleetEquipmentInspectionCosts.Remove(fleetCost);
									}
									else
									{
										fleetCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "P":
							{
								result += serviceRequest.PlantEquipmentInspectionCosts.Load();
								result += serviceRequest.PlantEquipmentInspectionCosts.FindByKey(costKey, out Component plantCost);
								if (result.IsSuccess)
								{
									result = plantCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = plantCost.Delete();
									if (result.IsSuccess)
									{
										result = plantCost.CommitTransaction("DeleteCost");
										serviceRequest.PlantEquipmentInspectionCosts.Remove(plantCost);
									}
									else
									{
										plantCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "T":
							{
								result += serviceRequest.ToolInspectionCosts.Load();
								result += serviceRequest.ToolInspectionCosts.FindByKey(costKey, out Component toolCost);
								if (result.IsSuccess)
								{
									result = toolCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = toolCost.Delete();
									if (result.IsSuccess)
									{
										result = toolCost.CommitTransaction("DeleteCost");
										serviceRequest.ToolInspectionCosts.Remove(toolCost);
									}
									else
									{
										toolCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "M":
							{
								// Check that we're actually working in a Usage group and not a Material
								String costingMeth = ((object)GetStateValue("CostingMethod")).ToString();
								// Under these two costing methods, the row is passed to
								// DeleteMaterialInUsageGroupGrid, which opens a transaction form
								// through a child applet instead of deleting here. The key is
								// parsed again from the same text, e.g. "M15" gives 15.
								if (costingMeth == "Auto Record" || costingMeth == "Check Issues")
								{
									String keysToSend = deletedKey.Substring(1);
									int castedKeysToSend = Welririx.Core.Converter.CastToInt(keysToSend);
									result = DeleteMaterialInUsageGroupGrid(castedKeysToSend);
									break;
								}
								else
								{
									// Any other costing method deletes the material cost directly,
									// under the DeleteMatCost transaction name instead of
									// DeleteCost.
									result += serviceRequest.MaterialInspectionCosts.Load();
									result += serviceRequest.MaterialInspectionCosts.FindByKey(costKey, out Component materialCost);
									if (result.IsSuccess)
									{
										result = materialCost.BeginTransaction("DeleteMatCost");
									}
									if (result.IsSuccess)
									{
										result = materialCost.Delete();
										if (result.IsSuccess)
										{
											result = materialCost.CommitTransaction("DeleteMatCost");
											serviceRequest.MaterialInspectionCosts.Remove(materialCost);
										}
										else
										{
											materialCost.RollBackTransaction("DeleteMatCost");
										}
									}
									break;
								}
							}
						case "X":
							{
								result += serviceRequest.ExtraItemInspectionCosts.Load();
								result += serviceRequest.ExtraItemInspectionCosts.FindByKey(costKey, out Component extraItemCost);
								if (result.IsSuccess)
								{
									result = extraItemCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = extraItemCost.Delete();
									if (result.IsSuccess)
									{
										result = extraItemCost.CommitTransaction("DeleteCost");
										serviceRequest.ExtraItemInspectionCosts.Remove(extraItemCost);
									}
									else
									{
										extraItemCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
						case "V":
							{
								result += serviceRequest.VehicleInspectionCosts.Load();
								result += serviceRequest.VehicleInspectionCosts.FindByKey(costKey, out Component vehicleCost);
								if (result.IsSuccess)
								{
									result = vehicleCost.BeginTransaction("DeleteCost");
								}
								if (result.IsSuccess)
								{
									result = vehicleCost.Delete();
									if (result.IsSuccess)
									{
										result = vehicleCost.CommitTransaction("DeleteCost");
										serviceRequest.VehicleInspectionCosts.Remove(vehicleCost);
									}
									else
									{
										vehicleCost.RollBackTransaction("DeleteCost");
									}
								}
								break;
							}
					}
				}
				// gridState is already non-null in this branch, so the check depends on the
				// service request being found. The costing method kept in state selects the
				// summary, and the summary's first table is loaded into the grid.
				bool canSummarize = serviceRequest != null && gridState != null;
				if (canSummarize)
				{
					DataSet dataSet;
					String requiredCosting = ((object)GetStateValue("CostingMethod")).ToString();
					result += serviceRequest.SummarizeServiceRequestCosts(out dataSet, requiredCosting);
					gridState.AddData(dataSet.Tables[0], false);
				}
			}
			return result;
		}


		public Result DeleteMaterialInUsageGroupGrid(int costKey)
		{
			// Loads the material cost by key. Only if that load succeeds does it open the
			// inventory transactions applet with the cost and this applet's instance ID, resuming
			// in OnSaveReturnFromIssueForm.
			Result res = Result.Success;

			// Find the material cost
			IMaterialInspectionCost det = (IMaterialInspectionCost)this.NewComponent("Welririx.CRM.MaterialInspectionCost");
			det.CostKey = costKey;
			res += det.LoadByKey();

			if (res.IsSuccess == true)
			{
				// The InUsageGroupGrid state value is set before the child applet opens, marking
				// this as the usage group grid delete path.
				this.SaveStateValue("InUsageGroupGrid", true);
				res += this.CallChildApplet("Welririx.Inventory.Transactions.TransactionsApplet", new EventDelegate( this.OnSaveReturnFromIssueForm ), new object[]
						{
							det,
							base.VContext.InstanceId
						} );
			}
			return res;
		}

		public Result RuleAddExtraItemUsage()
		{
			// Adds the extra item usage held in the 'ExtraItemInspectionCost' component to the
			// current task, after page and child applet validation both pass.
			Result result = Result.Success;
			IExtraItemInspectionCost extraItem = (IExtraItemInspectionCost)this.CompList.GetByID("ExtraItemInspectionCost");
			// The current task key is read first and passed as the last argument of
			// AddNewExtraItemUsage, after the item code, quantity and comments.
			int attemptKey = this.GetCurrentTaskKey( );
			bool pageValid = this.ValidatePageControls();
			if (pageValid)
			{
				result += this.ValidateChildApplets();
				// Child validation passes only with a successful result whose severity is Info;
				// any other severity blocks the add, even when IsSuccess is true.
				bool childrenValid = result.IsSuccess && result.Severity == ResultSeverity.Info;
				if (childrenValid)
				{
					result = this.AddNewExtraItemUsage(extraItem.ExtraItem.Code, extraItem.QuantityUsed, extraItem.Comments, attemptKey);
					bool added = result.IsSuccess;
					if (added)
					{
						// The extra item grid is updated only after a successful add, and this
						// call's result is not added into result.
						this.UpdateCostsGrid("gridExtraItemUsage");
					}
				}
			}
			return result;
		}
	}
}
