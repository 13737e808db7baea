using System;
using Welririx.AssetManagement;
using Welririx.AssetManagement.Fleet;
using Welririx.AssetManagement.Plant;
using Welririx.Contract;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Inventory;
using Welririx.Resources;
using Welririx.WorkManagement;

namespace Welririx.CRM
{
	/// <summary>
	/// What every cost spent on a request holds: its request, the charged period, the
	/// quantity, rate and total, the budget numbers it moves between, and the comments.
	/// </summary>
	public interface IInspectionCost : IComponent
	{
		int CostKey { get; set; }
		IServiceRequest ServiceRequest { get; set; }
		DateTime ChargeDateTimeStart { get; set; }
		DateTime ChargeDateTimeEnd { get; set; }
		double QuantityUsed { get; set; }
		decimal Rate { get; set; }
		decimal TotalCost { get; set; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		Result Clear();
		/// <summary>
		/// Takes the other cost's values (not its key).
		/// </summary>
		Result CopyFrom(IInspectionCost source);
	}

	/// <summary>
	/// Each kind of resource keeps its costs in its own table.
	/// </summary>
	public abstract class InspectionCost : ServiceRequestRecord, IInspectionCost
	{
		BudgetNumber m_Source, m_Destination;

		[Column("COSTKEY", Key = true)]
		public int CostKey { get; set; }
		[Column("CHARGESTART")]
		public DateTime ChargeDateTimeStart { get; set; }
		[Column("CHARGEEND")]
		public DateTime ChargeDateTimeEnd { get; set; }
		[Column("QUANTITY")]
		public double QuantityUsed { get; set; }
		[Column("RATE")]
		public decimal Rate { get; set; }
		/// <summary>
		/// The rate times the quantity, as the cost was saved.
		/// </summary>
		[Column("TOTALCOST")]
		public decimal TotalCost { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
		/// <summary>
		/// No budget number (null) is kept as none.
		/// </summary>
		[Column("SRCBUDGET")]
		public IBudgetNumber SourceBudgetKey
		{
			get { return SubComponent.Of(ref m_Source); }
			set { m_Source = value as BudgetNumber; }
		}
		[Column("DESTBUDGET")]
		public IBudgetNumber DestinationBudgetKey
		{
			get { return SubComponent.Of(ref m_Destination); }
			set { m_Destination = value as BudgetNumber; }
		}

		public Result CopyFrom(IInspectionCost source)
		{
			// every column but the key, sub-components shared
			CopyColumns((Component)source);
			return Result.Success;
		}

		/// <summary>
		/// A cost is saved with its total: the rate times the quantity.
		/// </summary>
		public override Result Add()
		{
			TotalCost = Rate * (decimal)QuantityUsed;
			return base.Add();
		}

		/// <summary>
		/// A cost is saved again with its total worked out afresh.
		/// </summary>
		public override Result Update()
		{
			TotalCost = Rate * (decimal)QuantityUsed;
			return base.Update();
		}
	}

	public interface IInspectionCostCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
		/// <summary>
		/// The loaded cost of that key and its place; null and NoDataFound when none.
		/// </summary>
		Result FindByKey(int key, ref IComponent found, ref int index);
		Result FindByKey(int key, out Component found, out int index);
		Result FindByKey(int key, out Component found);
	}

	/// <summary>
	/// The costs of one kind spent on a request.
	/// </summary>
	public abstract class InspectionCostCollection<T> : ServiceRequestRecords<T>, IInspectionCostCollection where T : InspectionCost, new()
	{
		public Result FindByKey(int key, ref IComponent found, ref int index)
		{
			Component oFound;
			Result res = FindByKey(key, out oFound, out index);
			found = oFound;
			return res;
		}

		public Result FindByKey(int key, out Component found, out int index)
		{
			// the first loaded cost of that key, and its place in the collection
			for (index = 0; index < Count; index++)
			{
				if (this[index].CostKey == key)
				{
					found = this[index];
					return Result.Success;
				}
			}
			found = null;
			return Result.NoDataFound;
		}

		public Result FindByKey(int key, out Component found)
		{
			int nIndex;
			return FindByKey(key, out found, out nIndex);
		}
	}

	/// <summary>
	/// Labour: hours of an employee, or of a job class when no employee is named, at the
	/// rate typed or else at the rate of its pay type, employee or job class.
	/// </summary>
	public interface ILaborInspectionCost : IInspectionCost
	{
		IEmployee Employee { get; }
		IJobClassification JobClassification { get; }
		IPayType PayType { get; }
		double HoursWorked { get; set; }
		/// <summary>
		/// The share of the hours worked that falls on one of the days charged.
		/// </summary>
		Result CalculateHoursWorked(double hoursWorked, double days, double percentageHours, ref double hours);
	}

