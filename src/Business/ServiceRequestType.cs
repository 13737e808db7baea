using System;
using System.Data;
using Welririx.AssetManagement;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Correspondence;
using Welririx.Core.Data;
using Welririx.Core.Users;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// A kind of service request: its code and description, its category, when it is in
	/// force, the instructions a call taker follows, the outputs it makes, and its detail pages.
	/// </summary>
	public interface IServiceRequestType : IServiceRequestTypeBase
	{
		string IntakeInstructions { get; set; }
		IRequestTypeCategory Category { get; }
		DateTime EffectiveDate { get; set; }
		DateTime ExpireDate { get; set; }
		bool IsEffective { get; }
		bool ValidOnWeekday { get; set; }
		bool ValidOnWeekend { get; set; }
		bool OverrideGlobalSetting { get; set; }
		bool CheckDuplicateRequest { get; set; }
		bool NotifyCustomerForSRProgress { get; set; }
		ICorrespondenceProcessSetup CorrespondenceProcessSetup { get; set; }
		int ServiceRequestAssetType { get; set; }
		bool AllowWorkOrder { get; set; }
		bool AllowCase { get; set; }
		bool AllowAssetInsp { get; set; }
		bool AllowOOC { get; set; }
		HowToCreateBusObj HowToCreateWO { get; set; }
		HowToCreateBusObj HowToCreateCase { get; set; }
		HowToCreateBusObj HowToCreateInsp { get; set; }
		HowToCreateBusObj HowToCreateOOC { get; set; }
		WhenToCreateBusObj WhenToCreateWO { get; set; }
		WhenToCreateBusObj WhenToCreateCase { get; set; }
		WhenToCreateBusObj WhenToCreateInsp { get; set; }
		WhenToCreateBusObj WhenToCreateOOC { get; set; }
		IAssetType AssetType { get; }
		int AssetInspType { get; set; }
		ILineItemSetup OOCType { get; }
		bool IsAccountRequired { get; set; }
		/// <summary>
		/// True when the request shows its asset's usage history.
		/// </summary>
		bool ShowUsageDetails { get; set; }
		string DetailPage { get; set; }
		IPriority Priority { get; set; }
		IResponsibility Responsibility { get; set; }
		IProject Project { get; set; }
		IResolution StandardResolutionCode { get; }
		bool IsAddressRequired { get; set; }
		bool IsCallerInfoRequired { get; set; }
		bool IsContactRequested { get; set; }
		bool IsAssetRequired { get; set; }
		bool IsAutoResolve();
		bool IsAutoResolveAfterConfirmation();
		Result CalculateScheduleDueDate(DateTime start, out DateTime due);
		Result CalculateInspStartDueDate(DateTime start, out DateTime due);
		Result CalculateInspCompDueDate(DateTime start, out DateTime due);
		Result CalculateResolveDueDate(DateTime start, out DateTime due);
		/// <summary>
		/// The links to the type's detail pages, queued until a new type is added.
		/// </summary>
		IServiceRequestTypeDetailPageCollection ServiceRequestType { get; }
		bool ProcessCollectionsRecursively { get; set; }
		User UserInfo { get; }
		Result Clear();
		Result SearchByDescription(string keyword, out DataSet rows);
		Result SearchByType(string keyword, out DataSet rows);
	}

	/// <summary>
	/// A component that carries a priority, a responsibility and a project: a request,
	/// and its type, which gives them to the requests taken of it.
	/// </summary>
	public abstract class AssignedComponent : Component
	{
		Priority m_Priority;
		Responsibility m_Responsibility;
		Project m_Project;

		[Column("PRIORITY")]
		public IPriority Priority
		{
			get { return SubComponent.Of(ref m_Priority); }
			set { m_Priority = value as Priority; }
		}

		[Column("RESP")]
		public IResponsibility Responsibility
		{
			get { return SubComponent.Of(ref m_Responsibility); }
			set { m_Responsibility = value as Responsibility; }
		}

		[Column("PROJECT")]
		public IProject Project
		{
			get { return SubComponent.Of(ref m_Project); }
			set { m_Project = value as Project; }
		}

		/// <summary>
		/// Deletes the component with the rows of its own that the tables keep under its
		/// key (their column sKeyColumn).
		/// </summary>
		protected Result DeleteWithRows(string sKeyColumn, object oKey, string[] arrTables)
		{
			DBParameterCollection oParameters = new DBParameterCollection();
			oParameters["@key"] = oKey;
			Result res = Run(delegate
			{
				foreach (string sTable in arrTables)
				{
					Provider.Scalar("DELETE FROM " + sTable + " WHERE " + sKeyColumn + " = @key", oParameters);
				}
				return Result.Success;
			});
			if (res.IsSuccess)
			{
				res = base.Delete();
			}
			return res;
		}
	}

	/// <summary>
	/// The sub-components a business component holds, made when first asked for.
	/// </summary>
	internal static class SubComponent
	{
		/// <summary>
		/// The sub-component the field holds; a new, empty one when it holds none yet.
		/// </summary>
		public static T Of<T>(ref T oField) where T : class, new()
		{
			if (oField == null)
			{
				oField = new T();
			}
			return oField;
		}

		/// <summary>
		/// The sub-component the field holds; a new one, not loaded with its holder, when
		/// it holds none yet (it is stored as its key).
		/// </summary>
		public static T Unloaded<T>(ref T oField) where T : Component, new()
		{
			if (oField == null)
			{
				oField = new T();
				oField.AutoLoad = false;
			}
			return oField;
		}
	}

	[Table("PROBLEM")]
	public class ServiceRequestType : AssignedComponent, IServiceRequestType
	{
		RequestTypeCategory m_Category = new RequestTypeCategory();
		CorrespondenceProcessSetup m_Correspondence;
		AssetTypeDefinition m_AssetType = new AssetTypeDefinition();
		LineItemSetup m_OOCType = new LineItemSetup();
		ServiceRequestTypeDetailPageCollection m_DetailPages = new ServiceRequestTypeDetailPageCollection();
		ServiceRequestTypeMailingListCollection m_MailingList;
		Resolution m_Resolution = new Resolution();
		ServiceRequestImpactCollection m_Impacts;
		ServiceRequestSeverityCollection m_Severities;
		string m_DetailPage = "";

		[Column("PROBKEY", Key = true)]
		public int RequestTypeKey { get; set; }
		[Column("PROBCODE", ID = true)]
		public string RequestType { get; set; }
		[Column("PROBDESC")]
		public string RequestDescription { get; set; }
		[Column("INTAKEINSTR")]
		public string IntakeInstructions { get; set; }
		[Column("CATEGORY")]
		public IRequestTypeCategory Category
		{
			get { return m_Category; }
		}
		[Column("EFFDATE")]
		public DateTime EffectiveDate { get; set; }
		[Column("EXPDATE")]
		public DateTime ExpireDate { get; set; }
		[Column("WEEKDAY")]
		public bool ValidOnWeekday { get; set; }
		[Column("WEEKEND")]
		public bool ValidOnWeekend { get; set; }
		[Column("STDRESOLUTION")]
		public IResolution StandardResolutionCode
		{
			get { return m_Resolution; }
		}
		[Column("ADDRREQ")]
		public bool IsAddressRequired { get; set; }
		[Column("CALLERREQ")]
		public bool IsCallerInfoRequired { get; set; }
		[Column("CONTACTREQ")]
		public bool IsContactRequested { get; set; }
		[Column("ASSETREQ")]
		public bool IsAssetRequired { get; set; }
		[Column("AUTORES")]
		public bool AutoResolve { get; set; }
		[Column("AUTORESCONFIRM")]
		public bool AutoResolveAfterConfirmation { get; set; }


		/// <summary>
		/// Requests of the type are resolved as they are taken.
		/// </summary>
		public bool IsAutoResolve()
		{
			return AutoResolve;
		}

		/// <summary>
		/// Requests of the type are resolved as they are taken, once the call taker confirms.
		/// </summary>
		public bool IsAutoResolveAfterConfirmation()
		{
			return AutoResolveAfterConfirmation;
		}

		[Column("SAMETYPE")]
		public bool SameRequestType { get; set; }
		[Column("LASTXMIN")]
		public int CreatedInLastXMin { get; set; }
		[Column("RADIUS")]
		public double SearchRadius { get; set; }
		[Column("SCHDAYS")]
		public int ScheduleByDays { get; set; }
		[Column("SCHHOURS")]
		public int ScheduleByHours { get; set; }
		[Column("STARTDAYS")]
		public int StartByDays { get; set; }
		[Column("STARTHOURS")]
		public int StartByHours { get; set; }
		[Column("COMPDAYS")]
		public int CompleteByDays { get; set; }
		[Column("COMPHOURS")]
		public int CompleteByHours { get; set; }
		[Column("RESDAYS")]
		public int ResolveByDays { get; set; }
		[Column("RESHOURS")]
		public int ResolveByHours { get; set; }
		[Column("OVERRIDEGLOBAL")]
		public bool OverrideGlobalSetting { get; set; }
		[Column("CHKDUP")]
		public bool CheckDuplicateRequest { get; set; }
		[Column("NOTIFYCUST")]
		public bool NotifyCustomerForSRProgress { get; set; }
		[Column("CORRSETUP")]
		public ICorrespondenceProcessSetup CorrespondenceProcessSetup
		{
			get { return SubComponent.Of(ref m_Correspondence); }
			set { m_Correspondence = value as CorrespondenceProcessSetup; }
		}
		[Column("SRASSETTYPE")]
		public int ServiceRequestAssetType { get; set; }
		[Column("SHOWUSAGE")]
		public bool ShowUsageDetails { get; set; }
		[Column("ALLOWWO")]
		public bool AllowWorkOrder { get; set; }
		[Column("ALLOWCASE")]
		public bool AllowCase { get; set; }
		[Column("ALLOWINSP")]
		public bool AllowAssetInsp { get; set; }
		[Column("ALLOWOOC")]
		public bool AllowOOC { get; set; }
		[Column("HOWWO")]
		public HowToCreateBusObj HowToCreateWO { get; set; }
		[Column("HOWCASE")]
		public HowToCreateBusObj HowToCreateCase { get; set; }
		[Column("HOWINSP")]
		public HowToCreateBusObj HowToCreateInsp { get; set; }
		[Column("HOWOOC")]
		public HowToCreateBusObj HowToCreateOOC { get; set; }
		[Column("WHENWO")]
		public WhenToCreateBusObj WhenToCreateWO { get; set; }
		[Column("WHENCASE")]
		public WhenToCreateBusObj WhenToCreateCase { get; set; }
		[Column("WHENINSP")]
		public WhenToCreateBusObj WhenToCreateInsp { get; set; }
		[Column("WHENOOC")]
		public WhenToCreateBusObj WhenToCreateOOC { get; set; }
		[Column("ASSETTYPE")]
		public IAssetType AssetType
		{
			get { return m_AssetType; }
		}
		[Column("ASSETINSPTYPE")]
		public int AssetInspType { get; set; }
		[Column("OOCTYPE")]
		public ILineItemSetup OOCType
		{
			get { return m_OOCType; }
		}
		[Column("ACCTREQ")]
		public bool IsAccountRequired { get; set; }
		[Column("DETAILPAGE")]
		public string DetailPage
		{
			get { return m_DetailPage; }
			set { m_DetailPage = value; }
		}

		IServiceRequestTypeDetailPageCollection IServiceRequestType.ServiceRequestType
		{
			get { return m_DetailPages; }
		}

		public bool ProcessCollectionsRecursively { get; set; }

		/// <summary>
		/// The employees e-mailed about requests of the type, saved with it.
		/// </summary>
		public IServiceRequestTypeMailingListCollection MailingList
		{
			get { return Rows(ref m_MailingList); }
		}

		/// <summary>
		/// The impacts a request of the type can have, saved with it.
		/// </summary>
		public IServiceRequestImpactCollection Impacts
		{
			get { return Rows(ref m_Impacts); }
		}

		/// <summary>
		/// The severities a request of the type can have, saved with it.
		/// </summary>
		public IServiceRequestSeverityCollection Severities
		{
			get { return Rows(ref m_Severities); }
		}

		/// <summary>
		/// The rows of this type, loaded when first asked for or when the type's key changed.
		/// </summary>
		T Rows<T>(ref T oRows) where T : Component, IRequestTypeRows, new()
		{
			if (oRows == null || oRows.RequestTypeKey != RequestTypeKey)
			{
				oRows = new T();
				oRows.CurrentUser = CurrentUser;
				oRows.RequestTypeKey = RequestTypeKey;
				// a type not saved yet has no rows to load
				if (RequestTypeKey > 0)
				{
					oRows.Load();
				}
			}
			return oRows;
		}

		/// <summary>
		/// Saves the rows of the type that were asked for.
		/// </summary>
		Result SaveRows()
		{
			Result res = Result.Success;
			foreach (IRequestTypeRows oRows in new IRequestTypeRows[] { m_MailingList, m_Impacts, m_Severities })
			{
				// rows never asked for are left as they are stored
				if (oRows != null)
				{
					res += oRows.Save(RequestTypeKey);
				}
			}
			return res;
		}

		public User UserInfo
		{
			get { return CurrentUser; }
		}

		/// <summary>
		/// In force today: effective (or no date) and not expired.
		/// </summary>
		public bool IsEffective
		{
			get
			{
				return EffectiveDate <= ServerApplication.GetDateNow() && (ExpireDate == DateTime.MinValue || ExpireDate >= ServerApplication.GetDateNow().Date);
			}
		}

		public Result CalculateScheduleDueDate(DateTime start, out DateTime due)
		{
			return Due(start, ScheduleByDays, ScheduleByHours, out due);
		}

		public Result CalculateInspStartDueDate(DateTime start, out DateTime due)
		{
			return Due(start, StartByDays, StartByHours, out due);
		}

		public Result CalculateInspCompDueDate(DateTime start, out DateTime due)
		{
			return Due(start, CompleteByDays, CompleteByHours, out due);
		}

		public Result CalculateResolveDueDate(DateTime start, out DateTime due)
		{
			return Due(start, ResolveByDays, ResolveByHours, out due);
		}

		/// <summary>
		/// The start plus a target of days and hours; no target gives no date. Days the
		/// type is not valid on (weekdays or weekends) are not counted.
		/// </summary>
		Result Due(DateTime start, int days, int hours, out DateTime due)
		{
			due = DateTime.MinValue;
			if (days <= 0 && hours <= 0)
			{
				// no target: the request has no due date
				return Result.Success;
			}
			due = start.AddHours(hours);
			int nCounted = 0;
			while (nCounted < days)
			{
				due = due.AddDays(1);
				bool bWeekend = due.DayOfWeek == DayOfWeek.Saturday || due.DayOfWeek == DayOfWeek.Sunday;
				bool bValid = ValidOnWeekday;
				if (bWeekend)
				{
					// weekends count when the type is valid on them, or on no weekday
					bValid = ValidOnWeekend || !ValidOnWeekday;
				}
				if (bValid)
				{
					nCounted++;
				}
			}
			return Result.Success;
		}

		/// <summary>
		/// Adds the type, and with ProcessCollectionsRecursively the detail page links queued on it.
		/// </summary>
		public override Result Add()
		{
			if (ProcessCollectionsRecursively)
			{
				// the type's page is the last one queued, as an existing type's is the last one linked
				foreach (ServiceRequestTypeDetailPage oLink in m_DetailPages)
				{
					DetailPage = oLink.DetailPageKey.ClassName;
				}
			}
			Result res = base.Add();
			if (res.IsSuccess)
			{
				res += SaveRows();
			}
			if (res.IsSuccess && ProcessCollectionsRecursively)
			{
				// the links queued before the type had its key are added now
				foreach (ServiceRequestTypeDetailPage oLink in m_DetailPages)
				{
					oLink.CurrentUser = CurrentUser;
					oLink.ServiceRequestType = this;
					res += oLink.Add();
				}
				m_DetailPages.Clear();
			}
			return res;
		}

		public override Result Update()
		{
			Result res = base.Update();
			if (res.IsSuccess)
			{
				res += SaveRows();
			}
			return res;
		}

		/// <summary>
		/// Deletes the type with the rows of its own that other tables keep: its detail
		/// page links, mailing list, impacts and severities.
		/// </summary>
		public override Result Delete()
		{
			return DeleteWithRows("PROBKEY", RequestTypeKey, new string[] { "PROBDETAILPAGE", "PROBMAIL", "PROBIMPACT", "PROBSEVERITY" });
		}

		public override Result Clear()
		{
			Result res = base.Clear();
			m_Category = new RequestTypeCategory();
			m_AssetType = new AssetTypeDefinition();
			m_OOCType = new LineItemSetup();
			m_DetailPages = new ServiceRequestTypeDetailPageCollection();
			m_MailingList = null;
			m_Resolution = new Resolution();
			m_Impacts = null;
			m_Severities = null;
			return res;
		}

		/// <summary>
		/// The types whose description holds the keyword: PROBCODE, CATEGORY.
		/// </summary>
		public Result SearchByDescription(string keyword, out DataSet rows)
		{
			return Search("SELECT PROBCODE, CATEGORY FROM PROBLEM WHERE PROBDESC LIKE @kw", keyword, out rows);
		}

		/// <summary>
		/// The types whose code holds the keyword: PROBCODE, CATEGORY.
		/// </summary>
		public Result SearchByType(string keyword, out DataSet rows)
		{
			return Search("SELECT PROBCODE, CATEGORY FROM PROBLEM WHERE PROBCODE LIKE @kw", keyword, out rows);
		}
	}

	/// <summary>
	/// The module's access rights that its screens check (ACCESSRIGHT.ACCESSID).
	/// </summary>
	public static class Constants
	{
		public enum AccessTokens
		{
			USER_REQTYPE_CREATECATEGORY = 17101,
			USER_REQTYPE_UPDATECATEGORY = 17102,
			USER_REQTYPE_DELETECATEGORY = 17103,
			USER_REQTYPE_CREATE = 17104,
			USER_REQTYPE_UPDATE = 17105,
			USER_REQTYPE_DELETE = 17106
		}
	}
}
