using System;
using System.Collections.Generic;
using System.Data;
using Welririx.AssetManagement;
using Welririx.Billing;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.GISLib;
using Welririx.Property;
using Welririx.Resources;
using Welririx.ResourcesManager.Scheduling;

namespace Welririx.CRM
{
	/// <summary>
	/// A service request recorded for a caller: what, where, who took it and who works on
	/// it, its dates and due dates, and its calls.
	/// </summary>
	public interface IServiceRequest : IComponent
	{
		int ServiceRequestNumber { get; set; }
		IServiceRequestType RequestType { get; }
		IPriority Priority { get; set; }
		IResponsibility Responsibility { get; set; }
		IProject Project { get; set; }
		IAddress Address { get; }
		string Location { get; set; }
		double XCoordinate { get; set; }
		double YCoordinate { get; set; }
		IAccount Account { get; }
		IAsset Asset { get; }
		IParcel Parcel { get; set; }
		IPropertyInformation PropertyKey { get; set; }
		IEmployee TakenBy { get; set; }
		IEmployee Inspector { get; set; }
		IResolution Resolution { get; set; }
		string Comments { get; set; }
		int NumberOfCallsReceived { get; set; }
		bool IsContactRequested { get; set; }
		bool EmailNotice { get; set; }
		DateTime InitiatedDateTime { get; set; }
		DateTime IncidentDateTime { get; set; }
		DateTime ScheduledStartDateTime { get; set; }
		DateTime ScheduledDueDateTime { get; set; }
		DateTime StartDateTime { get; set; }
		DateTime InspectedDateTime { get; set; }
		DateTime InspectionStartDueDateTime { get; set; }
		DateTime InspCompDueDateTime { get; set; }
		DateTime ResolutionDueDateTime { get; set; }
		DateTime ResolvedDateTime { get; set; }
		bool IsResolved { get; set; }
		bool WasInspected { get; set; }
		bool HasCase { get; set; }
		bool HasAssetInsp { get; set; }
		bool HasOOC { get; set; }
		bool HasWO { get; set; }
		bool HasIncompleteWork { get; set; }
		/// <summary>
		/// "Y" while the request is out with the mobile inspectors.
		/// </summary>
		string IsMobile { get; set; }
		bool IsAssigned { get; set; }
		DateTime DueDateTime { get; set; }
		IServiceRequest LinkedServiceRequest { get; }
		/// <summary>
		/// The calls received about the request, loaded when first read.
		/// </summary>
		ICustomerCallCollection CustomerCalls { get; }
		/// <summary>
		/// The request's inspection log, loaded when first read.
		/// </summary>
		IServiceRequestLogCollection Logs { get; }
		/// <summary>
		/// Links each request of the list to the request linkTo (1 unlinks them); a
		/// link that cannot be made is told in message.
		/// </summary>
		Result LinkServiceRequest(System.Collections.IEnumerable requestNumbers, int linkTo, ref string message);
		Result SetServiceRequestNotMobile();
		bool HasResourceUsage();
		Result Clear();
		Result ClearAgencyChildren();
		Result DuplicateFrom(IServiceRequest source);
		Result GetPrimaryCall(ref ICustomerCall call);
		Result GetAllDetailPageRecords(ref IDetailPageCollection pages);
		bool LocationValidForRequestType();
		Result CalculateDueDates();
		string CreateScheduleMessage();
		string CreateInspectMessage();
		string CreateResolveMessage();
		Result SaveSubmittedRequestAndCustCall(ICustomerCall call, ref List<AssociatedItems> items);
		Result ChangeScheduleStartDateTime(System.Collections.IEnumerable requestNumbers, DateTime start);
		Result ProcessesDataMiners(string name, string kind);
		bool CheckEmpSchedule(DateTime start, DateTime end);
		bool CheckFleetSchedule(DateTime start, DateTime end);
		bool CheckPlantEquipSchedule(DateTime start, DateTime end);
		bool CheckVehicleSchedule(DateTime start, DateTime end);
		/// <summary>
		/// The scheduled end of the inspection: the end of the request's schedule.
		/// </summary>
		DateTime ScheduledInspCompDateTime { get; }
		Result AssignInspector(System.Collections.IEnumerable requestNumbers, string inspector, DateTime scheduledOn);
		Result ChangeResponsibility(System.Collections.IEnumerable requestNumbers, string responsibility);
		Result ChangePriority(System.Collections.IEnumerable requestNumbers, string priority);
		/// <summary>
		/// The attachments linked to the request, loaded when first read.
		/// </summary>
		IServiceRequestAttachmentsCollection LinkedAttachments { get; }
		/// <summary>
		/// Saves the request and adds to items the outputs its type makes now.
		/// </summary>
		Result Update(ref List<AssociatedItems> items);
		/// <summary>
		/// The costs of each kind spent on the request, loaded when first read.
		/// </summary>
		ILaborInspectionCostCollection LaborInspectionCosts { get; }
		IContractorInspectionCostCollection ContractorInspectionCosts { get; }
		IFleetEquipmentInspectionCostCollection FleetEquipmentInspectionCosts { get; }
		IPlantEquipmentInspectionCostCollection PlantEquipmentInspectionCosts { get; }
		IVehicleInspectionCostCollection VehicleInspectionCosts { get; }
		IToolInspectionCostCollection ToolInspectionCosts { get; }
		IExtraItemInspectionCostCollection ExtraItemInspectionCosts { get; }
		IMaterialInspectionCostCollection MaterialInspectionCosts { get; }
		/// <summary>
		/// One row a cost of the request, every kind: gcSummarySROrdinal (the kind's
		/// letter and the cost key, "L42"), gcSummaryType, gcSummaryResource, gcSummaryQuantity,
		/// gcSummaryRate, gcSummaryChargeFrom, gcSummaryChargeTo, gcSummaryCost.
		/// </summary>
		Result SummarizeServiceRequestCosts(out System.Data.DataSet costs, string costingMethod);
	}

