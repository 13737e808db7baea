// Stand-in for the Resources module's costing parts: budget numbers (BUDGETNUM) that costs move
// between, job classes (JOBCLASS), pay types (PAYTYPE), tools (TOOL) and extra items (EXTRAITEM)
// with their hourly or unit rates, contractors' identities, and the faces of a labour cost and a
// work order's inspection that other modules' code casts a cost to.
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.Resources
{
	public interface IBudgetNumber : IComponent
	{
		int BudgetNumberKey { get; set; }
		string Code { get; set; }
	}

	[Table("BUDGETNUM")]
	public class BudgetNumber : Component, IBudgetNumber
	{
		[Column("BUDGETKEY", Key = true)]
		public int BudgetNumberKey { get; set; }
		[Column("CODE", ID = true)]
		public string Code { get; set; }
		[Column("DESCRIPTION")]
		public string Description { get; set; }
	}

	/// <summary>A code with a rate. The rate is read from the code's row when it is first asked
	/// for after the code is set.</summary>
	public abstract class RatedCode : Component
	{
		string m_Code;
		decimal m_Rate;
		bool m_RateRead;

		[Column("CODE", Key = true)]
		public string Code
		{
			get { return m_Code; }
			set { if (value != m_Code) m_RateRead = false; m_Code = value; }
		}
		[Column("DESCRIPTION")]
		public string Description { get; set; }
		[Column("RATE")]
		public decimal Rate
		{
			get
			{
				if (!m_RateRead && !string.IsNullOrEmpty(m_Code))
				{
					m_RateRead = true;
					LoadByKey();
				}
				return m_Rate;
			}
			set { m_Rate = value; m_RateRead = true; }
		}
	}

	public interface IJobClassification : IComponent
	{
		string Code { get; set; }
	}

	[Table("JOBCLASS")]
	public class JobClassification : RatedCode, IJobClassification
	{
	}

	public interface IPayType : IComponent
	{
		string Code { get; set; }
	}

	[Table("PAYTYPE")]
	public class PayType : RatedCode, IPayType
	{
	}

	public interface ITool : IComponent
	{
		string Code { get; set; }
		decimal Rate { get; }
	}

	[Table("TOOL")]
	public class Tool : RatedCode, ITool
	{
	}

	public interface IExtraItem : IComponent
	{
		string Code { get; set; }
		decimal Rate { get; }
	}

	[Table("EXTRAITEM")]
	public class ExtraItem : RatedCode, IExtraItem
	{
	}

	/// <summary>A contractor, found by his contractor id.</summary>
	public interface IContactIdentity : IComponent
	{
		int IdentityKey { get; set; }
		string ContractorId { get; set; }
		decimal ContractorRate { get; set; }
		Result LoadByContractorId();
	}

	/// <summary>A labour cost as the Resources module sees it: the budget numbers it is charged
	/// between.</summary>
	public interface ILaborInspectionCost : IComponent
	{
		IBudgetNumber SourceBudgetKey { get; set; }
		IBudgetNumber DestinationBudgetKey { get; set; }
	}
}

namespace Welririx.Work
{
	/// <summary>A work order inspection's charge: its period and rate.</summary>
	public interface IWorkOrderInspection : IComponent
	{
		System.DateTime ChargeDateTimeStart { get; set; }
		System.DateTime ChargeDateTimeEnd { get; set; }
		decimal Rate { get; set; }
	}
}
