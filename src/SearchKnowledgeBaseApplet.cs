/*
 * Backs the knowledge-base search dialog. It keeps one knowledge-base component in CompList, runs
 * keyword searches into the gdKnowledgeBase grid, and opens the selected article. The CurrentPage
 * state value links the steps: InitView sets it to the search page, OnKBSelection sets it to the
 * text page for text articles, InitialLoad reads it to fill in the article text, and
 * CleanUpStateSettings clears it. When a handler finds no component in CompList, it reports an
 * expired session and closes the view.
 */
using System;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

namespace Welririx.CRM
{ 
	public class SearchKnowledgeBaseApplet :  Welririx.UI.Web.ChildVisualApplet
	{
		private const string m_KNOWLEDGE_BASE  = "KnowledgeBase";
		private const string m_KB_GRID_ID      = "gdKnowledgeBase";
		private const string m_Moniker_KnowledgeBase = "Welririx.CRM.KnowledgeBase";

		protected override string PageUrl
		{
			get { return PagePath + "/SearchKnowledgeBase.aspx"; }
		}

		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;
			
			res = base.SetDefaultValues();
			
			if (res.IsSuccess)
			{
				// CompList is emptied first, so after a successful clear the GetByID check below
				// finds nothing and a fresh component is created.
				res = CompList.Clear();
			}

			if (res.IsSuccess && CompList.GetByID(m_KNOWLEDGE_BASE) == null)
			{
				IKnowledgeBase knowledgeBase = (IKnowledgeBase)NewComponent(m_Moniker_KnowledgeBase, this.CurrentUser);
				if (knowledgeBase != null)
				{	
					knowledgeBase.AutoLoad = false;
					CompList.Add(knowledgeBase, m_KNOWLEDGE_BASE);
				}
			}
			
			return res;
		}

		protected override void CleanUpStateSettings()
		{			
			base.CleanUpStateSettings();
			
			ClearStateValue("CurrentPage");
		}

		public override Result InitView()
		{
			//*** record which aspx page we are hitting 
			SaveStateValue("CurrentPage", "SearchKnowledgeBase.aspx");
			
			return OpenModalWindow(PagePath + "/SearchKnowledgeBase.aspx", 700, 536, "Search Knowledge Base");
		}

		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			
			res = base.InitialLoad();
			
