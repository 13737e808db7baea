using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>A kind of service request, with the instructions a call taker follows for it.</summary>
	public interface IServiceRequestType : IComponent
	{
		int RequestTypeKey { get; set; }
		string RequestType { get; set; }
		string RequestDescription { get; set; }
		string IntakeInstructions { get; set; }
	}

	[Table("PROBLEM")]
	public class ServiceRequestType : Component, IServiceRequestType
	{
		[Column("PROBKEY", Key = true)]
		public int RequestTypeKey { get; set; }

		[Column("PROBCODE", ID = true)]
		public string RequestType { get; set; }

		[Column("PROBDESC")]
		public string RequestDescription { get; set; }

		[Column("INTAKEINSTR")]
		public string IntakeInstructions { get; set; }
	}
}
