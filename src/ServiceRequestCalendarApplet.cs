/*
 * Supplies calendar entries for inspectors' schedules as an ICalendarPopulator. Both Get methods
 * query employee schedules for the chosen employees within the calendar's date range, leaving out
 * the resource-usage request and, unless showCompleted is set, resolved requests. The summary
 * method turns the results into per-day counts, and the detail method into one entry per schedule.
 * An empty employee list runs no query and returns Success with no items. OnZoom opens the service
 * request viewer, and ViewerClosed asks the parent to refresh once that viewer closes.
 */
using System;
using System.Collections;

using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Exceptions;
using Welririx.Core.Expressions;
using Welririx.Core.Security;
using Welririx.Core.Serialization;
using Welririx.Core.Calendar;
using Welririx.Core.Validation;
using Welririx.ResourcesManager.Scheduling;

namespace Welririx.CRM
{
	/// <summary>
	/// Service Request Calendar, i.e. the inspectors' calendar.
	/// </summary>
	public class ServiceRequestCalendarApplet : ContainedVisualApplet, ICalendarPopulator
	{
		public ServiceRequestCalendarApplet() 
		{
		}

		#region ICalendarPopulator Members

		public Result GetSummaryCalendarItems(ISummaryCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned)
		{			
			Result res = Result.Success;
			string desc;

			desc = "ServiceRequestMonthDisplay";

			// The employee ids are copied into an ArrayList so they can be used in the InList
			// condition.
			if (oEmployeeIds.Length > 0) 
			{
				ArrayList sIds = new ArrayList();
				foreach (string id in oEmployeeIds)
					sIds.Add(id);

				IEmployeeScheduleCollection empSchedules = (IEmployeeScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection");
			
				DBOperativeCollection dbOps = new DBOperativeCollection();
				// The query runs from midnight of BeginRange's date to just before 23:59:59 of
				// EndRange's date; for example, Mar 1 14:00 to Mar 3 08:00 queries Mar 1 00:00:00
				// up to Mar 3 23:59:59.
				dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ScheduledStartDateTime", ComparisonOperator.GreaterThanEqual, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day, 0, 0, 0)));
				dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ScheduledStartDateTime", ComparisonOperator.LessThan, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day, 23, 59, 59)));
				dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ServiceRequestNumber", ComparisonOperator.NotEqual, 1)); // filter out "Resource Usage"
				dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.Employee.EmployeeID", ComparisonOperator.InList, sIds));

				if (showCompleted == false)
					dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ServiceRequestNumber.IsResolved", ComparisonOperator.Equal, "N"));

				res += empSchedules.Load(dbOps);
				
				if (res.IsSuccess && empSchedules.Count > 0) 
				{
					//Count the schedules of each day in the range
					int count = 0;
					// Days are stepped from BeginRange while below EndRange, counting the
					// schedules that start on each date; for example, Begin Mar 1 00:00 and End
					// Mar 4 00:00 visit Mar 1, 2 and 3. Days with no schedules get no item.
					for (DateTime aday = oItems.BeginRange; aday < oItems.EndRange; aday = aday.AddDays(1))
					{
						count = 0;
						foreach (IEmployeeSchedule eachSchedule in empSchedules) 
						{
							if (eachSchedule.ScheduledStartDateTime.Date == aday.Date)
								count++;
						}

						if (count > 0) 
						{
							// desc is reset to the resource key for each day because
							// LoadLocalString writes the localized text, with the count as its
							// argument, back through the ref parameter.
							desc = "ServiceRequestMonthDisplay";
							LoadLocalString(ref desc, desc, new string[] { count.ToString() });
							oItems.Add(new SummaryCalendarItem(aday, desc));
						}
					}
				}
			}
			
			return res;
		}

		public Result GetDetailCalendarItems(IDetailCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned)
		{
			Result res = Result.Success;

			string type;
			string desc;
			type = "ServiceRequestDailyType";
			desc = "ServiceRequestDailyDesc";
			
			if (oEmployeeIds.Length > 0) 
			{
				ArrayList sIds = new ArrayList();
				foreach (string id in oEmployeeIds)
					sIds.Add(id);

				IEmployeeScheduleCollection empSchedules = (IEmployeeScheduleCollection)NewComponent("Welririx.ResourcesManager.Scheduling.EmployeeScheduleCollection");

				// If NewComponent returns null, the query is skipped and Success is returned with
				// no items.
				if (empSchedules != null)
				{
					empSchedules.Clear();

					DBOperativeCollection dbOps = new DBOperativeCollection();
					dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ScheduledStartDateTime", ComparisonOperator.GreaterThanEqual, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day, 0, 0, 0)));
					dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ScheduledStartDateTime", ComparisonOperator.LessThan, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day, 23, 59, 59)));
					dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ServiceRequestNumber", ComparisonOperator.NotEqual, 1)); // filter out "Resource Usage"
					dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.Employee.EmployeeID", ComparisonOperator.InList, sIds));
					
					if (showCompleted == false)
						dbOps.Add(new IDOperativeByCommonID("ResourcesManager.Scheduling", "EmployeeSchedule.ServiceRequestNumber.IsResolved", ComparisonOperator.Equal, "N"));

					res += empSchedules.Load(dbOps);
					
					if (res.IsSuccess && empSchedules.Count > 0) 
					{
						foreach (IEmployeeSchedule eachSchedule in empSchedules) 
						{
							// Each schedule's work order is loaded by key before its entry is
							// built.
							eachSchedule.WorkOrder.LoadByKey();

							type = "ServiceRequestDailyType";
							LoadLocalString(ref type, type, new string[] {});

							desc = "ServiceRequestDailyDesc";
							LoadLocalString(ref desc, desc, new string[] {eachSchedule.ServiceRequestNumber.RequestType.RequestType});

							// Each entry is keyed by the service request number as text, runs from
							// the scheduled start to the scheduled completion, belongs to the
							// schedule's employee and carries the service request object; its
							// description is localized with the request type.
							DetailCalendarItem detailItem = new DetailCalendarItem(
								eachSchedule.ServiceRequestNumber.ServiceRequestNumber.ToString(),
								eachSchedule.ScheduledStartDateTime,
								eachSchedule.ScheduledCompletionDateTime,
								type,
								eachSchedule.Employee.EmployeeID,
								desc,
								eachSchedule.ServiceRequestNumber);

							oItems.Add(detailItem);
						}
					}
				}
			}
			
			return res;
		}

		public override Result InitView()
		{
			return Result.Success;
		}

		public Result OnZoom(string sKey)
		{			
			Result res = Result.Success;

			// The zoom key is cast to an int service request number and passed, together with
			// true, to the SR info viewer child applet; ViewerClosed runs when that viewer closes.
			res += CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", new Welririx.UI.Web.Events.EventDelegate(ViewerClosed), new object[] {Converter.CastToInt(sKey), true});

			return res;
		}

		public Result ViewerClosed(params Object[] returnValues)
		{
			return CallParentDelegate("RefreshForChild");
		}

		/// <summary>
		/// Reschedule requests succeed without changing any schedule.
		/// </summary>
		public Result OnRescheduleItem(string key, string empid, DateTime startDate, IDetailCalendarItemCollection items)
		{
			return Result.Success;
		}

		#endregion
	}
}
