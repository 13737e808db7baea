/*
 * Loads usage-group resources and service-request schedules into two grids, then turns chosen rows
 * into usage records on the current task. RuleSelectUsageGroup and RuleSelectSchedules fill
 * gridUsageGroups and gridSchedules, writing either to a GridState (cooperative mode) or to a Grid
 * control found on the page (prompt mode). The add rules read rows from those grids and dispatch
 * on the first letter of gcOrdinal to the labor, vehicle, fleet or plant add methods. They stop at
 * the first failed result and then reload the current usages grid; the schedule variants also mark
 * each schedule costed and rebuild the schedules grid. The two job class popups share the
 * SessionPopupSource session entry: each stores the source control ID before opening the child
 * applet, and ReturnFromJobClass reads and removes it.
 */
using System;
using System.Data;
using Welririx.Common;
using Welririx.Common.Table;
using Welririx.Common.Constants;
using Welririx.Core;
using Welririx.Packages.Constants;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Styles;
using Welririx.UI.Web.Events;
using Welririx.Security.Users;
using Welririx.AssetManagement.Common;
using Welririx.AssetManagement.Fleet;
using Welririx.AssetManagement.Location;
using Welririx.AssetManagement.Meter;
using Welririx.AssetManagement.Plant;
using Welririx.AssetManagement.Structure;
using Welririx.AssetManagement.Survey;
using Welririx.ResourcesManager.Common;
using Welririx.ResourcesManager.Scheduling;
using Welririx.ResourcesManager.Material;
using Welririx.ResourcesManager.Material.Business;
using Welririx.ServiceRequests;
using Welririx.Costing;

