// Stand-in for Asset Management's units that costs are charged for: vehicles (asset type 37),
// fleet equipment (110) and plant equipment (3), kept as assets (ASSET) with their unit type and
// meter (total usage), and the unit types with their hourly rates (VEHTYPE, FEQTYPE, PEQTYPE).
// Saving a meter belongs to Asset Management, whose licence the licence stand-in refuses.
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement
{
	/// <summary>What kind of record last set a unit's meter.</summary>
	public enum TotalUsageSourceType { Inspection, ServiceRequest }

	public interface IUnitType : IComponent
	{
		string Code { get; set; }
		decimal Rate { get; }
	}

	/// <summary>A unit with a type and a meter.</summary>
	public interface IUnit : IComponent
	{
		int AssetKey { get; set; }
		string ID { get; set; }
		IUnitType UnitType { get; }
		double TotalUsage { get; set; }
		string SystemLicense { get; }
		int TotalUsageSource { get; set; }
		TotalUsageSourceType TotalUsageSourceType { get; set; }
		/// <summary>Saves the unit, its meter read as of the date.</summary>
		Result Update(DateTime asOf);
	}

	/// <summary>A unit of an asset type: found by its ID among the assets of that type.</summary>
	[Table("ASSET")]
	public abstract class Unit<TType> : Component, IUnit where TType : Welririx.Resources.RatedCode, IUnitType, new()
	{
		readonly TType m_Type = new TType();

		[Column("ASSETKEY", Key = true)]
		public int AssetKey { get; set; }
		[Column("ASSETID", ID = true)]
		public string ID { get; set; }
		[Column("ASSETTYPE")]
		public int AssetType { get { return AssetTypeKey; } set { } }
		[Column("UNITTYPE")]
		public TType UnitType { get { return m_Type; } }
		IUnitType IUnit.UnitType { get { return m_Type; } }
		[Column("TOTALUSAGE")]
		public double TotalUsage { get; set; }
		public abstract int AssetTypeKey { get; }
		public string SystemLicense { get { return "Asset Management"; } }
		public int TotalUsageSource { get; set; }
		public TotalUsageSourceType TotalUsageSourceType { get; set; }

		public override Result LoadByID()
		{
			string prefix = GetType().Namespace.Substring("Welririx.".Length);
			return Load(new DBOperativeCollection
			{
				new IDOperativeByCommonID(prefix, GetType().Name + ".ID", ComparisonOperator.Equal, ID),
				new IDOperativeByCommonID(prefix, GetType().Name + ".AssetType", ComparisonOperator.Equal, AssetTypeKey)
			});
		}

		public Result Update(DateTime asOf)
		{
			return Update();
		}
	}

	/// <summary>The unit a cost names, by its asset key (1 for none).</summary>
	public interface IAssetBase : IComponent
	{
		int AssetKey { get; set; }
		string ID { get; set; }
		/// <summary>The code of the unit's type.</summary>
		string UnitType { get; }
		/// <summary>The unit itself: a vehicle, fleet or plant equipment as its asset type says.</summary>
		IUnit Detail { get; }
		Result LoadAssetByIDandType();
	}

	[Table("ASSET")]
	public class AssetBase : Component, IAssetBase
	{
		[Column("ASSETKEY", Key = true)]
		public int AssetKey { get; set; }
		[Column("ASSETID", ID = true)]
		public string ID { get; set; }
		[Column("ASSETTYPE")]
		public int AssetTypeKey { get; set; }
		[Column("UNITTYPE")]
		public string UnitType { get; set; }

		public IUnit Detail
		{
			get
			{
				if (AssetKey > 1 && !IsLoaded)
					LoadByKey();
				IUnit unit = AssetTypeKey == 37 ? new Fleet.Vehicle() : AssetTypeKey == 110 ? new Fleet.FleetEquipment() : (IUnit)new Plant.PlantEquipment();
				unit.CurrentUser = CurrentUser;
				unit.AssetKey = AssetKey;
				if (AssetKey > 1)
					unit.LoadByKey();
				return unit;
			}
		}

		public Result LoadAssetByIDandType()
		{
			return LoadByID();
		}
	}
}

namespace Welririx.AssetManagement.Fleet
{
	public interface IVehicleType : IUnitType { }
	public interface IFleetEquipmentType : IUnitType { }

	[Table("VEHTYPE")] public class VehicleType : Welririx.Resources.RatedCode, IVehicleType { }
	[Table("FEQTYPE")] public class FleetEquipmentType : Welririx.Resources.RatedCode, IFleetEquipmentType { }

	public interface IVehicle : IUnit
	{
		new IVehicleType UnitType { get; }
	}

	public interface IFleetEquipment : IUnit
	{
		new IFleetEquipmentType UnitType { get; }
	}

	public class Vehicle : Unit<VehicleType>, IVehicle
	{
		public override int AssetTypeKey { get { return 37; } }
		IVehicleType IVehicle.UnitType { get { return UnitType; } }
	}

	public class FleetEquipment : Unit<FleetEquipmentType>, IFleetEquipment
	{
		public override int AssetTypeKey { get { return 110; } }
		IFleetEquipmentType IFleetEquipment.UnitType { get { return UnitType; } }
	}
}

namespace Welririx.AssetManagement.Plant
{
	public interface IPlantEquipmentType : IUnitType { }

	[Table("PEQTYPE")] public class PlantEquipmentType : Welririx.Resources.RatedCode, IPlantEquipmentType { }

	public interface IPlantEquipment : IUnit
	{
		new IPlantEquipmentType UnitType { get; }
	}

	public class PlantEquipment : Unit<PlantEquipmentType>, IPlantEquipment
	{
		public override int AssetTypeKey { get { return 3; } }
		IPlantEquipmentType IPlantEquipment.UnitType { get { return UnitType; } }
	}
}
