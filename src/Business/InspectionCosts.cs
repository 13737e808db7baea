using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>What every cost spent on a request holds: its request, the charged period, the
	/// quantity and rate, and the comments. Each kind of resource keeps its costs in its own table.</summary>
	public abstract class InspectionCost : Component
	{
		ServiceRequest m_Request;

		[Column("COSTKEY", Key = true)]
		public int CostKey { get; set; }
		[Column("SERVNO")]
		public IServiceRequest ServiceRequest
		{
			get { return m_Request ?? (m_Request = new ServiceRequest { AutoLoad = false }); }
			set { m_Request = value as ServiceRequest; }
		}
		[Column("CHARGESTART")]
		public DateTime ChargeDateTimeStart { get; set; }
		[Column("CHARGEEND")]
		public DateTime ChargeDateTimeEnd { get; set; }
		[Column("QUANTITY")]
		public double QuantityUsed { get; set; }
		[Column("RATE")]
		public double Rate { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
		/// <summary>The quantity at the rate.</summary>
		public double TotalCost { get { return QuantityUsed * Rate; } }
	}

	public interface IInspectionCostCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
	}

	/// <summary>The costs of one kind spent on a request.</summary>
	public abstract class InspectionCostCollection<T> : ComponentCollection<T>, IInspectionCostCollection where T : InspectionCost, new()
	{
		/// <summary>When set, Load finds the costs of this request.</summary>
		public int ServiceRequest { get; set; }

		public override Result Load()
		{
			return LoadWhere(typeof(T).Name + ".ServiceRequest", ServiceRequest);
		}
	}

	[Table("LABORCOST")] public class LaborInspectionCost : InspectionCost { }
	[Table("CONTRACTORCOST")] public class ContractorInspectionCost : InspectionCost { }
	[Table("FLEETCOST")] public class FleetEquipmentInspectionCost : InspectionCost { }
	[Table("PLANTCOST")] public class PlantEquipmentInspectionCost : InspectionCost { }
	[Table("VEHICLECOST")] public class VehicleInspectionCost : InspectionCost { }
	[Table("TOOLCOST")] public class ToolInspectionCost : InspectionCost { }
	[Table("EXTRAITEMCOST")] public class ExtraItemInspectionCost : InspectionCost { }

	public interface ILaborInspectionCostCollection : IInspectionCostCollection { }
	public interface IContractorInspectionCostCollection : IInspectionCostCollection { }
	public interface IFleetEquipmentInspectionCostCollection : IInspectionCostCollection { }
	public interface IPlantEquipmentInspectionCostCollection : IInspectionCostCollection { }
	public interface IVehicleInspectionCostCollection : IInspectionCostCollection { }
	public interface IToolInspectionCostCollection : IInspectionCostCollection { }
	public interface IExtraItemInspectionCostCollection : IInspectionCostCollection { }

	public class LaborInspectionCostCollection : InspectionCostCollection<LaborInspectionCost>, ILaborInspectionCostCollection { }
	public class ContractorInspectionCostCollection : InspectionCostCollection<ContractorInspectionCost>, IContractorInspectionCostCollection { }
	public class FleetEquipmentInspectionCostCollection : InspectionCostCollection<FleetEquipmentInspectionCost>, IFleetEquipmentInspectionCostCollection { }
	public class PlantEquipmentInspectionCostCollection : InspectionCostCollection<PlantEquipmentInspectionCost>, IPlantEquipmentInspectionCostCollection { }
	public class VehicleInspectionCostCollection : InspectionCostCollection<VehicleInspectionCost>, IVehicleInspectionCostCollection { }
	public class ToolInspectionCostCollection : InspectionCostCollection<ToolInspectionCost>, IToolInspectionCostCollection { }
	public class ExtraItemInspectionCostCollection : InspectionCostCollection<ExtraItemInspectionCost>, IExtraItemInspectionCostCollection { }
}
