using System;
using System.Data;
using System.Resources;
using System.Collections;

using Welririx.UI.Web;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.UI.Web.Controls;
using Welririx.Core.Users;
using Welririx.Core.Security;
using Welririx.Core.Data; 
using Welririx.Core.GIS;
using Welririx.Core.Data.Paging;
using Welririx.Security.Authentication;

namespace Welririx.CRM
{
	/// <summary>
	/// Summary description for CRMApplet.
	/// </summary>
	public class CRMApplet : ChildVisualApplet
	{
		#region class variables

		/// <summary>
		/// Each part defaults to 1, the smallest month, day and year that DateTime accepts.
		/// </summary>
		protected short m_blankMonth = 1;
		protected short m_blankDay = 1;
		protected short m_blankYear = 1;
		/// <summary>
		/// State key for the Stack of visited page URLs. The top entry is the current page.
		/// </summary>
		private const string m_PAGE_LIST = "PageList";

		#endregion

		#region constructors

		public CRMApplet() : base()
		{
		}

		#endregion
		
		#region private helper methods
		//-----------------------------------------------------------------------
		/// <summary>
		/// This function is called when the default values for the form need to be 
		/// setup.
		/// </summary>
		/// <returns>
		/// Result class 
		/// </returns>
		//-----------------------------------------------------------------------
		protected override Result SetDefaultValues()
		{
			Result rslt = Result.Success;
			
			// The base defaults run first. The page list is reset only when they succeed.
			rslt = base.SetDefaultValues();
			if (rslt.IsSuccess)
			{
				// Clears any list left from an earlier use before the fresh empty stack is stored.
				SaveStateValue(m_PAGE_LIST, null);
				Stack oPageList = new Stack();
				if(oPageList != null)
				{
					SaveStateValue(m_PAGE_LIST, oPageList);
				}
			}
			return rslt;
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// This function is called to clean up state values
		/// </summary>
		/// <returns>
		/// void
		/// </returns>
		//-----------------------------------------------------------------------
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			// Removes the page list after the base cleanup, so AddCurrentPage and the Retrieve
			// methods find no stack until SetDefaultValues runs again.
			ClearStateValue(m_PAGE_LIST);
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Executes a sql query string
		/// </summary>
		/// <param name="dbProvider">database provider</param>
		/// <param name="strMoniker">address sql moniker (depends on what provider is being used)</param>
		/// <param name="strQueryName">query name</param>
		/// <param name="objParamCol">database parameters</param>
		/// <returns>DataSet; if error, null</returns>
		//-----------------------------------------------------------------------
		public static DataSet ExecuteSQLStatement(CDBProvider dbProvider, string strMoniker, string strQueryName, DBParameterCollection objParamCol)
		{
			DataSet dataSetQuery = null;
			try
			{
				Result rslt = Result.Success;

				//get SQL statement
				QueryList queries;
				// Looks up the named query in the list for the moniker. If the lookup fails, the
				// name is not found or the SQL text is empty, nothing is executed and null is
				// returned.
				rslt = ServerApplication.GetQueries(strMoniker, out queries);

				if (rslt.IsSuccess)
				{
					//QUERY_REQUEST_LIST query
					string strSQL = "";
					QueryItem queryitem = (QueryItem)queries[strQueryName];
					if (queryitem != null)
					{
						strSQL = queryitem.SQL;
					}

					//continue if no error
					if (strSQL != "")
					{
						//execute the statement
						rslt = DataServices.ExecSQL(dbProvider, strSQL, objParamCol, ref dataSetQuery);
						if (rslt.IsSuccess)
						{
							//only return results if there is result
							if (dataSetQuery != null && dataSetQuery.Tables[0].Rows.Count > 0)
							{
								// Only a set whose first table has rows is returned. An empty
								// result, a failed query and an exception all return null.
								return dataSetQuery;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any exception ends in the null return below.
				new Result(21, ResultSeverity.Error, e.Message);
			}
			return null;
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// Executes a sql query string
		/// </summary>
		/// <param name="strMoniker">address sql moniker (depends on what provider is being used)</param>
		/// <param name="strQueryName">query name</param>
		/// <param name="strWhere">where clause</param>
		/// <returns>DataSet; if error, null</returns>
		//-----------------------------------------------------------------------
		public static DataSet ExecuteSQLStatement(string strMoniker, string strQueryName, string strWhere)
		{
			DataSet dataSetQuery = null;
			try
			{
				Result rslt = Result.Success;

				//get SQL statement
				QueryList queries;
				rslt = ServerApplication.GetQueries(strMoniker, out queries);

				if (rslt.IsSuccess)
				{
					//QUERY_REQUEST_LIST query
					string strSQL = "";
					QueryItem queryitem = (QueryItem)queries[strQueryName];
					if (queryitem != null)
					{
						strSQL = queryitem.SQL;
					}

					//continue if no error
					if (strSQL != "")
					{
						//add a where clause if not null
						if (strWhere != null)
						{
							// The where text is appended with no separator, so it must begin with
							// whatever spacing and keyword the stored SQL needs.
							strSQL = strSQL + strWhere;
						}
						//execute the statement
						rslt = DataServices.ExecSQL(queryitem.Provider, strSQL, null, ref dataSetQuery);
						if (rslt.IsSuccess)
						{
							//only return results if there is result
							if (dataSetQuery != null && dataSetQuery.Tables[0].Rows.Count > 0)
							{
								return dataSetQuery;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				new Result(21, ResultSeverity.Error, e.Message);
			}
			return null;
		}

		/// <summary>
		/// Returns the child delegate's PrimaryKey property. Returns null if no child has that
		/// moniker, if the property is null, or if an exception occurs (the exception is shown in
		/// an error box).
		/// </summary>
		protected object GetChildDelegatePrimaryKey(string strChildDelegateMoniker)
		{
			object returnValue = null;

			try
			{
				VisualDelegate childDelegate;

				if ((childDelegate = FindChild(strChildDelegateMoniker)) != null)
				{
					object oTemp;

					if ((oTemp = GetDelegateProperty(childDelegate, "PrimaryKey")) != null)
					{
						returnValue = oTemp;
					}
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}

			return returnValue;
		}

		/// <summary>
		/// A null or empty grid id, or a null table, returns Success and loads nothing.
		/// </summary>
		protected Result LoadGridData(string strGridId, DataTable dataTable)
		{
			Result rslt = Result.Success;

			if (strGridId != null && strGridId != "" && dataTable != null)
			{
				GridState gridState;

				// A GridState stored as the control value takes priority. The Grid control itself
				// is used only when there is none, and the cast throws if that control is not a
				// Grid.
				if ((gridState = GetControlValue(strGridId) as GridState) == null)
				{
					Grid grid;

					if ((grid = (Grid)FindControl(strGridId)) != null)
					{
						rslt = grid.AddData(dataTable, false);
					}
				}
				else // GridState exists
				{
					rslt = gridState.AddData(dataTable);
				}
			}
			
			return rslt;
		}

		//-----------------------------------------------------------------------
		/// <summary>
		/// This function is called if user's session has expired.
		/// </summary>
		/// <returns>
		/// Result of the function
		/// </returns>
		//-----------------------------------------------------------------------
		protected Result HandleSessionExpiration()
		{
			Result rslt = Result.Success;
			
			// The view is closed only after the message box opens successfully.
			rslt = OpenMessageBox("Your session has expired.");
			if (rslt.IsSuccess)
			{
				rslt = CloseView();
			}
			return rslt;
		}

		/// <summary>
		/// Does nothing if the page list was never set up or has been cleared.
		/// </summary>
		protected void AddCurrentPage(string strPageUrl)
		{
			Stack vsPageList;
			vsPageList = (Stack)GetStateValue(m_PAGE_LIST); 
			if (vsPageList != null)
			{
				vsPageList.Push(strPageUrl);
			}
		}

		protected string RetrievePrevPage()
		{
			string sPrevPage = "";

			Stack vsPageList;
			vsPageList = (Stack)GetStateValue(m_PAGE_LIST);
			if (vsPageList != null && vsPageList.Count > 0)
			{
				// The top is the current page, so it is popped to expose the previous one. The
				// bottom entry is never popped. Example: [A, B] with B on top returns A and leaves
				// [A]; [A] returns A. A missing or empty list returns "".
				if (vsPageList.Count > 1)
				{
					vsPageList.Pop();
				}
				sPrevPage = vsPageList.Peek() as string;
			}
			return sPrevPage;
		}

		protected string RetrieveCurrentPage()
		{
			string retVal = ""; 
			
			Stack vsPageList;
			vsPageList = (Stack)GetStateValue(m_PAGE_LIST);

			if (vsPageList != null && vsPageList.Count > 0 && vsPageList.Peek() != null)
			{
				retVal = vsPageList.Peek() as string;

				// Strips the query string, so "Page.aspx?id=5" becomes "Page.aspx". Because of i >
				// 0, a URL that starts with "?" is returned whole.
				int i = retVal.IndexOf("?");
				if (i > 0)
				{
					retVal = retVal.Substring(0, i);
				}
			}
			return retVal;
		}

		protected string RemoveCurrentPage(string sPageUrl)
		{
			if (sPageUrl != null)
			{
				Stack vsPageList;
				vsPageList = (Stack)GetStateValue(m_PAGE_LIST);

				if (vsPageList != null && vsPageList.Count > 0 && vsPageList.Peek() != null)
				{
					// Pops only when the top equals sPageUrl exactly, query string included, and
					// returns the popped URL without its query string. If the top differs, the
					// result is "" and the stack is unchanged. If sPageUrl is null, or the list is
					// missing or empty, it is returned as given.
					if (vsPageList.Peek() as string == sPageUrl)
					{
						sPageUrl = vsPageList.Pop() as string;
						int i = sPageUrl.IndexOf("?");
						if (i > 0)
						{
							sPageUrl = sPageUrl.Substring(0, i);
						}
					}
					else
						sPageUrl = "";
				}
			}
			return sPageUrl;
		}

		//---------------------------------------------------------------
		/// <summary>
		/// This function is used to merge request prob code and prob
		/// description column. 
		/// </summary>
		/// <param name="dtp">Result of request type query</param>
		/// <returns>
		/// DataTablePager with new column probability
		/// </returns>
		//---------------------------------------------------------------
		protected DataTablePager MergeRequestTypeColumn(DataTablePager dtp)
		{
			// The copy leaves dtp untouched. Source values are read from dtp because the copy
			// loses those columns. Writing by row index relies on the copy keeping the same row
			// count and order. After an exception, the copy is returned as far as it was merged.
			DataTablePager dtFinal = dtp.Copy();
			try
			{		
				//add the new column to the table
				dtFinal.Columns.Remove(@"PROBCODE");
				dtFinal.Columns.Remove(@"PROBDESC");
				dtFinal.Columns.Add(@"PROB");

				//loop through rows and add new value to new column
				int iCount = 0;
				foreach (DataRow tRow in dtp.Rows)
				{
					string sProbCode = tRow["PROBCODE"].ToString();
					string sProbDesc = tRow["PROBDESC"].ToString();
					string sProb = null;
					// Example: code "A1" and description "Leak" give "A1 - Leak". An empty code
					// gives " - Leak". Both empty leave null.
					if (sProbCode.Length > 0)
					{
						sProb = sProbCode;
					}
					if (sProbDesc.Length > 0)
					{
						sProb = sProb + " - " + sProbDesc;
					}
					dtFinal.Rows[iCount]["PROB"] = sProb;  
					iCount++;
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return dtFinal;
		}

		//---------------------------------------------------------------
		/// <summary>
		/// This function is used to merge address type columns. 
		/// </summary>
		/// <param name="dtp">Result of request list query</param>
		/// <returns>
		/// DataTablePager with new column address
		/// </returns>
		//---------------------------------------------------------------
		protected DataTablePager MergeAddressColumn(DataTablePager dtp)
		{
			DataTablePager dtFinal = dtp.Copy();
			try
			{
				//add the new column to the table
				dtFinal.Columns.Remove(@"STNO");
				dtFinal.Columns.Remove(@"STNAME");
				dtFinal.Columns.Remove(@"CITY");
				dtFinal.Columns.Remove(@"STATE");
				dtFinal.Columns.Remove(@"ZIP");
				dtFinal.Columns.Add(@"ADDRESS");

				//loop through rows and add new value to new column
				int iCount = 0;
				foreach (DataRow tRow in dtp.Rows)
				{
					string sStNum = tRow["STNO"].ToString();
					string sStName = tRow["STNAME"].ToString();
					string sCity = tRow["CITY"].ToString();
					string sState = tRow["STATE"].ToString();
					string sZip = tRow["ZIP"].ToString();
					string sAddress = null;
					// Each non-empty part is followed by a space, so "12", "Main St", "Town",
					// "ST", "12345" gives "12 Main St Town ST 12345 " with a trailing space. All
					// parts empty leave null.
					if (sStNum.Length > 0)
					{
						sAddress = sStNum + " ";
					}
					if (sStName.Length > 0)
					{
						sAddress = sAddress + sStName + " ";
					}
					if (sCity.Length > 0)
					{
						sAddress = sAddress + sCity + " ";
					}
					if (sState.Length > 0)
					{
						sAddress = sAddress + sState + " ";
					}
					if (sZip.Length > 0)
					{
						sAddress = sAddress + sZip + " ";
					}
					dtFinal.Rows[iCount]["ADDRESS"] = sAddress;  
					iCount++;
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return dtFinal;
		}

		//---------------------------------------------------------------
		/// <summary>
		/// This function is used to merge inspector first and last name. 
		/// </summary>
		/// <param name="dtp">Result of request search query</param>
		/// <returns>
		/// DataTablePager with new column Inspector
		/// </returns>
		//---------------------------------------------------------------
		protected DataTablePager MergeInspectorColumn(DataTablePager dtp)
		{
			DataTablePager dtFinal = dtp.Copy();
			try
			{
				//add the new column to the table
				dtFinal.Columns.Remove(@"EMPFIRST");
				dtFinal.Columns.Remove(@"EMPLAST");
				dtFinal.Columns.Add(@"INSPECTOR");

				//loop through rows and add new value to new column
				int iCount = 0;
				foreach (DataRow tRow in dtp.Rows)
				{
					string sFirst = tRow["EMPFIRST"].ToString();
					string sLast = tRow["EMPLAST"].ToString();
					string sInspector = null;
					// Example: "Ann" and "Lee" give "Ann Lee". First name only gives "Ann " and
					// last name only gives "Lee". Both empty leave null.
					if (sFirst.Length > 0)
					{
						sInspector = sFirst + " ";
					}
					if (sLast.Length > 0)
					{
						sInspector = sInspector + sLast;
					}
					dtFinal.Rows[iCount]["INSPECTOR"] = sInspector;  
					iCount++;
				}
			}
			catch (Exception e)
			{
				OpenErrorBox(e);
			}
			return dtFinal;
		}
		#endregion
	}
}
