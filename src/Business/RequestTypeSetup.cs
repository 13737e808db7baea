using System;
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// How an output (work order, case, inspection, one-off charge) is made from a request.
	/// Ask is the follow-up handler's name of Prompt, the one setting both read; it stands first
	/// so that the setting's name is Prompt.
	/// </summary>
	public enum HowToCreateBusObj
	{
		Nothing = 0,
		None = 1,
		Ask = 2,
		Prompt = 2,
		Auto = 3,
		Default = 5,
		DoOverride = 6
	}

	/// <summary>
	/// When an output is made: on the request's first save, its inspection or its resolution.
	/// </summary>
	public enum WhenToCreateBusObj
	{
		InitialSave = 0,
		Inspection = 1,
		Resolution = 2
	}

	#region categories
	public interface IRequestTypeCategoryBase : IComponent
	{
		int CategoryKey { get; set; }
		string CategoryName { get; set; }
	}

	public interface IRequestTypeCategory : IRequestTypeCategoryBase
	{
		IRequestTypeCategory ParentCategory { get; set; }
		Result Clear();
		bool IsCategoryNameUnique();
		Result SearchByName(string keyword, out DataSet rows);
	}

	/// <summary>
	/// A folder of the request type tree; the root category has the key 1.
	/// </summary>
	[Table("PROBCAT")]
	public class RequestTypeCategory : Category<RequestTypeCategory, IRequestTypeCategory>, IRequestTypeCategory
	{
		/// <summary>
		/// False when another category has this name, whatever its case.
		/// </summary>
		public bool IsCategoryNameUnique()
		{
			// The name is compared trimmed and in upper case with every other category's
			DBParameterCollection oParameters = new DBParameterCollection();
			oParameters["@name"] = (CategoryName ?? "").Trim();
			oParameters["@key"] = CategoryKey;
			int nCount = Convert.ToInt32(Provider.Scalar("SELECT COUNT(*) FROM PROBCAT WHERE UPPER(TRIM(CATEGORY)) = UPPER(@name) AND CATKEY <> @key", oParameters));
			return nCount == 0;
		}

		/// <summary>
		/// The categories whose name holds the keyword: CATKEY, PARENT.
		/// </summary>
		public Result SearchByName(string keyword, out DataSet rows)
		{
			// The root category (key 1) is never found
			return Search("SELECT CATKEY, PARENT FROM PROBCAT WHERE CATEGORY LIKE @kw AND CATKEY <> 1", keyword, out rows);
		}
	}

	public interface IRequestTypeCategoryCollectionBase : IComponentCollection
	{
		int ParentCategory { get; set; }
	}

	public interface IRequestTypeCategoryCollection : IRequestTypeCategoryCollectionBase
	{
	}

	public class RequestTypeCategoryCollection : CategoryCollection<RequestTypeCategory>, IRequestTypeCategoryCollection
	{
	}
	#endregion

	#region request types
	public interface IServiceRequestTypeBase : IComponent
	{
		int RequestTypeKey { get; set; }
		string RequestType { get; set; }
		string RequestDescription { get; set; }
	}

	public interface IServiceRequestTypeCollectionBase : IComponentCollection
	{
		int Category { get; set; }
	}

	public interface IServiceRequestTypeCollection : IServiceRequestTypeCollectionBase
	{
	}

	public class ServiceRequestTypeCollection : CategoryMemberCollection<ServiceRequestType>, IServiceRequestTypeCollection
	{
	}

	/// <summary>
	/// The request-type parameters that every type not overriding them follows: one row, key 1.
	/// </summary>
	public interface IServiceRequestTypeGlobalSetting : IComponent
	{
		bool CheckDuplicateRequest { get; set; }
		bool SameRequestType { get; set; }
		bool CheckDuplicateLocalOnly { get; set; }
		int CreatedInLastXMin { get; set; }
		double SearchRadius { get; set; }
		bool NotifyCustomerForSRProgress { get; set; }
		Welririx.Core.Correspondence.ICorrespondenceProcessSetup CorrespondenceProcessSetup { get; set; }
		Result LoadGlobalSettingsInstance();
	}

	[Table("PROBGLOBAL")]
	public class ServiceRequestTypeGlobalSetting : Component, IServiceRequestTypeGlobalSetting
	{
		Welririx.Core.Correspondence.CorrespondenceProcessSetup m_Setup;

		[Column("GLOBALKEY", Key = true)]
		public int GlobalSettingKey { get; set; }
		[Column("CHKDUP")]
		public bool CheckDuplicateRequest { get; set; }
		[Column("SAMETYPE")]
		public bool SameRequestType { get; set; }
		[Column("LOCALONLY")]
		public bool CheckDuplicateLocalOnly { get; set; }
		[Column("LASTXMIN")]
		public int CreatedInLastXMin { get; set; }
		[Column("RADIUS")]
		public double SearchRadius { get; set; }
		[Column("NOTIFYCUST")]
		public bool NotifyCustomerForSRProgress { get; set; }
		[Column("CORRSETUP")]
		public Welririx.Core.Correspondence.ICorrespondenceProcessSetup CorrespondenceProcessSetup
		{
			get { return SubComponent.Of(ref m_Setup); }
			set { m_Setup = value as Welririx.Core.Correspondence.CorrespondenceProcessSetup; }
		}

		/// <summary>
		/// Loads the one row of the global parameters (key 1).
		/// </summary>
		public Result LoadGlobalSettingsInstance()
		{
			GlobalSettingKey = 1;
			return LoadByKey();
		}
	}
	#endregion

	#region detail pages
	/// <summary>
	/// A page of extra fields shown for a request (its ClassName is the page's file).
	/// </summary>
	public interface IDetailPage : IComponent
	{
		int DetailPageKey { get; set; }
		string ClassName { get; set; }
		string ClassDescription { get; set; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		string DisplayOrder { get; set; }
		string TabPaneID { get; set; }
		IAccessItem AccessIDView { get; set; }
		Result Clear();
	}

	[Table("DETAILPAGE")]
	public class DetailPage : Component, IDetailPage
	{
		AccessItem m_Access;
		string m_TabPaneID = "";

		[Column("DPKEY", Key = true)]
		public int DetailPageKey { get; set; }
		[Column("CLASSNAME", ID = true)]
		public string ClassName { get; set; }
		[Column("CLASSDESC")]
		public string ClassDescription { get; set; }
		[Column("EFFDATE")]
		public DateTime EffectiveDate { get; set; }
		[Column("EXPDATE")]
		public DateTime ExpireDate { get; set; }
		[Column("DISPORDER")]
		public string DisplayOrder { get; set; }
		/// <summary>
		/// The tab the page is shown on; null is kept as "".
		/// </summary>
		[Column("TABPANE")]
		public string TabPaneID
		{
			get { return m_TabPaneID; }
			set { m_TabPaneID = value ?? ""; }
		}
		[Column("ACCESSVIEW")]
		public IAccessItem AccessIDView
		{
			get { return SubComponent.Of(ref m_Access); }
			set { m_Access = value as AccessItem; }
		}
	}

	public interface IDetailPageCollection : IComponentCollection
	{
		void Sort(Comparison<IComponent> comparison);
	}

	public class DetailPageCollection : ComponentCollection<DetailPage>, IDetailPageCollection
	{
		/// <summary>
		/// Sorts the pages in place by the comparison.
		/// </summary>
		public void Sort(Comparison<IComponent> comparison)
		{
			List<DetailPage> oPages = (List<DetailPage>)Items;
			oPages.Sort(delegate(DetailPage oFirst, DetailPage oSecond)
			{
				return comparison(oFirst, oSecond);
			});
		}
	}

	/// <summary>
	/// The link of a request type to one of its detail pages.
	/// </summary>
	public interface IServiceRequestTypeDetailPage : IComponent
	{
		IServiceRequestType ServiceRequestType { get; set; }
		IDetailPage DetailPageKey { get; set; }
	}

	[Table("PROBDETAILPAGE")]
	public class ServiceRequestTypeDetailPage : Component, IServiceRequestTypeDetailPage
	{
		ServiceRequestType m_Type;
		DetailPage m_Page;

		[Column("PDPKEY", Key = true)]
		public int ServiceRequestTypeDetailPageKey { get; set; }
		[Column("PROBKEY")]
		public IServiceRequestType ServiceRequestType
		{
			get { return SubComponent.Unloaded(ref m_Type); }
			set { m_Type = value as ServiceRequestType; }
		}
		[Column("DPKEY", ID = true)]
		public IDetailPage DetailPageKey
		{
			get { return SubComponent.Of(ref m_Page); }
			set { m_Page = value as DetailPage; }
		}
	}

	public interface IServiceRequestTypeDetailPageCollection : IComponentCollection
	{
		int ServiceRequestType { get; set; }
		Result Add(IServiceRequestTypeDetailPage link);
	}

	public class ServiceRequestTypeDetailPageCollection : ComponentCollection<ServiceRequestTypeDetailPage>, IServiceRequestTypeDetailPageCollection
	{
		/// <summary>
		/// When set, Load finds the links of this request type.
		/// </summary>
		public int ServiceRequestType { get; set; }

		public override Result Load()
		{
			// 0 loads the links of every type
			return LoadWhere("ServiceRequestTypeDetailPage.ServiceRequestType", ServiceRequestType);
		}

		/// <summary>
		/// Adds the link to the collection (the collection's own Add of its item).
		/// </summary>
		public Result Add(IServiceRequestTypeDetailPage link)
		{
			return base.Add((ServiceRequestTypeDetailPage)link);
		}
	}
	#endregion

	#region mailing list, impacts and severities
	/// <summary>
	/// An employee who gets the e-mail notices of a request type.
	/// </summary>
	public interface IServiceRequestTypeMailingList : IComponent
	{
		int ServiceRequestTypeMailingListKey { get; set; }
		IEmployee Employee { get; }
	}

	[Table("PROBMAIL")]
	public class ServiceRequestTypeMailingList : Component, IServiceRequestTypeMailingList, IRequestTypeRow
	{
		readonly Employee m_Employee = new Employee();

		[Column("MAILKEY", Key = true)]
		public int ServiceRequestTypeMailingListKey { get; set; }
		[Column("PROBKEY")]
		public int RequestTypeKey { get; set; }
		[Column("EMPID")]
		public IEmployee Employee
		{
			get { return m_Employee; }
		}
	}

	public interface IServiceRequestTypeMailingListCollection : IComponentCollection
	{
	}

	public class ServiceRequestTypeMailingListCollection : RequestTypeRows<ServiceRequestTypeMailingList>, IServiceRequestTypeMailingListCollection
	{
	}

	/// <summary>
	/// A row that belongs to a request type (PROBKEY).
	/// </summary>
	public interface IRequestTypeRow
	{
		int RequestTypeKey { get; set; }
	}

	public interface IRequestTypeRows : IComponentCollection
	{
		int RequestTypeKey { get; set; }
		Result Save(int requestTypeKey);
	}

	/// <summary>
	/// The rows of one request type, saved with it.
	/// </summary>
	public abstract class RequestTypeRows<T> : ComponentCollection<T>, IRequestTypeRows where T : Component, IRequestTypeRow, new()
	{
		/// <summary>
		/// When set, Load finds the rows of this request type.
		/// </summary>
		public int RequestTypeKey { get; set; }

		public override Result Load()
		{
			// The rows' own class names their PROBKEY column
			return LoadWhere(typeof(T).Name + ".RequestTypeKey", RequestTypeKey);
		}

		/// <summary>
		/// Saves every row as a row of the request type.
		/// </summary>
		public Result Save(int requestTypeKey)
		{
			Result res = Result.Success;
			RequestTypeKey = requestTypeKey;
			foreach (T oRow in this)
			{
				// a new row is added, one already saved is updated
				oRow.RequestTypeKey = requestTypeKey;
				res += oRow.Save();
			}
			return res;
		}
	}

	public interface IServiceRequestImpact : IComponent
	{
		string Code { get; set; }
	}

	public interface IServiceRequestSeverity : IComponent
	{
		string Code { get; set; }
	}

	/// <summary>
	/// A coded value a request of a type can have: its code and description.
	/// </summary>
	public abstract class RequestTypeCode : Component, IRequestTypeRow
	{
		[Column("PROBKEY")]
		public int RequestTypeKey { get; set; }
		[Column("CODE")]
		public string Code { get; set; }
		[Column("DESCRIPTION")]
		public string Description { get; set; }
	}

	[Table("PROBIMPACT")]
	public class ServiceRequestImpact : RequestTypeCode, IServiceRequestImpact
	{
		[Column("IMPACTKEY", Key = true)]
		public int ImpactKey { get; set; }
	}

	[Table("PROBSEVERITY")]
	public class ServiceRequestSeverity : RequestTypeCode, IServiceRequestSeverity
	{
		[Column("SEVERITYKEY", Key = true)]
		public int SeverityKey { get; set; }
	}

	public interface IServiceRequestImpactCollection : IComponentCollection
	{
	}

	public interface IServiceRequestSeverityCollection : IComponentCollection
	{
	}

	public class ServiceRequestImpactCollection : RequestTypeRows<ServiceRequestImpact>, IServiceRequestImpactCollection
	{
	}

	public class ServiceRequestSeverityCollection : RequestTypeRows<ServiceRequestSeverity>, IServiceRequestSeverityCollection
	{
	}
	#endregion
}
