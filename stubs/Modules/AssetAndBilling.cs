// Stand-ins for the Asset Management and Billing modules' components that request types name:
// asset types (ASSETTYPE; none is purchased without the Asset Management licence, which the
// licence stand-in refuses) and one-off-charge line items (LINEITEM).
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;

namespace Welririx.AssetManagement
{
	public interface IAssetType : IComponent
	{
		int AssetType { get; set; }
		string FullDisplayName { get; }
		bool IsSystemType();
	}

	[Table("ASSETTYPE")]
	public class AssetTypeDefinition : Component, IAssetType
	{
		[Column("ASSETTYPE", Key = true)]
		public int AssetType { get; set; }
		[Column("NAME")]
		public string FullDisplayName { get; set; }
		public bool IsSystemType() { return AssetType <= 1; }
	}

	public interface IAssetTypeCollection : IComponentCollection
	{
		IEnumerable<IAssetType> PurchasedAssetTypes { get; }
	}

	public class AssetTypeCollection : ComponentCollection<AssetTypeDefinition>, IAssetTypeCollection, IReadOnlyComponent
	{
		/// <summary>The asset types of a purchased Asset Management licence: none here.</summary>
		public IEnumerable<IAssetType> PurchasedAssetTypes { get { return new IAssetType[0]; } }
	}

	public static class BaseClassUtil
	{
		public static string GetAssetInspectionTypeTableMoniker(int assetType, string kind)
		{
			return "Welririx.AssetManagement.AssetInspectionType";
		}
	}
}

namespace Welririx.Billing
{
	public interface ILineItemSetup : IComponent
	{
		int LineItemSetupKey { get; set; }
	}

	public enum LineItemSetupTypeIndicator { SEARCH_TYPE_ACCEPT_SELECT }
	public enum BillingFamily { UNKNOWN }
	public enum LineItemSetupOneOffOption { All }

	[Table("LINEITEM")]
	public class LineItemSetup : Component, ILineItemSetup
	{
		[Column("LINEITEMKEY", Key = true)]
		public int LineItemSetupKey { get; set; }
		[Column("CODE", ID = true)]
		public string Code { get; set; }
	}
}

namespace Welririx.Core.Business
{
	/// <summary>A component that is only read.</summary>
	public interface IReadOnlyComponent
	{
		Result Load();
	}
}
