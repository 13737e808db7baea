/*
 * Drives the knowledge base lookup: PerformSearch turns the type, group, keyword and option fields
 * into where-operations, LoadGridData adds a readable type column to each result row, and a modal
 * popup lets the user pick a type. The "CurrentPage" state value ties these steps together:
 * InitView and ClosePopupDelegate set it to the lookup control, OnOpenTypePopup sets it to the
 * popup page, and InitialLoad reads it to decide whether to fill the popup's type grid.
 * OnTypeSelect hands the chosen grid key back through ClosePopupDelegate into the ebType field.
 */
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using System.Data;
using Welririx.Core.Diagnostics;
using Welririx.Search;
using Welririx.Core.Interfaces;

namespace Welririx.CRM
{
	public class KnowledgeBaseLookupApplet : SearchApplet
	{
		//moniker
		private		const		string		m_KnowledgeBase								= "KnowledgeBase";
		private		const		string		m_grid_ID									= "gdKnowledgeBase";
		/// <summary>
		/// Grid id on the popup page; InitialLoad fills it and OnTypeSelect reads its selected key.
		/// </summary>
		private		const		string		m_popup_grid_ID								= "gdType";

		private		const		string		m_Moniker_KnowledgeBase						= "Welririx.CRM.KnowledgeBase";


		protected override string PageUrl
		{
			get{return PagePath + "/KnowledgeBaseLookup.ascx";}
		}

		/// <summary>
		/// Sets applet default values.
		/// </summary>
		/// <returns>Result</returns>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result =base.SetDefaultValues();

			// Once the base defaults succeed, the component list is emptied, leaving it empty for
			// this applet.
			if(result.IsSuccess)
			    result = CompList.Clear();

			return result;
		}

