using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.StandIns;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>Taking a call: a new request saved with its call, and a call added to a request.</summary>
	public class TakeACallTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// Shared by every test in the class, so types and requests saved by one test remain for
		/// the next.
		/// </summary>
		readonly FreshDatabase m_Database;

		public TakeACallTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>
		/// Adds a type valid on weekdays and resolved within 2 days directly as a record. The
		/// applet passed in only lends its current user. OverrideGlobalSetting is set together with
		/// CheckDuplicateRequest, so the type carries the flag passed in.
		/// </summary>
		ServiceRequestType NewType(VisualApplet applet, string code, bool checkDuplicates)
		{
			ServiceRequestType type = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = code, RequestDescription = code + " request", ValidOnWeekday = true, OverrideGlobalSetting = true, CheckDuplicateRequest = checkDuplicates, ResolveByDays = 2 };
			// The category is given by key alone, without going through the tree.
			type.Category.CategoryKey = 1;
			Assert.True(type.Add().IsSuccess);
			return type;
		}

		/// <summary>Fills the request page: the caller's name, an address, the type code.</summary>
		internal static VisualApplet StartCall(FreshDatabase database, string lastName, int addressKey, string typeCode)
		{
			// Each call runs in a new session, so applets from earlier calls keep their own state.
			VisualApplet applet = database.NewSession().Create("Welririx.CRM.TakeACallApplet");
			Assert.True(applet.Open().IsSuccess);
			Assert.Equal("~/RequestInfo.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			ContactControlStandIn caller = (ContactControlStandIn)applet.FindChild("Welririx.Resources.ContactControlApplet").Applet;
			((Resources.Contact)caller.Record).LastName = lastName;
			((AddressControlStandIn)applet.FindChild("Welririx.Property.AddressFullApplet").Applet).LoadPrimaryKey(addressKey);
			((IServiceRequest)applet.CompList.GetByID("ServiceRequest")).RequestType.RequestType = typeCode;
			// The account field is posted empty. Tests that want an account set it on the request
			// or post it later.
			applet.Client.Values["ebAccountNumber"] = "";
			// The code is set on the request first, and this rule then applies it to the page, as
			// typing into the type box would.
			Assert.True(applet.RunRule("ebRequestType", "OnRequestTypeChange").IsSuccess);
			return applet;
		}

		internal static IServiceRequest Request(VisualApplet applet)
		{
			return (IServiceRequest)applet.CompList.GetByID("ServiceRequest");
		}

		internal static void SubmitFromAdditionalInfo(VisualApplet applet)
		{
			// Starts on the additional info page, moves to the inspection schedule page, loads it
			// and submits. Reaching the post-submit page means the request was saved.
			Assert.Equal("~/AdditionalInfo.aspx", applet.ViewPage);
			Assert.True(applet.RunRule("btnAddInfoNext", "ProcessServiceRequestStep6").IsSuccess);
			Assert.Equal("~/ScheduleInspection.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			Assert.True(applet.RunRule("btnSubmit", "ProcessServiceRequestStep7").IsSuccess);
			Assert.Equal("~/PostSubmitSR.aspx", applet.ViewPage);
		}

		/// <summary>The number of a request taken through the job at address 2, of the type of that
		/// code (FreshDatabase.RequestType).</summary>
		internal static int TakeCall(FreshDatabase database, string lastName, string typeCode, string responsibility = null, string priority = null)
		{
			// The type is made first through FreshDatabase with the optional responsibility and
			// priority. The call is then taken at address key 2 and submitted, and the saved
			// request's number is returned.
			FreshDatabase.RequestType(database.NewSession().User, typeCode, responsibility, priority);
			VisualApplet call = StartCall(database, lastName, 2, typeCode);
			Assert.True(call.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(call);
			return Request(call).ServiceRequestNumber;
		}

		[Fact]
		public void ACallIsSavedAsANewRequestWithItsCall()
		{
			// A throwaway applet only lends its user to NewType, and the call itself runs in a
			// session of its own.
			VisualApplet applet = StartCall(m_Database, "Jones", 2, NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "POTHOLE", false).RequestType);
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			// Previous pressed more times than there are pages stays on the first page.
			for (int i = 0; i < 3; i++)
				Assert.True(applet.RunRule("btnAddInfoCancel", "GetPreviousPage").IsSuccess);
			Assert.Equal("~/RequestInfo.aspx", applet.ViewPage);
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(applet);

			// The request is reloaded by its number. It keeps the type and address, its resolution
			// falls due after it started because the type resolves within 2 days, and its call's
			// comments hold the caller's last name.
			ServiceRequest saved = new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = Request(applet).ServiceRequestNumber };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal("POTHOLE", saved.RequestType.RequestType);
			Assert.Equal(2, saved.Address.AddressKey);
			Assert.True(saved.ResolutionDueDateTime > saved.InitiatedDateTime);
			CustomerCallCollection calls = new CustomerCallCollection { CurrentUser = applet.CurrentUser, ServiceRequest = saved.ServiceRequestNumber };
			Assert.True(calls.Load().IsSuccess);
			Assert.Contains("Jones", calls[0].Comments);
		}

		[Fact]
		public void TheAddressPickedFromThePropertysAddressesIsSaved()
		{
			// The call starts at address key 1. Linking the request to a new property with
			// addresses 2 and 3 makes Next stop on the property address page.
			VisualApplet applet = StartCall(m_Database, "Lane", 1, NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "YARD", false).RequestType);
			Property.PropertyInformation property = new Property.PropertyInformation { CurrentUser = applet.CurrentUser };
			Assert.True(property.Add().IsSuccess);
			foreach (int address in new[] { 2, 3 })
			{
				Property.PropertyAddressLink link = new Property.PropertyAddressLink { CurrentUser = applet.CurrentUser, PropertyKey = property.PropertyKey };
				link.Address.AddressKey = address;
				Assert.True(link.Add().IsSuccess);
			}
			Request(applet).PropertyKey.PropertyKey = property.PropertyKey;
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("~/SelectPropertyAddress.aspx", applet.ViewPage);
			// The address grid is built by hand with AddressKey as its key column. Selecting row 1
			// picks key 3, which is the address the saved request carries.
			System.Data.DataTable rows = new System.Data.DataTable();
			rows.Columns.Add("AddressKey", typeof(int));
			rows.Rows.Add(2);
			rows.Rows.Add(3);
			GridState grid = new GridState("gdPropertyAddress", rows) { KeyColumn = "AddressKey" };
			grid.Select(1);
			applet.Client.Values["gdPropertyAddress"] = grid;
			Assert.True(applet.RunRule("button1", "OnSelectPropertyAddressContinue").IsSuccess);
			SubmitFromAdditionalInfo(applet);
			Assert.Equal(3, FreshDatabase.SavedRequest(applet.CurrentUser, Request(applet).ServiceRequestNumber).Address.AddressKey);
		}

		[Fact]
		public void TheChecksOfTheRequestPageStopTheCall()
		{
			// An unknown type code gets through StartCall, but Next posts that the type was not
			// found.
			VisualApplet applet = StartCall(m_Database, "Brown", 2, "NOSUCH");
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("The request type was not found.", applet.Client.Messages.Last());

			// The type now needs an account and an address. Starting at address key 1, Next first
			// asks for a location. After address 2 is loaded, the missing account is reported
			// next, and the page stays on request info.
			ServiceRequestType type = NewType(applet, "ACCOUNT", false);
			type.IsAccountRequired = true;
			type.IsAddressRequired = true;
			Assert.True(type.Update().IsSuccess);
			applet = StartCall(m_Database, "Brown", 1, "ACCOUNT");
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("Enter the location of the request: an address, an asset or a point on the map.", applet.Client.Messages.Last());
			((AddressControlStandIn)applet.FindChild("Welririx.Property.AddressFullApplet").Applet).LoadPrimaryKey(2);
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("Account Number is required for the selected service request type.", applet.Client.Messages.Last());
			Assert.Equal("~/RequestInfo.aspx", applet.ViewPage);
		}

		[Fact]
		public void ASecondCallIsAddedToTheRequestFromTheDuplicatesList()
		{
			// The type checks for duplicates, so the second call at the same address key 3 reaches
			// the duplicates list.
			string code = NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "LEAK", true).RequestType;
			VisualApplet first = StartCall(m_Database, "Green", 3, code);
			Assert.True(first.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(first);
			int number = Request(first).ServiceRequestNumber;

			VisualApplet second = StartCall(m_Database, "White", 3, code);
			Assert.True(second.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("~/DuplicateRequests.aspx", second.ViewPage);
			// An empty grid state is posted before LoadPage so the page fills it. Adding a call
			// with no row selected is refused by message.
			second.Client.Values["gdDuplication"] = new GridState("gdDuplication", null);
			Assert.True(second.LoadPage().IsSuccess);
			Assert.True(second.RunRule("button1", "OnAddANewCall").IsSuccess);
			Assert.Equal("An existing request has to be selected in order to add a new call to it.", second.Client.Messages.Last());
			((GridState)second.Client.Values["gdDuplication"]).Select(0);
			// With row 0 selected, the call is added to that request. The submit keeps the first
			// request's number, and the request then counts two calls received and has two call
			// rows.
			Assert.True(second.RunRule("button1", "OnAddANewCall").IsSuccess);
			SubmitFromAdditionalInfo(second);

			Assert.Equal(number, Request(second).ServiceRequestNumber);
			ServiceRequest saved = new ServiceRequest { CurrentUser = second.CurrentUser, ServiceRequestNumber = number };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal(2, saved.NumberOfCallsReceived);
			CustomerCallCollection calls = new CustomerCallCollection { CurrentUser = second.CurrentUser, ServiceRequest = number };
			Assert.True(calls.Load().IsSuccess);
			Assert.Equal(2, calls.Count);
		}
		/// <summary>Takes a call to the end and returns its applet on PostSubmitSR.</summary>
		VisualApplet SavedCall(string lastName, string code)
		{
			VisualApplet applet = StartCall(m_Database, lastName, 2, code);
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(applet);
			return applet;
		}

		[Fact]
		public void AfterTheSaveTheInspectionIsScheduledAndTheNextCallKeepsTheCaller()
		{
			ServiceRequestType type = NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "SIGN", false);
			// Intake instructions are set on the type so that the restarted call can open them.
			type.IntakeInstructions = "Ask which sign.";
			Assert.True(type.Update().IsSuccess);
			VisualApplet applet = SavedCall("Black", "SIGN");
			int number = Request(applet).ServiceRequestNumber;

			// From the post-submit page the inspection is scheduled in a popup, and the time
			// entered as text is stored as the request's scheduled start.
			Assert.True(applet.RunRule("btnAction", "OpenScheduleInspectionWindow").IsSuccess);
			Assert.Equal("~/SchedulePopup.aspx", applet.ViewPage);
			applet.Client.Values["ebScheduleOn"] = "2027-01-04 09:00";
			Assert.True(applet.RunRule("btnOK", "OnSchedule").IsSuccess);
			ServiceRequest saved = new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = number };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal(new System.DateTime(2027, 1, 4, 9, 0, 0), saved.ScheduledStartDateTime);

			// Restarting for a new request keeps the caller and address: the request number is
			// back to 0, while the address control still holds key 2.
			Assert.True(applet.RunRule("btnNewCallerAddress", "RestartProcessCallerAndAddress").IsSuccess);
			Assert.Equal("~/RequestInfo.aspx", applet.ViewPage);
			Assert.Equal(0, Request(applet).ServiceRequestNumber);
			Assert.Equal(2, ((AddressControlStandIn)applet.FindChild("Welririx.Property.AddressFullApplet").Applet).PrimaryKey);

			// The type is applied again on the new request, and its intake instructions open in a
			// child applet.
			Request(applet).RequestType.RequestType = "SIGN";
			Assert.True(applet.RunRule("ebRequestType", "OnRequestTypeChange").IsSuccess);
			Assert.True(applet.RunRule("btnIntakeInfo", "OpenIntakeInstructions").IsSuccess);
			Assert.Equal("~/IntakeInstructions.aspx", applet.ActiveChild.ViewPage);
		}

		[Fact]
		public void ARequestIsCopiedWithTheChosenParts()
		{
			VisualApplet source = SavedCall("Gray", NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "COPY", false).RequestType);
			ServiceRequest original = FreshDatabase.SavedRequest(source.CurrentUser, Request(source).ServiceRequestNumber);
			// The saved request is marked inspected and resolved so that the copy can show those
			// parts were left out.
			original.WasInspected = true;
			original.InspectedDateTime = new System.DateTime(2027, 1, 4, 10, 0, 0);
			original.IsResolved = true;
			original.ResolvedDateTime = new System.DateTime(2027, 1, 4, 12, 0, 0);
			original.Resolution.Code = "FIXED";
			Assert.True(original.Update().IsSuccess);

			VisualApplet copy = m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet");
			// Opening the applet with a request starts on the copy options page. With all four
			// option boxes cleared, the copy keeps the type but not the inspection or resolution,
			// and it saves under a new number.
			Assert.True(copy.Open(original).IsSuccess);
			Assert.Equal("~/DuplicateServiceRequestCopyProgressOptions.aspx", copy.ViewPage);
			foreach (string box in new[] { "cbInitiatedInformation", "cbAssignmentInformation", "cbInspectionInformation", "cbResolutionInformation" })
				copy.Client.Values[box] = false;
			copy.Client.Values["ebAccountNumber"] = "";
			Assert.True(copy.RunRule("btnContinue", "ProcessServiceRequestCopyOptions").IsSuccess);
			Assert.Equal("~/RequestInfo.aspx", copy.ViewPage);
			Assert.True(copy.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(copy);
			Assert.NotEqual(original.ServiceRequestNumber, Request(copy).ServiceRequestNumber);
			ServiceRequest saved = FreshDatabase.SavedRequest(copy.CurrentUser, Request(copy).ServiceRequestNumber);
			Assert.Equal("COPY", saved.RequestType.RequestType);
			Assert.False(saved.WasInspected);
			Assert.False(saved.IsResolved);
		}

		[Fact]
		public void ThePopupsOfARequestAddACallWidenItsScheduleAndLinkIt()
		{
			VisualApplet viewer = SavedCall("Reed", NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "POP", false).RequestType);
			int number = Request(viewer).ServiceRequestNumber;
			object[] back = null;
			EventDelegate keep = delegate(object[] values) { back = values; return Core.Result.Success; };

			// The call popup gets the request number and 0 in a list. A contact loaded by key 1 is
			// saved as a second call on the request.
			Assert.True(viewer.CallChildApplet("Welririx.CRM.CustomerCallPopupApplet", keep, new System.Collections.ArrayList { number, 0 }).IsSuccess);
			((ContactControlStandIn)viewer.ActiveChild.FindChild("Welririx.Resources.ContactControlApplet").Applet).LoadContact(new Resources.Contact { ContactKey = 1 });
			Assert.True(viewer.ActiveChild.RunRule("btnSave", "SaveCustomerCall").IsSuccess);
			CustomerCallCollection calls = new CustomerCallCollection { CurrentUser = viewer.CurrentUser, ServiceRequest = number };
			Assert.True(calls.Load().IsSuccess);
			Assert.Equal(2, calls.Count);

			// The schedule starts 3 days ahead and ends 2 days after that. The callback's first
			// value is the request with its due date moved to that end, today plus 5 days.
			System.DateTime start = System.DateTime.Today.AddDays(3);
			Assert.True(viewer.CallChildApplet("Welririx.CRM.SRSchedulePopApplet", keep, number, start, start.AddDays(2)).IsSuccess);
			Assert.True(viewer.ActiveChild.RunRule("btnUpdate", "UpdateSRSchedule").IsSuccess);
			Assert.Equal(start.AddDays(2), ((IServiceRequest)back[0]).ScheduledDueDateTime);

			// The link popup hands back the typed request number as text, "7", unchanged.
			Assert.True(viewer.CallChildApplet("Welririx.CRM.LinkSRPopupApplet", keep).IsSuccess);
			viewer.ActiveChild.Client.Values["ebLinkTo"] = "7";
			Assert.True(viewer.ActiveChild.RunRule("button1", "OnLinkSR").IsSuccess);
			Assert.Equal("7", back[0]);
		}

		[Fact]
		public void ATypedAccountIsSavedAsItsAccountAndAnUnknownOneIsRefused()
		{
			string code = NewType(m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet"), "BILL", false).RequestType;
			VisualApplet applet = StartCall(m_Database, "Hill", 2, code);
			// An account number that matches no account lets the first two pages pass, but the
			// submit posts a refusal and the request gets no number.
			Request(applet).Account.Number = "NO-SUCH";
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.True(applet.RunRule("btnAddInfoNext", "ProcessServiceRequestStep6").IsSuccess);
			Assert.True(applet.LoadPage().IsSuccess);
			applet.RunRule("btnSubmit", "ProcessServiceRequestStep7");
			Assert.Equal("Failed to create a new service request due to invalid account.", applet.Client.Messages.Last());
			Assert.Equal(0, Request(applet).ServiceRequestNumber);

			applet = StartCall(m_Database, "Hill", 2, code);
			// A known account number is saved as that account's key, 2.
			Request(applet).Account.Number = "A-1001";
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			SubmitFromAdditionalInfo(applet);
			ServiceRequest saved = new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = Request(applet).ServiceRequestNumber };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal(2, saved.Account.AccountKey);
		}

		[Fact]
		public void AnAccountPickedInItsLookupLetsTheCallGoOn()
		{
			VisualApplet applet = m_Database.NewSession().Create("Welririx.CRM.TakeACallApplet");
			ServiceRequestType type = NewType(applet, "METER", false);
			type.IsAccountRequired = true;
			Assert.True(type.Update().IsSuccess);
			applet = StartCall(m_Database, "Green", 2, "METER");
			// The account lookup opens as a child, and choosing its second row sets the request's
			// account key to 2.
			Assert.True(applet.RunRule("btnAccountLookup", "OnAccountNumberPopup").IsSuccess);
			VisualApplet lookup = applet.ActiveChild;
			Assert.True(lookup.LoadPage().IsSuccess);
			((GridState)lookup.Client.Values["gdRows"]).Select(1);
			Assert.True(lookup.RunRule("btnOK", "OnOK").IsSuccess);

			// The request page shows the account picked (A-1001, key 2), and posts it with Next.
			Assert.Equal(2, Request(applet).Account.AccountKey);
			applet.Client.Values["ebAccountNumber"] = "A-1001";
			Assert.True(applet.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			Assert.Equal("~/AdditionalInfo.aspx", applet.ViewPage);
		}
	}
}
