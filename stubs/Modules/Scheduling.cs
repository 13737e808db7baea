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
			get { return m_Request ?? (m_Request = (IComponent)Monikers.Create("Welririx.CRM.ServiceRequest")); }
		}
		[Column("STARTDATE")]
		public DateTime ScheduledStartDateTime { get; set; }
		[Column("COMPDATE")]
		public DateTime ScheduledCompletionDateTime { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
	}

	public interface ISchedule : IComponent
	{
		int ScheduleKey { get; set; }
		DateTime ScheduledStartDateTime { get; set; }
		DateTime ScheduledCompletionDateTime { get; set; }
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
	}

	/// <summary>An equipment unit or vehicle booked by its id.</summary>
	public abstract class UnitSchedule : Schedule
	{
		[Column("UNITID")]
		public string UnitID { get; set; }
	}

	[Table("FEQSCHED")] public class FleetEquipmentSchedule : UnitSchedule, IFleetEquipmentSchedule { }
	[Table("PEQSCHED")] public class PlantEquipmentSchedule : UnitSchedule, IPlantEquipmentSchedule { }
	[Table("VEHSCHED")] public class VehicleSchedule : UnitSchedule, IVehicleSchedule { }

	public interface IScheduleCollection : IComponentCollection
	{
		int ServiceRequestNumber { get; set; }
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
