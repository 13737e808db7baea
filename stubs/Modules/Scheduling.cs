// Stand-in for the resources modules' bookings of a service request: the employees (EMPSCHED),
// fleet equipment (FEQSCHED), plant equipment (PEQSCHED) and vehicles (VEHSCHED) scheduled for it.
// The scheduling screen that books them belongs to those modules (see stubs/UI/Web/StandIns.cs).
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.ResourcesManager.Scheduling
{
	/// <summary>A resource booked for a request from a start to a completion time.</summary>
	public abstract class Schedule : Component
	{
		IComponent m_Request;

		[Column("SCHEDKEY", Key = true)]
		public int ScheduleKey { get; set; }
		/// <summary>The CRM module's service request the booking is for.</summary>
		[Column("SERVNO")]
		public IComponent ServiceRequestNumber
		{
			get { return CrmServiceRequest.Of(ref m_Request); }
		}
		[Column("STARTDATE")]
		public DateTime ScheduledStartDateTime { get; set; }
		[Column("COMPDATE")]
		public DateTime ScheduledCompletionDateTime { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
		/// <summary>True once the booking was charged to the request as a cost.</summary>
		[Column("ISCOSTED")]
		public bool IsCosted { get; set; }
		/// <summary>What the booking is, as a costing row: its kind's letter, resource id, type,
		/// job class and meter.</summary>
		internal abstract void FillCostingRow(System.Data.DataRow row);
	}

	public interface ISchedule : IComponent
	{
		int ScheduleKey { get; set; }
		DateTime ScheduledStartDateTime { get; set; }
		DateTime ScheduledCompletionDateTime { get; set; }
		bool IsCosted { get; set; }
	}

	public interface IEmployeeSchedule : ISchedule
	{
		Welririx.Resources.IEmployee Employee { get; }
		/// <summary>The CRM module's IServiceRequest, which this assembly cannot name.</summary>
		dynamic ServiceRequestNumber { get; }
		/// <summary>The work order the booking is for, if any.</summary>
		Welririx.WorkManagement.IWorkOrder WorkOrder { get; }
	}

	public interface IFleetEquipmentSchedule : ISchedule { }
	public interface IPlantEquipmentSchedule : ISchedule { }
	public interface IVehicleSchedule : ISchedule { }

	[Table("EMPSCHED")]
	public class EmployeeSchedule : Schedule, IEmployeeSchedule
	{
		readonly Welririx.Resources.Employee m_Employee = new Welririx.Resources.Employee();
		readonly Welririx.WorkManagement.WorkOrder m_WorkOrder = new Welririx.WorkManagement.WorkOrder();
		[Column("EMPID")]
		public Welririx.Resources.IEmployee Employee { get { return m_Employee; } }
		dynamic IEmployeeSchedule.ServiceRequestNumber { get { return ServiceRequestNumber; } }
		/// <summary>Bookings are made for requests here, none for a work order.</summary>
		public Welririx.WorkManagement.IWorkOrder WorkOrder { get { return m_WorkOrder; } }

		internal override void FillCostingRow(System.Data.DataRow row)
		{
			row["gcOrdinal"] = "E" + m_Employee.EmployeeID;
			row["gcUsageType"] = "Labor";
			row["gcID"] = m_Employee.EmployeeID;
			row["gcDescription"] = m_Employee.Name;
			row["gcUnitType"] = "";
			row["gcJobClass"] = "";
			row["gcTotalUsage"] = 0;
		}
	}

	/// <summary>An equipment unit or vehicle booked by its id.</summary>
	public abstract class UnitSchedule : Schedule
	{
		[Column("UNITID")]
		public string UnitID { get; set; }

		protected abstract Welririx.AssetManagement.IUnit NewUnit();
		protected abstract string Kind { get; }

		internal override void FillCostingRow(System.Data.DataRow row)
		{
			Welririx.AssetManagement.IUnit unit = NewUnit();
			unit.CurrentUser = CurrentUser;
			unit.ID = UnitID;
			unit.LoadByID();
			row["gcOrdinal"] = Kind.Substring(0, 1) + UnitID;
			row["gcUsageType"] = Kind;
			row["gcID"] = UnitID;
			row["gcDescription"] = UnitID;
			row["gcUnitType"] = unit.UnitType.Code;
			row["gcJobClass"] = "";
			row["gcTotalUsage"] = unit.TotalUsage;
		}
	}

	[Table("FEQSCHED")]
	public class FleetEquipmentSchedule : UnitSchedule, IFleetEquipmentSchedule
	{
		protected override Welririx.AssetManagement.IUnit NewUnit() { return new Welririx.AssetManagement.Fleet.FleetEquipment(); }
		protected override string Kind { get { return "Fleet Equipment"; } }
	}

	[Table("PEQSCHED")]
	public class PlantEquipmentSchedule : UnitSchedule, IPlantEquipmentSchedule
	{
		protected override Welririx.AssetManagement.IUnit NewUnit() { return new Welririx.AssetManagement.Plant.PlantEquipment(); }
		protected override string Kind { get { return "Plant Equipment"; } }
	}

	[Table("VEHSCHED")]
	public class VehicleSchedule : UnitSchedule, IVehicleSchedule
	{
		protected override Welririx.AssetManagement.IUnit NewUnit() { return new Welririx.AssetManagement.Fleet.Vehicle(); }
		protected override string Kind { get { return "Vehicle"; } }
	}

	public interface IScheduleCollection : IComponentCollection
	{
		int ServiceRequestNumber { get; set; }
		/// <summary>Adds a row to the costing table (its gc… columns) for each booking loaded that
		/// is not costed yet.</summary>
		Result GetCostingData(ref System.Data.DataSet costing);
	}

	public interface IEmployeeScheduleCollection : IScheduleCollection
	{
		/// <summary>When set, only this employee's bookings load.</summary>
		string Employee { get; set; }
	}

	public interface IFleetEquipmentScheduleCollection : IScheduleCollection { }
	public interface IPlantEquipmentScheduleCollection : IScheduleCollection { }
	public interface IVehicleScheduleCollection : IScheduleCollection { }

	/// <summary>The bookings of one kind for a request.</summary>
	public abstract class ScheduleCollection<T> : ComponentCollection<T>, IScheduleCollection, IReadOnlyComponent where T : Schedule, new()
	{
		public int ServiceRequestNumber { get; set; }

		protected DBOperativeCollection Criteria()
		{
			return new DBOperativeCollection { new IDOperativeByCommonID("ResourcesManager.Scheduling", typeof(T).Name + ".ServiceRequestNumber", ComparisonOperator.Equal, ServiceRequestNumber) };
		}

		public override Result Load()
		{
			return Load(Criteria());
		}

		public Result GetCostingData(ref System.Data.DataSet costing)
		{
			System.Data.DataTable rows = costing.Tables[0];
			foreach (T schedule in this)
			{
				if (schedule.IsCosted)
					continue;
				System.Data.DataRow row = rows.NewRow();
				schedule.FillCostingRow(row);
				row["gcTaskKey"] = "1";
				row["gcFromTime"] = schedule.ScheduledStartDateTime;
				row["gcToTime"] = schedule.ScheduledCompletionDateTime;
				row["gcIsCosted"] = false;
				row["gcScheduleKey"] = schedule.ScheduleKey;
				rows.Rows.Add(row);
			}
			return Result.Success;
		}
	}

	public class EmployeeScheduleCollection : ScheduleCollection<EmployeeSchedule>, IEmployeeScheduleCollection
	{
		public string Employee { get; set; }

		public override Result Load()
		{
			DBOperativeCollection criteria = Criteria();
			if (!string.IsNullOrEmpty(Employee))
				criteria.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.Employee", ComparisonOperator.Equal, Employee));
			return Load(criteria);
		}
	}

	public class FleetEquipmentScheduleCollection : ScheduleCollection<FleetEquipmentSchedule>, IFleetEquipmentScheduleCollection { }
	public class PlantEquipmentScheduleCollection : ScheduleCollection<PlantEquipmentSchedule>, IPlantEquipmentScheduleCollection { }
	public class VehicleScheduleCollection : ScheduleCollection<VehicleSchedule>, IVehicleScheduleCollection { }
}

// Stand-in for the roadway part of Asset Management: roadways (ROADWAY) and the history of the
// operations on them that service requests caused (ROADWAYHIST). Asset Management is licensed
// separately; the viewer shows this history only for roadway assets.
namespace Welririx.AssetManagement.Roadway
{
	public interface IRoadway : IComponent
	{
		string ID { get; set; }
	}

	[Table("ROADWAY")]
	public class Roadway : Component, IRoadway
	{
		[Column("RWKEY", Key = true)]
		public int RoadwayKey { get; set; }
		[Column("RWID", ID = true)]
		public string ID { get; set; }
	}

	public interface IRoadwayHistory : IComponent
	{
		DateTime OperationDate { get; }
		DateTime ExpireDate { get; }
		string OperationType { get; }
		IRoadway Roadway { get; }
		string RoadwayID { get; }
		string RoadwayIDMerge { get; }
		double RoadwayFrom { get; }
		double RoadwayTo { get; }
		double Percentage { get; }
	}

	[Table("ROADWAYHIST")]
	public class RoadwayHistory : Component, IRoadwayHistory
	{
		readonly Roadway m_Roadway = new Roadway();

		[Column("HISTKEY", Key = true)]
		public int HistoryKey { get; set; }
		[Column("SERVNO")]
		public int ServiceRequest { get; set; }
		[Column("OPDATE")]
		public DateTime OperationDate { get; set; }
		[Column("EXPDATE")]
		public DateTime ExpireDate { get; set; }
		[Column("OPTYPE")]
		public string OperationType { get; set; }
		[Column("RWKEY")]
		public IRoadway Roadway { get { return m_Roadway; } }
		public string RoadwayID { get { return m_Roadway.ID; } }
		[Column("MERGEDID")]
		public string RoadwayIDMerge { get; set; }
		[Column("FROMLEN")]
		public double RoadwayFrom { get; set; }
		[Column("TOLEN")]
		public double RoadwayTo { get; set; }
		[Column("PERCENT")]
		public double Percentage { get; set; }
	}

	public interface IRoadwayHistoryCollection : IComponentCollection
	{
		Result Load(DBOperativeCollection populate, DBOperativeCollection criteria, DBOperativeCollection order);
	}

	public class RoadwayHistoryCollection : ComponentCollection<RoadwayHistory>, IRoadwayHistoryCollection
	{
		/// <summary>Loads the rows the criteria find, newest operation first.</summary>
		public Result Load(DBOperativeCollection populate, DBOperativeCollection criteria, DBOperativeCollection order)
		{
			Result result = Load(criteria);
			((System.Collections.Generic.List<RoadwayHistory>)Items).Sort((a, b) => b.OperationDate.CompareTo(a.OperationDate));
			return result;
		}
	}
}
