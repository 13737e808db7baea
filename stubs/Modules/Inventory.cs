// Stand-in for the Inventory module: parts (PART), stock areas (STOCKAREA) and their locations
// (STOCKLOC), the stock of a part at a location with its quantity and average cost (STOCKINFO),
// units of measure (UOM), and the transactions that move stock (INVTRANS): an issue to a service
// request takes parts out of stock; a direct shipment is a receipt delivered straight to the job
// and an issue of it; a reserve (RESERVETRANS) keeps parts back. Tracked (serial or lot) parts
// and the transaction forms belong to the module's own screens (see stubs/UI/Web/StandIns.cs).
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Inventory
{
	public interface IUnitOfMeasure : IComponent
	{
		string Code { get; set; }
	}

	[Table("UOM")]
	public class UnitOfMeasure : Component, IUnitOfMeasure
	{
		[Column("CODE", Key = true)]
		public string Code { get; set; }
	}

	public interface IPartCatalog : IComponent
	{
		int PartKey { get; set; }
		string PartNumber { get; set; }
		string Description { get; set; }
		decimal BillCost { get; set; }
		IUnitOfMeasure StockUnitOfMeasure { get; }
		bool IsSerialized { get; set; }
		bool IsTrackedByLotNumber { get; set; }
		int IsDeleted { get; set; }
	}

	[Table("PART")]
	public class PartCatalog : Component, IPartCatalog
	{
		readonly UnitOfMeasure m_Unit = new UnitOfMeasure();

		[Column("PARTKEY", Key = true)]
		public int PartKey { get; set; }
		[Column("PARTNO", ID = true)]
		public string PartNumber { get; set; }
		[Column("DESCRIPTION")]
		public string Description { get; set; }
		[Column("BILLCOST")]
		public decimal BillCost { get; set; }
		[Column("UOM")]
		public IUnitOfMeasure StockUnitOfMeasure { get { return m_Unit; } }
		[Column("SERIALIZED")]
		public bool IsSerialized { get; set; }
		[Column("LOTTRACKED")]
		public bool IsTrackedByLotNumber { get; set; }
		[Column("ISDELETED")]
		public int IsDeleted { get; set; }
	}

	public interface IStockArea : IComponent
	{
		int StockAreaKey { get; set; }
		string StockArea { get; set; }
		int IsDeleted { get; set; }
		/// <summary>True when the signed-in user may take stock from the area.</summary>
		bool HasStockAreaAccess();
	}

	/// <summary>A stock area; an access id above 0 is the right that lets a user use it.</summary>
	[Table("STOCKAREA")]
	public class StockAreaDefinition : Component, IStockArea
	{
		[Column("AREAKEY", Key = true)]
		public int StockAreaKey { get; set; }
		[Column("AREA", ID = true)]
		public string StockArea { get; set; }
		[Column("ACCESSID")]
		public int AccessId { get; set; }
		[Column("ISDELETED")]
		public int IsDeleted { get; set; }

		public bool HasStockAreaAccess()
		{
			return AccessId <= 0 || (CurrentUser != null && CurrentUser.HasAccess(AccessId));
		}
	}

	public interface IStockLocation : IComponent
	{
		int StockLocationKey { get; set; }
		string LocationName { get; set; }
		IStockArea StockArea { get; set; }
		int IsDeleted { get; set; }
	}

	/// <summary>A location within a stock area: found by its name within its area.</summary>
	[Table("STOCKLOC")]
	public class StockLocation : Component, IStockLocation
	{
		StockAreaDefinition m_Area;

		[Column("LOCKEY", Key = true)]
		public int StockLocationKey { get; set; }
		[Column("NAME")]
		public string LocationName { get; set; }
		[Column("AREAKEY")]
		public IStockArea StockArea { get { return m_Area ?? (m_Area = new StockAreaDefinition()); } set { m_Area = value as StockAreaDefinition; } }
		[Column("ISDELETED")]
		public int IsDeleted { get; set; }

		public override Result LoadByID()
		{
			return Load(new DBOperativeCollection
			{
				new IDOperativeByCommonID("Inventory", "StockLocation.LocationName", ComparisonOperator.Equal, LocationName),
				new IDOperativeByCommonID("Inventory", "StockLocation.StockArea", ComparisonOperator.Equal, StockArea.StockAreaKey)
			});
		}
	}

	public interface IStockInformation : IComponent
	{
		int StockInformationKey { get; set; }
		IStockArea StockArea { get; set; }
		IStockLocation StockLocation { get; set; }
		IPartCatalog Part { get; }
		IUnitOfMeasure IssueUnitOfMeasure { get; }
		decimal AverageCost { get; set; }
		double QuantityOnHand { get; set; }
		int IsDeleted { get; set; }
		Result Clear();
	}

	/// <summary>The stock of a part at a location of an area: found by the three (by area and part
	/// when no location is loaded).</summary>
	[Table("STOCKINFO")]
	public class StockInformation : Component, IStockInformation
	{
		StockAreaDefinition m_Area;
		StockLocation m_Location;
		readonly PartCatalog m_Part = new PartCatalog();
		readonly UnitOfMeasure m_Unit = new UnitOfMeasure();

		[Column("STOCKKEY", Key = true)]
		public int StockInformationKey { get; set; }
		[Column("AREAKEY")]
		public IStockArea StockArea { get { return m_Area ?? (m_Area = new StockAreaDefinition()); } set { m_Area = value as StockAreaDefinition; } }
		[Column("LOCKEY")]
		public IStockLocation StockLocation { get { return m_Location ?? (m_Location = new StockLocation()); } set { m_Location = value as StockLocation; } }
		[Column("PARTKEY")]
		public IPartCatalog Part { get { return m_Part; } }
		[Column("ISSUEUOM")]
		public IUnitOfMeasure IssueUnitOfMeasure { get { return m_Unit; } }
		[Column("AVGCOST")]
		public decimal AverageCost { get; set; }
		[Column("ONHAND")]
		public double QuantityOnHand { get; set; }
		[Column("ISDELETED")]
		public int IsDeleted { get; set; }

		public override Result LoadByID()
		{
			DBOperativeCollection criteria = new DBOperativeCollection
			{
				new IDOperativeByCommonID("Inventory", "StockInformation.StockArea", ComparisonOperator.Equal, StockArea.StockAreaKey),
				new IDOperativeByCommonID("Inventory", "StockInformation.Part", ComparisonOperator.Equal, Part.PartKey)
			};
			if (StockLocation.StockLocationKey > 1)
				criteria.Add(new IDOperativeByCommonID("Inventory", "StockInformation.StockLocation", ComparisonOperator.Equal, StockLocation.StockLocationKey));
			return Load(criteria);
		}

		public override Result Clear()
		{
			Result result = base.Clear();
			m_Area = null;
			m_Location = null;
			return result;
		}
	}

	/// <summary>An inventory transaction (INVTRANS) of a kind: I an issue, R a receipt.</summary>
	[Table("INVTRANS")]
	public abstract class InventoryTransaction : Component
	{
		StockAreaDefinition m_Area;
		PartCatalog m_Part;
		Employee m_By;
		BudgetNumber m_Source, m_Destination;

		[Column("TRANSNO", Key = true)]
		public int TransactionNumber { get; set; }
		[Column("TRANSTYPE")]
		public string TransactionType { get { return Kind; } set { } }
		[Column("AREAKEY")]
		public IStockArea StockArea { get { return Own(m_Area ?? (m_Area = new StockAreaDefinition())); } set { m_Area = value as StockAreaDefinition; } }
		[Column("PARTKEY")]
		public IPartCatalog Part { get { return Own(TransactionPart); } set { m_Part = value as PartCatalog; } }
		[Column("QUANTITY")]
		public double Quantity { get; set; }
		[Column("UNITCOST")]
		public decimal UnitCost { get; set; }
		[Column("TRANSDATE")]
		public DateTime TransactionDateTime { get; set; }
		[Column("TRANSBY")]
		public IEmployee TransactionBy { get { return m_By ?? (m_By = new Employee()); } set { m_By = value as Employee; } }
		[Column("TRANSLOC")]
		public string TransactionLocation { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
		[Column("SRCBUDGET")]
		public IBudgetNumber SourceBudgetKey { get { return m_Source ?? (m_Source = new BudgetNumber()); } set { m_Source = value as BudgetNumber; } }
		[Column("DESTBUDGET")]
		public IBudgetNumber DestinationBudgetKey { get { return m_Destination ?? (m_Destination = new BudgetNumber()); } set { m_Destination = value as BudgetNumber; } }
		/// <summary>Saves the transaction's own records with it; there are none apart from it here.</summary>
		public bool ProcessCollectionsRecursively { get; set; }

		protected abstract string Kind { get; }

		protected virtual PartCatalog TransactionPart { get { return m_Part ?? (m_Part = new PartCatalog()); } }

		/// <summary>A part of the transaction works for its user, in the user's transaction.</summary>
		protected T Own<T>(T part) where T : Component
		{
			if (part.CurrentUser == null)
				part.CurrentUser = CurrentUser;
			return part;
		}

		/// <summary>A new transaction, dated now when no date is given.</summary>
		protected Result AddDated()
		{
			TransactionNumber = 0;
			if (TransactionDateTime == DateTime.MinValue)
				TransactionDateTime = ServerApplication.GetDateNow();
			return Add();
		}
	}

	public interface IReceiptTransaction : IComponent
	{
		int TransactionNumber { get; set; }
		IStockArea StockArea { get; set; }
		IPartCatalog Part { get; set; }
		double Quantity { get; set; }
		double NumberReceived { get; set; }
		decimal UnitCost { get; set; }
		IEmployee TransactionBy { get; set; }
		DateTime TransactionDateTime { get; set; }
		string TransactionLocation { get; set; }
		string Comments { get; set; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		bool ProcessCollectionsRecursively { get; set; }
		/// <summary>Records the parts as received for a delivery straight to the job.</summary>
		Result AddDirectShipment();
	}

	public class ReceiptTransaction : InventoryTransaction, IReceiptTransaction
	{
		protected override string Kind { get { return "R"; } }
		[Column("NUMRECEIVED")]
		public double NumberReceived { get; set; }

		public Result AddDirectShipment()
		{
			NumberReceived = Quantity;
			return AddDated();
		}
	}

	public interface IIssueTransaction : IComponent
	{
		int TransactionNumber { get; set; }
		IStockArea StockArea { get; set; }
		IStockInformation StockInformation { get; }
		IPartCatalog Part { get; set; }
		double Quantity { get; set; }
		double ActualIssueQuantity { get; set; }
		decimal UnitCost { get; set; }
		IEmployee TransactionBy { get; set; }
		DateTime TransactionDateTime { get; set; }
		string TransactionLocation { get; set; }
		string Comments { get; set; }
		/// <summary>The CRM module's service request it was issued to, which this assembly cannot name.</summary>
		dynamic ServiceRequestNumber { get; }
		IReceiptTransaction ReceiptTransactionNumber { get; }
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
		bool ProcessCollectionsRecursively { get; set; }
		/// <summary>The serial or lot numbers of tracked parts, a row each.</summary>
		object[,] TrackedParts { get; set; }
		bool OverrideSerial { get; set; }
		/// <summary>Takes the quantity out of the stock at its average cost: 67893 when there is not
		/// enough, 1254994 when a tracked part comes without its numbers.</summary>
		Result AddIssue(bool prompt);
		/// <summary>Issues a direct shipment's parts to the job, at the receipt's cost.</summary>
		Result AddDirectShipment(int receiptNumber);
	}

	public class IssueTransaction : InventoryTransaction, IIssueTransaction
	{
		readonly StockInformation m_Stock = new StockInformation();
		readonly ReceiptTransaction m_Receipt = new ReceiptTransaction();
		IComponent m_Request;

		protected override string Kind { get { return "I"; } }
		/// <summary>An issue's part is the part of its stock.</summary>
		protected override PartCatalog TransactionPart { get { return (PartCatalog)m_Stock.Part; } }
		[Column("STOCKKEY")]
		public IStockInformation StockInformation { get { return Own(m_Stock); } }
		[Column("ACTUALQTY")]
		public double ActualIssueQuantity { get; set; }
		[Column("SERVNO")]
		public IComponent ServiceRequestNumber
		{
			get { return CrmServiceRequest.Of(ref m_Request); }
		}
		dynamic IIssueTransaction.ServiceRequestNumber { get { return ServiceRequestNumber; } }
		[Column("RECEIPTNO")]
		public IReceiptTransaction ReceiptTransactionNumber { get { return Own(m_Receipt); } }
		public object[,] TrackedParts { get; set; }
		public bool OverrideSerial { get; set; }

		public Result AddIssue(bool prompt)
		{
			Own(m_Stock);
			if ((Part.IsSerialized || Part.IsTrackedByLotNumber) && TrackedParts == null)
				return new Result(1254994, ResultSeverity.Error, "The serial or lot numbers of the part are required.");
			if (m_Stock.QuantityOnHand < Quantity)
				return new Result(67893, ResultSeverity.Error, "There is not enough of the part in stock.");
			UnitCost = m_Stock.AverageCost;
			ActualIssueQuantity = Quantity;
			m_Stock.QuantityOnHand -= Quantity;
			Result result = m_Stock.Update();
			return result.IsSuccess ? AddDated() : result;
		}

		public Result AddDirectShipment(int receiptNumber)
		{
			m_Receipt.TransactionNumber = receiptNumber;
			ActualIssueQuantity = Quantity;
			return AddDated();
		}
	}

	public interface IIssueTransactionCollection : IComponentCollection
	{
		int StockInformation { get; set; }
		int ServiceRequestNumber { get; set; }
	}

	/// <summary>The issues of a stock record to a request.</summary>
	public class IssueTransactionCollection : ComponentCollection<IssueTransaction>, IIssueTransactionCollection
	{
		public int StockInformation { get; set; }
		public int ServiceRequestNumber { get; set; }

		public override Result Load()
		{
			return Load(new DBOperativeCollection
			{
				new IDOperativeByCommonID("Inventory", "IssueTransaction.TransactionType", ComparisonOperator.Equal, "I"),
				new IDOperativeByCommonID("Inventory", "IssueTransaction.StockInformation", ComparisonOperator.Equal, StockInformation),
				new IDOperativeByCommonID("Inventory", "IssueTransaction.ServiceRequestNumber", ComparisonOperator.Equal, ServiceRequestNumber)
			});
		}
	}

	/// <summary>Any transaction, as the transaction lookups list them.</summary>
	public interface ITransactionListing : IComponent
	{
		int TransactionNumber { get; set; }
		IStockArea StockArea { get; }
		IPartCatalog Part { get; }
	}

	[Table("INVTRANS")]
	public class TransactionListing : Component, ITransactionListing
	{
		readonly StockAreaDefinition m_Area = new StockAreaDefinition();
		readonly PartCatalog m_Part = new PartCatalog();

		[Column("TRANSNO", Key = true)]
		public int TransactionNumber { get; set; }
		[Column("AREAKEY")]
		public IStockArea StockArea { get { return m_Area; } }
		[Column("PARTKEY")]
		public IPartCatalog Part { get { return m_Part; } }
	}

	/// <summary>Parts kept back from a stock record.</summary>
	public interface IPartReserveTransaction : IComponent
	{
		int TransactionNumber { get; set; }
		IStockInformation StockInformation { get; }
	}

	[Table("RESERVETRANS")]
	public class PartReserveTransaction : Component, IPartReserveTransaction
	{
		readonly StockInformation m_Stock = new StockInformation();

		[Column("TRANSNO", Key = true)]
		public int TransactionNumber { get; set; }
		[Column("STOCKKEY")]
		public IStockInformation StockInformation { get { return m_Stock; } }
		[Column("QUANTITY")]
		public double Quantity { get; set; }
	}
}

namespace Welririx.Inventory.Transactions
{
	/// <summary>The inventory transaction form: for a material cost (cost, instance) it returns
	/// the cost's parts to their stock (an issue of the quantity taken back) and deletes the cost; for a request and an issue (request,
	/// issue, instance, quantity) it issues that many more of the issue's stock to the request and
	/// hands back the stock's key.</summary>
	public class TransactionsApplet : Welririx.UI.Web.StandIns.StandInApplet
	{
		IComponent Cost { get { return Arguments.Length == 2 ? Arguments[0] as IComponent : null; } }

		protected override string Prompt
		{
			get
			{
				dynamic cost = Cost;
				if (cost != null)
					return "Return " + cost.QuantityUsed + " of part " + cost.Part.PartNumber + " to stock and delete the cost.";
				IIssueTransaction issue = (IIssueTransaction)Arguments[1];
				return "Issue " + Arguments[3] + " more of part " + issue.Part.PartNumber + " from " + issue.StockArea.StockArea + " to the request.";
			}
		}

		public Result OnOK()
		{
			dynamic cost = Cost;
			if (cost != null)
			{
				IssueTransaction giveBack = new IssueTransaction { CurrentUser = CurrentUser, Quantity = -(double)cost.QuantityUsed, Comments = "Returned" };
				giveBack.StockInformation.StockInformationKey = cost.StockInformation.StockInformationKey;
				Result returned = giveBack.StockInformation.StockInformationKey > 1 ? giveBack.StockInformation.LoadByKey() : Result.NoDataFound;
				if (returned.IsSuccess && !returned.IsNoDataFound)
				{
					giveBack.StockArea = giveBack.StockInformation.StockArea;
					giveBack.ServiceRequestNumber.PrimaryKey = ((IComponent)cost.ServiceRequest).PrimaryKey;
					returned = giveBack.AddIssue(false);
				}
				Result deleted = returned.IsSuccess ? Cost.Delete() : returned;
				return deleted.IsSuccess ? CloseModalView() : deleted;
			}
			IIssueTransaction from = (IIssueTransaction)Arguments[1];
			IssueTransaction issue = new IssueTransaction { CurrentUser = CurrentUser, Quantity = Converter.CastToDouble(Arguments[3]), Comments = from.Comments };
			issue.StockArea = from.StockArea;
			issue.StockInformation.StockInformationKey = from.StockInformation.StockInformationKey;
			Result result = issue.StockInformation.LoadByKey();
			issue.ServiceRequestNumber.PrimaryKey = ((IComponent)Arguments[0]).PrimaryKey;
			result = result.IsSuccess ? issue.AddIssue(false) : result;
			return result.IsSuccess ? CloseModalView(issue.StockInformation.StockInformationKey) : result;
		}
	}
}
