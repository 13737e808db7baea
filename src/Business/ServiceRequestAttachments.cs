using Welririx.Core;
using Welririx.Core.Attachments;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.CRM
{
	/// <summary>
	/// A document attached to a request (SRATTACH): the link of the request to the attachment.
	/// </summary>
	public interface IServiceRequestAttachments : IComponent
	{
		IServiceRequest ServiceRequest { get; set; }
		IAttachment Attachment { get; }
		/// <summary>
		/// Links the same attachment (not the same request).
		/// </summary>
		Result CopyFrom(IServiceRequestAttachments source);
	}

	[Table("SRATTACH")]
	public class ServiceRequestAttachments : ServiceRequestRecord, IServiceRequestAttachments
	{
		Attachment m_Attachment = new Attachment();

		[Column("SRATTACHKEY", Key = true)]
		public int ServiceRequestAttachmentKey { get; set; }
		[Column("ATTACHKEY")]
		public IAttachment Attachment
		{
			get { return m_Attachment; }
		}

		public Result CopyFrom(IServiceRequestAttachments source)
		{
			m_Attachment = ((ServiceRequestAttachments)source).m_Attachment;
			return Result.Success;
		}
	}

	public interface IServiceRequestAttachmentsCollection : IServiceRequestRecords
	{
		/// <summary>
		/// Holds the links another collection holds now.
		/// </summary>
		Result CopyFrom(IServiceRequestAttachmentsCollection source);
	}

	public class ServiceRequestAttachmentsCollection : ServiceRequestRecords<ServiceRequestAttachments>, IServiceRequestAttachmentsCollection
	{
		public Result CopyFrom(IServiceRequestAttachmentsCollection source)
		{
			// the same links, not copies of them
			return CopyRecords(source, delegate(ServiceRequestAttachments oLink)
			{
				return oLink;
			});
		}
	}

	/// <summary>
	/// The result codes of the inspection log's checks.
	/// </summary>
	public enum LogDataNumbers
	{
		USER_ERROR = 1054001
	}
}
