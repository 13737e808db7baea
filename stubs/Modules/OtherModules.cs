// Stand-ins for the other modules' components that request types and service requests name:
// asset types (ASSETTYPE; none is purchased without the Asset Management licence, which the
// licence stand-in refuses) and assets (ASSET); one-off-charge line items (LINEITEM), billing
// accounts (ACCOUNT) and their contacts (ACCTCONTACT); incidents (INCIDENT); the map application;
// and the interfaces of the work orders, inspections and charges those licensed modules make.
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
		/// <summary>The applet that picks assets of the type.</summary>
		string AppletMoniker { get; }
		/// <summary>The applet that creates an inspection of an asset of the type.</summary>
		string InspectionCreateAppletMoniker { get; }
		/// <summary>The right that lets a user edit assets of the type.</summary>
		int EditAccessId { get; }
		bool IsSystemType();
		bool DoesSupportUsage();
		/// <summary>True when the user holds the type's right of that kind ("View", "Edit").</summary>
		bool HasAccess(string kind);
	}

	[Table("ASSETTYPE")]
	public class AssetTypeDefinition : Component, IAssetType
	{
		[Column("ASSETTYPE", Key = true)]
		public int AssetType { get; set; }
		[Column("NAME")]
		public string FullDisplayName { get; set; }
		public bool IsSystemType() { return AssetType <= 1; }
		public string AppletMoniker { get { return "Welririx.AssetManagement.AssetLookupApplet"; } }
		public string InspectionCreateAppletMoniker { get { return "Welririx.AssetManagement.AssetCreateInspectionApplet"; } }
		/// <summary>Asset types are the Asset Management module's, whose licence is refused: no
		/// right opens them, and none of them records usage.</summary>
		public int EditAccessId { get { return 0; } }
		public bool DoesSupportUsage() { return false; }
		public bool HasAccess(string kind) { return false; }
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

		public static string GetAssetCreateInspectionAppletMoniker(int assetType, string kind)
		{
			return "Welririx.AssetManagement.AssetCreateInspectionApplet";
		}

		public static string GetLookupAssetInspectionAppletMoniker(int assetType, string kind)
		{
			return "Welririx.AssetManagement.AssetInspectionLookupApplet";
		}

		public static string GetAssetInspectionAppletMoniker(int assetType, string kind)
		{
			return "Welririx.AssetManagement.AssetInspectionApplet";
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
		Result Clear();
	}

	/// <summary>The CRM module's service request that another module's record is kept for (stored
	/// as its number): made by its moniker, which this assembly cannot name, when first asked for.</summary>
	public static class CrmServiceRequest
	{
		public static IComponent Of(ref IComponent request)
		{
			return request ?? (request = (IComponent)Monikers.Create("Welririx.CRM.ServiceRequest"));
		}
	}
}

namespace Welririx.AssetManagement
{
	/// <summary>An asset (ASSET) of an asset type.</summary>
	public interface IBaseAsset : IComponent
	{
		int AssetKey { get; set; }
		/// <summary>The asset's own id, as its module shows it.</summary>
		string ID { get; set; }
		IAssetType AssetType { get; set; }
		Welririx.Property.IAddress Address { get; }
	}

	public interface IAsset : IBaseAsset
	{
	}

	[Table("ASSET")]
	public class Asset : Component, IAsset
	{
		AssetTypeDefinition m_Type = new AssetTypeDefinition();
		readonly Welririx.Property.Address m_Address = new Welririx.Property.Address();

		[Column("ASSETKEY", Key = true)]
		public int AssetKey { get; set; }
		[Column("ASSETTYPE")]
		public IAssetType AssetType { get { return m_Type; } set { m_Type = value as AssetTypeDefinition ?? new AssetTypeDefinition(); } }
		[Column("ASSETID")]
		public string ID { get; set; }
		[Column("ADDRKEY")]
		public Welririx.Property.IAddress Address { get { return m_Address; } }
	}

	/// <summary>An inspection of an asset; made by the Asset Management module, which is licensed separately.</summary>
	public interface IAssetInspection : IComponent
	{
		int CommonInspectionKey { get; set; }
		int InspectionNumber { get; set; }
		IAssetType AssetType { get; }
	}

