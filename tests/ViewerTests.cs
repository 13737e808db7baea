using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>The service request info viewer: stepping through requests, editing one, and what
	/// hangs off it (calls, links).</summary>
	public class ViewerTests : IClassFixture<FreshDatabase>
	{
		readonly FreshDatabase m_Database;

		public ViewerTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>A request of the type, with its primary call.</summary>
		static int NewRequest(VisualApplet applet, string typeCode)
		{
			ServiceRequestType type = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = typeCode };
			if (!type.LoadByID().IsSuccess || !type.IsLoaded)
			{
				type.ValidOnWeekday = true;
				Assert.True(type.Add().IsSuccess);
			}
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser, NumberOfCallsReceived = 1 };
			((ServiceRequestType)request.RequestType).RequestTypeKey = type.RequestTypeKey;
			request.Priority.Code = "3";
			CustomerCall call = new CustomerCall { CurrentUser = applet.CurrentUser, IsPrimaryCaller = true, IsInitialCaller = true };
			call.Contact.ContactKey = 2;
			var items = new System.Collections.Generic.List<AssociatedItems>();
			Assert.True(request.SaveSubmittedRequestAndCustCall(call, ref items).IsSuccess);
			return request.ServiceRequestNumber;
		}

		InfoViewerApplet OpenViewer(int number, params int[] list)
		{
			VisualApplet search = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			Assert.True(search.Zoom("Welririx.CRM.SRInfoViewerChildApplet", number, list.ToList()).IsSuccess);
			Assert.NotNull(search.ActiveChild);
			InfoViewerApplet viewer = (InfoViewerApplet)search.ActiveChild;
			Assert.Equal("~/SRInfoViewer.aspx", viewer.ViewPage);
			return viewer;
		}

		static ServiceRequest Saved(VisualApplet applet, int number)
		{
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser, ServiceRequestNumber = number };
			Assert.True(request.LoadByKey().IsSuccess);
			return request;
		}

		[Fact]
		public void ALinkedRequestIsListedAndUnlinked()
		{
			VisualApplet setup = m_Database.NewSession().Create("Welririx.CRM.SRLookupApplet");
			int parent = NewRequest(setup, "LINK");
			int child = NewRequest(setup, "LINK");
			InfoViewerApplet viewer = OpenViewer(parent, parent);
			viewer.Client.Values["gdLinkedRequests"] = new GridState("gdLinkedRequests", null) { KeyColumn = "SERVNO" };

			Assert.True(viewer.RunRule(null, "SaveLinkedServiceRequest", child).IsSuccess);
			Assert.Equal(parent, Saved(viewer, child).LinkedServiceRequest.ServiceRequestNumber);
			GridState linked = (GridState)viewer.Client.Values["gdLinkedRequests"];
			Assert.Equal(child, System.Convert.ToInt32(linked.Row(0).Key));

			linked.DeletedKeys.Add(child);
			Assert.True(viewer.RunRule(null, "RemoveLinkedServiceRequest").IsSuccess);
			Assert.Equal(1, Saved(viewer, child).LinkedServiceRequest.ServiceRequestNumber);
		}
	}
}
