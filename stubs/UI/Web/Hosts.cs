// Stand-ins for the platform's dashboard and calendar, the hosts of the module's work lists
// (IToDoList) and calendar populators (ICalendarPopulator). A host applet opens the hosted applet
// in its place on the host's page: ToDoList.aspx, whose grid the work list fills and whose buttons
// run the list's commands on that grid; Calendar.aspx, which asks the populator for the items of a
// date range and employees, opens an item's record, and moves an item to another employee and date.
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI.WebControls;
using Welririx.Core;
using Welririx.Core.Calendar;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public abstract partial class VisualApplet
	{
		/// <summary>Opens the applet of a moniker in this one's place, on a page of this one's.</summary>
		protected Result HostChild(string moniker, string page)
		{
			VisualApplet child = AppletSession.Create(moniker);
			if (child == null)
				return new Result(1, ResultSeverity.Error, "No applet named " + moniker + ".");
			child.ParentApplet = this;
			child.SetViewPage(page);
			ActiveChild = child;
			return SetViewPage(page);
		}
	}
}

namespace Welririx.UI.Web.StandIns
{
	/// <summary>The dashboard, showing the work list of a moniker.</summary>
	public class ToDoListHost : ChildVisualApplet
	{
		public Result InitView(string moniker)
		{
			return HostChild(moniker, PagePath + "/ToDoList.aspx");
		}
	}

	/// <summary>The calendar, filled by the populator of a moniker.</summary>
	public class CalendarHost : ChildVisualApplet
	{
		public Result InitView(string moniker)
		{
			return HostChild(moniker, PagePath + "/Calendar.aspx");
		}

		/// <summary>A record opened from the calendar closed: the page asks for its items again anyway.</summary>
		public Result RefreshForChild()
		{
			return Result.Success;
		}
	}

	/// <summary>The dashboard's page: the work list fills its grid gdToDoList on each request, and
	/// each command of the list is a button that runs the command's rule with the grid's id. Shown
	/// for the host itself, it goes on to the list.</summary>
	public class ToDoListPage : Controls.Page
	{
		const string GridId = "gdToDoList";

		protected override void OnPreLoad(EventArgs e)
		{
			base.OnPreLoad(e);
			IToDoList list = Applet as IToDoList;
			if (list == null)
				return;
			Result result = list.InitializeToDoListGrid((Grid)Binding.Find(this, GridId), Applet.CurrentUser, new StringDictionary());
			MenuCommandCollection commands = new MenuCommandCollection();
			result += list.PopulateToDoListActionCommands(commands);
			if (result.HasFailed)
				Applet.Client.Messages.Add(result.Description);
			PlaceHolder holder = (PlaceHolder)Binding.Find(this, "phCommands");
			foreach (MenuCommand command in commands)
			{
				holder.Controls.Add(new System.Web.UI.LiteralControl("<input type=\"submit\" name=\"__command\" value=\"" + HttpUtility.HtmlAttributeEncode(command.Text) + "\"/> "));
				if (IsPostBack && Request.Form["__command"] == command.Text)
					RaiseRule(GridId, command.Rule, GridId);
			}
		}
	}

	/// <summary>The calendar's page: the month's items (one a day) and the day items of the range
	/// (ebFrom to ebTo) for the employees of ebEmployees (ids by commas); an item's Open button
	/// runs the populator's OnZoom, a movable item's Move button its OnRescheduleItem.</summary>
	public class CalendarPage : Controls.Page
	{
		TextBox Box(string id)
		{
			return (TextBox)Binding.Find(this, id);
		}

