// Stand-in for the platform's calendar (Welririx.Core.Calendar): the calendar asks an applet that
// fills it (ICalendarPopulator) for the items of a date range and a list of employees: one summary
// item a day for the month view, one detail item a booking for the day view. An item opens its
// record (OnZoom) and, where its populator allows, moves to another employee and date
// (OnRescheduleItem). The calendar page itself is in Hosts.cs.
using System;
using System.Collections.Generic;

namespace Welririx.Core.Calendar
{
	public interface ICalendarPopulator
	{
		Result GetSummaryCalendarItems(ISummaryCalendarItemCollection items, string[] employeeIds, bool showCompleted, bool showUnassigned);
		Result GetDetailCalendarItems(IDetailCalendarItemCollection items, string[] employeeIds, bool showCompleted, bool showUnassigned);
		Result OnZoom(string key);
		Result OnRescheduleItem(string key, string employeeId, DateTime startDate, IDetailCalendarItemCollection items);
	}

	/// <summary>A day's line of the month view.</summary>
	public class SummaryCalendarItem
	{
		public SummaryCalendarItem(DateTime day, string text)
		{
			Day = day;
			Text = text;
		}

		public DateTime Day { get; private set; }
		public string Text { get; private set; }
	}

	/// <summary>A booking of the day view: its key, times, type, employee and text.</summary>
	public class DetailCalendarItem
	{
		public DetailCalendarItem(string key, DateTime start, DateTime end, string type, string employeeId, string description, object data)
		{
			Key = key;
			Start = start;
			End = end;
			Type = type;
			EmployeeID = employeeId;
			Description = description;
			Data = data;
		}

		public string Key { get; private set; }
		public DateTime Start { get; private set; }
		public DateTime End { get; private set; }
		public string Type { get; private set; }
		public string EmployeeID { get; private set; }
		public string Description { get; private set; }
		public object Data { get; private set; }
		/// <summary>True when the item may be moved to another employee and date.</summary>
		public bool CanReschedule { get; set; }
	}

	public interface ISummaryCalendarItemCollection
	{
		DateTime BeginRange { get; }
		DateTime EndRange { get; }
		void Add(SummaryCalendarItem item);
	}

	public interface IDetailCalendarItemCollection
	{
		DateTime BeginRange { get; }
		DateTime EndRange { get; }
		void Add(DetailCalendarItem item);
		/// <summary>Lets the items of a type be moved (or not).</summary>
		void SetCanReschedule(bool canReschedule, string type);
	}

	/// <summary>The items of a date range.</summary>
	public abstract class CalendarItemCollection<T> : List<T>
	{
		/// <summary>
		/// The range from the begin day to the end of the end day: the calendar hands on whole
		/// days, and a populator takes the whole of its last one.
		/// </summary>
		protected CalendarItemCollection(DateTime begin, DateTime end)
		{
			BeginRange = begin;
			EndRange = end.Date.AddDays(1).AddTicks(-1);
		}

		public DateTime BeginRange { get; private set; }
		public DateTime EndRange { get; private set; }
	}

	public class SummaryCalendarItemCollection : CalendarItemCollection<SummaryCalendarItem>, ISummaryCalendarItemCollection
	{
		public SummaryCalendarItemCollection(DateTime begin, DateTime end) : base(begin, end) { }
	}

	public class DetailCalendarItemCollection : CalendarItemCollection<DetailCalendarItem>, IDetailCalendarItemCollection
	{
		public DetailCalendarItemCollection(DateTime begin, DateTime end) : base(begin, end) { }

		public void SetCanReschedule(bool canReschedule, string type)
		{
			foreach (DetailCalendarItem item in this)
			{
				if (item.Type == type)
					item.CanReschedule = canReschedule;
			}
		}
	}
}
