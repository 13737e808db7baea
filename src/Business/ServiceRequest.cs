using System;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Property;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>A service request recorded for a caller.</summary>
	public interface IServiceRequest : IComponent
	{
		int ServiceRequestNumber { get; set; }
		IServiceRequestType RequestType { get; }
		IPriority Priority { get; }
		IResponsibility Responsibility { get; }
		IAddress Address { get; }
		DateTime InitiatedDateTime { get; set; }
		DateTime InspectedDateTime { get; set; }
		DateTime ResolutionDueDateTime { get; set; }
		bool IsResolved { get; set; }
	}

	[Table("CUSTPROB")]
	public class ServiceRequest : Component, IServiceRequest
	{
		readonly ServiceRequestType m_RequestType = new ServiceRequestType();
		readonly Priority m_Priority = new Priority();
		readonly Responsibility m_Responsibility = new Responsibility();
		readonly Address m_Address = new Address();

		[Column("SERVNO", Key = true)]
		public int ServiceRequestNumber { get; set; }

		[Column("PROBKEY")]
		public IServiceRequestType RequestType { get { return m_RequestType; } }

		[Column("PRIORITY")]
		public IPriority Priority { get { return m_Priority; } }

		[Column("RESP")]
		public IResponsibility Responsibility { get { return m_Responsibility; } }

		[Column("ADDRKEY")]
		public IAddress Address { get { return m_Address; } }

		[Column("INITDATE")]
		public DateTime InitiatedDateTime { get; set; }

		[Column("INSPDATE")]
		public DateTime InspectedDateTime { get; set; }

		[Column("RESDUEDATE")]
		public DateTime ResolutionDueDateTime { get; set; }

		[Column("ISRESOLVED")]
		public bool IsResolved { get; set; }
	}
}

namespace Welririx.CRM
{
	public interface IServiceRequestCollection : IComponentCollection
	{
		int RequestType { get; set; }
	}

	public class ServiceRequestCollection : ComponentCollection<ServiceRequest>, IServiceRequestCollection
	{
		/// <summary>When set, Load finds the requests of this request type.</summary>
		public int RequestType { get; set; }

		public override Welririx.Core.Result Load()
		{
			return LoadWhere("ServiceRequest.RequestType", RequestType);
		}
	}
}