	public interface IAssetInspectionCollection : IComponentCollection { }

	/// <summary>The link of an asset inspection to a service request.</summary>
	public interface IAssetInspectionServiceRequest : IComponent
	{
		/// <summary>The CRM module's IServiceRequest, which this assembly cannot name.</summary>
		dynamic ServiceRequest { get; }
		IAssetInspection AssetInspection { get; }
	}

	public interface IAssetInspectionServiceRequestCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
	}

	public enum AssetInspectionType { Service = 'S' }

}

namespace Welririx.Billing
{
	/// <summary>A billing account (ACCOUNT), found by its number, with its contacts (ACCTCONTACT).</summary>
	public interface IAccount : IComponent
	{
		int AccountKey { get; set; }
		string Number { get; set; }
		System.Collections.IEnumerable Contacts { get; }
		Welririx.Property.IAddress Address { get; }
	}

	[Table("ACCOUNT")]
	public class Account : Component, IAccount
	{
		AccountContactCollection m_Contacts;

		[Column("ACCTKEY", Key = true)]
		public int AccountKey { get; set; }
		[Column("ACCTNO", ID = true)]
		public string Number { get; set; }
		[Column("ADDRKEY")]
		public Welririx.Property.IAddress Address { get { return m_Address; } }
		readonly Welririx.Property.Address m_Address = new Welririx.Property.Address();

		public System.Collections.IEnumerable Contacts
		{
			get { return LoadChildren(ref m_Contacts, "Billing", "AccountContact.AccountKey", AccountKey); }
		}
	}

	/// <summary>The capacity a contact holds on an account ("BILLTO" …) and when.</summary>
	public class Capacity
	{
		public string Code { get; set; }
	}

	public interface IAccountContact : IComponent
	{
		Capacity Capacity { get; }
		System.DateTime CapacityFromDateTime { get; set; }
		System.DateTime CapacityToDateTime { get; set; }
		Welririx.Resources.IContact Contact { get; }
	}

	[Table("ACCTCONTACT")]
	public class AccountContact : Component, IAccountContact
	{
		readonly Welririx.Resources.Contact m_Contact = new Welririx.Resources.Contact();
		readonly Capacity m_Capacity = new Capacity();

		[Column("ACKEY", Key = true)]
		public int AccountContactKey { get; set; }
		[Column("ACCTKEY")]
		public int AccountKey { get; set; }
		[Column("CAPACITY")]
		public string CapacityCode { get { return Capacity.Code; } set { Capacity.Code = value; } }
		public Capacity Capacity { get { return m_Capacity; } }
		[Column("FROMDATE")]
		public System.DateTime CapacityFromDateTime { get; set; }
		[Column("TODATE")]
		public System.DateTime CapacityToDateTime { get; set; }
		[Column("CONTACTKEY")]
		public Welririx.Resources.IContact Contact { get { return m_Contact; } }
	}

	public class AccountContactCollection : ComponentCollection<AccountContact>
	{
	}

	/// <summary>A one-off charge; made by the Billing module, which is licensed separately.</summary>
	public interface IOneoffCharge : IComponent
	{
		int OneoffChargeKey { get; set; }
	}

	public interface IOneoffChargeCollection : IComponentCollection { }

	/// <summary>The link of a one-off charge to a service request.</summary>
	public interface IOOCServiceRequest : IComponent
	{
		/// <summary>The CRM module's IServiceRequest, which this assembly cannot name.</summary>
		dynamic ServiceRequest { get; set; }
		IOneoffCharge OneoffCharge { get; set; }
		Result CreateOOCServiceRequest(int oneoffChargeKey, int serviceRequestNumber);
	}

	public interface IOOCServiceRequestCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
	}
}

namespace Welririx.Workflow.WorkFlowTransactions
{
	/// <summary>The kinds of output a saved request can prompt for, by slot.</summary>
	public enum WorkFlowPromptType { WorkOrder = 0, Case = 1, Inspection = 2, BillingOneOff = 3 }
}