	[Table("CUSTPROB")]
	public class ServiceRequest : AssignedComponent, IServiceRequest
	{
		ServiceRequestType m_RequestType = new ServiceRequestType();
		Address m_Address = new Address();
		Account m_Account = new Account();
		Asset m_Asset = new Asset();
		Welririx.Property.Parcel m_Parcel;
		PropertyInformation m_Property;
		Employee m_TakenBy;
		Employee m_Inspector;
		Resolution m_Resolution;

		[Column("SERVNO", Key = true)]
		public int ServiceRequestNumber { get; set; }
		[Column("PROBKEY")]
		public IServiceRequestType RequestType
		{
			get { return m_RequestType; }
		}
		[Column("ADDRKEY")]
		public IAddress Address
		{
			get { return m_Address; }
		}
		[Column("LOCATION")]
		public string Location { get; set; }
		[Column("XCOORD")]
		public double XCoordinate { get; set; }
		[Column("YCOORD")]
		public double YCoordinate { get; set; }
		[Column("ACCTKEY")]
		public IAccount Account
		{
			get { return m_Account; }
		}
		[Column("ASSETKEY")]
		public IAsset Asset
		{
			get { return m_Asset; }
		}
		[Column("PARCELKEY")]
		public IParcel Parcel
		{
			get { return SubComponent.Of(ref m_Parcel); }
			set { m_Parcel = value as Welririx.Property.Parcel; }
		}
		[Column("PROPKEY")]
		public IPropertyInformation PropertyKey
		{
			get { return SubComponent.Of(ref m_Property); }
			set { m_Property = value as PropertyInformation; }
		}
		[Column("TAKENBY")]
		public IEmployee TakenBy
		{
			get { return SubComponent.Of(ref m_TakenBy); }
			set { m_TakenBy = value as Employee; }
		}
		[Column("INSPECTOR")]
		public IEmployee Inspector
		{
			get { return SubComponent.Of(ref m_Inspector); }
			set { m_Inspector = value as Employee; }
		}
		[Column("RESOLUTION")]
		public IResolution Resolution
		{
			get { return SubComponent.Of(ref m_Resolution); }
			set { m_Resolution = value as Resolution; }
		}
		[Column("COMMENTS")]
		public string Comments { get; set; }
		[Column("NUMCALLS")]
		public int NumberOfCallsReceived { get; set; }
		[Column("CONTACTREQ")]
		public bool IsContactRequested { get; set; }
		[Column("EMAILNOTICE")]
		public bool EmailNotice { get; set; }
		[Column("SOURCE")]
		public string Source { get; set; }
		[Column("AREA")]
		public string Area { get; set; }
		[Column("SUBAREA")]
		public string SubArea { get; set; }
		[Column("DISTRICT")]
		public string District { get; set; }
		[Column("MAPNO")]
		public string MapNumber { get; set; }
		[Column("INITDATE")]
		public DateTime InitiatedDateTime { get; set; }
		[Column("INCDATE")]
		public DateTime IncidentDateTime { get; set; }
		[Column("SCHSTART")]
		public DateTime ScheduledStartDateTime { get; set; }
		[Column("SCHDUE")]
		public DateTime ScheduledDueDateTime { get; set; }
		[Column("STARTDATE")]
		public DateTime StartDateTime { get; set; }
		[Column("INSPDATE")]
		public DateTime InspectedDateTime { get; set; }
		[Column("INSPSTARTDUE")]
		public DateTime InspectionStartDueDateTime { get; set; }
		[Column("INSPCOMPDUE")]
		public DateTime InspCompDueDateTime { get; set; }
		[Column("RESDUEDATE")]
		public DateTime ResolutionDueDateTime { get; set; }
		[Column("RESOLVEDDATE")]
		public DateTime ResolvedDateTime { get; set; }
		[Column("ISRESOLVED")]
		public bool IsResolved { get; set; }
		[Column("WASINSPECTED")]
		public bool WasInspected { get; set; }
		[Column("HASCASE")]
		public bool HasCase { get; set; }
		[Column("HASASSETINSP")]
		public bool HasAssetInsp { get; set; }
		[Column("HASOOC")]
		public bool HasOOC { get; set; }
		[Column("HASWO")]
		public bool HasWO { get; set; }
		[Column("INCOMPLETEWORK")]
		public bool HasIncompleteWork { get; set; }
		[Column("ISMOBILE")]
		public string IsMobile { get; set; }
		[Column("ISASSIGNED")]
		public bool IsAssigned { get; set; }
		[Column("DUEDATE")]
		public DateTime DueDateTime { get; set; }
		[Column("LINKEDSERVNO")]
		public IServiceRequest LinkedServiceRequest
		{
			get
			{
				if (m_Linked == null)
				{
					// no request linked: the "none" key
					SubComponent.Unloaded(ref m_Linked).ServiceRequestNumber = 1;
				}
				return m_Linked;
			}
		}
		ServiceRequest m_Linked;

		CustomerCallCollection m_Calls;
		public ICustomerCallCollection CustomerCalls
		{
			get { return Records(ref m_Calls); }
		}

		ServiceRequestLogCollection m_Logs;
		public IServiceRequestLogCollection Logs
		{
			get { return Records(ref m_Logs); }
		}

		/// <summary>
		/// The request's own rows of one kind that the field holds: at the first read, a
		/// new collection of them.
		/// </summary>
		T Records<T>(ref T oField) where T : Component, IServiceRequestRecords, new()
		{
			if (oField == null)
			{
				Result res = Result.Success;
				oField = LoadRecords(new T(), ref res);
			}
			return oField;
		}

