/*
 * Tests the associated cases applet. Requests and cases are created directly through business
 * objects. A case is tied to a request through an application linked to that request. The applet,
 * opened on one request, should list only that request's case.
 */
using System.Collections.Generic;
using System.Data;
using Welririx.CDR;
using Welririx.CDR.CodeEnforcement;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	public class WorkListTests : IClassFixture<FreshDatabase>
	{
		readonly FreshDatabase m_Database;

		public WorkListTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>
		/// Adds an unscheduled request at address 2 with priority 3 and returns its new number.
		/// </summary>
		static int AddRequest(AppletSession session, string responsibility, bool resolved)
		{
			ServiceRequest request = new ServiceRequest { CurrentUser = session.User, IsResolved = resolved };
			request.Responsibility.Code = responsibility;
			request.Priority.Code = "3";
			request.Address.AddressKey = 2;
			Assert.True(request.Add().IsSuccess);
			return request.ServiceRequestNumber;
		}

		[Fact]
		public void AssociatedCasesLoadsTheCasesOfTheRequestsLinks()
		{
			AppletSession session = m_Database.NewSession();
			int request = AddRequest(session, "ROADS", false);
			int linked = AddCase(session, request);
			// A second case on another request must not appear in the list for request.
			AddCase(session, AddRequest(session, "ROADS", false));

			VisualApplet applet = session.Create("Welririx.CRM.AssociatedCasesApplet");
			Assert.True(applet.Open(request).IsSuccess);
			Assert.True(applet.LoadPage().IsSuccess);

			List<int> cases = new List<int>();
			foreach (ICase item in (ICaseCollection)applet.CompList.GetByID("Case"))
				cases.Add(item.CaseKey);
			Assert.Equal(new[] { linked }, cases);

			// An empty grid is set up, so no case key is given for removal; the list stays at one
			// case.
			applet.Client.Values["gdCases"] = new GridState("gdCases", null);
			Assert.True(applet.RunRule("gdCases", "RemoveAssociatedCase").IsSuccess);
			Assert.Equal(1, ((ICaseCollection)applet.CompList.GetByID("Case")).Count);
		}

		/// <summary>
		/// Creates an application, links it to request and adds a case under the same application,
		/// returning the case key.
		/// </summary>
		static int AddCase(AppletSession session, int request)
		{
			Application application = new Application { CurrentUser = session.User };
			Assert.True(application.Add().IsSuccess);
			ApplicationServiceRequest link = new ApplicationServiceRequest { CurrentUser = session.User };
			link.Application.ApplicationKey = application.ApplicationKey;
			((ServiceRequest)link.ServiceRequest).ServiceRequestNumber = request;
			Assert.True(link.Add().IsSuccess);
			Case item = new Case { CurrentUser = session.User };
			item.Application.ApplicationKey = application.ApplicationKey;
			Assert.True(item.Add().IsSuccess);
			return item.CaseKey;
		}
	}
}
