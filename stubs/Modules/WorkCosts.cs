// Stand-in for Work Management's costing: how a usage entered for a charge period is spread over
// its days (ResourceUsageUtils, each day's record made by the caller's delegate), and its own
// work-order labour and vehicle costs (WOLABORCOST, WOVEHICLECOST), which the Work Management
// licence keeps closed here.
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Users;

namespace Welririx.WorkManagement
{
	/// <summary>What a usage is for, as the costing routine hands it to each day's record.</summary>
	public class ResourceUsageParams
	{
		public string EmployeeID { get; set; }
		public string JobClass { get; set; }
		public string ContractorID { get; set; }
		public int ContractKey { get; set; }
		public int LineItemKey { get; set; }
		public int RateKey { get; set; }
		public bool VariableRate { get; set; }
		public string EquipmentAssetID { get; set; }
		public string EquipmentType { get; set; }
		public string OperatorID { get; set; }
		public string ToolCode { get; set; }
		public string ExtraItemCode { get; set; }
		public double Usage { get; set; }
		public string Comments { get; set; }
		public int ServiceRequestNumber { get; set; }
		public int TaskDefinitionKey { get; set; }
	}

	public static class ResourceUsageUtils
	{
		/// <summary>Makes the record of one charged slice: its start and end, the number of days the
		/// usage is spread over (0: the whole usage on this record) and the slice's share of a day.</summary>
		public delegate Result AddUsageRecord(DateTime chargeStart, DateTime chargeEnd, double days, double percentageHours, ResourceUsageParams usage);

		/// <summary>Spreads the usage over the days from the charge date to the charge end date, a
		/// record a day. A day's slice runs over the daily window from the charge time to the charge
		/// end time (past midnight when it ends before it starts); with no window, from the charge
		/// start to the end of the day, and on the last day to the charge end (the whole day when it
		/// has no time). One day takes the whole usage; several days share it by the hours of their
		/// slices, each share rounded to two decimals and the last day taking what is left.</summary>
		public static Result ResourceUsageDateAndTimeCosting(DateTime chargeDate, DateTime chargeDateEnd, DateTime chargeTime, DateTime chargeTimeEnd, ResourceUsageParams usage, AddUsageRecord add, User user)
		{
			DateTime first = chargeDate.Date;
			DateTime last = chargeDateEnd == DateTime.MinValue ? first : chargeDateEnd.Date;
			int days = Math.Max(1, (last - first).Days + 1);
			bool window = chargeTime.TimeOfDay.Ticks != 0 || (chargeTimeEnd.TimeOfDay.Ticks != 0 && chargeTimeEnd.TimeOfDay < new TimeSpan(23, 59, 59));
			DateTime[] starts = new DateTime[days];
			DateTime[] ends = new DateTime[days];
			double hours = 0;
			for (int i = 0; i < days; i++)
			{
				DateTime day = first.AddDays(i);
				starts[i] = window ? day + chargeTime.TimeOfDay : (i == 0 ? chargeDate : day);
				ends[i] = window ? day + chargeTimeEnd.TimeOfDay : (i == days - 1 && chargeDateEnd.TimeOfDay.Ticks != 0 ? chargeDateEnd : day.AddDays(1));
				if (window && ends[i] <= starts[i])
					ends[i] = ends[i].AddDays(1);
				hours += Math.Max(0, (ends[i] - starts[i]).TotalHours);
			}
			Result result = Result.Success;
			double given = 0;
			for (int i = 0; i < days && result.IsSuccess; i++)
			{
				double share = hours > 0 ? Math.Max(0, (ends[i] - starts[i]).TotalHours) / hours : 1.0 / days;
				double slice = i == days - 1 ? usage.Usage - given : Math.Round(usage.Usage * share, 2);
				given += slice;
				// The record of a slice that runs to midnight ends a second before it.
				DateTime end = !window && ends[i].TimeOfDay.Ticks == 0 ? ends[i].AddSeconds(-1) : ends[i];
				result += add(starts[i], end, days > 1 ? days : 0, usage.Usage != 0 ? slice / usage.Usage * days : share * days, usage);
			}
			return result;
		}

		/// <summary>The share of a usage spread over days that one slice takes: the usage a day
		/// times the slice's share of the day (the days times the slice's share of the whole usage).</summary>
		public static Result CalculateUsagePercentage(double usage, double days, double percentageHours, ref double sliceUsage)
		{
			sliceUsage = Math.Round(usage / days * percentageHours, 2);
			return Result.Success;
		}
	}

	/// <summary>A labour cost of a work order.</summary>
	public interface ILaborCost : IComponent
	{
		Welririx.Resources.IJobClassification JobClassification { get; }
		Result CalculateHoursWorked(double hoursWorked, double days, double percentageHours, ref double hours);
	}

	[Table("WOLABORCOST")]
	public class LaborCost : Component, ILaborCost
	{
		readonly Welririx.Resources.JobClassification m_JobClass = new Welririx.Resources.JobClassification();

		[Column("COSTKEY", Key = true)]
		public int CostKey { get; set; }
		[Column("JOBCLASS")]
		public Welririx.Resources.IJobClassification JobClassification { get { return m_JobClass; } }

		public Result CalculateHoursWorked(double hoursWorked, double days, double percentageHours, ref double hours)
		{
			return ResourceUsageUtils.CalculateUsagePercentage(hoursWorked, days, percentageHours, ref hours);
		}
	}

	/// <summary>A vehicle cost of a work order.</summary>
	public interface IVehicleCost : IComponent
	{
		int CostKey { get; set; }
		Welririx.AssetManagement.IAssetBase Vehicle { get; }
	}

	[Table("WOVEHICLECOST")]
	public class VehicleCost : Component, IVehicleCost
	{
		readonly Welririx.AssetManagement.AssetBase m_Vehicle = new Welririx.AssetManagement.AssetBase();

		[Column("COSTKEY", Key = true)]
		public int CostKey { get; set; }
		[Column("ASSETKEY")]
		public Welririx.AssetManagement.IAssetBase Vehicle { get { return m_Vehicle; } }
	}
}