		/// <summary>
		/// Readies a collection of the request's own rows for the signed-in user; it is
		/// loaded only when the request has been saved (a number above 1). A failure to load is
		/// added to res.
		/// </summary>
		T LoadRecords<T>(T records, ref Result res) where T : Component, IServiceRequestRecords
		{
			records.CurrentUser = CurrentUser;
			records.ServiceRequest = ServiceRequestNumber;
			if (ServiceRequestNumber > 1)
			{
				Result resLoad = records.Load();
				if (!resLoad.IsSuccess)
				{
					res += resLoad;
				}
			}
			return records;
		}

		/// <summary>
		/// Links each request of the list to the request linkTo (1 unlinks them). A request
		/// to link to that does not exist, or a request linked to itself, is told in message.
		/// </summary>
		public Result LinkServiceRequest(System.Collections.IEnumerable requestNumbers, int linkTo, ref string message)
		{
			ServiceRequest oTarget = new ServiceRequest();
			oTarget.CurrentUser = CurrentUser;
			oTarget.AutoLoad = false;
			oTarget.ServiceRequestNumber = linkTo;
			if (linkTo > 1)
			{
				// The request linked to must exist; 1 (no request) unlinks
				Result resTarget = oTarget.LoadByKey();
				if (!resTarget.IsSuccess || !oTarget.IsLoaded)
				{
					message = "Service request " + linkTo + " does not exist.";
					return Result.Success;
				}
			}
			string sMessage = message;
			Result res = ChangeEach(requestNumbers, delegate(ServiceRequest oRequest)
			{
				if (oRequest.ServiceRequestNumber == linkTo)
				{
					// the others of the list are linked all the same
					sMessage = "A service request cannot be linked to itself.";
				}
				else
				{
					oRequest.LinkedServiceRequest.ServiceRequestNumber = linkTo;
				}
				return Result.Success;
			});
			message = sMessage;
			return res;
		}

		/// <summary>
		/// Checks a request in from the mobile inspectors: it is no longer mobile. A request
		/// known only by its number is read first.
		/// </summary>
		public Result SetServiceRequestNotMobile()
		{
			Result res = Result.Success;
			if (!IsLoaded)
			{
				res = LoadByKey();
			}
			IsMobile = "N";
			if (res.IsSuccess)
			{
				res = Update();
			}
			return res;
		}

		/// <summary>
		/// True when resources (labour, equipment, materials …) are recorded against the
		/// request.
		/// </summary>
		public bool HasResourceUsage()
		{
			DataSet oCosts;
			Result res = SummarizeServiceRequestCosts(out oCosts, null);
			return res.IsSuccess && oCosts.Tables[0].Rows.Count > 0;
		}

		/// <summary>
		/// Empties the request's columns and gives it new sub-components and no calls or
		/// log entries; the request type keeps its AutoLoad setting.
		/// </summary>
		public override Result Clear()
		{
			Result res = base.Clear();
			bool bAutoLoad = m_RequestType.AutoLoad;
			m_RequestType = new ServiceRequestType();
			m_RequestType.AutoLoad = bAutoLoad;
			m_Address = new Address();
			m_Account = new Account();
			m_Asset = new Asset();
			m_Calls = null;
			m_Logs = null;
			return res;
		}

		/// <summary>
		/// Deletes the request with the rows of its own that other tables keep: its calls,
		/// log entries, inspections, attachment and incident links, costs and bookings.
		/// </summary>
		public override Result Delete()
		{
			return DeleteWithRows("SERVNO", ServiceRequestNumber, new string[] { "CUSTCALL", "SRLOG", "SRINSP", "SRATTACH", "INCSERVREQ", "LABORCOST",
				"CONTRACTORCOST", "FLEETCOST", "PLANTCOST", "VEHICLECOST", "TOOLCOST", "EXTRAITEMCOST", "MATERIALCOST", "EMPSCHED", "FEQSCHED", "PEQSCHED", "VEHSCHED" });
		}

		/// <summary>
		/// Drops the agency's detail page values; the stand-in keeps none.
		/// </summary>
		public Result ClearAgencyChildren()
		{
			return Result.Success;
		}

		/// <summary>
		/// Copies what a new request repeats of another: what, where, who and its texts.
		/// </summary>
		public Result DuplicateFrom(IServiceRequest source)
		{
			ServiceRequest oFrom = (ServiceRequest)source;
			CopyColumns(oFrom);
			m_RequestType = oFrom.m_RequestType;
			m_Address = oFrom.m_Address;
			m_Account = oFrom.m_Account;
			m_Asset = oFrom.m_Asset;
			// the copy is a new request, with its one call
			ServiceRequestNumber = 0;
			NumberOfCallsReceived = 1;
			return Result.Success;
		}

		/// <summary>
		/// The request's primary call; NoDataFound when it has none.
		/// </summary>
		public Result GetPrimaryCall(ref ICustomerCall call)
		{
			CustomerCallCollection oCalls = new CustomerCallCollection();
			oCalls.CurrentUser = CurrentUser;
			oCalls.ServiceRequest = ServiceRequestNumber;
			Result res = oCalls.Load();
			foreach (CustomerCall oFound in oCalls)
			{
				if (oFound.IsPrimaryCaller)
				{
					call = oFound;
					return Result.Success;
				}
			}
			if (res.IsSuccess)
			{
				// the calls were read, but none is the primary one
				res = Result.NoDataFound;
			}
			return res;
		}

