// Stand-in for the CDR module's components: applications (APPLICATION), their links to service
// requests (APPSERVREQ) and code-enforcement cases (APCASE).
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using System.Collections.Generic;

namespace Welririx.CDR
{
	public interface IApplication : IComponent
	{
		int ApplicationKey { get; set; }
		string ApplicationNumber { get; set; }
	}

	[Table("APPLICATION")]
	public class Application : Component, IApplication
	{
		[Column("APPKEY", Key = true)]
		public int ApplicationKey { get; set; }
		[Column("APPNO")]
		public string ApplicationNumber { get; set; }
	}

	public interface IApplicationServiceRequest : IComponent
	{
		int ServiceRequestApplicationKey { get; set; }
		IApplication Application { get; }
		/// <summary>The CRM module's IServiceRequest, which this assembly cannot name.</summary>
		dynamic ServiceRequest { get; }
		Result RemoveExistingLink(int serviceRequestApplicationKey);
		bool IsExisting(int serviceRequestNumber, int applicationKey);
		Result AddNew(int serviceRequestNumber, int applicationKey);
	}

	[Table("APPSERVREQ")]
	public class ApplicationServiceRequest : Component, IApplicationServiceRequest
	{
		readonly Application m_Application = new Application();
		IComponent m_ServiceRequest;

		[Column("ASRKEY", Key = true)]
		public int ServiceRequestApplicationKey { get; set; }

		[Column("APPKEY")]
		public IApplication Application { get { return m_Application; } }

		/// <summary>The CRM module's service request.</summary>
		[Column("SERVNO")]
		public IComponent ServiceRequest
		{
			get { return CrmServiceRequest.Of(ref m_ServiceRequest); }
		}
		dynamic IApplicationServiceRequest.ServiceRequest { get { return ServiceRequest; } }

		public Result RemoveExistingLink(int serviceRequestApplicationKey)
		{
			ServiceRequestApplicationKey = serviceRequestApplicationKey;
			return Delete();
		}

		/// <summary>True when the request is already linked to the application.</summary>
		public bool IsExisting(int serviceRequestNumber, int applicationKey)
		{
			return Load(Link(serviceRequestNumber, applicationKey)).IsSuccess && IsLoaded;
		}

		/// <summary>Links the request to the application.</summary>
		public Result AddNew(int serviceRequestNumber, int applicationKey)
		{
			ServiceRequestApplicationKey = 0;
			m_Application.ApplicationKey = applicationKey;
			ServiceRequest.PrimaryKey = serviceRequestNumber;
			return Add();
		}

		static DBOperativeCollection Link(int serviceRequestNumber, int applicationKey)
		{
			return new DBOperativeCollection
			{
				new IDOperativeByCommonID("CDR", "ApplicationServiceRequest.ServiceRequest", ComparisonOperator.Equal, serviceRequestNumber),
				new IDOperativeByCommonID("CDR", "ApplicationServiceRequest.Application", ComparisonOperator.Equal, applicationKey)
			};
		}
	}

	public interface IApplicationServiceRequestCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
		Result Remove(IApplicationServiceRequest link);
	}

	/// <summary>The links of one service request.</summary>
	public class ApplicationServiceRequestCollection : ComponentCollection<ApplicationServiceRequest>, IApplicationServiceRequestCollection
	{
		public int ServiceRequest { get; set; }

		public override Result Load()
		{
			DBOperativeCollection criteria = new DBOperativeCollection();
			criteria.Add(new IDOperativeByCommonID("CDR", "ApplicationServiceRequest.ServiceRequest", ComparisonOperator.Equal, ServiceRequest));
			return Load(criteria);
		}

		public Result Remove(IApplicationServiceRequest link)
		{
			return base.Remove((ApplicationServiceRequest)link);
		}
	}
}

namespace Welririx.CDR.CodeEnforcement
{
	public interface ICase : IComponent
	{
		int CaseKey { get; set; }
		/// <summary>The case's number: its application's number.</summary>
		string CaseNumber { get; set; }
		IApplication Application { get; }
		Result SearchCasesByAddress(int addressKey, ref DataTablePager cases);
	}

	[Table("APCASE")]
	public class Case : Component, ICase
	{
		readonly Application m_Application = new Application();

		[Column("APCASEKEY", Key = true)]
		public int CaseKey { get; set; }
		[Column("CASENO", ID = true)]
		public string CaseNumber { get; set; }

		[Column("APPKEY")]
		public IApplication Application { get { return m_Application; } }

		/// <summary>The cases at an address, as rows of APCASE.</summary>
		public Result SearchCasesByAddress(int addressKey, ref DataTablePager cases)
		{
			DataTablePager found = null;
			Result result = Run(delegate
			{
				DBParameterCollection parameters = new DBParameterCollection();
				parameters["@a"] = addressKey;
				found = new DataTablePager(Provider.Select("SELECT * FROM APCASE WHERE ADDRKEY = @a", parameters));
				return found.Rows.Count == 0 ? Result.NoDataFound : Result.Success;
			});
			cases = found;
			return result;
		}
	}

	public interface ICaseCollection : IComponentCollection
	{
		Result Add(ICase item);
		Result Remove(ICase item);
	}

	public class CaseCollection : ComponentCollection<Case>, ICaseCollection
	{
		public Result Add(ICase item) { return base.Add((Case)item); }
		public Result Remove(ICase item) { return base.Remove((Case)item); }
	}
}