			if (res.IsSuccess)
			{
				string currentPage = GetStateValue("CurrentPage") as string;
				// The loaded article's text is copied into the spbKBText control only when the
				// text-article page is current, which OnKBSelection sets for TEXT articles.
				if (currentPage.CompareTo("SearchKnowledgeBase.aspx") != 0 && currentPage.CompareTo("KnowledgeBaseText.aspx") == 0)
				{					
					IKnowledgeBase knowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KNOWLEDGE_BASE);
					if (knowledgeBase != null)
					{
						HTMLComments hcText = (HTMLComments)FindControl("spbKBText");
						hcText.Text = knowledgeBase.Text;
					}
					else
					{
						res = HandleSessionExpiration();
					}
				}
			}
			
			return res;
		}

		public Result OnSearchKB()
		{
			Result res = Result.Success;
			
			string option   = GetControlValue("ddbOptions") as string;
			string keywords = GetControlValue("ebKeywords") as string;
			// Each single quote in the keywords becomes a percent sign, so O'Neil becomes O%Neil;
			// surrounding blanks are trimmed at the search call below.
			keywords = keywords.Replace("'","%");

			IKnowledgeBase knowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KNOWLEDGE_BASE);

			if (knowledgeBase != null)
			{
				Welririx.Core.Data.Paging.DataTablePager pager = null;
				
				res = knowledgeBase.SearchKnowledgeBase(option, keywords.Trim(), ref pager);

				// A pager means there are results, and they are paged into the grid state. Without
				// a pager (no results), LoadGridData is given an empty table, so the grid shows no
				// rows.
				if (pager != null)
				{
					GridState gridState = GetControlValContaining<GridState>(m_KB_GRID_ID);

					if ( gridState != null)
					{
						gridState.AddData(pager);
					}
				}
				else{
					res = LoadGridData(m_KB_GRID_ID, new System.Data.DataTable());
				}
			}
			else
				res = HandleSessionExpiration();
			
			return res;
		}

		public Result OnKBSelection()
		{
			Result res = Result.Success;
			GridState gridState = GetControlValue(m_KB_GRID_ID) as GridState;
			
			if (gridState != null && gridState.SelectedKey != null)
			{
				// The selected grid key is converted to an article number; zero or negative values
				// open nothing and leave res as Success.
				int articleNumber = Converter.CastToInt(gridState.SelectedKey);
				
				if (articleNumber > 0)
				{
					IKnowledgeBase knowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KNOWLEDGE_BASE);
										
					if (knowledgeBase != null)
					{
						res = knowledgeBase.Clear();
						if (res.IsSuccess)
						{
							knowledgeBase.KnowledgeBaseKey = articleNumber;
							res = knowledgeBase.LoadByKey();
						}

						// Each later step runs only if the previous one succeeded and found data,
						// so a missing article stops before its category load, view count and
						// display.
						if (res.IsSuccess && !res.IsNoDataFound)
							res = knowledgeBase.Category.Load();

						if (res.IsSuccess && !res.IsNoDataFound)
						{	
							res = knowledgeBase.IncreaseViewCount();
							
							if (res.IsSuccess)
							{
								string externalFileName = null;

								Type type = knowledgeBase.GetKnowledgeBaseType(articleNumber);
								
								switch(type)
								{		
									case Type.PDF:										
										externalFileName = knowledgeBase.AttachedData;
										break;
									// Web and video links are trimmed and their backslashes become
									// forward slashes, so docs\a.htm becomes docs/a.htm; PDF names
									// are used as stored.
									case Type.WEB:
									case Type.VIDEO:
										externalFileName = knowledgeBase.AttachedData;
										if (externalFileName != null && externalFileName != "")
										{
											externalFileName = externalFileName.Trim().Replace("\\","/");
										}
										break;
									case Type.TEXT:
										// Text articles open in a 600x436 modal window rather than
										// a browser window. The filtered text is kept on the
										// component for InitialLoad to show, and CurrentPage
										// changes only if the window opened.
										knowledgeBase.Text = knowledgeBase.GetFilteredText();
										res = OpenModalWindow(PagePath + "/KnowledgeBaseText.aspx", 600, 436);
										
										if (res.IsSuccess)
										{
											SaveStateValue("CurrentPage", "KnowledgeBaseText.aspx");
										}
										break;
								}

								// A non-empty file name from the PDF, web or video cases opens an
								// 800x600 child browser; text articles leave the name null.
								if (externalFileName != null && externalFileName != "")
								{
									res = VContext.Page.AddCommand( new CmdOpenChildBrowser(externalFileName, 800, 600));
								}
							} 
						}
					}
				}
			}
			
			return res;
		}

		/// <summary>
		/// A null or empty grid id or a null table does nothing and returns Success. The grid's
		/// GridState value is preferred, and the Grid control itself is filled only when no state
		/// exists.
		/// </summary>
		protected Result LoadGridData(string strGridId, System.Data.DataTable dtpData)
		{
			Result res = Result.Success;
			
			if (strGridId != null && strGridId != "" && dtpData != null)
			{
				GridState gridState = GetControlValue(strGridId) as GridState;

				if (gridState == null)
				{
					Grid grid = (Grid)FindControl(strGridId);
				
					if (grid != null)
					{
						res = grid.AddData(dtpData, false);
					}
				}
				else 
				{
					res = gridState.AddData(dtpData);
				}
			}

			return res;
		}

		protected Result HandleSessionExpiration()
		{
			Result res = Result.Success;
			
			// The view closes only if the message box opened successfully; otherwise the message
			// box's failure is returned.
			res = OpenMessageBox("Your session has expired.");
			
			if (res.IsSuccess)
			{
				res = CloseView();
			}

			return res;
		}
	}
}