	[Table("LABORCOST")]
	public class LaborInspectionCost : InspectionCost, ILaborInspectionCost, Welririx.Work.IWorkOrderInspection, Welririx.Resources.ILaborInspectionCost
	{
		readonly Employee m_Employee = new Employee();
		readonly JobClassification m_JobClass = new JobClassification();
		readonly PayType m_PayType = new PayType();

		[Column("EMPID")]
		public IEmployee Employee
		{
			get { return m_Employee; }
		}
		[Column("JOBCLASS")]
		public IJobClassification JobClassification
		{
			get { return m_JobClass; }
		}
		[Column("PAYTYPE")]
		public IPayType PayType
		{
			get { return m_PayType; }
		}
		public double HoursWorked
		{
			get { return QuantityUsed; }
			set { QuantityUsed = value; }
		}

		public Result CalculateHoursWorked(double hoursWorked, double days, double percentageHours, ref double hours)
		{
			// the slice's share, as every usage spread over days is worked out
			return ResourceUsageUtils.CalculateUsagePercentage(hoursWorked, days, percentageHours, ref hours);
		}

		/// <summary>
		/// A cost with no rate typed is costed at the rate of its pay type, else of its
		/// employee, else of its job class.
		/// </summary>
		public override Result Add()
		{
			if (Rate == 0)
			{
				Rate = ReadRate();
			}
			return base.Add();
		}

		/// <summary>
		/// The rate of the cost's pay type, else of its employee, else of its job class;
		/// 0 when none of them has one.
		/// </summary>
		decimal ReadRate()
		{
			decimal dRate = 0;
			if (!string.IsNullOrEmpty(m_PayType.Code))
			{
				m_PayType.CurrentUser = CurrentUser;
				dRate = m_PayType.Rate;
			}
			if (dRate == 0 && !string.IsNullOrEmpty(m_Employee.EmployeeID))
			{
				m_Employee.CurrentUser = CurrentUser;
				m_Employee.LoadByID();
				dRate = m_Employee.Rate;
			}
			if (dRate == 0 && !string.IsNullOrEmpty(m_JobClass.Code))
			{
				m_JobClass.CurrentUser = CurrentUser;
				dRate = m_JobClass.Rate;
			}
			return dRate;
		}
	}

	/// <summary>
	/// A contractor's hours, at his own rate or, for a contracted service, at the rate of
	/// a contract's line item.
	/// </summary>
	public interface IContractorInspectionCost : IInspectionCost
	{
		IContactIdentity ContractorContact { get; }
		IServiceContract Contract { get; }
		IServiceContractLineItem ContractLineItem { get; }
		IServiceContractRate ContractRate { get; }
		double HoursWorked { get; set; }
		decimal ChargeRate { get; set; }
	}

	[Table("CONTRACTORCOST")]
	public class ContractorInspectionCost : InspectionCost, IContractorInspectionCost
	{
		readonly ContactIdentity m_Contractor = new ContactIdentity();
		readonly ServiceContract m_Contract = new ServiceContract();
		readonly ServiceContractLineItem m_LineItem = new ServiceContractLineItem();
		readonly ServiceContractRate m_Rate = new ServiceContractRate();

		[Column("IDKEY")]
		public IContactIdentity ContractorContact
		{
			get { return m_Contractor; }
		}
		[Column("CONTRACTKEY")]
		public IServiceContract Contract
		{
			get { return m_Contract; }
		}
		[Column("LINEITEMKEY")]
		public IServiceContractLineItem ContractLineItem
		{
			get { return m_LineItem; }
		}
		[Column("RATEKEY")]
		public IServiceContractRate ContractRate
		{
			get { return m_Rate; }
		}
		public double HoursWorked
		{
			get { return QuantityUsed; }
			set { QuantityUsed = value; }
		}
		public decimal ChargeRate
		{
			get { return Rate; }
			set { Rate = value; }
		}
	}

	/// <summary>
	/// Equipment used by the hour: a unit, or only its type when no unit is named (unit
	/// key 1), and its operator.
	/// </summary>
	public interface IFleetEquipmentInspectionCost : IInspectionCost
	{
		IAssetBase EquipmentUnit { get; }
		IFleetEquipmentType EquipmentType { get; }
		IEmployee Operator { get; }
	}