		/// <summary>
		/// The detail pages of the request's type.
		/// </summary>
		public Result GetAllDetailPageRecords(ref IDetailPageCollection pages)
		{
			DetailPageCollection oPages = new DetailPageCollection();
			oPages.CurrentUser = CurrentUser;
			ServiceRequestTypeDetailPageCollection oLinks = new ServiceRequestTypeDetailPageCollection();
			oLinks.CurrentUser = CurrentUser;
			oLinks.ServiceRequestType = RequestType.RequestTypeKey;
			Result res = Result.NoDataFound;
			if (RequestType.RequestTypeKey > 0)
			{
				res = oLinks.Load();
			}
			foreach (ServiceRequestTypeDetailPage oLink in oLinks)
			{
				if (oLink.DetailPageKey.DetailPageKey > 0)
				{
					oPages.Add((DetailPage)oLink.DetailPageKey);
				}
			}
			pages = oPages;
			if (res.IsSuccess)
			{
				res = Result.Success;
			}
			return res;
		}

		/// <summary>
		/// False when the type needs a location and the request has no address, asset,
		/// parcel, property or map point.
		/// </summary>
		public bool LocationValidForRequestType()
		{
			return !RequestType.IsAddressRequired || Address.AddressKey > 1 || Asset.AssetKey > 1 || Parcel.ParcelKey > 1
				|| PropertyKey.PropertyKey > 1 || XCoordinate != 0 || YCoordinate != 0 || !string.IsNullOrEmpty(Location);
		}

		/// <summary>
		/// Works out the due dates from the request's start and its type's targets.
		/// </summary>
		public Result CalculateDueDates()
		{
			Result res = Result.Success;
			if (RequestType.RequestTypeKey <= 0)
			{
				// a type known only by its code is read first
				res = RequestType.LoadByID();
			}
			if (!res.IsSuccess)
			{
				return res;
			}
			DateTime dtStart = InitiatedDateTime;
			if (dtStart == DateTime.MinValue)
			{
				// a request not yet initiated counts from now
				dtStart = ServerApplication.GetDateNow();
			}
			DateTime dtDue;
			RequestType.CalculateScheduleDueDate(dtStart, out dtDue);
			ScheduledDueDateTime = dtDue;
			RequestType.CalculateInspStartDueDate(dtStart, out dtDue);
			InspectionStartDueDateTime = dtDue;
			RequestType.CalculateInspCompDueDate(dtStart, out dtDue);
			InspCompDueDateTime = dtDue;
			RequestType.CalculateResolveDueDate(dtStart, out dtDue);
			ResolutionDueDateTime = dtDue;
			DueDateTime = dtDue;
			return Result.Success;
		}

		/// <summary>
		/// The line that tells when the request is due to be scheduled.
		/// </summary>
		public string CreateScheduleMessage()
		{
			return DueMessage("Schedule", ScheduledDueDateTime);
		}

		/// <summary>
		/// The line that tells when the request's inspection is due to be complete.
		/// </summary>
		public string CreateInspectMessage()
		{
			return DueMessage("Inspect", InspCompDueDateTime);
		}

		/// <summary>
		/// The line that tells when the request is due to be resolved.
		/// </summary>
		public string CreateResolveMessage()
		{
			return DueMessage("Resolve", ResolutionDueDateTime);
		}

		/// <summary>
		/// "What by" the due date and time, or "no target" when there is none.
		/// </summary>
		static string DueMessage(string sWhat, DateTime dtDue)
		{
			if (dtDue == DateTime.MinValue)
			{
				return sWhat + " by: no target";
			}
			return sWhat + " by " + dtDue.ToString("yyyy-MM-dd HH:mm");
		}

		/// <summary>
		/// Saves the request (a new one when its number is 0, not mobile) and its call, in
		/// one transaction. An account typed in by its number is saved as that account; an unknown
		/// number saves nothing (1053000, the invalid account). A new request's save adds to items
		/// the outputs its type makes at the first save.
		/// </summary>
		public Result SaveSubmittedRequestAndCustCall(ICustomerCall call, ref List<AssociatedItems> items)
		{
			// The account number typed on the request page is turned into its account's key
			string sAccountNumber = Account.Number.Trim();
			if (sAccountNumber != "")
			{
				Account oAccount = new Account();
				oAccount.CurrentUser = CurrentUser;
				oAccount.Number = sAccountNumber;
				Result resLoad = oAccount.LoadByID();
				if (!resLoad.IsSuccess || !oAccount.IsLoaded)
				{
					return new Result(1053000, ResultSeverity.Error, "The account " + sAccountNumber + " does not exist.");
				}
				Account.AccountKey = oAccount.AccountKey;
			}
			Result res = BeginTransaction("SaveSubmittedRequest");
			if (!res.IsSuccess)
			{
				return res;
			}
			// A request already saved is saved again; a new one is added
			bool bInitialSave = ServiceRequestNumber <= 1;
			if (!bInitialSave)
			{
				res = Update();
			}
			else
			{
				IsMobile = "N";
				res = Add();
			}
			if (res.IsSuccess)
			{
				call.ServiceRequest.ServiceRequestNumber = ServiceRequestNumber;
				if (((CustomerCall)call).CustomerCallKey > 0)
				{
					res = call.Update();
				}
				else
				{
					res = call.Add();
				}
			}
			if (res.IsSuccess)
			{
				res = CommitTransaction("SaveSubmittedRequest");
				if (res.IsSuccess && items != null)
				{
					AddOutputs(items, bInitialSave, false, false);
				}
				return res;
			}
			RollBackTransaction("SaveSubmittedRequest");
			return res;
		}

