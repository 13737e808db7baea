// Stand-in for the resources modules' usage groups: named sets of resources that are usually
// charged together (USAGEGROUP), each an employee (E), vehicle (V), fleet (F) or plant (P) unit
// with its job class (USAGEGROUPITEM), in force from an effective to an expiry date.
using System;
using System.Data;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.ResourcesManager.Scheduling
{
	public interface IUsageGroupType : IComponent
	{
		int UsageGroupKey { get; set; }
		string Description { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		/// <summary>The group's resources as costing rows: gcOrdinal (the kind's letter and the
		/// id), gcUsageType, gcID, gcDescription, gcUnitType, gcJobClass, gcTotalUsage.</summary>
		Result GetCostingData(ref DataSet costing);
	}

	[Table("USAGEGROUP")]
	public class UsageGroupType : Component, IUsageGroupType
	{
		[Column("GROUPKEY", Key = true)]
		public int UsageGroupKey { get; set; }
		[Column("DESCRIPTION")]
		public string Description { get; set; }
		[Column("EFFDATE")]
		public DateTime EffectiveDate { get; set; }
		[Column("EXPDATE")]
		public DateTime ExpireDate { get; set; }

		public Result GetCostingData(ref DataSet costing)
		{
			costing = new DataSet();
			DataTable rows = costing.Tables.Add();
			foreach (string column in new[] { "gcOrdinal", "gcUsageType", "gcID", "gcDescription", "gcUnitType", "gcJobClass" })
				rows.Columns.Add(column, typeof(string));
			rows.Columns.Add("gcTotalUsage", typeof(double));
			UsageGroupItemCollection items = new UsageGroupItemCollection { CurrentUser = CurrentUser };
			Result result = items.Load(new DBOperativeCollection { new IDOperativeByCommonID("ResourcesManager.Scheduling", "UsageGroupItem.UsageGroupKey", ComparisonOperator.Equal, UsageGroupKey) });
			foreach (UsageGroupItem item in items)
			{
				Welririx.AssetManagement.IUnit unit = null;
				string sUsageType = "Plant Equipment";
				if (item.Kind == "E")
				{
					sUsageType = "Labor";
				}
				else if (item.Kind == "V")
				{
					unit = new Welririx.AssetManagement.Fleet.Vehicle();
					sUsageType = "Vehicle";
				}
				else if (item.Kind == "F")
				{
					unit = new Welririx.AssetManagement.Fleet.FleetEquipment();
					sUsageType = "Fleet Equipment";
				}
				else if (item.Kind == "P")
				{
					unit = new Welririx.AssetManagement.Plant.PlantEquipment();
				}
				if (unit != null)
				{
					unit.CurrentUser = CurrentUser;
					unit.ID = item.ResourceID;
					unit.LoadByID();
				}
				rows.Rows.Add(item.Kind + item.ResourceID, sUsageType,
					item.ResourceID, item.ResourceID, unit == null ? "" : unit.UnitType.Code, item.JobClass, unit == null ? 0 : unit.TotalUsage);
			}
			return result.IsSuccess ? Result.Success : result;
		}
	}

	public interface IUsageGroupTypeCollection : IComponentCollection { }

	public class UsageGroupTypeCollection : ComponentCollection<UsageGroupType>, IUsageGroupTypeCollection { }

	/// <summary>A resource of a usage group.</summary>
	[Table("USAGEGROUPITEM")]
	public class UsageGroupItem : Component
	{
		[Column("ITEMKEY", Key = true)]
		public int ItemKey { get; set; }
		[Column("GROUPKEY")]
		public int UsageGroupKey { get; set; }
		[Column("KIND")]
		public string Kind { get; set; }
		[Column("RESID")]
		public string ResourceID { get; set; }
		[Column("JOBCLASS")]
		public string JobClass { get; set; }
	}

	public class UsageGroupItemCollection : ComponentCollection<UsageGroupItem> { }
}