	public interface IPlantEquipmentInspectionCost : IInspectionCost
	{
		IAssetBase EquipmentUnit { get; }
		IPlantEquipmentType EquipmentType { get; }
		IEmployee Operator { get; }
	}

	public interface IVehicleInspectionCost : IInspectionCost
	{
		IAssetBase Vehicle { get; }
		IVehicleType VehicleType { get; }
		IEmployee Operator { get; }
	}

	/// <summary>
	/// A cost of a unit (asset key 1 when only its type is named) and its operator.
	/// </summary>
	public abstract class UnitInspectionCost : InspectionCost
	{
		readonly AssetBase m_Unit = new AssetBase();
		readonly Employee m_Operator = new Employee();

		[Column("ASSETKEY")]
		public IAssetBase EquipmentUnit
		{
			get { return m_Unit; }
		}
		[Column("OPERATOR")]
		public IEmployee Operator
		{
			get { return m_Operator; }
		}
	}

	[Table("FLEETCOST")]
	public class FleetEquipmentInspectionCost : UnitInspectionCost, IFleetEquipmentInspectionCost
	{
		readonly FleetEquipmentType m_Type = new FleetEquipmentType();
		[Column("UNITTYPE")]
		public IFleetEquipmentType EquipmentType
		{
			get { return m_Type; }
		}
	}

	[Table("PLANTCOST")]
	public class PlantEquipmentInspectionCost : UnitInspectionCost, IPlantEquipmentInspectionCost
	{
		readonly PlantEquipmentType m_Type = new PlantEquipmentType();
		[Column("UNITTYPE")]
		public IPlantEquipmentType EquipmentType
		{
			get { return m_Type; }
		}
	}

	[Table("VEHICLECOST")]
	public class VehicleInspectionCost : UnitInspectionCost, IVehicleInspectionCost
	{
		readonly VehicleType m_Type = new VehicleType();
		public IAssetBase Vehicle
		{
			get { return EquipmentUnit; }
		}
		[Column("UNITTYPE")]
		public IVehicleType VehicleType
		{
			get { return m_Type; }
		}
	}

	public interface IToolInspectionCost : IInspectionCost
	{
		ITool Tool { get; }
	}

	[Table("TOOLCOST")]
	public class ToolInspectionCost : InspectionCost, IToolInspectionCost
	{
		readonly Tool m_Tool = new Tool();
		[Column("TOOL")]
		public ITool Tool
		{
			get { return m_Tool; }
		}
	}

	public interface IExtraItemInspectionCost : IInspectionCost
	{
		IExtraItem ExtraItem { get; }
	}

	[Table("EXTRAITEMCOST")]
	public class ExtraItemInspectionCost : InspectionCost, IExtraItemInspectionCost
	{
		readonly ExtraItem m_Item = new ExtraItem();
		[Column("EXTRAITEM")]
		public IExtraItem ExtraItem
		{
			get { return m_Item; }
		}
	}

	/// <summary>
	/// A part used on a request: from stock (its stock record and the issue that took it
	/// out), or delivered straight to the job (its direct shipment receipt).
	/// </summary>
	public interface IMaterialInspectionCost : IInspectionCost
	{
		IPartCatalog Part { get; }
		IStockInformation StockInformation { get; }
		IIssueTransaction TransactionNumber { get; }
		IReceiptTransaction DirectShipmentTransaction { get; }
		DateTime ChargeDateTime { get; set; }
		/// <summary>
		/// The rate of a part costed against its issues: what the request's issues of
		/// the stock cost.
		/// </summary>
		Result SetRateForCheckIssues();
	}

	[Table("MATERIALCOST")]
	public class MaterialInspectionCost : InspectionCost, IMaterialInspectionCost
	{
		readonly PartCatalog m_Part = new PartCatalog();
		readonly StockInformation m_Stock = new StockInformation();
		readonly IssueTransaction m_Issue = new IssueTransaction();
		readonly ReceiptTransaction m_Receipt = new ReceiptTransaction();

		public MaterialInspectionCost()
		{
			m_Issue.AutoLoad = false;
		}

		[Column("PARTKEY")]
		public IPartCatalog Part
		{
			get { return m_Part; }
		}
		[Column("STOCKKEY")]
		public IStockInformation StockInformation
		{
			get { return m_Stock; }
		}
		[Column("TRANSNO")]
		public IIssueTransaction TransactionNumber
		{
			get { return m_Issue; }
		}
		[Column("SHIPNO")]
		public IReceiptTransaction DirectShipmentTransaction
		{
			get { return m_Receipt; }
		}
		public DateTime ChargeDateTime
		{
			get { return ChargeDateTimeStart; }
			set { ChargeDateTimeStart = value; }
		}

