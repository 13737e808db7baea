using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>
	/// Whether a status must hold, must not hold, or either.
	/// </summary>
	public enum YesNoBoth
	{
		Both = 0,
		Yes = 1,
		No = 2
	}

	/// <summary>
	/// A saved status filter of the request search, by name: assigned, scheduled,
	/// started, completed, resolved and overdue, each Yes, No or Both.
	/// </summary>
	public interface IServiceRequestQueryOptions : IComponent
	{
		int ServiceRequestOptionsKey { get; set; }
		string OptionsName { get; set; }
		YesNoBoth Assigned { get; set; }
		YesNoBoth Scheduled { get; set; }
		YesNoBoth Started { get; set; }
		YesNoBoth Completed { get; set; }
		YesNoBoth Resolved { get; set; }
		YesNoBoth Overdue { get; set; }
		Result Clear();
	}

	[Table("SRQUERYOPT")]
	public class ServiceRequestQueryOptions : Component, IServiceRequestQueryOptions
	{
		[Column("OPTKEY", Key = true)]
		public int ServiceRequestOptionsKey { get; set; }
		[Column("OPTNAME", ID = true)]
		public string OptionsName { get; set; }
		[Column("ASSIGNED")]
		public YesNoBoth Assigned { get; set; }
		[Column("SCHEDULED")]
		public YesNoBoth Scheduled { get; set; }
		[Column("STARTED")]
		public YesNoBoth Started { get; set; }
		[Column("COMPLETED")]
		public YesNoBoth Completed { get; set; }
		[Column("RESOLVED")]
		public YesNoBoth Resolved { get; set; }
		[Column("OVERDUE")]
		public YesNoBoth Overdue { get; set; }
	}

	public interface IServiceRequestQueryOptionsCollection : IComponentCollection
	{
	}

	public class ServiceRequestQueryOptionsCollection : ComponentCollection<ServiceRequestQueryOptions>, IServiceRequestQueryOptionsCollection
	{
	}
}
