using Welririx.Core.Business;

namespace Welririx.CRM
{
	/// <summary>A kind of service request, with the instructions a call taker follows for it.</summary>
	public interface IServiceRequestType : IComponent
	{
		string IntakeInstructions { get; set; }
	}

	public class ServiceRequestType : Component, IServiceRequestType
	{
		public string IntakeInstructions { get; set; }
	}
}
