using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// A kind of inspection log entry (SRLOGTYPE).
	/// </summary>
	public interface IServiceRequestLogType : IComponent
	{
		string Code { get; set; }
		/// <summary>
		/// The field's name as a message shows it.
		/// </summary>
		string PrettyName { get; }
	}

	[Table("SRLOGTYPE")]
	public class ServiceRequestLogType : Component, IServiceRequestLogType
	{
		[Column("CODE", Key = true)]
		public string Code { get; set; }
		[Column("DESCRIPTION")]
		public string Description { get; set; }
		public string PrettyName
		{
			get { return "Log Type"; }
		}
	}

	/// <summary>
	/// An entry of a request's inspection log: its type, who made it, the times it covers
	/// and the comments.
	/// </summary>
	public interface IServiceRequestLog : IComponent
	{
		int CustomerLogKey { get; set; }
		IServiceRequest ServiceRequest { get; set; }
		IEmployee LogBy { get; set; }
		IServiceRequestLogType LogType { get; }
		DateTime FromDateTime { get; set; }
		DateTime ToDateTime { get; set; }
		string Comments { get; set; }
		Result Clear();
		Result ClearAgencyChildren();
		/// <summary>
		/// Copies the entry's type, author, times and comments (not its request).
		/// </summary>
		Result CopyFrom(IServiceRequestLog source);
	}

	[Table("SRLOG")]
	public class ServiceRequestLog : ServiceRequestRecord, IServiceRequestLog
	{
		Employee m_LogBy;
		ServiceRequestLogType m_LogType = new ServiceRequestLogType();

		[Column("LOGKEY", Key = true)]
		public int CustomerLogKey { get; set; }
		[Column("LOGBY")]
		public IEmployee LogBy
		{
			get { return SubComponent.Of(ref m_LogBy); }
			set { m_LogBy = value as Employee; }
		}
		[Column("LOGTYPE")]
		public IServiceRequestLogType LogType
		{
			get { return m_LogType; }
		}
		[Column("FROMDATE")]
		public DateTime FromDateTime { get; set; }
		[Column("TODATE")]
		public DateTime ToDateTime { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }

		public override Result Clear()
		{
			Result res = base.Clear();
			m_LogType = new ServiceRequestLogType();
			return res;
		}

		/// <summary>
		/// Drops the agency's own fields of the entry; the stand-in keeps none.
		/// </summary>
		public Result ClearAgencyChildren()
		{
			return Result.Success;
		}

		public Result CopyFrom(IServiceRequestLog source)
		{
			ServiceRequestLog oSource = (ServiceRequestLog)source;
			m_LogType = oSource.m_LogType;
			LogBy = oSource.LogBy;
			FromDateTime = oSource.FromDateTime;
			ToDateTime = oSource.ToDateTime;
			Comments = oSource.Comments;
			return Result.Success;
		}
	}

	public interface IServiceRequestLogCollection : IServiceRequestRecords
	{
		/// <summary>
		/// Copies the entries of another collection as new entries.
		/// </summary>
		Result CopyFrom(IServiceRequestLogCollection source);
	}

	public class ServiceRequestLogCollection : ServiceRequestRecords<ServiceRequestLog>, IServiceRequestLogCollection
	{
		public Result CopyFrom(IServiceRequestLogCollection source)
		{
			return CopyRecords(source, CopyEntry);
		}

		/// <summary>
		/// A new entry holding what the entry holds, its key and request number too.
		/// </summary>
		ServiceRequestLog CopyEntry(ServiceRequestLog oLog)
		{
			ServiceRequestLog oCopy = new ServiceRequestLog();
			oCopy.CurrentUser = CurrentUser;
			oCopy.CopyFrom(oLog);
			oCopy.CustomerLogKey = oLog.CustomerLogKey;
			oCopy.ServiceRequest.ServiceRequestNumber = oLog.ServiceRequest.ServiceRequestNumber;
			return oCopy;
		}
	}

	/// <summary>
	/// An earlier inspection of a request, kept when it was sent back for re-inspection.
	/// </summary>
	public interface IServiceRequestInspection : IComponent
	{
		IServiceRequest ServiceRequest { get; }
		DateTime StartDateTime { get; set; }
		DateTime CompleteDateTime { get; set; }
		IEmployee Inspector { get; }
		IResponsibility Responsibility { get; }
	}

	[Table("SRINSP")]
	public class ServiceRequestInspection : ServiceRequestRecord, IServiceRequestInspection
	{
		readonly Employee m_Inspector = new Employee();
		readonly Responsibility m_Responsibility = new Responsibility();

		[Column("INSPKEY", Key = true)]
		public int ServiceRequestInspectionKey { get; set; }
		[Column("STARTDATE")]
		public DateTime StartDateTime { get; set; }
		[Column("COMPDATE")]
		public DateTime CompleteDateTime { get; set; }
		[Column("INSPECTOR")]
		public IEmployee Inspector
		{
			get { return m_Inspector; }
		}
		[Column("RESP")]
		public IResponsibility Responsibility
		{
			get { return m_Responsibility; }
		}
	}

	public interface IServiceRequestInspectionCollection : IServiceRequestRecords
	{
	}

	public class ServiceRequestInspectionCollection : ServiceRequestRecords<ServiceRequestInspection>, IServiceRequestInspectionCollection
	{
	}

	public interface IIncidentServiceRequestCollection : IServiceRequestRecords
	{
	}

	public class IncidentServiceRequestCollection : ServiceRequestRecords<IncidentServiceRequest>, IIncidentServiceRequestCollection, IReadOnlyComponent
	{
	}

	/// <summary>
	/// A record kept for a request (a call, a log entry, an earlier inspection, a cost, an
	/// attachment link): its request is stored as the request's number.
	/// </summary>
	public abstract class ServiceRequestRecord : Component
	{
		ServiceRequest m_Request;

		[Column("SERVNO")]
		public IServiceRequest ServiceRequest
		{
			// the request is stored as its number: it is not loaded with the record
			get { return SubComponent.Unloaded(ref m_Request); }
			set { m_Request = value as ServiceRequest; }
		}
	}

	/// <summary>
	/// The records of one kind kept for a request, loaded by its number.
	/// </summary>
	public interface IServiceRequestRecords : IComponentCollection
	{
		int ServiceRequest { get; set; }
	}

	/// <summary>
	/// The records of one kind kept for a request: its calls, log, inspections, links.
	/// </summary>
	public abstract class ServiceRequestRecords<T> : ComponentCollection<T>, IServiceRequestRecords where T : Component, new()
	{
		/// <summary>
		/// When set, Load finds the records of this request.
		/// </summary>
		public int ServiceRequest { get; set; }

		public override Result Load()
		{
			return LoadWhere(typeof(T).Name + ".ServiceRequest", ServiceRequest);
		}

		/// <summary>
		/// Holds, in place of its own records, what the copy makes of each record of
		/// another collection of the kind.
		/// </summary>
		protected Result CopyRecords(IServiceRequestRecords source, Converter<T, T> copy)
		{
			Clear();
			foreach (T oRecord in source)
			{
				Add(copy(oRecord));
			}
			return Result.Success;
		}
	}
}
