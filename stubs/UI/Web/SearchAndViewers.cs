// Stand-in for the platform's search and viewer applets: a search applet shows a search page (its
// search fields and a result grid), an info viewer shows one record in tabs, a browser detail
// applet shows one record in a pane.
using System.Collections.Generic;
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.Search
{
	/// <summary>A search: its search control (an .ascx) shown on CustomSearch.aspx, whose fields
	/// with a Search attribute (a common id under the grid's Prefix) filter its result grid (the
	/// control's grid). Text is found anywhere in a field, a number exactly; a Compare attribute
	/// gives another test.</summary>
	public abstract class SearchApplet : ChildVisualApplet
	{
		/// <summary>The result grid: the search control's grid, gdSearch until the page tells.</summary>
		public string SearchGridId { get { return Client.SearchGrid ?? "gdSearch"; } }

		/// <summary>The session key that says whether the search was opened as a window.</summary>
		public string SessionModal { get { return "SearchApplet.Modal." + AppletID; } }

		/// <summary>The search control shown on the search page.</summary>
		public string SearchControl { get { return GetStateValue("SearchApplet.Control") as string; } }

		public Result InitView(bool modal, string control)
		{
			return InitView(modal, false, control);
		}

		public Result InitView(bool modal, bool initialSearch, string control)
		{
			SaveStateValue("SearchApplet.Control", control);
			SaveStateValue("SearchApplet.InitialSearch", initialSearch);
			VContext.Session[SessionModal] = modal;
			return modal ? OpenModalWindow(PagePath + "/CustomSearch.aspx", 800, 600, null) : SetViewPage(PagePath + "/CustomSearch.aspx");
		}

		public Result InitView(bool modal, bool initialSearch, string control, Welririx.Core.Data.Paging.DataTablePager rows)
		{
			SaveStateValue("SearchApplet.Rows", rows);
			return InitView(modal, initialSearch, control);
		}

		protected override Result InitialLoad()
		{
			Result result = base.InitialLoad();
			GridState grid = GetControlValue(SearchGridId) as GridState;
			System.Data.DataTable rows = GetStateValue("SearchApplet.Rows") as System.Data.DataTable;
			if (grid != null && rows != null)
				result += grid.AddData(rows);
			if (result.IsSuccess && GetStateValue("SearchApplet.InitialSearch") is bool && (bool)GetStateValue("SearchApplet.InitialSearch"))
				result += PerformSearch();
			return result;
		}

		bool m_Refreshing;

		/// <summary>Runs the search of the page's search fields. Called by the applet's own code (a
		/// refresh after a change), it runs the applet's search, with the conditions that adds.</summary>
		public virtual Result PerformSearch()
		{
			if (m_Refreshing)
				return PerformSearch(new DBOperativeCollection(), false);
			m_Refreshing = true;
			try { return PerformSearch(); }
			finally { m_Refreshing = false; }
		}

		protected Result PerformSearchAddingWhereOps(DBOperativeCollection criteria)
		{
			return PerformSearch(criteria, false);
		}

		/// <summary>Runs the search with these conditions added; the rows replace the grid's, or
		/// follow them when append is true.</summary>
		protected virtual Result PerformSearch(DBOperativeCollection criteria, bool append)
		{
			GridState grid = GetControlValue(SearchGridId) as GridState;
			if (grid == null)
				return new Result(1, ResultSeverity.Error, "The search page has no result grid.");
			string prefix = grid.Prefix ?? "CRM";
			DBOperativeCollection where = new DBOperativeCollection();
			foreach (KeyValuePair<string, SearchField> field in Client.SearchFields)
			{
				string value = Converter.CastToString(GetControlValue(field.Key));
				if (string.IsNullOrEmpty(value) || value.Trim() == "")
					continue;
				value = value.Trim();
				double number;
				ComparisonOperator test = field.Value.Compare ?? (double.TryParse(value, out number) ? ComparisonOperator.Equal : ComparisonOperator.Like);
				where.Add(new IDOperativeByCommonID(prefix, field.Value.CommonID, test, test == ComparisonOperator.Like ? "%" + value + "%" : (object)value));
			}
			where.AddRange(criteria);
			DBOperativeCollection select = new DBOperativeCollection();
			CDBSchema schema = null;
			SchemaLoader loader = new SchemaLoader(CurrentUser.GetProvider());
			foreach (GridColumn column in grid.Columns)
			{
				if (string.IsNullOrEmpty(column.Bind))
					continue;
				select.Add(new IDOperativeByCommonID(prefix, column.Bind));
				loader.AddToSchemaByCommonID(prefix, column.Bind, ref schema);
			}
			if (grid.KeyColumn != null && !grid.Columns.Exists(delegate(GridColumn c) { return c.Bind == grid.KeyColumn; }))
				select.Insert(0, new IDOperativeByCommonID(prefix, grid.KeyColumn));
			DataSource source = new DataSource();
			source.Init(schema, CurrentUser.GetProvider());
			DataSetPager pager;
			Result result = source.Select_AsSingleTable(select, where, new DBOperativeCollection(), out pager);
			if (result.IsSuccess && pager != null && pager.Tables.Count > 0)
				result = append ? grid.AddData(pager.Tables[0], true) : LoadGridData(pager.Tables[0], grid);
			return result;
		}

		/// <summary>Shows the rows a search found in its grid.</summary>
		protected virtual Result LoadGridData(DataTablePager table, GridState gridState)
		{
			return gridState.AddData(table);
		}

		/// <summary>Returns the ticked rows to the caller.</summary>
		public virtual Result SelectRecord()
		{
			return CloseModalView(GetControlValue(SearchGridId));
		}
	}
}