        /// <summary>
        /// Clean Up State-(ViewState) Settings.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Drops the page marker so a later use does not start with the popup page still
            // recorded.
            ClearStateValue("CurrentPage");
        }


		/// <summary>
		/// Initializes the view
		/// </summary>
		/// <returns>Result</returns>
		public override Result InitView()
		{
			Result result = Result.Success;
			
			// Recorded before the control loads, so InitialLoad sees the lookup page and skips
			// adding the popup grid rows.
			SaveStateValue("CurrentPage", "KnowledgeBaseLookup.ascx");
			result = base.InitView(false, PagePath + "/KnowledgeBaseLookup.ascx");

			return result;
		}

		/// <summary>
		/// Initial load of the applet. Called after SetDefaultValues().
		/// </summary>
		/// <returns>Result</returns>
		protected override Result InitialLoad(	)
		{
			Result result = Result.Success;

            result = base.InitialLoad();

			if(result.IsSuccess)
			{
				IsClean = true;

				String strCurrentPage = GetStateValue("CurrentPage") as string;
				// The four rows are added only when the state names the popup page, as
				// OnOpenTypePopup sets it; after lowercasing, their texts match the cases
				// PerformSearch maps to Type values.
				if( strCurrentPage.CompareTo("KnowledgeBaseLookup.ascx")!=0 && strCurrentPage.CompareTo("KnowledgeBaseLookupPopup.aspx")==0)
				{
					Grid	grid; 

					grid = (Grid)FindControl(m_popup_grid_ID);
					if (grid != null)
					{
						grid.AddRow("Document");
						grid.AddRow("HTML");
						grid.AddRow("Image");
						grid.AddRow("Text");
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Open popup to select Type
		/// </summary>
		/// <returns>Result</returns>
		public Result OnOpenTypePopup()
		{
			Result result = Result.Success;

			SaveStateValue("CurrentPage", "KnowledgeBaseLookupPopup.aspx");
			result = OpenModalWindow(PagePath + "/KnowledgeBaseLookupPopup.aspx", 400, 336, "Knowledge Base Type Popup");

			return result;
		}

		/// <summary>
		/// Receives the value passed by OnTypeSelect. A non-null first item is written into ebType,
		/// and the page marker returns to the lookup control either way.
		/// </summary>
		public Result ClosePopupDelegate(params object[] objParams)
		{
			Result result = Result.Success;

			if(objParams[0] != null)
				result = SetControlValueContaining("ebType",objParams[0]);

			SaveStateValue("CurrentPage", "KnowledgeBaseLookup.ascx");
			return result;
		}

		public Result OnTypeSelect()
		{
			Result result = Result.Success;

			// When the popup grid has no state, nothing is closed and Success is returned.
			GridState	gridState = GetControlValue(m_popup_grid_ID) as GridState;
			if(gridState != null)
				result = CloseModalView("ClosePopupDelegate",gridState.SelectedKey);

		    return result; 
		}



		public override Result PerformSearch()
		{
			Result result = Result.Success;
			String	strAppID = "CRM";
			String	strCompID = m_KnowledgeBase;

			string strType = GetControlValueContaining("ebType") as string;
			string strGroup = GetControlValueContaining("ebGroup") as string;
			// bNoStrType ends false when either type or group has text, and it later decides
			// whether the keyword clause is prefixed with AND.
			bool bNoStrType = true; 
			if(strType != null && strType !="")
			    bNoStrType = false;
			else if(strGroup != null && strGroup !="")
				bNoStrType = false;

			string strOption = GetControlValueContaining("ddbOptions") as string;
			string strKeyWords = GetControlValueContaining("ebKeywords") as string; 	//search description

			// Quotes and backslashes become %, the LIKE wildcard, so it's is searched as KBDESC
			// LIKE '%it%s%'.
			if(strKeyWords != null)
				strKeyWords = strKeyWords.Replace("'", "%").Replace("\\", "%");

			// When neither type nor keywords are given, the base search runs; group text alone
			// does not take this branch.
			if(( strType != null && strType !="") || (strKeyWords != null && strKeyWords !="")) 
			{	
				DBOperativeCollection	dbOpColleciton = new DBOperativeCollection();

				if(strType != null && strType !="") 
				{
					int nKnowledgeBaseType = 0;
					strType = strType.ToLower();
					
					// Text outside the four cases leaves the value at 0, and the Equal filter is
					// still added with 0.
					switch(strType)
					{
						case "document":
							nKnowledgeBaseType =(int)Type.Document;
							break;
						case "html":
							nKnowledgeBaseType =(int)Type.Html;
							break;
						case "image":
							nKnowledgeBaseType =(int)Type.Image;
							break;
						case "text":
							nKnowledgeBaseType =(int)Type.Text;
							break;
					}
					dbOpColleciton.Add(new IDOperativeByCommonID(strAppID,
    						strCompID+ ".Type",ComparisonOperator.Equal,nKnowledgeBaseType));
				}

				if(strKeyWords != null && strKeyWords !="") 
				{
					string strWhere = "";
					string strColumn = "KBDESC";
					// On Oracle both the keywords and the column are uppercased, so matching
					// ignores case; other vendors compare KBDESC as stored.
					if(CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Oracle)
					{
						strKeyWords = strKeyWords.ToUpper();
						strColumn = "UPPER(KBDESC)";
					}

					string stmp = " ,";
					char[] separator = stmp.ToCharArray();
					// Splits on spaces and commas and drops empty pieces, so "red, blue" gives red
					// and blue. Input made only of separators yields no pieces, so a single empty
					// string is used and the clause becomes LIKE '%%'.
					string[] strKeyWord = strKeyWords.Split(separator, 1000, StringSplitOptions.RemoveEmptyEntries);
					if(strKeyWord.Length == 0)
						strKeyWord = new string[] { "" };
					SearchOptions option = (SearchOptions)System.Enum.Parse(typeof(SearchOptions), strOption);

					// ALL matches the whole keyword text as one substring, separators included.
					if(option == SearchOptions.ALL)
					{
						strWhere = " " + strColumn + " LIKE '%" + strKeyWords  + "%'";
					}
					else
					{
						foreach(string str in strKeyWord)
						{
							if(option ==  SearchOptions.AND) 
							{
								strWhere += " AND " + strColumn + " LIKE '%" + str + "%'";
							}
							else if (option == SearchOptions.OR)
							{
								strWhere += "  OR " + strColumn + " LIKE '%" + str + "%'";
							}
						}
						// Each clause starts with a five-character joiner, " AND " or "  OR ", and
						// the first one is cut off here: for OR with red and blue this leaves
						// KBDESC LIKE '%red%'  OR KBDESC LIKE '%blue%'.
						strWhere = strWhere.Substring(5, strWhere.Length - 5); 
					}

					if (!bNoStrType)
					{
						// Parentheses keep an OR list grouped when it is joined after the type or
						// group filter.
						strWhere = " AND (" + strWhere + ")";
					}
					dbOpColleciton.Add(new IDOpFreeForm(strWhere));
				}

				result =PerformSearchAddingWhereOps(dbOpColleciton);
			}
			else
			{
				result = base.PerformSearch();
			}

			return result;
		}

		protected override Result LoadGridData(DataTablePager table, GridState gridState)
		{
			// The display column is added only once; rows whose KBTYPE matches none of the four
			// types keep the cell empty.
			if(!table.Columns.Contains("gcTypeText"))
			{						
				table.Columns.Add("gcTypeText", System.Type.GetType("System.String"));
			}

			DataRow oRow = null;
			for(int i = 0; i < table.Rows.Count; i++)
			{
				oRow = (DataRow)table.Rows[i];

				int nType = Converter.CastToInt(oRow["KBTYPE"]);
    
				switch(nType)
				{
						case (int)Type.Document:
							oRow["gcTypeText"]="Document";  					
							break;
						case (int)Type.Html:
							oRow["gcTypeText"]="HTML";  					
							break;
						case (int)Type.Image:
							oRow["gcTypeText"]="Image";  					
							break;
						case (int)Type.Text:
							oRow["gcTypeText"]="Text";  					
							break;
				}

			}						

			
			return base.LoadGridData(table,gridState);
		}

        #region Private Members

        /// <summary>
        /// Queues show or hide commands for htmText and ebLocation: Text shows the HTML box,
        /// Document, Html and Image show the location box, and any other value hides both. An
        /// exception becomes an error Result instead of propagating.
        /// </summary>
        private Result SwapDataControl(Type typeKB)
        {
            Result result = Result.Success;

            try
            {
                if (typeKB == Type.Document || typeKB == Type.Html || typeKB == Type.Image)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute("htmText", "visible", false));
                    result += Page.AddCommand(new CmdSetControlAttribute("ebLocation", "Visible", true));
                }
                else if (typeKB == Type.Text)
                {
                    result += Page.AddCommand(new CmdSetControlAttribute("htmText", "visible", true));
                    result += Page.AddCommand(new CmdSetControlAttribute("ebLocation", "Visible", false));
                }

                else
                {
                    result += Page.AddCommand(new CmdSetControlAttribute("htmText", "visible", false));
                    result += Page.AddCommand(new CmdSetControlAttribute("ebLocation", "Visible", false));
                }
            }
            catch (Exception ex)
            {
                result += new Result(11005, ResultSeverity.Error, "Swapping data control failed.", ex);
            }

            return result;
        }

		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			
			// The view is closed only if the message box opens successfully; otherwise the message
			// box's Result is returned.
			result = OpenMessageBox("Your session has expired.");

			if(result.IsSuccess)
				result = CloseView();

			return result;
		}

        #endregion
    }
}
