/*
 * Supplies a calendar with service requests assigned to inspectors. It gives a per-day count for
 * the summary view and one movable entry per request for the detail view. Both populate methods
 * filter on inspector ID, a scheduled-start window and, optionally, the resolved flag, then turn
 * the loaded requests into items with localized text. Zooming opens a viewer whose close triggers
 * a parent refresh, and rescheduling saves the request before adding a new detail item.
 */
using System;
using System.Collections;
using System.Resources;
using System.Runtime;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.UI.Web.Controls;
using Welririx.Core;
using Welririx.Core.Authorization;
using Welririx.Core.Collections;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.Business;
using Welririx.Core.Calendar;
using Welririx.Resources;

namespace Welririx.CRM
{
	/// <summary>
	/// Summary description for ServiceRequestAssignedCalendarApplet.
	/// </summary>
	public class ServiceRequestAssignedCalendarApplet : ContainedVisualApplet, ICalendarPopulator
	{
		#region constructors
		public ServiceRequestAssignedCalendarApplet() : base()
		{
		}
		#endregion
	
		#region page lifecycle
		//--------------------------------------------------------------------------
		/// <summary>
		///	This function is called when the page initializes 
		/// </summary>
		/// <returns>
		/// Result class
		/// </returns>
		//--------------------------------------------------------------------------
		public override Result InitView()
		{
			return Result.Success;
		}
		#endregion
		
		#region ICalendarPopulator members


		/// <summary>
		/// Counts the loaded requests for each day and adds a summary item for every day that has
		/// at least one; an empty employee array adds nothing and returns success.
		/// </summary>
		public Result GetSummaryCalendarItems(ISummaryCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned)
		{
			Result rslt = Result.Success;
			string itemType = "ServiceRequestMonthAssignedDisplay";
			
			if (oEmployeeIds.Length > 0)
			{
				ArrayList lst = new ArrayList();
				foreach (string id in oEmployeeIds) lst.Add(id);
				// With showUnassigned, a single-space ID joins the list, so the Contains filter
				// also matches requests whose inspector ID is that value.
				if (showUnassigned) lst.Add(" ");
					
				IServiceRequestCollection col = (IServiceRequestCollection)NewComponent("Welririx.CRM.ServiceRequestCollection");
				col.Clear();
			
				DBOperativeCollection whr = new DBOperativeCollection();
				whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.Inspector.EmployeeID", ComparisonOperator.Contains, lst));
				// The bounds widen to whole days, so a range of 3 Mar 14:30 to 5 Mar 09:00 queries
				// 3 Mar 00:00:00 through 5 Mar 23:59:59.
				whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.ScheduledStartDateTime", ComparisonOperator.GreaterThanOrEqualTo, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day,0,0,0)));
				whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.ScheduledStartDateTime", ComparisonOperator.LessThanOrEqualTo, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day,23,59,59)));
				if (!showCompleted) whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.IsResolved", ComparisonOperator.Equal, "N"));
			
				rslt += col.Load(whr);
				if (rslt.IsSuccess && col.Count > 0)
				{
					//iterate through date range
					for (DateTime dt = oItems.BeginRange; dt < oItems.EndRange; dt = dt.AddDays(1))
					{
						// The day loop starts at BeginRange and stays below EndRange, so 1 Mar
						// 00:00 to 4 Mar 00:00 visits 1, 2 and 3 Mar; each visit rescans the whole
						// collection and compares only date parts.
						int i = 0;
						
						foreach(IServiceRequest oSR in col)
						{
							if (oSR.ScheduledStartDateTime.Date == dt.Date)
							{
								i++;
							}
						}
						
						//only display if there were records
						if (i > 0)
						{
							// LoadLocalString overwrites itemType through ref, so the key is
							// restored before each lookup, and the day's count is passed as the
							// format argument.
							itemType = "ServiceRequestMonthAssignedDisplay";
							rslt += LoadLocalString(ref itemType, itemType, i.ToString());
							oItems.Add(new SummaryCalendarItem(dt, itemType));
						}
					}
				}
			}
			
			return rslt;
		}
		


