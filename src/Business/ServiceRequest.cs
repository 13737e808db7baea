using Welririx.Core.Business;

namespace Welririx.CRM
{
	/// <summary>A service request recorded for a caller.</summary>
	public interface IServiceRequest : IComponent
	{
		IServiceRequestType RequestType { get; }
	}

	public class ServiceRequest : Component, IServiceRequest
	{
		readonly ServiceRequestType m_RequestType = new ServiceRequestType();

		public IServiceRequestType RequestType { get { return m_RequestType; } }
	}
}