		/// <summary>
		/// Sets the scheduled start of each request and saves it.
		/// </summary>
		public Result ChangeScheduleStartDateTime(System.Collections.IEnumerable requestNumbers, DateTime start)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest oRequest)
			{
				oRequest.ScheduledStartDateTime = start;
				return Result.Success;
			});
		}

		/// <summary>
		/// The GIS data miners fill request fields from the map; there is no map here.
		/// </summary>
		public Result ProcessesDataMiners(string name, string kind)
		{
			return Result.Success;
		}

		/// <summary>
		/// True when this request has an employee booked outside the given times (EMPSCHED).
		/// </summary>
		public bool CheckEmpSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("EMPSCHED", start, end);
		}

		/// <summary>
		/// True when this request has a fleet equipment unit booked outside the given times
		/// (FEQSCHED).
		/// </summary>
		public bool CheckFleetSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("FEQSCHED", start, end);
		}

		/// <summary>
		/// True when this request has a plant equipment unit booked outside the given times
		/// (PEQSCHED).
		/// </summary>
		public bool CheckPlantEquipSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("PEQSCHED", start, end);
		}

		/// <summary>
		/// True when this request has a vehicle booked outside the given times (VEHSCHED).
		/// </summary>
		public bool CheckVehicleSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("VEHSCHED", start, end);
		}

		/// <summary>
		/// Counts the stored bookings of the table for this request that fall outside the
		/// times: one starting before the start or ending after the end, as the viewer removes
		/// them when the schedule changes.
		/// </summary>
		bool CheckSchedule(string sTable, DateTime dtStart, DateTime dtEnd)
		{
			DBParameterCollection oParameters = new DBParameterCollection();
			oParameters["@servno"] = ServiceRequestNumber;
			oParameters["@start"] = dtStart;
			oParameters["@end"] = dtEnd;
			// Dates are stored as sortable text (yyyy-MM-dd HH:mm:ss), so they compare as text.
			string sSQL = "SELECT COUNT(*) FROM " + sTable + " WHERE SERVNO = @servno AND (STARTDATE < @start OR COMPDATE > @end)";
			int nCount = Converter.CastToInt(Provider.Scalar(sSQL, oParameters));
			return nCount > 0;
		}

		#region dispatch: the changes the dispatch and to-do lists make to the ticked requests
		/// <summary>
		/// The scheduled end of the inspection: the end of the request's schedule.
		/// </summary>
		public DateTime ScheduledInspCompDateTime
		{
			get { return ScheduledDueDateTime; }
		}

		/// <summary>
		/// Hands each request to the inspector for the date (DateTime.MinValue: none); an
		/// empty inspector unassigns it. The earlier inspector's bookings for the request give way
		/// to a booking of the new inspector on that date.
		/// </summary>
		public Result AssignInspector(System.Collections.IEnumerable requestNumbers, string inspector, DateTime scheduledOn)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest oRequest)
			{
				EmployeeScheduleCollection oBookings = new EmployeeScheduleCollection();
				oBookings.CurrentUser = CurrentUser;
				oBookings.ServiceRequestNumber = oRequest.ServiceRequestNumber;
				oBookings.Employee = oRequest.Inspector.EmployeeID;
				Result res = Result.Success;
				if (!string.IsNullOrEmpty(oBookings.Employee))
				{
					res = oBookings.Load();
				}
				if (res.IsSuccess)
				{
					res = oBookings.Delete();
				}
				oRequest.Inspector.EmployeeID = inspector ?? "";
				oRequest.IsAssigned = !string.IsNullOrEmpty(inspector);
				oRequest.ScheduledStartDateTime = scheduledOn;
				if (res.IsSuccess && oRequest.IsAssigned && scheduledOn != DateTime.MinValue)
				{
					EmployeeSchedule oBooking = new EmployeeSchedule();
					oBooking.CurrentUser = CurrentUser;
					oBooking.ScheduledStartDateTime = scheduledOn;
					oBooking.ScheduledCompletionDateTime = scheduledOn;
					oBooking.Employee.EmployeeID = inspector;
					oBooking.ServiceRequestNumber.PrimaryKey = oRequest.ServiceRequestNumber;
					res = oBooking.Add();
				}
				return res;
			});
		}

		/// <summary>
		/// Gives each request to the responsibility of that code.
		/// </summary>
		public Result ChangeResponsibility(System.Collections.IEnumerable requestNumbers, string responsibility)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest oRequest)
			{
				oRequest.Responsibility.Code = responsibility;
				return Result.Success;
			});
		}

		/// <summary>
		/// Gives each request the priority of that code.
		/// </summary>
		public Result ChangePriority(System.Collections.IEnumerable requestNumbers, string priority)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest oRequest)
			{
				oRequest.Priority.Code = priority;
				return Result.Success;
			});
		}

		/// <summary>
		/// Loads each request of the list, changes it and saves it, all in one transaction.
		/// </summary>
		Result ChangeEach(System.Collections.IEnumerable requestNumbers, Func<ServiceRequest, Result> change)
		{
			Result res = BeginTransaction("ChangeServiceRequests");
			foreach (object oNumber in requestNumbers)
			{
				// After a failure the rest are neither changed nor saved
				ServiceRequest oRequest = new ServiceRequest();
				oRequest.CurrentUser = CurrentUser;
				oRequest.ServiceRequestNumber = Converter.CastToInt(oNumber);
				if (res.IsSuccess)
				{
					res = oRequest.LoadByKey();
				}
				if (res.IsSuccess && !res.IsNoDataFound)
				{
					res = change(oRequest);
				}
				if (res.IsSuccess && !res.IsNoDataFound)
				{
					res = oRequest.Update();
				}
			}
			if (res.IsSuccess)
			{
				return CommitTransaction("ChangeServiceRequests");
			}
			RollBackTransaction("ChangeServiceRequests");
			return res;
		}
		#endregion
		ServiceRequestAttachmentsCollection m_Attachments;
		public IServiceRequestAttachmentsCollection LinkedAttachments
		{
			get { return Records(ref m_Attachments); }
		}

		/// <summary>
		/// Saves the request, resolved once it has a resolution code (now, when it has no
		/// resolved time), and adds to items the outputs its type allows and makes at the point
		/// reached by this save: its inspection or its resolution.
		/// </summary>
		public Result Update(ref List<AssociatedItems> items)
		{
			if (!IsResolved && Resolution.Code.Trim() != "")
			{
				IsResolved = true;
				if (ResolvedDateTime == DateTime.MinValue)
				{
					ResolvedDateTime = ServerApplication.GetDateNow();
				}
			}
			// what this save records: an inspection or a resolution not saved before
			bool bInspected = WasInspected && IsDataChanged("WasInspected");
			bool bResolved = IsResolved && IsDataChanged("IsResolved");
			Result res = Update();
			if (!res.IsSuccess || items == null)
			{
				return res;
			}
			AddOutputs(items, false, bInspected, bResolved);
			return res;
		}

		/// <summary>
		/// Adds to items the outputs the type makes at the point a save reached (its first
		/// save, its inspection or its resolution). An automatic output is made by its licensed
		/// module and listed with that module's answer; one on prompt is listed unmade, to be asked
		/// about, and meets its licence when the user chooses to create it.
		/// </summary>
		void AddOutputs(List<AssociatedItems> items, bool bInitialSave, bool bInspected, bool bResolved)
		{
			IServiceRequestType oType = RequestType;
			AssociatedItems oItem = new AssociatedItems();
			oItem.oServiceRequest = this;
			bool bMade = false;
			if (Makes(oType.AllowWorkOrder, oType.HowToCreateWO, oType.WhenToCreateWO, bInitialSave, bInspected, bResolved))
			{
				oItem.oWorkOrder = new Welririx.WorkManagement.WorkOrder();
				oItem.oWorkOrder.CurrentUser = CurrentUser;
				oItem.oResWorkOrder = Refusal(oType.HowToCreateWO, "Work Management", "work order");
				bMade = true;
			}
			if (Makes(oType.AllowCase, oType.HowToCreateCase, oType.WhenToCreateCase, bInitialSave, bInspected, bResolved))
			{
				oItem.oCase = new Welririx.CDR.CodeEnforcement.Case();
				oItem.oCase.CurrentUser = CurrentUser;
				oItem.oResCase = Refusal(oType.HowToCreateCase, "CDR Code Enforcement", "case");
				bMade = true;
			}
			if (Makes(oType.AllowAssetInsp, oType.HowToCreateInsp, oType.WhenToCreateInsp, bInitialSave, bInspected, bResolved))
			{
				oItem.oAssetInsp = new AssetInspection();
				oItem.oAssetInsp.CurrentUser = CurrentUser;
				oItem.oResAssetInsp = Refusal(oType.HowToCreateInsp, "Asset Management", "asset inspection");
				bMade = true;
			}
			if (Makes(oType.AllowOOC, oType.HowToCreateOOC, oType.WhenToCreateOOC, bInitialSave, bInspected, bResolved))
			{
				oItem.oOneoffCharge = new OneoffCharge();
				oItem.oOneoffCharge.CurrentUser = CurrentUser;
				oItem.oResOneoffCharge = Refusal(oType.HowToCreateOOC, "Billing", "one-off charge");
				bMade = true;
			}
			if (bMade)
			{
				items.Add(oItem);
			}
		}

		/// <summary>
		/// Whether the type makes the output at the point this save reached: it is allowed,
		/// made on prompt (Prompt, which the follow-up handler names Ask) or automatically (Auto),
		/// and set for the first save, the inspection or the resolution that was just recorded.
		/// </summary>
		static bool Makes(bool bAllowed, HowToCreateBusObj how, WhenToCreateBusObj when, bool bInitialSave, bool bInspected, bool bResolved)
		{
			bool bMade = false;
			if (how == HowToCreateBusObj.Prompt || how == HowToCreateBusObj.Auto)
			{
				bMade = (when == WhenToCreateBusObj.InitialSave && bInitialSave) || (when == WhenToCreateBusObj.Inspection && bInspected)
					|| (when == WhenToCreateBusObj.Resolution && bResolved);
			}
			return bAllowed && bMade;
		}

		/// <summary>
		/// An automatic output is made by its module, which needs its licence: refused,
		/// the output is not made and the result says why. No result when the licence is held, or
		/// for an output on prompt, which is left as the type's setting for the user to be asked.
		/// </summary>
		Result Refusal(HowToCreateBusObj how, string sLicence, string sWhat)
		{
			Result res = null;
			if (how == HowToCreateBusObj.Auto && !CurrentUser.HasLicense(sLicence))
			{
				res = new Result(1053001, ResultSeverity.Error, Welririx.Core.Users.User.NotLicensed(sWhat, ServiceRequestNumber, sLicence));
			}
			return res;
		}
		#region costs
		LaborInspectionCostCollection m_LaborCosts;
		ContractorInspectionCostCollection m_ContractorCosts;
		FleetEquipmentInspectionCostCollection m_FleetCosts;
		PlantEquipmentInspectionCostCollection m_PlantCosts;
		VehicleInspectionCostCollection m_VehicleCosts;
		ToolInspectionCostCollection m_ToolCosts;
		ExtraItemInspectionCostCollection m_ExtraItemCosts;
		MaterialInspectionCostCollection m_MaterialCosts;


		public ILaborInspectionCostCollection LaborInspectionCosts
		{
			get { return Records(ref m_LaborCosts); }
		}
		public IContractorInspectionCostCollection ContractorInspectionCosts
		{
			get { return Records(ref m_ContractorCosts); }
		}
		public IFleetEquipmentInspectionCostCollection FleetEquipmentInspectionCosts
		{
			get { return Records(ref m_FleetCosts); }
		}
		public IPlantEquipmentInspectionCostCollection PlantEquipmentInspectionCosts
		{
			get { return Records(ref m_PlantCosts); }
		}
		public IVehicleInspectionCostCollection VehicleInspectionCosts
		{
			get { return Records(ref m_VehicleCosts); }
		}
		public IToolInspectionCostCollection ToolInspectionCosts
		{
			get { return Records(ref m_ToolCosts); }
		}
		public IExtraItemInspectionCostCollection ExtraItemInspectionCosts
		{
			get { return Records(ref m_ExtraItemCosts); }
		}
		public IMaterialInspectionCostCollection MaterialInspectionCosts
		{
			get { return Records(ref m_MaterialCosts); }
		}

		/// <summary>
		/// The request's costs of every kind, read afresh. A labour cost with no employee is
		/// a job class's, a contractor's cost with a contract a contracted service's, a unit cost
		/// with no unit (key 1 or less) its type's. The costing method does not change the rows.
		/// </summary>
		public Result SummarizeServiceRequestCosts(out DataSet costs, string costingMethod)
		{
			costs = new DataSet();
			DataTable oRows = costs.Tables.Add();
			oRows.Columns.Add("gcSummarySROrdinal", typeof(string));
			oRows.Columns.Add("gcSummaryType", typeof(string));
			oRows.Columns.Add("gcSummaryResource", typeof(string));
			oRows.Columns.Add("gcSummaryQuantity", typeof(double));
			oRows.Columns.Add("gcSummaryRate", typeof(decimal));
			oRows.Columns.Add("gcSummaryChargeFrom", typeof(DateTime));
			oRows.Columns.Add("gcSummaryChargeTo", typeof(DateTime));
			oRows.Columns.Add("gcSummaryCost", typeof(decimal));
			Result res = Result.Success;
			if (ServiceRequestNumber <= 1)
			{
				// a request not saved yet has no costs
				return res;
			}
			foreach (LaborInspectionCost oCost in LoadRecords(new LaborInspectionCostCollection(), ref res))
			{
				if (oCost.Employee.EmployeeID != "")
				{
					AddCostRow(oRows, "L", "Labor", oCost.Employee.EmployeeID, oCost);
				}
				else
				{
					AddCostRow(oRows, "L", "Job Class", oCost.JobClassification.Code, oCost);
				}
			}
			foreach (ContractorInspectionCost oCost in LoadRecords(new ContractorInspectionCostCollection(), ref res))
			{
				string sType = "Contractor";
				if (oCost.Contract.ContractKey > 1)
				{
					sType = "Service Contract";
				}
				AddCostRow(oRows, "C", sType, oCost.ContractorContact.ContractorId, oCost);
			}
			foreach (FleetEquipmentInspectionCost oCost in LoadRecords(new FleetEquipmentInspectionCostCollection(), ref res))
			{
				AddUnitCostRow(oRows, "F", "Fleet Equipment", oCost.EquipmentType.Code, oCost);
			}
			foreach (PlantEquipmentInspectionCost oCost in LoadRecords(new PlantEquipmentInspectionCostCollection(), ref res))
			{
				AddUnitCostRow(oRows, "P", "Plant Equipment", oCost.EquipmentType.Code, oCost);
			}
			foreach (VehicleInspectionCost oCost in LoadRecords(new VehicleInspectionCostCollection(), ref res))
			{
				AddUnitCostRow(oRows, "V", "Vehicle", oCost.VehicleType.Code, oCost);
			}
			foreach (ToolInspectionCost oCost in LoadRecords(new ToolInspectionCostCollection(), ref res))
			{
				AddCostRow(oRows, "T", "Tool", oCost.Tool.Code, oCost);
			}
			foreach (ExtraItemInspectionCost oCost in LoadRecords(new ExtraItemInspectionCostCollection(), ref res))
			{
				AddCostRow(oRows, "X", "Extra Item", oCost.ExtraItem.Code, oCost);
			}
			foreach (MaterialInspectionCost oCost in LoadRecords(new MaterialInspectionCostCollection(), ref res))
			{
				AddCostRow(oRows, "M", "Materials", oCost.Part.PartNumber, oCost);
			}
			return res;
		}

		/// <summary>
		/// The row of a unit's cost: the unit's ID under sType, or with no unit (key 1 or
		/// less) the type's code under sType + " Type".
		/// </summary>
		static void AddUnitCostRow(DataTable oRows, string sKind, string sType, string sTypeCode, UnitInspectionCost oCost)
		{
			if (oCost.EquipmentUnit.AssetKey > 1)
			{
				AddCostRow(oRows, sKind, sType, oCost.EquipmentUnit.ID, oCost);
			}
			else
			{
				AddCostRow(oRows, sKind, sType + " Type", sTypeCode, oCost);
			}
		}

		/// <summary>
		/// Adds the cost's row; a charge time not set is left empty.
		/// </summary>
		static void AddCostRow(DataTable oRows, string sKind, string sType, string sResource, InspectionCost oCost)
		{
			object oChargeFrom = DBNull.Value;
			object oChargeTo = DBNull.Value;
			if (oCost.ChargeDateTimeStart != DateTime.MinValue)
			{
				oChargeFrom = oCost.ChargeDateTimeStart;
			}
			if (oCost.ChargeDateTimeEnd != DateTime.MinValue)
			{
				oChargeTo = oCost.ChargeDateTimeEnd;
			}
			oRows.Rows.Add(sKind + oCost.CostKey, sType, sResource, oCost.QuantityUsed, oCost.Rate, oChargeFrom, oChargeTo, oCost.TotalCost);
		}
		#endregion
	}

	/// <summary>
	/// The outputs made for a saved request and the results of making them.
	/// </summary>
	public class AssociatedItems
	{
		public IServiceRequest oServiceRequest;
		public Welririx.WorkManagement.IWorkOrder oWorkOrder;
		public Result oResWorkOrder;
		public Welririx.CDR.CodeEnforcement.ICase oCase;
		public Result oResCase;
		public IAssetInspection oAssetInsp;
		public Result oResAssetInsp;
		public IOneoffCharge oOneoffCharge;
		public Result oResOneoffCharge;
	}

	public interface IServiceRequestCollection : IComponentCollection
	{
		IServiceRequest this[int index] { get; }
		/// <summary>
		/// Adds the requests a component list holds.
		/// </summary>
		Result Add(ComponentList list);
		int RequestType { get; set; }
		Result GetPossibleDuplicateServiceRequests(out Result searchResult, IGISMapApplication map, IServiceRequest request);
	}

	public class ServiceRequestCollection : ComponentCollection<ServiceRequest>, IServiceRequestCollection
	{
		/// <summary>
		/// When set, Load finds the requests of this request type.
		/// </summary>
		public int RequestType { get; set; }

		/// <summary>
		/// Loads the requests of the request type (every request when it is 0).
		/// </summary>
		public override Result Load()
		{
			return LoadWhere("ServiceRequest.RequestType", RequestType);
		}

		/// <summary>
		/// The unresolved requests at the same address (of the same type when the settings
		/// ask for it, made in the last minutes when they give a number). A search by radius needs
		/// the map, which is not there: searchResult says so when a radius is set.
		/// </summary>
		public Result GetPossibleDuplicateServiceRequests(out Result searchResult, IGISMapApplication map, IServiceRequest request)
		{
			ServiceRequestTypeGlobalSetting oGlobal = new ServiceRequestTypeGlobalSetting();
			oGlobal.CurrentUser = CurrentUser;
			oGlobal.LoadGlobalSettingsInstance();
			ServiceRequestType oType = (ServiceRequestType)request.RequestType;
			// The type's own settings stand when it overrides the global ones
			bool bSameType = oGlobal.SameRequestType;
			int nLastMinutes = oGlobal.CreatedInLastXMin;
			double dRadius = oGlobal.SearchRadius;
			if (oType.OverrideGlobalSetting)
			{
				bSameType = oType.SameRequestType;
				nLastMinutes = oType.CreatedInLastXMin;
				dRadius = oType.SearchRadius;
			}
			searchResult = Result.Success;
			if (dRadius > 0 && (map == null || !map.IsAvailable))
			{
				searchResult = new Result(1, ResultSeverity.Warning, "The map is not available for the search by radius.");
			}

			DBOperativeCollection oCriteria = new DBOperativeCollection();
			oCriteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.Address", ComparisonOperator.Equal, request.Address.AddressKey));
			oCriteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.IsResolved", ComparisonOperator.NotEqual, true));
			if (bSameType)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.RequestType", ComparisonOperator.Equal, oType.RequestTypeKey));
			}
			if (nLastMinutes > 0)
			{
				oCriteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.InitiatedDateTime", ComparisonOperator.GreaterThanEqual, ServerApplication.GetDateNow().AddMinutes(-nLastMinutes)));
			}
			// A request with no address has no duplicates
			Result res = Result.NoDataFound;
			if (request.Address.AddressKey > 1)
			{
				res = Load(oCriteria);
			}
			if (res.IsSuccess)
			{
				res = Result.Success;
			}
			return res;
		}

		IServiceRequest IServiceRequestCollection.this[int index]
		{
			get { return this[index]; }
		}

		/// <summary>
		/// Adds the requests a component list holds; its other components are passed over.
		/// </summary>
		public Result Add(ComponentList list)
		{
			Result res = Result.Success;
			foreach (System.Collections.DictionaryEntry oEntry in list)
			{
				ServiceRequest oRequest = oEntry.Value as ServiceRequest;
				if (oRequest != null)
				{
					res += Add(oRequest);
				}
			}
			return res;
		}
	}

	/// <summary>
	/// A resolution code of a request (RESOLUTION).
	/// </summary>
	public interface IResolution : IComponent
	{
		string Code { get; set; }
	}

	[Table("RESOLUTION")]
	public class Resolution : Component, IResolution
	{
		[Column("CODE", Key = true)]
		public string Code { get; set; }
	}

	/// <summary>
	/// The project a request's work is charged to (PROJECT).
	/// </summary>
	public interface IProject : IComponent
	{
		string Code { get; set; }
	}

	[Table("PROJECT")]
	public class Project : Component, IProject
	{
		[Column("CODE", Key = true)]
		public string Code { get; set; }
	}

	/// <summary>
	/// The link of an incident to a service request raised for it.
	/// </summary>
	public interface IIncidentServiceRequest : IComponent
	{
		IServiceRequest ServiceRequest { get; }
		Welririx.Incident.IIncident Incident { get; }
		int IncidentSRKey { get; set; }
		bool LinkExists(int incidentKey, int serviceRequestNumber);
	}

	[Table("INCSERVREQ")]
	public class IncidentServiceRequest : Component, IIncidentServiceRequest
	{
		ServiceRequest m_Request;
		Welririx.Incident.Incident m_Incident;

		[Column("ISRKEY", Key = true)]
		public int IncidentSRKey { get; set; }
		[Column("SERVNO")]
		public IServiceRequest ServiceRequest
		{
			get { return SubComponent.Unloaded(ref m_Request); }
		}
		[Column("INCKEY")]
		public Welririx.Incident.IIncident Incident
		{
			get { return SubComponent.Unloaded(ref m_Incident); }
		}

		/// <summary>
		/// True when the request is already linked to the incident.
		/// </summary>
		public bool LinkExists(int incidentKey, int serviceRequestNumber)
		{
			DBOperativeCollection oLink = new DBOperativeCollection();
			oLink.Add(new IDOperativeByCommonID("CRM", "IncidentServiceRequest.Incident", ComparisonOperator.Equal, incidentKey));
			oLink.Add(new IDOperativeByCommonID("CRM", "IncidentServiceRequest.ServiceRequest", ComparisonOperator.Equal, serviceRequestNumber));
			IncidentServiceRequest oFound = new IncidentServiceRequest();
			oFound.CurrentUser = CurrentUser;
			Result res = oFound.Load(oLink);
			return res.IsSuccess && oFound.IsLoaded;
		}
	}
}