namespace Welririx.WorkManagement
{
	/// <summary>A work order; made by the Work Management module, which is licensed separately.</summary>
	public interface IWorkOrder : IComponent
	{
		int WorkOrderNumber { get; set; }
		/// <summary>The CRM module's IServiceRequest, which this assembly cannot name.</summary>
		dynamic ServiceRequest { get; }
		/// <summary>The work order's costs, a row each; its actual costs of each kind.</summary>
		Result SummarizeWorkManagementCosts(ref System.Data.DataSet costs, string costingMethod);
		Result GetActualContractorCosts(ref double cost);
		Result GetActualExtraItemCosts(ref double cost);
		Result GetActualFleetEquipmentCosts(ref double cost);
		Result GetActualLaborCosts(ref double cost);
		Result GetActualMaterialCosts(ref double cost);
		Result GetActualPlantEquipmentCosts(ref double cost);
		Result GetActualToolCosts(ref double cost);
		Result GetActualVehicleCosts(ref double cost);
	}

	/// <summary>A work order (WORKORDER) and the request it was made for. Only the links are kept
	/// here: work orders are made by the Work Management module, whose licence is refused.</summary>
	[Table("WORKORDER")]
	public class WorkOrder : Component, IWorkOrder
	{
		IComponent m_Request;

		[Column("WONO", Key = true)]
		public int WorkOrderNumber { get; set; }
		[Column("SERVNO")]
		public IComponent ServiceRequest
		{
			get { return CrmServiceRequest.Of(ref m_Request); }
		}
		dynamic IWorkOrder.ServiceRequest { get { return ServiceRequest; } }

		/// <summary>Work orders' costs are kept by the Work Management module: none are kept here.</summary>
		public Result SummarizeWorkManagementCosts(ref System.Data.DataSet costs, string costingMethod)
		{
			costs = new System.Data.DataSet();
			costs.Tables.Add();
			return Result.Success;
		}

		public Result GetActualContractorCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualExtraItemCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualFleetEquipmentCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualLaborCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualMaterialCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualPlantEquipmentCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualToolCosts(ref double cost) { cost = 0; return Result.Success; }
		public Result GetActualVehicleCosts(ref double cost) { cost = 0; return Result.Success; }
	}

	public interface IWorkOrderCollection : IComponentCollection
	{
		int ServiceRequest { get; set; }
	}

	public class WorkOrderCollection : ComponentCollection<WorkOrder>, IWorkOrderCollection
	{
		/// <summary>When set, Load finds the work orders of this request.</summary>
		public int ServiceRequest { get; set; }

		public override Result Load()
		{
			return LoadWhere("WorkOrder.ServiceRequest", ServiceRequest);
		}
	}
}

namespace Welririx.Incident
{
	/// <summary>An incident (INCIDENT) that service requests can be raised for.</summary>
	public interface IIncident : IComponent
	{
		int IncidentKey { get; set; }
		Welririx.Property.IAddress Address { get; }
		string Location { get; set; }
		string Comments { get; set; }
	}

	[Table("INCIDENT")]
	public class Incident : Component, IIncident
	{
		readonly Welririx.Property.Address m_Address = new Welririx.Property.Address();

		[Column("INCKEY", Key = true)]
		public int IncidentKey { get; set; }
		[Column("ADDRKEY")]
		public Welririx.Property.IAddress Address { get { return m_Address; } }
		[Column("LOCATION")]
		public string Location { get; set; }
		[Column("COMMENTS")]
		public string Comments { get; set; }
	}

	public interface IIncidentCollection : IComponentCollection { }
}

namespace Welririx.GISLib
{
	/// <summary>The map application a spatial search runs in.</summary>
	public interface IGISMapApplication
	{
		bool IsAvailable { get; }
	}
}

namespace Welririx.GIS
{
	/// <summary>The map is not part of this module: a map application with no map, so spatial
	/// searches find nothing.</summary>
	public class MapApplication : Welririx.GISLib.IGISMapApplication
	{
		public MapApplication(Welririx.Core.Users.User user) { }
		public bool IsAvailable { get { return false; } }
	}
}
