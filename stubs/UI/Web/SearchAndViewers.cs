// Stand-in for the platform's search and viewer applets: a search applet shows a search page (its
// search fields and a result grid), an info viewer shows one record in tabs, a browser detail
// applet shows one record in a pane.
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web
{
	public abstract class SearchApplet : ChildVisualApplet
	{
		/// <summary>Runs the search of the page's search fields.</summary>
		public virtual Result PerformSearch()
		{
			return PerformSearch(new Welririx.Core.Data.DBOperativeCollection(), false);
		}

		/// <summary>Runs the search with these conditions added.</summary>
		protected virtual Result PerformSearch(Welririx.Core.Data.DBOperativeCollection criteria, bool append)
		{
			return Result.Success;
		}

		/// <summary>Returns the ticked rows to the caller.</summary>
		public virtual Result SelectRecord()
		{
			return CloseModalView(GetControlValue("gdSearch"));
		}
	}

	public abstract class InfoViewerApplet : ChildVisualApplet
	{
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

	public abstract class BrowserDetailApplet : ChildVisualApplet
	{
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