namespace Welririx.UI.Web
{
	/// <summary>A search field: the common id it filters and, when not the default, how.</summary>
	public class SearchField
	{
		public string CommonID { get; set; }
		public ComparisonOperator? Compare { get; set; }
	}

	/// <summary>A viewer of one record (its primary component), read-only until it is edited.</summary>
	public abstract class InfoViewerApplet : ChildVisualApplet
	{
		string m_PrimaryId;

		/// <summary>True while the record is being edited.</summary>
		public bool EditMode { get; set; }

		/// <summary>True while the viewer shows its read-only page.</summary>
		public bool InViewPage { get { return !EditMode; } }

		/// <summary>Opens the viewer on the key; the flag asked for it in a window of its own, which
		/// a viewer's page is here already.</summary>
		public Result InitView(object key, bool window)
		{
			return InitView(key);
		}

		/// <summary>Sets the key of the primary component the viewer shows.</summary>
		protected Result InitInfoViewer(object key, string primaryId)
		{
			m_PrimaryId = primaryId;
			Welririx.Core.Business.IComponent primary = CompList.GetByID(primaryId);
			if (primary != null)
				primary.PrimaryKey = key;
			return Result.Success;
		}

		/// <summary>True when the primary component has no key: a record not saved yet.</summary>
		protected bool IsNewData()
		{
			Welririx.Core.Business.IComponent primary = m_PrimaryId == null ? null : CompList.GetByID(m_PrimaryId);
			return primary == null || Converter.CastToInt(primary.PrimaryKey) <= 1;
		}

		/// <summary>The keys of the rows of the grid the viewer was opened from, in their order.</summary>
		public System.Collections.IList RecordKeys { get; set; }

		/// <summary>The key next to the one shown (step 1 or -1); null at either end.</summary>
		object Neighbour(int step)
		{
			Welririx.Core.Business.IComponent primary = CompList.GetByID(m_PrimaryId);
			int at = -1;
			for (int i = 0; RecordKeys != null && primary != null && i < RecordKeys.Count; i++)
			{
				if (Converter.CastToString(RecordKeys[i]) == Converter.CastToString(primary.PrimaryKey))
					at = i;
			}
			return at < 0 || at + step < 0 || at + step >= RecordKeys.Count ? null : RecordKeys[at + step];
		}

