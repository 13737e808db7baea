using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// A call received about a service request: the caller, who took it, when, for how
	/// long, and whether it was the first or is the primary call.
	/// </summary>
	public interface ICustomerCall : IComponent
	{
		int CustomerCallKey { get; set; }
		IServiceRequest ServiceRequest { get; set; }
		IContact Contact { get; set; }
		IEmployee TakenBy { get; set; }
		DateTime CallDateTime { get; set; }
		int CallDuration { get; set; }
		string Comments { get; set; }
		bool IsInitialCaller { get; set; }
		bool IsPrimaryCaller { get; set; }
		Result Clear();
		/// <summary>
		/// Copies the caller, taker, date, duration and comments of another call; the flags
		/// say whether its request and its initial/primary marks are copied too.
		/// </summary>
		Result CopyFrom(ICustomerCall source, bool copyRequest, bool copyFlags);
	}

	[Table("CUSTCALL")]
	public class CustomerCall : ServiceRequestRecord, ICustomerCall
	{
		Contact m_Contact;
		Employee m_TakenBy;

		[Column("CALLKEY", Key = true)]
		public int CustomerCallKey { get; set; }
		[Column("CONTACTKEY")]
		public IContact Contact
		{
			get { return SubComponent.Of(ref m_Contact); }
			set { m_Contact = value as Contact; }
		}
		[Column("TAKENBY")]
		public IEmployee TakenBy
		{
			get { return SubComponent.Of(ref m_TakenBy); }
			set { m_TakenBy = value as Employee; }
		}
		[Column("CALLDATE")]
		public DateTime CallDateTime { get; set; }
		[Column("DURATION")]
		public int CallDuration { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
		[Column("INITIAL")]
		public bool IsInitialCaller { get; set; }
		[Column("PRIMARYCALL")]
		public bool IsPrimaryCaller { get; set; }

		public Result CopyFrom(ICustomerCall source, bool copyRequest, bool copyFlags)
		{
			Contact = source.Contact;
			TakenBy = source.TakenBy;
			CallDateTime = source.CallDateTime;
			CallDuration = source.CallDuration;
			Comments = source.Comments;
			if (copyRequest)
			{
				ServiceRequest = source.ServiceRequest;
			}
			if (copyFlags)
			{
				IsInitialCaller = source.IsInitialCaller;
				IsPrimaryCaller = source.IsPrimaryCaller;
			}
			return Result.Success;
		}
	}

	public interface ICustomerCallCollection : IServiceRequestRecords
	{
	}

	public class CustomerCallCollection : ServiceRequestRecords<CustomerCall>, ICustomerCallCollection
	{
	}
}