		/// <summary>
		/// Each add is a new row: the window adds the one material component it holds. The
		/// cost is saved under the part whose number is set, whatever part the component held before;
		/// a number that names no part (or none) is not costed.
		/// </summary>
		public override Result Add()
		{
			CostKey = 0;
			Result res = Result.NoDataFound;
			if (m_Part.PartNumber != "")
			{
				m_Part.CurrentUser = CurrentUser;
				res = m_Part.LoadByID();
			}
			if (res.IsNoDataFound)
			{
				return new Result(1053002, ResultSeverity.Error, ("The part " + m_Part.PartNumber).Trim() + " does not exist.");
			}
			if (!res.IsSuccess)
			{
				return res;
			}
			return base.Add();
		}

		public Result SetRateForCheckIssues()
		{
			IssueTransactionCollection oIssues = new IssueTransactionCollection();
			oIssues.CurrentUser = CurrentUser;
			oIssues.StockInformation = m_Stock.StockInformationKey;
			oIssues.ServiceRequestNumber = ServiceRequest.ServiceRequestNumber;
			Result res = oIssues.Load();
			// with no issue, the stock's average cost
			Rate = m_Stock.AverageCost;
			foreach (IssueTransaction oIssue in oIssues)
			{
				// The cost is costed against the issue whose unit cost it takes, and keeps its number
				Rate = oIssue.UnitCost;
				m_Issue.TransactionNumber = oIssue.TransactionNumber;
			}
			if (res.IsSuccess)
			{
				// no issue found is no failure
				return Result.Success;
			}
			return res;
		}
	}

	public interface ILaborInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IContractorInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IFleetEquipmentInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IPlantEquipmentInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IVehicleInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IToolInspectionCostCollection : IInspectionCostCollection
	{
	}
	public interface IExtraItemInspectionCostCollection : IInspectionCostCollection
	{
	}

	public interface IMaterialInspectionCostCollection : IInspectionCostCollection
	{
		/// <summary>
		/// When set (above 0), Load finds only the costs of this stock record, direct
		/// shipment or part.
		/// </summary>
		int StockInformation { get; set; }
		int DirectShipmentTransaction { get; set; }
		int Part { get; set; }
	}

	public class LaborInspectionCostCollection : InspectionCostCollection<LaborInspectionCost>, ILaborInspectionCostCollection
	{
	}
	public class ContractorInspectionCostCollection : InspectionCostCollection<ContractorInspectionCost>, IContractorInspectionCostCollection
	{
	}
	public class FleetEquipmentInspectionCostCollection : InspectionCostCollection<FleetEquipmentInspectionCost>, IFleetEquipmentInspectionCostCollection
	{
	}
	public class PlantEquipmentInspectionCostCollection : InspectionCostCollection<PlantEquipmentInspectionCost>, IPlantEquipmentInspectionCostCollection
	{
	}
	public class VehicleInspectionCostCollection : InspectionCostCollection<VehicleInspectionCost>, IVehicleInspectionCostCollection
	{
	}
	public class ToolInspectionCostCollection : InspectionCostCollection<ToolInspectionCost>, IToolInspectionCostCollection
	{
	}
	public class ExtraItemInspectionCostCollection : InspectionCostCollection<ExtraItemInspectionCost>, IExtraItemInspectionCostCollection
	{
	}

	public class MaterialInspectionCostCollection : InspectionCostCollection<MaterialInspectionCost>, IMaterialInspectionCostCollection
	{
		public int StockInformation { get; set; }
		public int DirectShipmentTransaction { get; set; }
		public int Part { get; set; }

		public override Result Load()
		{
			// each key that is set narrows the costs found
			DBOperativeCollection oCriteria = new DBOperativeCollection();
			if (ServiceRequest != 0)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "MaterialInspectionCost.ServiceRequest", ComparisonOperator.Equal, ServiceRequest));
			}
			if (StockInformation > 0)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "MaterialInspectionCost.StockInformation", ComparisonOperator.Equal, StockInformation));
			}
			if (DirectShipmentTransaction > 0)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "MaterialInspectionCost.DirectShipmentTransaction", ComparisonOperator.Equal, DirectShipmentTransaction));
			}
			if (Part > 0)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "MaterialInspectionCost.Part", ComparisonOperator.Equal, Part));
			}
			return Load(oCriteria);
		}
	}

	/// <summary>
	/// The module's own result codes.
	/// </summary>
	public enum Errors : long
	{
		CRMGENERICERROR = 1229000
	}
}
