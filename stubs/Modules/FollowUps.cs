// Stand-ins for the components that the follow-up items of a service request make in the other
// modules: asset inspections (ASSETINSP, Asset Management) and one-off charges (ONEOFFCHARGE,
// Billing), each kept with the request it was made for; and the documents attached to records
// (ATTACHMENT).
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement
{
	[Table("ASSETINSP")]
	public class AssetInspection : Component, IAssetInspection
	{
		AssetTypeDefinition m_Type = new AssetTypeDefinition();
		IComponent m_Request;

		[Column("INSPKEY", Key = true)]
		public int CommonInspectionKey { get; set; }
		public int InspectionNumber { get { return CommonInspectionKey; } set { CommonInspectionKey = value; } }
		[Column("ASSETTYPE")]
		public IAssetType AssetType { get { return m_Type; } }
		/// <summary>The CRM module's service request the inspection was made for.</summary>
		[Column("SERVNO")]
		public IComponent ServiceRequest
		{
			get { return CrmServiceRequest.Of(ref m_Request); }
		}
	}
}

namespace Welririx.Billing
{
	[Table("ONEOFFCHARGE")]
	public class OneoffCharge : Component, IOneoffCharge
	{
		readonly Account m_Account = new Account();
		IComponent m_Request;

		[Column("OOCKEY", Key = true)]
		public int OneoffChargeKey { get; set; }
		[Column("ACCTKEY")]
		public IAccount Account { get { return m_Account; } }
		/// <summary>The CRM module's service request the charge was made for.</summary>
		[Column("SERVNO")]
		public IComponent ServiceRequest
		{
			get { return CrmServiceRequest.Of(ref m_Request); }
		}
	}
}

namespace Welririx.Core.Attachments
{
	/// <summary>A document attached to records.</summary>
	public interface IAttachment : IComponent
	{
		int AttachmentKey { get; set; }
	}

	[Table("ATTACHMENT")]
	public class Attachment : Component, IAttachment
	{
		[Column("ATTACHKEY", Key = true)]
		public int AttachmentKey { get; set; }
	}
}