		/// <summary>
		/// Adds a detail item for each loaded request, using the same filter as the summary, and
		/// then marks the collection as reschedulable.
		/// </summary>
		public Result GetDetailCalendarItems(IDetailCalendarItemCollection oItems, string[] oEmployeeIds, bool showCompleted, bool showUnassigned)
		{
			Result rslt = Result.Success;
			string itemType = "ServiceRequestAssignedDailyType";
			string itemDesc = "ServiceRequestAssignedDailyDesc";
			
			if (oEmployeeIds.Length > 0)
			{
				ArrayList lst = new ArrayList();
				foreach (string id in oEmployeeIds) lst.Add(id);
				if (showUnassigned) lst.Add(" ");
				
				IServiceRequestCollection col = (IServiceRequestCollection)NewComponent("Welririx.CRM.ServiceRequestCollection");
				if (col != null)
				{
					col.Clear();
					DBOperativeCollection whr = new DBOperativeCollection();
					whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.ScheduledStartDateTime", ComparisonOperator.GreaterThanOrEqualTo, new DateTime(oItems.BeginRange.Year, oItems.BeginRange.Month, oItems.BeginRange.Day,0,0,0)));
					whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.ScheduledStartDateTime", ComparisonOperator.LessThanOrEqualTo, new DateTime(oItems.EndRange.Year, oItems.EndRange.Month, oItems.EndRange.Day,23,59,59)));
					whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.Inspector.EmployeeID", ComparisonOperator.Contains, lst));
					if (!showCompleted) whr.Add(new IDOperativeByCommonID("CRM", "ServiceRequest.IsResolved", ComparisonOperator.Equal, "N"));
					
					rslt += col.Load(whr);
					if (rslt.IsSuccess && col.Count > 0)
					{
						foreach(IServiceRequest oSR in col)
						{
							// Both keys are restored for each request because the previous pass
							// replaced them with localized text; the description is given the
							// request type name.
							itemType = "ServiceRequestAssignedDailyType";
							itemDesc = "ServiceRequestAssignedDailyDesc";
							LoadLocalString(ref itemType, itemType);
							LoadLocalString(ref itemDesc, itemDesc, oSR.RequestType.RequestType);
			
							// The item key is the request number as text, which OnRescheduleItem
							// parses back; the request object is passed as the last argument.
							DetailCalendarItem d = new DetailCalendarItem(
								oSR.ServiceRequestNumber.ToString(),
								oSR.ScheduledStartDateTime, 
								oSR.ScheduledInspCompDateTime, 
								itemType,
								oSR.Inspector.EmployeeID,
								itemDesc,
								oSR);
			
							oItems.Add(d);
						}
					}
					// This runs even when nothing was loaded; itemType then holds the raw key
					// rather than localized text.
					oItems.SetCanReschedule(true, itemType);
				}
			}
			
			return rslt;
		}
		#endregion
		
		#region visual applet calendar execution methods
		public Result OnZoom(string sKey)
		{
			Result rslt = Result.Success;
			
			// The key is converted to an int for the viewer child applet, and ViewerClosed is
			// registered as its close callback.
			rslt += CallChildApplet(@"Welririx.CRM.SRInfoViewerChildApplet", new EventDelegate(this.ViewerClosed), Converter.CastToInt(sKey), true);
			
			return rslt;
		}
		
		public Result ViewerClosed(params object[] returnValues)
		{
			return CallParentDelegate(@"RefreshForChild");
		}
		
		public Result OnRescheduleItem(string key, string empid, DateTime startDate, IDetailCalendarItemCollection items)
		{
			Result rslt = Result.Success;
			
			IServiceRequest sr = (IServiceRequest)NewComponent(@"Welririx.CRM.ServiceRequest");
			sr.ServiceRequestNumber = int.Parse(key);
			rslt = sr.LoadByKey();
			if (rslt.IsSuccess)
			{
				sr.Inspector.EmployeeID = empid;
				sr.ScheduledStartDateTime = startDate;
				// The request is saved with its new inspector and start time before anything
				// reaches the calendar; if loading or saving fails, items is left unchanged and
				// the failing result is returned.
				rslt = sr.Update();
				if (rslt.IsSuccess)
				{
					string itemType = "ServiceRequestAssignedDailyType";
					string itemDesc = "ServiceRequestAssignedDailyDesc";
					LoadLocalString(ref itemType, itemType);
					LoadLocalString(ref itemDesc, itemDesc, sr.RequestType.RequestType);
			
					DetailCalendarItem d = new DetailCalendarItem(
						sr.ServiceRequestNumber.ToString(),
						sr.ScheduledStartDateTime, 
						sr.ScheduledInspCompDateTime, 
						itemType,
						sr.Inspector.EmployeeID,
						itemDesc,
						sr);
					d.CanReschedule = true;
			
					items.Add(d);
				}
			}
			
			return rslt;
		}
		#endregion
	}
}
