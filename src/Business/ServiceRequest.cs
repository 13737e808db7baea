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
	/// <summary>A service request recorded for a caller: what, where, who took it and who works on
	/// it, its dates and due dates, and its calls.</summary>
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
		/// <summary>"Y" while the request is out with the mobile inspectors.</summary>
		string IsMobile { get; set; }
		bool IsAssigned { get; set; }
		DateTime DueDateTime { get; set; }
		IServiceRequest LinkedServiceRequest { get; }
		/// <summary>The calls received about the request, loaded when first read.</summary>
		ICustomerCallCollection CustomerCalls { get; }
		/// <summary>The request's inspection log, loaded when first read.</summary>
		IServiceRequestLogCollection Logs { get; }
		/// <summary>Links each request of the list to the request linkTo (1 unlinks them); a
		/// link that cannot be made is told in message.</summary>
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
		/// <summary>The scheduled end of the inspection: the end of the request's schedule.</summary>
		DateTime ScheduledInspCompDateTime { get; }
		Result AssignInspector(System.Collections.IEnumerable requestNumbers, string inspector, DateTime scheduledOn);
		Result ChangeResponsibility(System.Collections.IEnumerable requestNumbers, string responsibility);
		Result ChangePriority(System.Collections.IEnumerable requestNumbers, string priority);
		/// <summary>The attachments linked to the request, loaded when first read.</summary>
		IServiceRequestAttachmentsCollection LinkedAttachments { get; }
		/// <summary>Saves the request and adds to items the outputs its type makes now.</summary>
		Result Update(ref List<AssociatedItems> items);
		/// <summary>The costs of each kind spent on the request, loaded when first read.</summary>
		ILaborInspectionCostCollection LaborInspectionCosts { get; }
		IContractorInspectionCostCollection ContractorInspectionCosts { get; }
		IFleetEquipmentInspectionCostCollection FleetEquipmentInspectionCosts { get; }
		IPlantEquipmentInspectionCostCollection PlantEquipmentInspectionCosts { get; }
		IVehicleInspectionCostCollection VehicleInspectionCosts { get; }
		IToolInspectionCostCollection ToolInspectionCosts { get; }
		IExtraItemInspectionCostCollection ExtraItemInspectionCosts { get; }
		IMaterialInspectionCostCollection MaterialInspectionCosts { get; }
		/// <summary>One row a cost of the request, every kind: gcSummarySROrdinal (the kind's
		/// letter and the cost key, "L42"), gcSummaryType, gcSummaryResource, gcSummaryQuantity,
		/// gcSummaryRate, gcSummaryChargeFrom, gcSummaryChargeTo, gcSummaryCost.</summary>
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
		public IServiceRequestType RequestType { get { return m_RequestType; } }
		[Column("ADDRKEY")]
		public IAddress Address { get { return m_Address; } }
		[Column("LOCATION")]
		public string Location { get; set; }
		[Column("XCOORD")]
		public double XCoordinate { get; set; }
		[Column("YCOORD")]
		public double YCoordinate { get; set; }
		[Column("ACCTKEY")]
		public IAccount Account { get { return m_Account; } }
		[Column("ASSETKEY")]
		public IAsset Asset { get { return m_Asset; } }
		[Column("PARCELKEY")]
		public IParcel Parcel { get { return m_Parcel ?? (m_Parcel = new Welririx.Property.Parcel()); } set { m_Parcel = value as Welririx.Property.Parcel; } }
		[Column("PROPKEY")]
		public IPropertyInformation PropertyKey { get { return m_Property ?? (m_Property = new PropertyInformation()); } set { m_Property = value as PropertyInformation; } }
		[Column("TAKENBY")]
		public IEmployee TakenBy { get { return m_TakenBy ?? (m_TakenBy = new Employee()); } set { m_TakenBy = value as Employee; } }
		[Column("INSPECTOR")]
		public IEmployee Inspector { get { return m_Inspector ?? (m_Inspector = new Employee()); } set { m_Inspector = value as Employee; } }
		[Column("RESOLUTION")]
		public IResolution Resolution { get { return m_Resolution ?? (m_Resolution = new Resolution()); } set { m_Resolution = value as Resolution; } }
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
		public IServiceRequest LinkedServiceRequest { get { return m_Linked ?? (m_Linked = new ServiceRequest { AutoLoad = false, ServiceRequestNumber = 1 }); } }
		ServiceRequest m_Linked;

		CustomerCallCollection m_Calls;
		public ICustomerCallCollection CustomerCalls
		{
			get { return m_Calls ?? (m_Calls = LoadRecords(new CustomerCallCollection { ServiceRequest = ServiceRequestNumber })); }
		}

		ServiceRequestLogCollection m_Logs;
		public IServiceRequestLogCollection Logs
		{
			get { return m_Logs ?? (m_Logs = LoadRecords(new ServiceRequestLogCollection { ServiceRequest = ServiceRequestNumber })); }
		}

		T LoadRecords<T>(T records) where T : Component
		{
			records.CurrentUser = CurrentUser;
			if (ServiceRequestNumber > 1)
				records.Load();
			return records;
		}

		public Result LinkServiceRequest(System.Collections.IEnumerable requestNumbers, int linkTo, ref string message)
		{
			ServiceRequest target = new ServiceRequest { CurrentUser = CurrentUser, AutoLoad = false, ServiceRequestNumber = linkTo };
			if (linkTo > 1 && !target.LoadByKey().IsSuccess || linkTo > 1 && !target.IsLoaded)
			{
				message = "Service request " + linkTo + " does not exist.";
				return Result.Success;
			}
			Result result = Result.Success;
			foreach (object number in requestNumbers)
			{
				ServiceRequest request = new ServiceRequest { CurrentUser = CurrentUser, AutoLoad = false, ServiceRequestNumber = Converter.CastToInt(number) };
				if (request.ServiceRequestNumber == linkTo)
				{
					message = "A service request cannot be linked to itself.";
					continue;
				}
				result += request.LoadByKey();
				request.LinkedServiceRequest.ServiceRequestNumber = linkTo;
				if (result.IsSuccess)
					result += request.Update();
			}
			return result;
		}

		/// <summary>Checks a request in from the mobile inspectors: it is no longer mobile. A request
		/// known only by its number is read first.</summary>
		public Result SetServiceRequestNotMobile()
		{
			Result result = IsLoaded ? Result.Success : LoadByKey();
			IsMobile = "N";
			return result.IsSuccess ? Update() : result;
		}

		/// <summary>True when resources (labour, equipment, materials …) are recorded against the
		/// request.</summary>
		public bool HasResourceUsage()
		{
			DataSet costs;
			return SummarizeServiceRequestCosts(out costs, null).IsSuccess && costs.Tables[0].Rows.Count > 0;
		}

		public override Result Clear()
		{
			Result result = base.Clear();
			m_RequestType = new ServiceRequestType { AutoLoad = m_RequestType.AutoLoad };
			m_Address = new Address();
			m_Account = new Account();
			m_Asset = new Asset();
			m_Calls = null;
			m_Logs = null;
			return result;
		}

		/// <summary>Deletes the request with the rows of its own that other tables keep: its calls,
		/// log entries, inspections, attachment and incident links, costs and bookings.</summary>
		public override Result Delete()
		{
			Dictionary<string, object> oParameters = new Dictionary<string, object>();
			oParameters["@servno"] = ServiceRequestNumber;
			Result res = Run(delegate
			{
				foreach (string sTable in new string[] { "CUSTCALL", "SRLOG", "SRINSP", "SRATTACH", "INCSERVREQ", "LABORCOST", "CONTRACTORCOST", "FLEETCOST",
					"PLANTCOST", "VEHICLECOST", "TOOLCOST", "EXTRAITEMCOST", "MATERIALCOST", "EMPSCHED", "FEQSCHED", "PEQSCHED", "VEHSCHED" })
				{
					Provider.Scalar("DELETE FROM " + sTable + " WHERE SERVNO = @servno", oParameters);
				}
				return Result.Success;
			});
			if (res.IsSuccess)
			{
				res = base.Delete();
			}
			return res;
		}

		/// <summary>Drops the agency's detail page values; the stand-in keeps none.</summary>
		public Result ClearAgencyChildren()
		{
			return Result.Success;
		}

		/// <summary>Copies what a new request repeats of another: what, where, who and its texts.</summary>
		public Result DuplicateFrom(IServiceRequest source)
		{
			ServiceRequest from = (ServiceRequest)source;
			CopyColumns(from);
			m_RequestType = from.m_RequestType;
			m_Address = from.m_Address;
			m_Account = from.m_Account;
			m_Asset = from.m_Asset;
			ServiceRequestNumber = 0;
			NumberOfCallsReceived = 1;
			return Result.Success;
		}

		/// <summary>The request's primary call; NoDataFound when it has none.</summary>
		public Result GetPrimaryCall(ref ICustomerCall call)
		{
			CustomerCallCollection calls = new CustomerCallCollection { CurrentUser = CurrentUser, ServiceRequest = ServiceRequestNumber };
			Result result = calls.Load();
			foreach (CustomerCall found in calls)
			{
				if (found.IsPrimaryCaller)
				{
					call = found;
					return Result.Success;
				}
			}
			return result.IsSuccess ? Result.NoDataFound : result;
		}

		/// <summary>The detail pages of the request's type.</summary>
		public Result GetAllDetailPageRecords(ref IDetailPageCollection pages)
		{
			DetailPageCollection found = new DetailPageCollection { CurrentUser = CurrentUser };
			ServiceRequestTypeDetailPageCollection links = new ServiceRequestTypeDetailPageCollection { CurrentUser = CurrentUser, ServiceRequestType = RequestType.RequestTypeKey };
			Result result = RequestType.RequestTypeKey > 0 ? links.Load() : Result.NoDataFound;
			foreach (ServiceRequestTypeDetailPage link in links)
			{
				if (link.DetailPageKey.DetailPageKey > 0)
					found.Add((DetailPage)link.DetailPageKey);
			}
			pages = found;
			return result.IsSuccess ? Result.Success : result;
		}

		/// <summary>False when the type needs a location and the request has no address, asset,
		/// parcel, property or map point.</summary>
		public bool LocationValidForRequestType()
		{
			return !RequestType.IsAddressRequired || Address.AddressKey > 1 || Asset.AssetKey > 1 || Parcel.ParcelKey > 1
				|| PropertyKey.PropertyKey > 1 || XCoordinate != 0 || YCoordinate != 0 || !string.IsNullOrEmpty(Location);
		}

		/// <summary>Works out the due dates from the request's start and its type's targets.</summary>
		public Result CalculateDueDates()
		{
			Result result = RequestType.RequestTypeKey > 0 ? Result.Success : RequestType.LoadByID();
			if (!result.IsSuccess)
				return result;
			DateTime start = InitiatedDateTime == DateTime.MinValue ? ServerApplication.GetDateNow() : InitiatedDateTime;
			DateTime due;
			RequestType.CalculateScheduleDueDate(start, out due);
			ScheduledDueDateTime = due;
			RequestType.CalculateInspStartDueDate(start, out due);
			InspectionStartDueDateTime = due;
			RequestType.CalculateInspCompDueDate(start, out due);
			InspCompDueDateTime = due;
			RequestType.CalculateResolveDueDate(start, out due);
			ResolutionDueDateTime = due;
			DueDateTime = due;
			return Result.Success;
		}

		public string CreateScheduleMessage() { return DueMessage("Schedule", ScheduledDueDateTime); }
		public string CreateInspectMessage() { return DueMessage("Inspect", InspCompDueDateTime); }
		public string CreateResolveMessage() { return DueMessage("Resolve", ResolutionDueDateTime); }

		static string DueMessage(string what, DateTime due)
		{
			return due == DateTime.MinValue ? what + " by: no target" : what + " by " + due.ToString("yyyy-MM-dd HH:mm");
		}

		/// <summary>Saves the request (a new one when its number is 0) and its call, in one
		/// transaction. An account typed in by its number is saved as that account; an unknown
		/// number saves nothing (1053000, the invalid account). The outputs a type makes (work
		/// orders, cases, inspections, charges) belong to licensed modules, so no associated items
		/// are made here.</summary>
		public Result SaveSubmittedRequestAndCustCall(ICustomerCall call, ref List<AssociatedItems> items)
		{
			// The account number typed on the request page is turned into its account's key
			string sAccountNumber = Account.Number.Trim();
			if (sAccountNumber != "")
			{
				Account oAccount = new Account { CurrentUser = CurrentUser, Number = sAccountNumber };
				Result res = oAccount.LoadByID();
				if (!res.IsSuccess || !oAccount.IsLoaded)
				{
					return new Result(1053000, ResultSeverity.Error, "The account " + sAccountNumber + " does not exist.");
				}
				Account.AccountKey = oAccount.AccountKey;
			}
			Result result = BeginTransaction("SaveSubmittedRequest");
			if (!result.IsSuccess)
				return result;
			result = ServiceRequestNumber > 1 ? Update() : Add();
			if (result.IsSuccess)
			{
				call.ServiceRequest.ServiceRequestNumber = ServiceRequestNumber;
				result = ((CustomerCall)call).CustomerCallKey > 0 ? call.Update() : call.Add();
			}
			if (result.IsSuccess)
				return CommitTransaction("SaveSubmittedRequest");
			RollBackTransaction("SaveSubmittedRequest");
			return result;
		}

		/// <summary>Sets the scheduled start of each request and saves it.</summary>
		public Result ChangeScheduleStartDateTime(System.Collections.IEnumerable requestNumbers, DateTime start)
		{
			Result result = Result.Success;
			foreach (object number in requestNumbers)
			{
				ServiceRequest request = new ServiceRequest { CurrentUser = CurrentUser, ServiceRequestNumber = Converter.CastToInt(number) };
				result += request.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					request.ScheduledStartDateTime = start;
					result += request.Update();
				}
			}
			return result;
		}

		/// <summary>The GIS data miners fill request fields from the map; there is no map here.</summary>
		public Result ProcessesDataMiners(string name, string kind)
		{
			return Result.Success;
		}

		/// <summary>True on a conflict: an employee booked for this request has a booking for
		/// another request that overlaps the given times (EMPSCHED).</summary>
		public bool CheckEmpSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("EMPSCHED", "EMPID", start, end);
		}

		/// <summary>True on a conflict: a fleet equipment unit booked for this request has a booking
		/// for another request that overlaps the given times (FEQSCHED).</summary>
		public bool CheckFleetSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("FEQSCHED", "UNITID", start, end);
		}

		/// <summary>True on a conflict: a plant equipment unit booked for this request has a booking
		/// for another request that overlaps the given times (PEQSCHED).</summary>
		public bool CheckPlantEquipSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("PEQSCHED", "UNITID", start, end);
		}

		/// <summary>True on a conflict: a vehicle booked for this request has a booking for another
		/// request that overlaps the given times (VEHSCHED).</summary>
		public bool CheckVehicleSchedule(DateTime start, DateTime end)
		{
			return CheckSchedule("VEHSCHED", "UNITID", start, end);
		}

		/// <summary>Counts the stored bookings of the table's resources (its column sResource) booked
		/// for this request that are for another request and overlap the times: one starting before
		/// the end and ending after the start. A booking that ends as the other starts does not
		/// overlap.</summary>
		bool CheckSchedule(string sTable, string sResource, DateTime dtStart, DateTime dtEnd)
		{
			DBParameterCollection oParameters = new DBParameterCollection();
			oParameters["@servno"] = ServiceRequestNumber;
			oParameters["@start"] = dtStart;
			oParameters["@end"] = dtEnd;
			// Dates are stored as sortable text (yyyy-MM-dd HH:mm:ss), so they compare as text.
			string sSQL = "SELECT COUNT(*) FROM " + sTable + " WHERE SERVNO <> @servno AND STARTDATE < @end AND COMPDATE > @start AND "
				+ sResource + " IN (SELECT " + sResource + " FROM " + sTable + " WHERE SERVNO = @servno)";
			int nCount = Converter.CastToInt(Provider.Scalar(sSQL, oParameters));
			return nCount > 0;
		}

		#region dispatch: the changes the dispatch and to-do lists make to the ticked requests
		public DateTime ScheduledInspCompDateTime { get { return ScheduledDueDateTime; } }

		/// <summary>Hands each request to the inspector for the date (DateTime.MinValue: none); an
		/// empty inspector unassigns it. The earlier inspector's bookings for the request give way
		/// to a booking of the new inspector on that date.</summary>
		public Result AssignInspector(System.Collections.IEnumerable requestNumbers, string inspector, DateTime scheduledOn)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest request)
			{
				EmployeeScheduleCollection bookings = new EmployeeScheduleCollection { CurrentUser = CurrentUser, ServiceRequestNumber = request.ServiceRequestNumber, Employee = request.Inspector.EmployeeID };
				Result result = string.IsNullOrEmpty(bookings.Employee) ? Result.Success : bookings.Load();
				if (result.IsSuccess)
					result = bookings.Delete();
				request.Inspector.EmployeeID = inspector ?? "";
				request.IsAssigned = !string.IsNullOrEmpty(inspector);
				request.ScheduledStartDateTime = scheduledOn;
				if (result.IsSuccess && request.IsAssigned && scheduledOn != DateTime.MinValue)
				{
					EmployeeSchedule booking = new EmployeeSchedule { CurrentUser = CurrentUser, ScheduledStartDateTime = scheduledOn, ScheduledCompletionDateTime = scheduledOn };
					booking.Employee.EmployeeID = inspector;
					booking.ServiceRequestNumber.PrimaryKey = request.ServiceRequestNumber;
					result = booking.Add();
				}
				return result;
			});
		}

		/// <summary>Gives each request to the responsibility of that code.</summary>
		public Result ChangeResponsibility(System.Collections.IEnumerable requestNumbers, string responsibility)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest request)
			{
				request.Responsibility.Code = responsibility;
				return Result.Success;
			});
		}

		/// <summary>Gives each request the priority of that code.</summary>
		public Result ChangePriority(System.Collections.IEnumerable requestNumbers, string priority)
		{
			return ChangeEach(requestNumbers, delegate(ServiceRequest request)
			{
				request.Priority.Code = priority;
				return Result.Success;
			});
		}

		/// <summary>Loads each request of the list, changes it and saves it, all in one transaction.</summary>
		Result ChangeEach(System.Collections.IEnumerable requestNumbers, Func<ServiceRequest, Result> change)
		{
			Result result = BeginTransaction("ChangeServiceRequests");
			foreach (object number in requestNumbers)
			{
				ServiceRequest request = new ServiceRequest { CurrentUser = CurrentUser, ServiceRequestNumber = Converter.CastToInt(number) };
				if (result.IsSuccess)
					result = request.LoadByKey();
				if (result.IsSuccess && !result.IsNoDataFound)
					result = change(request);
				if (result.IsSuccess && !result.IsNoDataFound)
					result = request.Update();
			}
			if (result.IsSuccess)
				return CommitTransaction("ChangeServiceRequests");
			RollBackTransaction("ChangeServiceRequests");
			return result;
		}
		#endregion
		ServiceRequestAttachmentsCollection m_Attachments;
		public IServiceRequestAttachmentsCollection LinkedAttachments
		{
			get { return m_Attachments ?? (m_Attachments = LoadRecords(new ServiceRequestAttachmentsCollection { ServiceRequest = ServiceRequestNumber })); }
		}

		/// <summary>Saves the request, resolved once it has a resolution code (now, when it has no
		/// resolved time), and adds to items the outputs its type allows and makes at the point
		/// reached by this save: its inspection or its resolution. An output made on prompt or
		/// automatically belongs to its licensed module and is listed with that module's answer.</summary>
		public Result Update(ref List<AssociatedItems> items)
		{
			if (!IsResolved && Resolution.Code.Trim() != "")
			{
				IsResolved = true;
				if (ResolvedDateTime == DateTime.MinValue)
					ResolvedDateTime = ServerApplication.GetDateNow();
			}
			bool inspected = WasInspected && IsDataChanged("WasInspected");
			bool resolved = IsResolved && IsDataChanged("IsResolved");
			Result result = Update();
			if (!result.IsSuccess || items == null)
				return result;
			IServiceRequestType type = RequestType;
			AssociatedItems item = new AssociatedItems { oServiceRequest = this };
			bool made = false;
			if (Makes(type.AllowWorkOrder, type.HowToCreateWO, type.WhenToCreateWO, inspected, resolved))
			{
				item.oWorkOrder = new Welririx.WorkManagement.WorkOrder { CurrentUser = CurrentUser };
				item.oResWorkOrder = Refusal("Work Management", "work order");
				made = true;
			}
			if (Makes(type.AllowCase, type.HowToCreateCase, type.WhenToCreateCase, inspected, resolved))
			{
				item.oCase = new Welririx.CDR.CodeEnforcement.Case { CurrentUser = CurrentUser };
				item.oResCase = Refusal("CDR Code Enforcement", "case");
				made = true;
			}
			if (Makes(type.AllowAssetInsp, type.HowToCreateInsp, type.WhenToCreateInsp, inspected, resolved))
			{
				item.oAssetInsp = new AssetInspection { CurrentUser = CurrentUser };
				item.oResAssetInsp = Refusal("Asset Management", "asset inspection");
				made = true;
			}
			if (Makes(type.AllowOOC, type.HowToCreateOOC, type.WhenToCreateOOC, inspected, resolved))
			{
				item.oOneoffCharge = new OneoffCharge { CurrentUser = CurrentUser };
				item.oResOneoffCharge = Refusal("Billing", "one-off charge");
				made = true;
			}
			if (made)
				items.Add(item);
			return result;
		}

		/// <summary>Whether the type makes the output at the point this save reached: it is allowed,
		/// made on prompt (Prompt, or Ask as the follow-up handler names it) or automatically
		/// (Auto), and set for the inspection or the resolution that was just recorded.</summary>
		static bool Makes(bool bAllowed, HowToCreateBusObj how, WhenToCreateBusObj when, bool bInspected, bool bResolved)
		{
			bool bMade = false;
			if (how == HowToCreateBusObj.Prompt || how == HowToCreateBusObj.Ask || how == HowToCreateBusObj.Auto)
			{
				bMade = (when == WhenToCreateBusObj.Inspection && bInspected) || (when == WhenToCreateBusObj.Resolution && bResolved);
			}
			return bAllowed && bMade;
		}

		/// <summary>An output, on prompt or automatic, is made by its module, which needs its
		/// licence: refused, the output is not made and the result says why (no result when the
		/// licence is held).</summary>
		Result Refusal(string sLicence, string sWhat)
		{
			Result res = null;
			if (!CurrentUser.HasLicense(sLicence))
			{
				res = new Result(1053001, ResultSeverity.Error, "The " + sWhat + " of service request " + ServiceRequestNumber + " was not created: " + sLicence + " is not licensed.");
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

		public ILaborInspectionCostCollection LaborInspectionCosts { get { return m_LaborCosts ?? (m_LaborCosts = LoadRecords(new LaborInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IContractorInspectionCostCollection ContractorInspectionCosts { get { return m_ContractorCosts ?? (m_ContractorCosts = LoadRecords(new ContractorInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IFleetEquipmentInspectionCostCollection FleetEquipmentInspectionCosts { get { return m_FleetCosts ?? (m_FleetCosts = LoadRecords(new FleetEquipmentInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IPlantEquipmentInspectionCostCollection PlantEquipmentInspectionCosts { get { return m_PlantCosts ?? (m_PlantCosts = LoadRecords(new PlantEquipmentInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IVehicleInspectionCostCollection VehicleInspectionCosts { get { return m_VehicleCosts ?? (m_VehicleCosts = LoadRecords(new VehicleInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IToolInspectionCostCollection ToolInspectionCosts { get { return m_ToolCosts ?? (m_ToolCosts = LoadRecords(new ToolInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IExtraItemInspectionCostCollection ExtraItemInspectionCosts { get { return m_ExtraItemCosts ?? (m_ExtraItemCosts = LoadRecords(new ExtraItemInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }
		public IMaterialInspectionCostCollection MaterialInspectionCosts { get { return m_MaterialCosts ?? (m_MaterialCosts = LoadRecords(new MaterialInspectionCostCollection { ServiceRequest = ServiceRequestNumber })); } }

		/// <summary>The request's costs of every kind, read afresh. A labour cost with no employee is
		/// a job class's, a contractor's cost with a contract a contracted service's, a unit cost
		/// with no unit (key 1 or less) its type's. The costing method does not change the rows.</summary>
		public Result SummarizeServiceRequestCosts(out DataSet costs, string costingMethod)
		{
			costs = new DataSet();
			DataTable rows = costs.Tables.Add();
			rows.Columns.Add("gcSummarySROrdinal", typeof(string));
			rows.Columns.Add("gcSummaryType", typeof(string));
			rows.Columns.Add("gcSummaryResource", typeof(string));
			rows.Columns.Add("gcSummaryQuantity", typeof(double));
			rows.Columns.Add("gcSummaryRate", typeof(decimal));
			rows.Columns.Add("gcSummaryChargeFrom", typeof(DateTime));
			rows.Columns.Add("gcSummaryChargeTo", typeof(DateTime));
			rows.Columns.Add("gcSummaryCost", typeof(decimal));
			Result result = Result.Success;
			if (ServiceRequestNumber <= 1)
				return result;
			foreach (LaborInspectionCost cost in Costs(new LaborInspectionCostCollection(), ref result))
			{
				bool employee = cost.Employee.EmployeeID != "";
				AddCostRow(rows, "L", employee ? "Labor" : "Job Class", employee ? cost.Employee.EmployeeID : cost.JobClassification.Code, cost);
			}
			foreach (ContractorInspectionCost cost in Costs(new ContractorInspectionCostCollection(), ref result))
				AddCostRow(rows, "C", cost.Contract.ContractKey > 1 ? "Service Contract" : "Contractor", cost.ContractorContact.ContractorId, cost);
			foreach (FleetEquipmentInspectionCost cost in Costs(new FleetEquipmentInspectionCostCollection(), ref result))
				AddCostRow(rows, "F", cost.EquipmentUnit.AssetKey > 1 ? "Fleet Equipment" : "Fleet Equipment Type", cost.EquipmentUnit.AssetKey > 1 ? cost.EquipmentUnit.ID : cost.EquipmentType.Code, cost);
			foreach (PlantEquipmentInspectionCost cost in Costs(new PlantEquipmentInspectionCostCollection(), ref result))
				AddCostRow(rows, "P", cost.EquipmentUnit.AssetKey > 1 ? "Plant Equipment" : "Plant Equipment Type", cost.EquipmentUnit.AssetKey > 1 ? cost.EquipmentUnit.ID : cost.EquipmentType.Code, cost);
			foreach (VehicleInspectionCost cost in Costs(new VehicleInspectionCostCollection(), ref result))
				AddCostRow(rows, "V", cost.Vehicle.AssetKey > 1 ? "Vehicle" : "Vehicle Type", cost.Vehicle.AssetKey > 1 ? cost.Vehicle.ID : cost.VehicleType.Code, cost);
			foreach (ToolInspectionCost cost in Costs(new ToolInspectionCostCollection(), ref result))
				AddCostRow(rows, "T", "Tool", cost.Tool.Code, cost);
			foreach (ExtraItemInspectionCost cost in Costs(new ExtraItemInspectionCostCollection(), ref result))
				AddCostRow(rows, "X", "Extra Item", cost.ExtraItem.Code, cost);
			foreach (MaterialInspectionCost cost in Costs(new MaterialInspectionCostCollection(), ref result))
				AddCostRow(rows, "M", "Materials", cost.Part.PartNumber, cost);
			return result;
		}

		T Costs<T>(T costs, ref Result result) where T : Component, IInspectionCostCollection
		{
			costs.CurrentUser = CurrentUser;
			costs.ServiceRequest = ServiceRequestNumber;
			Result loaded = costs.Load();
			if (!loaded.IsSuccess)
				result += loaded;
			return costs;
		}

		static void AddCostRow(DataTable rows, string kind, string type, string resource, InspectionCost cost)
		{
			rows.Rows.Add(kind + cost.CostKey, type, resource, cost.QuantityUsed, cost.Rate,
				cost.ChargeDateTimeStart == DateTime.MinValue ? (object)DBNull.Value : cost.ChargeDateTimeStart,
				cost.ChargeDateTimeEnd == DateTime.MinValue ? (object)DBNull.Value : cost.ChargeDateTimeEnd, cost.TotalCost);
		}
		#endregion
	}

	/// <summary>The outputs made for a saved request and the results of making them.</summary>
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
		/// <summary>Adds the requests a component list holds.</summary>
		Result Add(ComponentList list);
		int RequestType { get; set; }
		Result GetPossibleDuplicateServiceRequests(out Result searchResult, IGISMapApplication map, IServiceRequest request);
	}

	public class ServiceRequestCollection : ComponentCollection<ServiceRequest>, IServiceRequestCollection
	{
		/// <summary>When set, Load finds the requests of this request type.</summary>
		public int RequestType { get; set; }

		public override Result Load()
		{
			return LoadWhere("ServiceRequest.RequestType", RequestType);
		}

		/// <summary>The unresolved requests at the same address (of the same type when the settings
		/// ask for it, made in the last minutes when they give a number). A search by radius needs
		/// the map, which is not there: searchResult says so when a radius is set.</summary>
		public Result GetPossibleDuplicateServiceRequests(out Result searchResult, IGISMapApplication map, IServiceRequest request)
		{
			ServiceRequestTypeGlobalSetting global = new ServiceRequestTypeGlobalSetting { CurrentUser = CurrentUser };
			global.LoadGlobalSettingsInstance();
			ServiceRequestType type = (ServiceRequestType)request.RequestType;
			bool sameType = type.OverrideGlobalSetting ? type.SameRequestType : global.SameRequestType;
			int lastMinutes = type.OverrideGlobalSetting ? type.CreatedInLastXMin : global.CreatedInLastXMin;
			double radius = type.OverrideGlobalSetting ? type.SearchRadius : global.SearchRadius;
			searchResult = radius > 0 && (map == null || !map.IsAvailable) ? new Result(1, ResultSeverity.Warning, "The map is not available for the search by radius.") : Result.Success;

			DBOperativeCollection criteria = new DBOperativeCollection();
			criteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.Address", ComparisonOperator.Equal, request.Address.AddressKey));
			criteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.IsResolved", ComparisonOperator.NotEqual, true));
			if (sameType)
				criteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.RequestType", ComparisonOperator.Equal, type.RequestTypeKey));
			if (lastMinutes > 0)
				criteria.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.InitiatedDateTime", ComparisonOperator.GreaterThanEqual, ServerApplication.GetDateNow().AddMinutes(-lastMinutes)));
			Result result = request.Address.AddressKey > 1 ? Load(criteria) : Result.NoDataFound;
			return result.IsSuccess ? Result.Success : result;
		}

		IServiceRequest IServiceRequestCollection.this[int index] { get { return this[index]; } }

		public Result Add(ComponentList list)
		{
			Result result = Result.Success;
			foreach (System.Collections.DictionaryEntry entry in list)
			{
				ServiceRequest request = entry.Value as ServiceRequest;
				if (request != null)
					result += Add(request);
			}
			return result;
		}
	}

	/// <summary>A resolution code of a request (RESOLUTION).</summary>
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

	/// <summary>The project a request's work is charged to (PROJECT).</summary>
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

	/// <summary>The link of an incident to a service request raised for it.</summary>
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
		readonly ServiceRequest m_Request = new ServiceRequest { AutoLoad = false };
		readonly Welririx.Incident.Incident m_Incident = new Welririx.Incident.Incident { AutoLoad = false };

		[Column("ISRKEY", Key = true)]
		public int IncidentSRKey { get; set; }
		[Column("SERVNO")]
		public IServiceRequest ServiceRequest { get { return m_Request; } }
		[Column("INCKEY")]
		public Welririx.Incident.IIncident Incident { get { return m_Incident; } }

		/// <summary>True when the request is already linked to the incident.</summary>
		public bool LinkExists(int incidentKey, int serviceRequestNumber)
		{
			DBOperativeCollection link = new DBOperativeCollection
			{
				new IDOperativeByCommonID("CRM", "IncidentServiceRequest.Incident", ComparisonOperator.Equal, incidentKey),
				new IDOperativeByCommonID("CRM", "IncidentServiceRequest.ServiceRequest", ComparisonOperator.Equal, serviceRequestNumber)
			};
			IncidentServiceRequest found = new IncidentServiceRequest { CurrentUser = CurrentUser };
			return found.Load(link).IsSuccess && found.IsLoaded;
		}
	}
}
