// Stand-in for the Work Management module's components: standard work orders (SWO) and the
// activities (ACTIVITY) they are valid for.
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.WorkManagement
{
	public interface IStandardWorkOrder : IComponent
	{
		string Name { get; set; }
		bool ValidActivity(string activityCode);
	}

	[Table("SWO")]
	public class StandardWorkOrder : Component, IStandardWorkOrder
	{
		[Column("SWOKEY", Key = true)]
		public int StandardWorkOrderKey { get; set; }
		[Column("NAME", ID = true)]
		public string Name { get; set; }
		[Column("ACTIVITY")]
		public string ActivityCode { get; set; }

		/// <summary>True when the work order is for that activity.</summary>
		public bool ValidActivity(string activityCode)
		{
			return string.Equals(ActivityCode, activityCode, System.StringComparison.OrdinalIgnoreCase);
		}
	}

	public interface IActivityDefinition : IComponent
	{
		string ActivityCode { get; set; }
		IStandardWorkOrder StandardWorkOrder { get; }
	}

	[Table("ACTIVITY")]
	public class ActivityDefinition : Component, IActivityDefinition
	{
		readonly StandardWorkOrder m_Default = new StandardWorkOrder();

		[Column("ACTKEY", Key = true)]
		public int ActivityKey { get; set; }
		[Column("CODE", ID = true)]
		public string ActivityCode { get; set; }
		[Column("SWOKEY")]
		public IStandardWorkOrder StandardWorkOrder { get { return m_Default; } }
	}
}