		/// <summary>The Next and Previous buttons of the viewer's page.</summary>
		public Result InfoNext()
		{
			return InfoNextButtonClicked(Neighbour(1), false);
		}

		public Result InfoPrevious()
		{
			return InfoPreviousButtonClicked(Neighbour(-1), false);
		}

		public Result InfoNextButtonClicked(object key)
		{
			return InfoNextButtonClicked(key, false);
		}

		public Result InfoPreviousButtonClicked(object key)
		{
			return InfoPreviousButtonClicked(key, false);
		}

		/// <summary>Loads the record the viewer shows.</summary>
		protected virtual Result LoadPrimaryComponent()
		{
			return Result.Success;
		}

		public virtual Result InfoPreviousButtonClicked(object key, bool windowClosed)
		{
			return Result.Success;
		}

		public virtual Result InfoNextButtonClicked(object key, bool windowClosed)
		{
			return Result.Success;
		}

		public virtual Result InfoEditButtonClicked(string editId)
		{
			return Result.Success;
		}
	}

	/// <summary>The detail pane of the platform's record browser: the applet's user control
	/// (PageUrl) for a record key. Opened on its own, it shows the control on ContainedApplet.aspx.</summary>
	public abstract class BrowserDetailApplet : ChildVisualApplet
	{
		internal string DetailUrl { get { return PageUrl; } }

		public override Result InitViewEx(object key, string id)
		{
			return id == null ? SetViewPage(PagePath + "/ContainedApplet.aspx") : Result.Success;
		}

		public override Result InitView(object key)
		{
			return InitViewEx(key, (string)null);
		}
	}
}

namespace Welririx.Search
{
	/// <summary>The page of a search applet: it shows the applet's search control, and tells the
	/// applet which of its fields search which common id.</summary>
	public class CustomSearch : Welririx.UI.Web.Controls.Page
	{
		protected override void OnPreLoad(System.EventArgs e)
		{
			base.OnPreLoad(e);
			SearchApplet applet = Applet as SearchApplet;
			System.Web.UI.Control holder = FindControl("searchControl");
			if (applet == null || holder == null || applet.SearchControl == null)
				return;
			System.Web.UI.Control control = LoadControl(applet.SearchControl);
			control.ID = "search";
			holder.Controls.Add(control);
			List<Welririx.UI.Web.Controls.Grid> grids = All<Welririx.UI.Web.Controls.Grid>(control);
			if (grids.Count > 0)
				applet.Client.SearchGrid = grids[0].ID;
			foreach (System.Web.UI.Control field in All<System.Web.UI.Control>(control))
			{
				System.Web.UI.IAttributeAccessor attributes = field as System.Web.UI.IAttributeAccessor;
				string commonId = attributes == null ? null : attributes.GetAttribute("Search");
				if (!string.IsNullOrEmpty(commonId))
				{
					string compare = attributes.GetAttribute("Compare");
					applet.Client.SearchFields[field.ID] = new Welririx.UI.Web.SearchField { CommonID = commonId, Compare = string.IsNullOrEmpty(compare) ? (ComparisonOperator?)null : (ComparisonOperator)System.Enum.Parse(typeof(ComparisonOperator), compare) };
				}
			}
		}
	}
}

namespace Welririx.UI.Web.Controls
{
	/// <summary>A pair of search boxes: from and to.</summary>
	public class SearchRange : System.Web.UI.WebControls.Panel
	{
	}

	/// <summary>The layout of a search page: its search fields above its result grid.</summary>
	public class SearchGridLayout : System.Web.UI.WebControls.Panel
	{
	}

	/// <summary>Keeps a grid and the map in step; the map is not part of the module.</summary>
	public class GridMapCoordinatorControl : System.Web.UI.WebControls.WebControl
	{
	}
}
