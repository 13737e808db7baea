/*
 * Shows every saved detail page in a modal grid and returns the one picked. InitialLoad loads the
 * collection, copies each page's key, class name and description into a three-column table, and
 * adds it to the grid state. OnSelect then closes with the whole grid state once a row is
 * selected.
 */
using System;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM.CallCentre
{
	/// <summary>
	/// Lookup of the detail pages already made. Closes with the grid state of the picked row, whose
	/// second cell is the page's class name.
	/// </summary>
	public class CallCentreDetailPageSearchApplet : ChildVisualApplet
	{
		private const string m_Grid_ID = "gdDetailPages";

		protected override string PageUrl
		{
			get { return PagePath + "/CallCentreDetailPageSearch.aspx"; }
		}

		public override Result InitView(object arg)
		{
			return OpenModalWindow(PageUrl, 600, 400, "Detail Pages");
		}

		protected override Result InitialLoad()
		{
			Result res = base.InitialLoad();
			IDetailPageCollection oPages = (IDetailPageCollection)NewComponent("Welririx.CRM.DetailPageCollection");
			// The load's result is added to res instead of ending the method, so an empty load
			// still gives the grid a table with no rows.
			res += oPages.Load();

			DataTable oTable = new DataTable();
			oTable.Columns.Add("gridDetailKey", typeof(Int32));
			oTable.Columns.Add("gridClassName", typeof(string));
			oTable.Columns.Add("gridClassDesc", typeof(string));
			foreach (IDetailPage oPage in oPages)
			{
				oTable.Rows.Add(oPage.DetailPageKey, oPage.ClassName, oPage.ClassDescription);
			}

			GridState oGrid = GetControlValue(m_Grid_ID) as GridState;
			if (oGrid != null)
			{
				res += oGrid.AddData(oTable);
			}
			return res;
		}

		public Result OnSelect()
		{
			GridState oGrid = GetControlValue(m_Grid_ID) as GridState;
			// A missing grid state and an empty selection both show the message and keep the
			// window open.
			if (oGrid == null || oGrid.SelectedRows.Count == 0)
			{
				return OpenMessageBox("Select a detail page.");
			}
			return CloseModalView(oGrid);
		}
	}
}