		bool Ticked(string id)
		{
			return ((System.Web.UI.WebControls.CheckBox)Binding.Find(this, id)).Checked;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (!IsPostBack)
			{
				DateTime today = DateTime.Today;
				Box("ebFrom").Text = new DateTime(today.Year, today.Month, 1).ToString("yyyy-MM-dd");
				Box("ebTo").Text = new DateTime(today.Year, today.Month, 1).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd");
				Box("ebEmployees").Text = Applet.CurrentUser.Employee.EmployeeID;
				// Shown again once an item's record closed, the page keeps the range, employees and
				// boxes it was left with.
				foreach (System.Web.UI.Control oControl in All<System.Web.UI.Control>(this))
				{
					Restore(oControl, Applet.Client.Posted(ViewPage));
				}
			}
			else if (Request.Form["__zoom"] != null)
				RaiseRule("__zoom", "OnZoom", Request.Form["__zoom"]);
		}

		protected override void OnLoadComplete(EventArgs e)
		{
			base.OnLoadComplete(e);
			string key = IsPostBack ? Request.Form["__move"] : null;
			if (key == null)
				return;
			DateTime start;
			Result result = DateTime.TryParse(Request.Form["__date$" + key], out start) ?
				((ICalendarPopulator)Applet).OnRescheduleItem(key, Request.Form["__emp$" + key], start, new DetailCalendarItemCollection(start, start)) :
				new Result(1, ResultSeverity.Error, "Enter the new date.");
			if (result.HasFailed)
				Applet.Client.Messages.Add(result.Description);
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			ICalendarPopulator populator = Applet as ICalendarPopulator;
			DateTime from, to;
			if (Response.IsRequestBeingRedirected || populator == null || !DateTime.TryParse(Box("ebFrom").Text, out from) || !DateTime.TryParse(Box("ebTo").Text, out to))
				return;
			string[] employees = Array.FindAll(Array.ConvertAll(Box("ebEmployees").Text.Split(','), s => s.Trim()), s => s != "");
			SummaryCalendarItemCollection month = new SummaryCalendarItemCollection(from, to);
			DetailCalendarItemCollection items = new DetailCalendarItemCollection(from, to);
			Result result = populator.GetSummaryCalendarItems(month, employees, Ticked("cbShowCompleted"), Ticked("cbShowUnassigned"));
			result += populator.GetDetailCalendarItems(items, employees, Ticked("cbShowCompleted"), Ticked("cbShowUnassigned"));
			System.Text.StringBuilder html = new System.Text.StringBuilder("<h3>Month</h3><table><tr><th>Day</th><th>Items</th></tr>");
			foreach (SummaryCalendarItem item in month)
				html.Append("<tr><td>" + item.Day.ToString("yyyy-MM-dd") + "</td><td>" + HttpUtility.HtmlEncode(item.Text) + "</td></tr>");
			html.Append("</table><h3>Days</h3><table><tr><th>Key</th><th>Start</th><th>End</th><th>Type</th><th>Employee</th><th>Description</th><th></th></tr>");
			foreach (DetailCalendarItem item in items)
			{
				string key = HttpUtility.HtmlAttributeEncode(item.Key);
				html.Append("<tr><td>" + HttpUtility.HtmlEncode(item.Key) + "</td><td>" + Binding.Text(item.Start) + "</td><td>" + Binding.Text(item.End) + "</td><td>" +
					HttpUtility.HtmlEncode(item.Type) + "</td><td>" + HttpUtility.HtmlEncode(item.EmployeeID) + "</td><td>" + HttpUtility.HtmlEncode(item.Description) +
					"</td><td><button type=\"submit\" name=\"__zoom\" value=\"" + key + "\">Open</button>");
				if (item.CanReschedule)
					html.Append(" to <input name=\"__emp$" + key + "\" value=\"" + HttpUtility.HtmlAttributeEncode(item.EmployeeID) + "\"/> on <input name=\"__date$" + key + "\"/> <button type=\"submit\" name=\"__move\" value=\"" + key + "\">Move</button>");
				html.Append("</td></tr>");
			}
			((Literal)Binding.Find(this, "litItems")).Text = html.Append("</table>").ToString();
			if (result.HasFailed)
				((Literal)Binding.Find(this, "litItems")).Text += "<p>" + HttpUtility.HtmlEncode(result.Description) + "</p>";
		}
	}
}