namespace Welririx.CRM
{
	public partial class CRMCostsAddApplet : VisualApplet
	{
		/// <summary>
		/// Rule to select usage group and load grid data for the requested
		/// plan.
		/// </summary>
		/// <returns>Results information <see cref="Result"/>.</returns>
		public Result RuleSelectUsageGroup()
		{
			Result result = Result.Success;
			DataSet ResultTable = null;
			// Starts at 1 so that a key of 1 or less means no group was chosen; only keys above 1
			// load any data.
			int UsageGroupKey = 1;

			// Check if usage group is set by creator drop down
			object UsageGroupKeyObj = GetControlValueContaining("ddbUsageGroup");
			// The value found through GetControlValueContaining is tried first; if it is null or
			// gives a key of 1 or less, the drop-down control itself is read below.
			if (UsageGroupKeyObj != null)
			{
				UsageGroupKey = Converter.CastToInt(UsageGroupKeyObj);
			}

			// Check again on Prompt version
			if (UsageGroupKey <= 1)
			{
				// In prompt mode the drop-down exists as a control, so its SelectedValue supplies
				// the key instead.
				DropDownBox ddbUsageGroups = FindControl("ddbUsageGroup") as DropDownBox;
				if (ddbUsageGroups != null)
				{
					UsageGroupKey = Converter.CastToInt(ddbUsageGroups.SelectedValue);
				}
			}

			// With no group chosen, nothing is loaded, the grid keeps its current rows and Success
			// is returned.
			if (UsageGroupKey > 1)
			{
				// The component is created by type name; if it comes back null, the method returns
				// Success without touching the grid.
				IUsageGroupType UsageGroup = NewComponent("Welririx.ResourcesManager.Scheduling.UsageGroupType") as IUsageGroupType;

				if (UsageGroup != null)
				{
					UsageGroup.UsageGroupKey = UsageGroupKey;
					result = UsageGroup.LoadByKey();
					// A load that finds no row still counts as success but sets IsNoDataFound, and
					// then the grid is left unchanged.
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						// GetCostingData fills ResultTable by reference. The variable starts as
						// null, so the null check below also covers a call that assigns nothing.
						result = UsageGroup.GetCostingData(ref ResultTable);
						// A GridState in the control value means cooperative mode; when it is
						// absent, the Grid control is looked up instead.
						GridState gs = GetControlValue(GetDecoratedName("gridUsageGroups")) as GridState;
						if (gs != null)
						{
							// Cooperative mode
							if (ResultTable != null && ResultTable.Tables.Count > 0)
							{
								gs.AddData(ResultTable.Tables[0], false);
							}
							else
							{
								// Clearing keeps rows from a previously selected group from
								// staying on screen when the new group has no costing data.
								gs.ClearData();
							}

							// Selections are cleared only in cooperative mode. Their result is
							// combined with the GetCostingData result rather than replacing it.
							result += gs.ClearSelections();
						}
						else
						{
							Grid gsState = FindControl("gridUsageGroups") as Grid;
							// Prompt mode
							if (gsState != null)
							{
								if (ResultTable != null && ResultTable.Tables.Count > 0)
								{
									gsState.AddData(ResultTable.Tables[0], false);
								}
								else
								{
									gsState.ClearData();
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Rule to add all rows from Usage Groups into query
		/// </summary>
		/// <returns>Results information <see cref="Result"/>.</returns>
		public Result RuleAddAllGroupUsages()
		{
			Result result = Result.Success;

			// The local named GridState holds the raw control value. The type test guards the cast
			// below; without a GridState, nothing is added and Success is returned.
			object GridState = GetControlValue(GetDecoratedName("gridUsageGroups"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				DataView dv = gs.Data;

				// Iterates every row of the DataView's underlying DataTable, so a sort or filter
				// on the view does not limit which rows are added.
				foreach (DataRow row in dv.Table.Rows)
				{
					// Each column must exist, and gcOrdinal, gcUnitType, gcID and gcJobClass must
					// hold strings, because the direct casts accept nothing else.
					string Type = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcOrdinal"));
					string Unit = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcUnitType"));
					string ID = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcID"));
					// The usage amount comes from the ebUsage field and is the same for every row.
					// Only gcTotalUsage differs per row.
					double Usage = Converter.CastToDouble(GetControlValueContaining("ebUsage"));
					string JobClass = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcJobClass"));
					double TotalUsage = Converter.CastToDouble(row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcTotalUsage")));

					// Only the first character of gcOrdinal picks the resource type; for example,
					// an ordinal starting with "V" goes to AddNewVehicleUsage. A letter matching
					// no case leaves result as it was, so that row adds nothing.
					switch (Type.Substring(0, 1))
					{
						case "E": // labor
							// Labor rows pass the job class and no unit or total usage; the three
							// equipment kinds pass unit and total usage.
							result = AddNewLaborUsage(ID, JobClass, Usage, "", GetCurrentTaskKey());
							break;
						case "V": // vehicle
							result = AddNewVehicleUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
						case "F": // fleet Equipment
							result = AddNewFleetEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
						case "P": // plant Equipment
							result = AddNewPlantEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
					}
					// The first failing add stops the loop. Rows already added stay added, and the
					// usages grid is not reloaded.
					if (!(result.IsSuccess))
					{
						break;
					}
				}

				if (result.IsSuccess)
				{
					// The current usages grid is refreshed only after every row was added
					// successfully.
					LoadCurrentUsagesGrid();
				}
			}

			return result;
		}

		/// <summary>
		/// Rule to add selected rows from Usage Groups into query or Usages
		/// </summary>
		/// <returns>Results information <see cref="Result"/>.</returns>
		public Result RuleAddSelectedGroupUsages()
		{
			Result result = Result.Success;

			object GridState = GetControlValue(GetDecoratedName("gridUsageGroups"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				// Read once before the loop, so every selected row receives the same usage amount.
				double Usage = Converter.CastToDouble(GetControlValueContaining("ebUsage"));

				// If no rows are selected show error message and quit
				if (gs.SelectedRows.Count == 0)
				{
					string msg = LoadLocalString("SelectResources");
					result += OpenMessageBox(msg);
					return result;
				}

				// Selected rows are read by column name through their cells, unlike the add-all
				// rule, which indexes the DataTable's item arrays.
				foreach (GridState.GridRow row in gs.SelectedRows)
				{
					string Type = (string)row.Cells["gcOrdinal"].Value;
					string Unit = (string)row.Cells["gcUnitType"].Value;
					string ID = (string)row.Cells["gcID"].Value;
					string JobClass = (string)row.Cells["gcJobClass"].Value;
					double TotalUsage = Converter.CastToDouble(row.Cells["gcTotalUsage"].Value);

					switch (Type.Substring(0, 1))
					{
						case "E": // labor
							result = AddNewLaborUsage(ID, JobClass, Usage, "", GetCurrentTaskKey());
							break;
						case "V": // vehicle
							result = AddNewVehicleUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
						case "F": // fleet Equipment
							result = AddNewFleetEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
						case "P": // plant Equipment
							result = AddNewPlantEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey());
							break;
					}
					if (!(result.IsSuccess))
					{
						break;
					}
				}

				if (result.IsSuccess)
				{
					LoadCurrentUsagesGrid();
				}
			}

			return result;
		}

		/// <summary>
		/// Rule to change ChageCost when user change usage in grid.
		/// </summary>
		/// <returns></returns>
		public Result RuleChangeUsage(params object[] info)
		{
			Result result = Result.Success;

			object GridState = GetControlValue(GetDecoratedName("gridUsageGroups"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				// Runs after a cell edit in the usage groups grid. The rule result is whatever
				// SynchronizeDataView returns.
				result = gs.SynchronizeDataView("");
			}

			return result;
		}

		/// <summary>
		/// Open popup with job class lookup.
		/// </summary>
		/// <returns></returns>
		public Result PopupJobClassFromUsg()
		{
			Result result = Result.Success;
			object GridState = GetControlValue(GetDecoratedName("gridUsageGroups"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;
				// EditorKey must be a non-empty string. Its first character is the resource type
				// and the rest is passed to the popup; for example, "E42" opens the popup with
				// "42".
				string SAndTypeKey = (string)gs.EditorKey;
				string LeadingCharOfSAndType;
				LeadingCharOfSAndType = SAndTypeKey.Substring(0, 1);

				// Only labor entries ("E") open the job class popup; other resource types return
				// Success and do nothing.
				switch (LeadingCharOfSAndType)
				{
					case "E":
						// The source control ID is stored before the child applet opens, so that
						// ReturnFromJobClass knows which control should receive the chosen job
						// class.
						VContext.Session[SessionPopupSource] = VContext.SourceID;
						string SALabour = SAndTypeKey.Substring(1);
						CallChildApplet("Welririx.Resources.JobClassForEmployeePopupApplet", ReturnFromJobClass, SALabour);
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Event is called from Job Class Popup Applet.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public Result ReturnFromJobClass(params object[] obj)
		{
			Result result = Result.Success;

			// Acts only when a popup source was stored; a return without one changes nothing.
			if (VContext.Session[SessionPopupSource] != null)
			{
				string SourceControl = (string)VContext.Session[SessionPopupSource];
				// The session entry is removed before the selection is checked, so it is cleared
				// even when the popup returned no GridState.
				VContext.Session.Remove(SessionPopupSource);

				if (obj != null && obj.Length > 0 && (obj[0] is GridState))
				{
					GridState gds = obj[0] as GridState;
					// The popup grid's selected key becomes the job class and is written into the
					// control that opened the popup.
					string JobClass = gds.SelectedKey.ToString();

					SetControlValue(SourceControl, JobClass);
				}
			}
			return result;
		}

		/// <summary>
		/// Rule to select employee, equipment and vehicle schedules and load grid data.
		/// </summary>
		/// <returns></returns>
		public Result RuleSelectSchedules()
		{
			Result result = Result.Success;

			// The table is given its full column set before any loading. The add-schedule rules
			// read these column names, and the grid gets the same shape even when no schedules
			// load.
			DataSet ResultTable = new DataSet();
			ResultTable.Tables.Add();

			ResultTable.Tables[0].Columns.Add("gcOrdinal", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcTaskKey", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcUsageType", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcID", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcDescription", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcUnitType", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcJobClass", System.Type.GetType("System.String"));
			ResultTable.Tables[0].Columns.Add("gcTotalUsage", System.Type.GetType("System.Double"));
			ResultTable.Tables[0].Columns.Add("gcFromTime", System.Type.GetType("System.DateTime"));
			ResultTable.Tables[0].Columns.Add("gcToTime", System.Type.GetType("System.DateTime"));
			ResultTable.Tables[0].Columns.Add("gcIsCosted", System.Type.GetType("System.Boolean"));
			ResultTable.Tables[0].Columns.Add("gcScheduleKey", System.Type.GetType("System.Int32"));

			// Without a ServiceRequest component, no schedules are loaded and the grid receives
			// the empty table built above.
			IServiceRequest Request = CompList.GetByID("ServiceRequest") as IServiceRequest;

			IEmployeeScheduleCollection EmployeeSchedule;
			IPlantEquipmentScheduleCollection PlantEquipmentSchedule;
			IFleetEquipmentScheduleCollection FleetEquipmentSchedule;
			IVehicleScheduleCollection VehicleSchedule;

			if (Request != null)
			{
				// All four collections are filtered by the same service request number and append
				// their rows into the one ResultTable passed by reference.
				EmployeeSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection") as IEmployeeScheduleCollection;
				if (EmployeeSchedule != null)
				{
					EmployeeSchedule.ServiceRequestNumber = Request.ServiceRequestNumber;
					// Each collection overwrites result, and a failure in one does not stop the
					// next one. The returned result therefore reflects the last collection that
					// was created.
					result = EmployeeSchedule.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						result = EmployeeSchedule.GetCostingData(ref ResultTable);
					}
				}

				PlantEquipmentSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.PlantEquipmentScheduleCollection") as IPlantEquipmentScheduleCollection;
				if (PlantEquipmentSchedule != null)
				{
					PlantEquipmentSchedule.ServiceRequestNumber = Request.ServiceRequestNumber;
					result = PlantEquipmentSchedule.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						result = PlantEquipmentSchedule.GetCostingData(ref ResultTable);
					}
				}

				FleetEquipmentSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.FleetEquipmentScheduleCollection") as IFleetEquipmentScheduleCollection;
				if (FleetEquipmentSchedule != null)
				{
					FleetEquipmentSchedule.ServiceRequestNumber = Request.ServiceRequestNumber;
					result = FleetEquipmentSchedule.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						result = FleetEquipmentSchedule.GetCostingData(ref ResultTable);
					}
				}

				VehicleSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.VehicleScheduleCollection") as IVehicleScheduleCollection;
				if (VehicleSchedule != null)
				{
					VehicleSchedule.ServiceRequestNumber = Request.ServiceRequestNumber;
					result = VehicleSchedule.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
						result = VehicleSchedule.GetCostingData(ref ResultTable);
					}
				}
			}

			// A direct cast is used here: a null control value falls through to prompt mode, but a
			// non-null value of another type would throw.
			GridState gs = (GridState)GetControlValue(GetDecoratedName("gridSchedules"));
			// Cooperative mode
			if (gs != null)
			{
				// Tables[0] always exists because it was added above, so this branch runs whenever
				// a grid is found, possibly with zero rows, rather than clearing.
				if (ResultTable != null && ResultTable.Tables.Count > 0)
				{
					gs.AddData(ResultTable.Tables[0], false);
				}
				else
				{
					gs.ClearData();
				}
			}
			else
			{
				Grid gsState = FindControl("gridSchedules") as Grid;
				// Prompt mode
				if (gsState != null)
				{
					if (ResultTable != null && ResultTable.Tables.Count > 0)
					{
						gsState.AddData(ResultTable.Tables[0], false);
					}
					else
					{
						gsState.ClearData();
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Open popup with job class lookup.
		/// </summary>
		/// <returns></returns>
		public Result PopupJobClassFromSched()
		{
			Result result = Result.Success;
			object GridState = GetControlValue(GetDecoratedName("gridSchedules"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;
				// Works like the usage group popup but reads the editor key from the schedules
				// grid; both popups return through ReturnFromJobClass.
				string SAndTypeKey = (string)gs.EditorKey;
				string LeadingCharOfSAndType;
				LeadingCharOfSAndType = SAndTypeKey.Substring(0, 1);

				switch (LeadingCharOfSAndType)
				{
					case "E":
						VContext.Session[SessionPopupSource] = VContext.SourceID;
						string SALabour = SAndTypeKey.Substring(1);
						CallChildApplet("Welririx.Resources.JobClassForEmployeePopupApplet", ReturnFromJobClass, SALabour);
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Rule to change ChageCost when user change usage in grid.
		/// </summary>
		/// <returns></returns>
		public Result RuleChangeSchedule(params object[] info)
		{
			Result result = Result.Success;

			object GridState = GetControlValue(GetDecoratedName("gridSchedules"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				// Runs after a cell edit in the schedules grid and returns SynchronizeDataView's
				// result unchanged.
				result = gs.SynchronizeDataView("");
			}

			return result;
		}

		/// <summary>
		/// Rule to add all rows from Schedules into query
		/// </summary>
		/// <returns></returns>
		public Result RuleAddAllSchedules()
		{
			Result result = Result.Success;

			object GridState = GetControlValue(GetDecoratedName("gridSchedules"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				DataView dv = gs.Data;

				foreach (DataRow row in dv.Table.Rows)
				{
					string Type = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcOrdinal"));
					string Unit = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcUnitType"));
					string ID = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcID"));
					double Usage = Converter.CastToDouble(GetControlValueContaining("ebUsage"));
					string JobClass = (string)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcJobClass"));
					double TotalUsage = Converter.CastToDouble(row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcTotalUsage")));
					// The time columns must hold DateTime values, because the direct casts fail on
					// anything else, including an empty cell.
					DateTime FromTime = (DateTime)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcFromTime"));
					DateTime ToTime = (DateTime)row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcToTime"));
					// The schedule key identifies the source schedule row that is flagged as
					// costed once its usage is added.
					int ScheduleKey = Converter.CastToInt(row.ItemArray.GetValue(dv.Table.Columns.IndexOf("gcScheduleKey")));

					switch (Type.Substring(0, 1))
					{
						case "E": // labor
							// The same from and to times fill both time-pair arguments of the add
							// method.
							result = AddNewLaborUsage(ID, JobClass, Usage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							// This break leaves only the switch, not the loop. The failed result
							// is then caught by the check after the switch, which ends the loop.
							if (!(result.IsSuccess)) { break; }
							// A schedule is marked costed only after its usage was added. If the
							// marking fails, the added usage remains and the loop stops.
							result += UpdateEmpScheduleCosted(ScheduleKey);
							break;
						case "V": // vehicle
							result = AddNewVehicleUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (!(result.IsSuccess)) { break; }
							result += UpdateVehScheduleCosted(ScheduleKey);
							break;
						case "F": // fleet Equipment
							result = AddNewFleetEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (!(result.IsSuccess)) { break; }
							result += UpdateFeqScheduleCosted(ScheduleKey);
							break;
						case "P": // plant Equipment
							result = AddNewPlantEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							// Plant rows use an if block instead of an early break; the effect is
							// the same as in the other cases.
							if (result.IsSuccess)
							{
								result += UpdatePeqScheduleCosted(ScheduleKey);
							}
							break;
					}

					if (!(result.IsSuccess))
					{
						break;
					}
				}
				// After every row succeeds, the usages grid is reloaded and the schedules grid is
				// rebuilt. The rebuild's result replaces the add result.
				if (result.IsSuccess)
				{
					LoadCurrentUsagesGrid();
					result = RuleSelectSchedules();
				}
			}

			return result;
		}

		/// <summary>
		/// Rule to add selected rows from Schedules into query
		/// </summary>
		/// <returns></returns>
		public Result RuleAddSelectedSchedules()
		{
			Result result = Result.Success;

			object GridState = GetControlValue(GetDecoratedName("gridSchedules"));
			if (GridState is GridState)
			{
				GridState gs = (GridState)GridState;

				double Usage = Converter.CastToDouble(GetControlValueContaining("ebUsage"));

				// There is no empty-selection check here. With nothing selected the loop does not
				// run, and both grids are still reloaded.
				foreach (GridState.GridRow row in gs.SelectedRows)
				{
					string Type = (string)row.Cells["gcOrdinal"].Value;
					string Unit = (string)row.Cells["gcUnitType"].Value;
					string ID = (string)row.Cells["gcID"].Value;
					string JobClass = (string)row.Cells["gcJobClass"].Value;
					double TotalUsage = Converter.CastToDouble(row.Cells["gcTotalUsage"].Value);
					DateTime FromTime = (DateTime)row.Cells["gcFromTime"].Value;
					DateTime ToTime = (DateTime)row.Cells["gcToTime"].Value;
					int ScheduleKey = Converter.CastToInt(row.Cells["gcScheduleKey"].Value);

					switch (Type.Substring(0, 1))
					{
						case "E": // labor
							result = AddNewLaborUsage(ID, JobClass, Usage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (!(result.IsSuccess)) { break; }
							result += UpdateEmpScheduleCosted(ScheduleKey);
							break;
						case "V": // vehicle
							result = AddNewVehicleUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (!(result.IsSuccess)) { break; }
							result += UpdateVehScheduleCosted(ScheduleKey);
							break;
						case "F": // fleet Equipment
							result = AddNewFleetEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (!(result.IsSuccess)) { break; }
							result += UpdateFeqScheduleCosted(ScheduleKey);
							break;
						case "P": // plant Equipment
							result = AddNewPlantEquipmentUsage(ID, Unit, "", Usage, TotalUsage, "", GetCurrentTaskKey(), FromTime, ToTime, FromTime, ToTime);
							if (result.IsSuccess)
							{
								result += UpdatePeqScheduleCosted(ScheduleKey);
							}
							break;
					}

					if (!(result.IsSuccess))
					{
						break;
					}
				}

				if (result.IsSuccess)
				{
					LoadCurrentUsagesGrid();
					result = RuleSelectSchedules();
				}
			}

			return result;
		}

		/// <summary>
		/// Updates the employee schedule Is Costed field to true value.
		/// </summary>
		/// <param name="ScheduleKey"></param>
		/// <returns></returns>
		private Result UpdateEmpScheduleCosted(int ScheduleKey)
		{
			Result result = Result.Success;
			// Loads one employee schedule by key, sets IsCosted inside the transaction named
			// UpdSchedule, and commits on success or rolls back otherwise.
			IEmployeeSchedule EmpSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeSchedule") as IEmployeeSchedule;
			if (EmpSchedule != null)
			{
				EmpSchedule.ScheduleKey = ScheduleKey;
				result = EmpSchedule.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// When the load finds no row, the load result is returned and no transaction
					// is started.
					result = EmpSchedule.BeginTransaction("UpdSchedule");
					if (result.IsSuccess)
					{
						EmpSchedule.IsCosted = true;
						result += EmpSchedule.Update();
					}
					// Covers both a failed begin and a failed update; either way the rollback
					// result is combined into the returned result.
					if (result.IsSuccess)
					{
						result += EmpSchedule.CommitTransaction("UpdSchedule");
					}
					else
					{
						result += EmpSchedule.RollBackTransaction("UpdSchedule");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the fleet equipment schedule Is Costed field to true value.
		/// </summary>
		/// <param name="ScheduleKey"></param>
		/// <returns></returns>
		private Result UpdateFeqScheduleCosted(int ScheduleKey)
		{
			Result result = Result.Success;
			// Follows the same load, transaction, flag and commit-or-rollback sequence as the
			// employee schedule update, for a fleet equipment schedule.
			IFleetEquipmentSchedule FeqSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.FleetEquipmentSchedule") as IFleetEquipmentSchedule;
			if (FeqSchedule != null)
			{
				FeqSchedule.ScheduleKey = ScheduleKey;
				result = FeqSchedule.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result = FeqSchedule.BeginTransaction("UpdSchedule");
					if (result.IsSuccess)
					{
						FeqSchedule.IsCosted = true;
						result += FeqSchedule.Update();
					}
					if (result.IsSuccess)
					{
						result += FeqSchedule.CommitTransaction("UpdSchedule");
					}
					else
					{
						result += FeqSchedule.RollBackTransaction("UpdSchedule");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the plant equipment schedule Is Costed field to true value.
		/// </summary>
		/// <param name="ScheduleKey"></param>
		/// <returns></returns>
		private Result UpdatePeqScheduleCosted(int ScheduleKey)
		{
			Result result = Result.Success;
			// Follows the same sequence for a plant equipment schedule.
			IPlantEquipmentSchedule PeqSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.PlantEquipmentSchedule") as IPlantEquipmentSchedule;
			if (PeqSchedule != null)
			{
				PeqSchedule.ScheduleKey = ScheduleKey;
				result = PeqSchedule.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result = PeqSchedule.BeginTransaction("UpdSchedule");
					if (result.IsSuccess)
					{
						PeqSchedule.IsCosted = true;
						result += PeqSchedule.Update();
					}
					if (result.IsSuccess)
					{
						result += PeqSchedule.CommitTransaction("UpdSchedule");
					}
					else
					{
						result += PeqSchedule.RollBackTransaction("UpdSchedule");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Updates the vehicle schedule Is Costed field to true value.
		/// </summary>
		/// <param name="ScheduleKey"></param>
		/// <returns></returns>
		private Result UpdateVehScheduleCosted(int ScheduleKey)
		{
			Result result = Result.Success;
			// Follows the same sequence for a vehicle schedule.
			IVehicleSchedule VehSchedule = NewComponent("Welririx.ResourcesManager.Scheduling.VehicleSchedule") as IVehicleSchedule;
			if (VehSchedule != null)
			{
				VehSchedule.ScheduleKey = ScheduleKey;
				result = VehSchedule.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result = VehSchedule.BeginTransaction("UpdSchedule");
					if (result.IsSuccess)
					{
						VehSchedule.IsCosted = true;
						result += VehSchedule.Update();
					}
					if (result.IsSuccess)
					{
						result += VehSchedule.CommitTransaction("UpdSchedule");
					}
					else
					{
						result += VehSchedule.RollBackTransaction("UpdSchedule");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Shows the selected fleet equipment's total usage in ebFEQCurrentUsage. The asset comes
		/// either from a grid selection passed in as a GridState or from the ID typed into the
		/// asset search edit.
		/// </summary>
		public Result OnFEQChange(params object[] parameters)
		{
			Result result = Result.Success;
			// FEQ is used in both branches without a null check, so the component must be created
			// successfully.
			IFleetEquipment FEQ = NewComponent("Welririx.AssetManagement.Fleet.FleetEquipment") as IFleetEquipment;

			if (parameters != null && parameters.Length > 0 && (parameters[0] is GridState))
			{
				GridState gs = (GridState)parameters[0];
				// The grid's selected key is converted to an int asset key, and the asset is
				// loaded by that key.
				FEQ.AssetKey = Converter.CastToInt(gs.SelectedKey);
				result += FEQ.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					// The field is set only when the asset was found; otherwise it keeps its
					// previous value.
					result += SetControlValueContaining("ebFEQCurrentUsage", FEQ.TotalUsage);
				}
			}
			else
			{
				string controlName = GetDecoratedName("AssetControl_FEQ_SearchEdit_ebID");
				if (controlName != null)
				{
					string selectedFEQ = (GetControlValueContaining("AssetControl_FEQ_SearchEdit_ebID")).ToString();
					double currentFEQUsage = 0;
					// An empty ID shows 0. Otherwise TotalUsage is read after LoadByID whether or
					// not the load found a row.
					if (selectedFEQ.Length > 0)
					{
						FEQ.ID = selectedFEQ;
						result += FEQ.LoadByID();
						currentFEQUsage = FEQ.TotalUsage;
					}
					result += SetControlValueContaining("ebFEQCurrentUsage", currentFEQUsage);
				}
			}
			return result;
		}

		/// <summary>
		/// Does the same for plant equipment, writing the total usage into ebPEQCurrentUsage.
		/// </summary>
		public Result OnPEQChange(params object[] parameters)
		{
			Result result = Result.Success;
			IPlantEquipment PEQ = NewComponent("Welririx.AssetManagement.Plant.PlantEquipment") as IPlantEquipment;

			if (parameters != null && parameters.Length > 0 && (parameters[0] is GridState))
			{
				GridState gs = (GridState)parameters[0];
				PEQ.AssetKey = Converter.CastToInt(gs.SelectedKey);
				result += PEQ.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result += SetControlValueContaining("ebPEQCurrentUsage", PEQ.TotalUsage);
				}
			}
			else
			{
				string controlName = GetDecoratedName("AssetControl_PEQ_SearchEdit_ebID");
				if (controlName != null)
				{
					string selectedPEQ = (GetControlValueContaining("AssetControl_PEQ_SearchEdit_ebID")).ToString();
					double currentPEQUsage = 0;
					if (selectedPEQ.Length > 0)
					{
						PEQ.ID = selectedPEQ;
						result += PEQ.LoadByID();
						currentPEQUsage = PEQ.TotalUsage;
					}
					result += SetControlValueContaining("ebPEQCurrentUsage", currentPEQUsage);
				}
			}

			return result;
		}

		/// <summary>
		/// Does the same for vehicles, writing the total usage into ebVEHCurrentUsage.
		/// </summary>
		public Result OnVEHChange(params object[] parameters)
		{
			Result result = Result.Success;
			IVehicle VEH = NewComponent("Welririx.AssetManagement.Fleet.Vehicle") as IVehicle;

			if (parameters != null && parameters.Length > 0 && (parameters[0] is GridState))
			{
				GridState gs = (GridState)parameters[0];
				VEH.AssetKey = Converter.CastToInt(gs.SelectedKey);
				result += VEH.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					result += SetControlValueContaining("ebVEHCurrentUsage", VEH.TotalUsage);
				}
			}
			else
			{
				string VehicleControlName = GetDecoratedName("AssetControl_VEH_SearchEdit_ebID");
				if (VehicleControlName != null)
				{
					string selectedVehicle = (GetControlValueContaining("AssetControl_VEH_SearchEdit_ebID")).ToString();
					double currentVehicleUsage = 0;
					if (selectedVehicle.Length > 0)
					{
						VEH.ID = selectedVehicle;
						result += VEH.LoadByID();
						currentVehicleUsage = VEH.TotalUsage;
					}
					result += SetControlValueContaining("ebVEHCurrentUsage", currentVehicleUsage);
				}
			}
			return result;
		}
	}
}
