using System;
using System.Collections;
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>Inspecting, logging, sending back for re-inspection and resolving the requests taken
	/// through the take-a-call job.</summary>
	public class InspectionTests : IClassFixture<FreshDatabase>
	{
		readonly FreshDatabase m_Database;

		public InspectionTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>Takes a call of the type (made once) and returns the new request's number.</summary>
		int TakeCall(string typeCode)
		{
			ServiceRequestType type = new ServiceRequestType { CurrentUser = m_Database.NewSession().User, RequestType = typeCode };
			if (!type.LoadByID().IsSuccess || !type.IsLoaded)
			{
				type.RequestDescription = typeCode + " request";
				type.ValidOnWeekday = true;
				type.Category.CategoryKey = 1;
				Assert.True(type.Add().IsSuccess);
			}
			VisualApplet call = TakeACallTests.StartCall(m_Database, "Caller", 2, typeCode);
			Assert.True(call.RunRule("btnReqInfoNext", "ProcessServiceRequest").IsSuccess);
			TakeACallTests.SubmitFromAdditionalInfo(call);
			return ((IServiceRequest)call.CompList.GetByID("ServiceRequest")).ServiceRequestNumber;
		}

		ServiceRequest Load(int number)
		{
			ServiceRequest request = new ServiceRequest { CurrentUser = m_Database.NewSession().User, ServiceRequestNumber = number };
			Assert.True(request.LoadByKey().IsSuccess);
			return request;
		}

		/// <summary>The inspection page opened on the requests, as its to-do list or menu link opens it.</summary>
		static VisualApplet OpenInspection(AppletSession session, params int[] numbers)
		{
			VisualApplet applet = session.Create("Welririx.CRM.InspectionApplet");
			applet.Page.Controls.Add(new ActionButton { ID = "btnAction" });
			Assert.True(applet.Open(new ArrayList(numbers)).IsSuccess);
			Assert.Equal("~/Inspection.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			return applet;
		}

		/// <summary>The inline log form of a page, as its container hosts it.</summary>
		static VisualApplet InlineLog(VisualApplet page, int number)
		{
			VisualApplet log = page.FindChild("Welririx.CRM.InspectionLogApplet").Applet;
			log.Page.Controls.Add(new EditBox { ID = "ebLogType", LabelText = "Log type" });
			UserControlContainer container = new UserControlContainer { ID = "uccAddInspectionLog" };
			container.Attributes["OnAddLog"] = "LoadInspectionLogGrid";
			Assert.True(log.InitViewEx(number, container).IsSuccess);
			Assert.True(log.LoadPage().IsSuccess);
			return log;
		}

		/// <summary>Types a log entry into the inline form.</summary>
		static void TypeLog(VisualApplet log, string type, string comments)
		{
			IServiceRequestLog entry = (IServiceRequestLog)log.CompList.GetByID("ServiceRequestLog");
			entry.LogType.Code = type;
			entry.Comments = comments;
			log.Client.Values["ebLogType"] = type;
			log.Client.Values["hcLogComments"] = comments;
			Assert.True(log.RunRule("ebLogType", "OnChangeCreateLogMode").IsSuccess);
		}

		static void EnterInspection(VisualApplet applet, DateTime done)
		{
			IServiceRequest request = (IServiceRequest)applet.CompList.GetByID("ServiceRequest");
			request.StartDateTime = done.AddHours(-1);
			request.InspectedDateTime = done;
			request.Inspector.EmployeeID = "admin";
		}

		/// <summary>Inspects the requests together, with a log entry.</summary>
		void Inspect(DateTime done, params int[] numbers)
		{
			VisualApplet applet = OpenInspection(m_Database.NewSession(), numbers);
			EnterInspection(applet, done);
			TypeLog(InlineLog(applet, numbers[0]), "VISIT", "Looked at it");
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			Assert.True(applet.IsClosed);
		}

		[Fact]
		public void TwoRequestsAreInspectedTogetherWithALogEntry()
		{
			int first = TakeCall("INSPECT"), second = TakeCall("INSPECT");
			DateTime done = new DateTime(2027, 2, 1, 10, 0, 0);
			Inspect(done, first, second);

			foreach (int number in new[] { first, second })
			{
				ServiceRequest request = Load(number);
				Assert.True(request.WasInspected);
				Assert.Equal(done, request.InspectedDateTime);
				Assert.Equal("admin", request.Inspector.EmployeeID);
				Assert.Equal(new[] { "VISIT" }, request.Logs.Items.Cast<IServiceRequestLog>().Select(log => log.LogType.Code));
			}
		}
		[Fact]
		public void ALogCommentWithoutATypeStopsTheInspection()
		{
			int number = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			EnterInspection(applet, new DateTime(2027, 2, 2, 9, 0, 0));
			TypeLog(InlineLog(applet, number), "", "No type given");
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);
			Assert.Equal("The log comments need a log type.", applet.Client.Messages.Last());
			Assert.False(applet.IsClosed);
			Assert.False(Load(number).WasInspected);
		}

		[Fact]
		public void TheReinspectionTickKeepsARecordOfEachRequestAndClearsItsInspection()
		{
			int first = TakeCall("INSPECT"), second = TakeCall("INSPECT");
			VisualApplet applet = OpenInspection(m_Database.NewSession(), first, second);
			EnterInspection(applet, new DateTime(2027, 2, 3, 9, 0, 0));
			applet.Client.Values["cbIsSubmitSRReInsp"] = true;
			Assert.True(applet.RunRule("cbIsSubmitSRReInsp", "OnToggleSubmitSRReInsp").IsSuccess);
			Assert.True(applet.RunRule("button1", "OnFinish").IsSuccess);

			foreach (int number in new[] { first, second })
			{
				ServiceRequestInspectionCollection kept = new ServiceRequestInspectionCollection { CurrentUser = applet.CurrentUser, ServiceRequest = number };
				Assert.True(kept.Load().IsSuccess);
				Assert.Single(kept.Items);
				ServiceRequest request = Load(number);
				Assert.False(request.WasInspected);
				Assert.Equal(DateTime.MinValue, request.InspectedDateTime);
			}
		}

		[Fact]
		public void AResourceTabShowsTheCostsOfTheRequest()
		{
			int number = TakeCall("INSPECT"), other = TakeCall("INSPECT");
			foreach (int request in new[] { number, other })
			{
				LaborInspectionCost cost = new LaborInspectionCost { CurrentUser = m_Database.NewSession().User, QuantityUsed = 2, Rate = request == number ? 40 : 10 };
				cost.ServiceRequest.ServiceRequestNumber = request;
				Assert.True(cost.Add().IsSuccess);
			}

			VisualApplet applet = OpenInspection(m_Database.NewSession(), number);
			Assert.True(applet.RunRule("tpResourceUsage", "LoadLaborUsage", "tabPage1").IsSuccess);
			Assert.Equal("~/LaborUsage.ascx", applet.Client.Tabs["tabPage1"]);
			Assert.Equal(new[] { 80.0 }, ((LaborInspectionCostCollection)applet.CompList.GetByID("LaborInspectionCost")).Items.Cast<LaborInspectionCost>().Select(c => c.TotalCost));
		}
	}
}
