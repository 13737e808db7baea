// Stand-in for the Contract module: service contracts (CONTRACT), their line items by section,
// subsection and reference with the rates a variable line allows (CONTRACTLINE), and the rates of a
// line for a contractor, with the quantities and costs approved and the dates they hold
// (CONTRACTRATE).
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Contract
{
	public interface IServiceContract : IComponent
	{
		int ContractKey { get; set; }
		string ContractID { get; set; }
	}

	[Table("CONTRACT")]
	public class ServiceContract : Component, IServiceContract
	{
		[Column("CONTRACTKEY", Key = true)]
		public int ContractKey { get; set; }
		[Column("CONTRACTID", ID = true)]
		public string ContractID { get; set; }
	}

	public interface IServiceContractLineItem : IComponent
	{
		int ContractLineItemKey { get; set; }
		IServiceContract Contract { get; }
		string Section { get; set; }
		string Subsection { get; set; }
		string Reference { get; set; }
		/// <summary>True when a cost may be charged at a rate of its own, from the minimum to the
		/// maximum rate.</summary>
		bool IsVariableRate { get; set; }
		decimal MinimumRate { get; set; }
		decimal MaximumRate { get; set; }
		Result Clear();
	}

	[Table("CONTRACTLINE")]
	public class ServiceContractLineItem : Component, IServiceContractLineItem
	{
		readonly ServiceContract m_Contract = new ServiceContract();

		[Column("LINEITEMKEY", Key = true)]
		public int ContractLineItemKey { get; set; }
		[Column("CONTRACTKEY")]
		public IServiceContract Contract { get { return m_Contract; } }
		[Column("SECTION")]
		public string Section { get; set; }
		[Column("SUBSECTION")]
		public string Subsection { get; set; }
		[Column("REFERENCE")]
		public string Reference { get; set; }
		[Column("VARIABLE")]
		public bool IsVariableRate { get; set; }
		[Column("MINRATE")]
		public decimal MinimumRate { get; set; }
		[Column("MAXRATE")]
		public decimal MaximumRate { get; set; }
	}

	public interface IServiceContractLineItemCollection : IComponentCollection { }

	public class ServiceContractLineItemCollection : ComponentCollection<ServiceContractLineItem>, IServiceContractLineItemCollection { }

	public interface IServiceContractRate : IComponent
	{
		int RateKey { get; set; }
		IServiceContractLineItem ContractLineItem { get; }
		decimal Rate { get; set; }
		double ApprovedMinimumQuantity { get; set; }
		double ApprovedMaximumQuantity { get; set; }
		decimal ApprovedMinimumCost { get; set; }
		decimal ApprovedMaximumCost { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
	}

	[Table("CONTRACTRATE")]
	public class ServiceContractRate : Component, IServiceContractRate
	{
		readonly ServiceContract m_Contract = new ServiceContract();
		readonly ServiceContractLineItem m_LineItem = new ServiceContractLineItem();
		readonly Welririx.Resources.ContactIdentity m_Contractor = new Welririx.Resources.ContactIdentity();

		[Column("RATEKEY", Key = true)]
		public int RateKey { get; set; }
		[Column("CONTRACTKEY")]
		public IServiceContract Contract { get { return m_Contract; } }
		[Column("LINEITEMKEY")]
		public IServiceContractLineItem ContractLineItem { get { return m_LineItem; } }
		[Column("IDKEY")]
		public Welririx.Resources.IContactIdentity ContractorContact { get { return m_Contractor; } }
		[Column("RATE")]
		public decimal Rate { get; set; }
		[Column("MINQTY")]
		public double ApprovedMinimumQuantity { get; set; }
		[Column("MAXQTY")]
		public double ApprovedMaximumQuantity { get; set; }
		[Column("MINCOST")]
		public decimal ApprovedMinimumCost { get; set; }
		[Column("MAXCOST")]
		public decimal ApprovedMaximumCost { get; set; }
		[Column("EFFDATE")]
		public DateTime EffectiveDate { get; set; }
		[Column("EXPDATE")]
		public DateTime ExpireDate { get; set; }
	}

	public interface IServiceContractRateCollection : IComponentCollection
	{
		/// <summary>Load finds the rates of this contract, line item and contractor (keys).</summary>
		int Contract { get; set; }
		int ContractLineItem { get; set; }
		int ContractorContact { get; set; }
	}

	public class ServiceContractRateCollection : ComponentCollection<ServiceContractRate>, IServiceContractRateCollection
	{
		public int Contract { get; set; }
		public int ContractLineItem { get; set; }
		public int ContractorContact { get; set; }

		public override Result Load()
		{
			return Load(new DBOperativeCollection
			{
				new IDOperativeByCommonID("Contract", "ServiceContractRate.Contract", ComparisonOperator.Equal, Contract),
				new IDOperativeByCommonID("Contract", "ServiceContractRate.ContractLineItem", ComparisonOperator.Equal, ContractLineItem),
				new IDOperativeByCommonID("Contract", "ServiceContractRate.ContractorContact", ComparisonOperator.Equal, ContractorContact)
			});
		}
	}
}
