using System;
using System.Data;
using System.Collections;
using Welririx.Core;
using Welririx.Core.Security;
using Welririx.Core.UserProfile;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web;
using Welririx.Core.IO;
using Welririx.Core.Security.Encryption;

namespace Welririx.CRM
{
	/// <summary>
	/// Modal popup that lets staff pick a service request type from the category tree. The chosen
	/// code is returned to the caller through CloseModalView.
	/// </summary>
	public class RequestTypeLookupApplet : ChildVisualApplet
	{
		/// <summary>
		/// Values must match the ddbSearchBy item values exactly, because OnSearch converts the
		/// selected text with Enum.Parse; an unknown value throws.
		/// </summary>
		private enum SearchBy
		{
			All = 1,
			Category,
			Description,
			Type
		}

		public struct RequestTypeLookupErrors
		{
			public const long NoNewMatchList = -3044000;
			public const long NoNewParentList = -3044001;
			public const long NoSearchParentList = -3044002;
			public const long BadRequestTypeCategoryCollection = -3044003;
			public const long BadServiceRequestTypeCollection = -3044004;
		}


		const string m_CategoryImageFile = "CRM/RequestTypeCategory.gif";
		const string m_TypeImageFile = "CRM/RequestType.gif";
		const string m_Tree_ID = "trReqTypes";
		const string m_Root_ID = "Root";
		/// <summary>
		/// Key of the top category in the data. Its tree node is addressed as m_Root_ID, not as
		/// "1", so every key-to-node-id conversion must map it explicitly.
		/// </summary>
		const int m_RootNodeKey = 1;

		#region Properties
		protected override string PageUrl
		{
			get
			{
				return(this.PagePath + "/RequestTypeLookup.aspx");
			}
		}
		#endregion

		#region IApplet members

		protected override void CleanUpStateSettings() 
		{
			base.CleanUpStateSettings();
			ClearStateValue("Keyword");
		}

		/// <summary>
		/// The keyword is held in state rather than passed through the URL, so InitialLoad can
		/// prefill the search box. A null key throws here on ToString.
		/// </summary>
		public override Result InitView(object key)
		{
			Result result = Result.Success;
			SaveStateValue("Keyword", key.ToString());
			result = base.OpenModalWindow(PageUrl, 600, 536, "Request Type Popup");
			return (result);
		}

		#endregion


		#region Internal
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();
			if (result.IsSuccess)
			{
				// State is cleared straight after reading so a later open of the popup does not
				// reuse an old keyword.
				string strKeyword = GetStateValue("Keyword").ToString();
				ClearStateValue("Keyword");
				SetControlValue("ebSearchContent", strKeyword);

				bool bHasSChildren;
				bHasSChildren = HasChildNodes(m_RootNodeKey);
				if (!bHasSChildren)
				{
					// Marks the root as a leaf when there are no categories and no current types,
					// so the tree shows no expand handle.
					Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, m_Root_ID));
				}

				// search for the keyword
				result = OnSearch();
			}
			// Runs even when the base load or search fails, so the root is always shown opened.
			result += Page.AddCommand(new CmdTreeExpandNode(m_Tree_ID, m_Root_ID));
			return result;
		}

		/// <summary>
		/// Rebuilds the tree to show only the branches that lead to matches. An empty keyword
		/// leaves the tree reset and empty.
		/// </summary>
		public Result OnSearch()
		{
			Result result = Result.Success;

			// clear the old tree
			result = Page.AddCommand(new CmdResetNode(m_Tree_ID, m_Root_ID));

			// the keyword
			string strKeyword = "";
			if (GetControlValue("ebSearchContent") != null)
			{
				strKeyword = GetControlValue("ebSearchContent") as string;
			}

			if (strKeyword != "")
			{
				//  this array holds the ids of the nodes containing the matches
				ArrayList oMatchList = new ArrayList();
				if (oMatchList != null)
				{
					// this array will hold the arrays of ids of the nodes 
					// leading up to a match
					ArrayList oParentListArray = new ArrayList();
					if (oParentListArray != null)
					{
						// get the search type
						string strSearchBy = "All";
						if (GetControlValue("ddbSearchBy") != null)
						{
							strSearchBy = GetControlValue("ddbSearchBy").ToString();
						}
						// With All, the three searches run in turn and stop at the first failure.
						// Their matches accumulate in the same lists, so duplicates are possible
						// and are tolerated downstream.
						SearchBy oSearchBy = (SearchBy)Enum.Parse(typeof(SearchBy), strSearchBy);

						// check the search types
						if (oSearchBy == SearchBy.All)
						{
							result = SearchByCategory(strKeyword, oMatchList, oParentListArray);
							if (result.IsSuccess)
							{
								result = SearchByDescription(strKeyword, oMatchList, oParentListArray);
								if (result.IsSuccess)
								{
									result = SearchByType(strKeyword, oMatchList, oParentListArray);
								}
							}
						}
						else if (oSearchBy == SearchBy.Category)
						{
							result = SearchByCategory(strKeyword, oMatchList, oParentListArray);
						}
						else if (oSearchBy == SearchBy.Type)
						{
							result = SearchByType(strKeyword, oMatchList, oParentListArray);
						}
						else if (oSearchBy == SearchBy.Description)
						{
							result = SearchByDescription(strKeyword, oMatchList, oParentListArray);
						}

						// expand the tree
						if (result.IsSuccess)
						{
							// Expansion uses both lists: the parent stacks choose which nodes to
							// open, and the match list filters which children appear under each
							// opened node.
							result = ExpandTree(oParentListArray, oMatchList);
						}
					}
					else
					{
						result = new Result(
							RequestTypeLookupErrors.NoNewParentList,   
							ResultSeverity.Error,
							"Could not instantiate a parent list");
					}
				}
				else
				{
					result = new Result(
						RequestTypeLookupErrors.NoNewMatchList,   
						ResultSeverity.Error,
						"Could not instantiate a match list");
				}
			}
			return result;
		}


		public Result GetChildNodes()
		{
			Result result = Result.Success;

			TreeSelectionState oSelection = GetControlValue(m_Tree_ID) as TreeSelectionState;
			if (oSelection != null)
			{
				string strNodeID = oSelection.ActionNodeId;
				result = PopulateChildNodes(strNodeID);
			}
			
			return result;
		}

		/// <summary>
		/// Event handler for Select button
		/// </summary>
		public Result OnSelect()
		{
			Result result = Result.Success;
			TreeSelectionState oSelection = GetControlValue(m_Tree_ID) as TreeSelectionState;

			if (oSelection != null)
			{
				string strNodeID = oSelection.ActionNodeId;

				if (strNodeID != "")
				{
					// make sure a type has been selected
					if ((strNodeID.Length < 5) || (strNodeID.Substring(0, 5) != "TYPE_"))
					{
						result = OpenMessageBox("The selection is not valid. Select a request type from the tree.");
					}
					else
					{
						// extract the code from the id
						string strRequestType = strNodeID.Substring(5);

						// send the type code selected back to the caller
						result = CloseModalView(true, strRequestType);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Event handler for Cancel button
		/// </summary>
		public Result OnCloseChildWin()
		{
			Result result = Result.Success;
			// Closes with no value, so the caller receives no type code.
			result = CloseModalView(true);
			return result;
		}

		#endregion


		#region Private methods
		private Result SearchByCategory(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
		{
			Result result = Result.Success;
			IRequestTypeCategory oCategory = (IRequestTypeCategory)NewComponent("Welririx.CRM.RequestTypeCategory", CurrentUser);
			if (oCategory != null)
			{
				DataSet oRS = null;
				// A failing search result is not checked before rows are read. The loop below also
				// overwrites result on each row, so only the last parent walk decides success.
				result = oCategory.SearchByName(strKeyword, out oRS);

				if (oRS != null)
				{
					if (oRS.Tables.Count > 0)
					{
						// loop through the rows
						foreach (DataRow oMatchRow in oRS.Tables[0].Rows)
						{
							// get the category id
							int nCategoryNodeID = CurrentUser.GetProvider().GetInt(oMatchRow["CATKEY"]);

							// add this node to the list of Matches
							oMatchList.Add(nCategoryNodeID);

							// Find all the parents of this node
							int nParentID = CurrentUser.UsersDefaultProvider.GetInt(oMatchRow["PARENT"]);
							result = SearchParentNodes(nParentID, oMatchList, oParentListArray);
						}
					}
				}
			}
			return result;
		}


		private Result SearchByDescription(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
		{
			Result result = Result.Success;
			IServiceRequestType oRequestType = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
			if (oRequestType != null)
			{
				DataSet oRS = null;

				result = oRequestType.SearchByDescription(strKeyword, out oRS);
				if (result.IsSuccess)
				{
					if (oRS != null)
					{
						if (oRS.Tables.Count > 0)
						{
							// loop through the rows
							foreach (DataRow oMatchRow in oRS.Tables[0].Rows)
							{
								// add this node to the list of Matches
								oMatchList.Add("TYPE_" + oMatchRow["PROBCODE"].ToString());	

								// Find all the parents of this node
								int nCategoryID = CurrentUser.GetProvider().GetInt(oMatchRow["CATEGORY"]);
								result = SearchParentNodes(nCategoryID, oMatchList, oParentListArray);
							}
						}
					}
				}
			}
			return result;
		}

		
		private Result SearchByType(string strKeyword, ArrayList oMatchList, ArrayList oParentListArray)
		{
			Result result = Result.Success;
			IServiceRequestType oRequestType = (IServiceRequestType)NewComponent("Welririx.CRM.ServiceRequestType", CurrentUser);
			if (oRequestType != null)
			{
				DataSet oRS = null;
				result = oRequestType.SearchByType(strKeyword, out oRS);
				if (result.IsSuccess)
				{
					if (oRS != null)
					{
						if (oRS.Tables.Count > 0)
						{
							// loop through the rows
							foreach (DataRow oMatchRow in oRS.Tables[0].Rows)
							{
								// add this node to the list of Matches
								oMatchList.Add("TYPE_" + oMatchRow["PROBCODE"].ToString());

								// Find all the parents of this node
								int nCategoryID = CurrentUser.GetProvider().GetInt(oMatchRow["CATEGORY"]);
								result = SearchParentNodes(nCategoryID, oMatchList, oParentListArray);
							}
						}
					}
				}
			}
			return result;
		}

		
		/// <summary>
		/// Pushes the chain from the given category up to the root onto a stack, and also adds each
		/// category to the match list so it stays visible. For example, start 7 with parent 3 and
		/// root 1 gives the stack 7,3,1, which pops root first.
		/// </summary>
		private Result SearchParentNodes(int nCategoryNodeID, ArrayList oMatchList, ArrayList oParentListArray)
		{
			Result result = Result.Success;
			Stack oParentList = new Stack();
			if (oParentList != null)
			{
				// push the category node (this is where it all starts)
				oParentList.Push(nCategoryNodeID);
				if (!oMatchList.Contains(nCategoryNodeID))
				{
					oMatchList.Add(nCategoryNodeID);
				}

				// instantiate a category
				IRequestTypeCategory oCategory = (IRequestTypeCategory)NewComponent("Welririx.CRM.RequestTypeCategory", CurrentUser);
				if (oCategory != null)
				{
					// work back through the hierachy till the root is found
					int nNode = nCategoryNodeID;
					// Stops at the root key or below. A key of zero or less adds only itself. A
					// failed or empty load ends the walk early, leaving a partial chain.
					while (nNode > m_RootNodeKey)
					{
						// find the parent id
						oCategory.CategoryKey = nNode;
						result = oCategory.LoadByKey();
						if ((result.IsSuccess) && (!(result.IsNoDataFound)))
						{
							// find the parent and add it to the list of matches
							nNode = ((IRequestTypeCategoryBase)oCategory.ParentCategory).CategoryKey;
							oParentList.Push(nNode);
							if (!oMatchList.Contains(nNode))
							{
								oMatchList.Add(nNode);
							}
						}
						else
						{
							break;
						}
					}
				}

				// add the new parent list
				oParentListArray.Add(oParentList);
			}
			else
			{
				result = new Result(
					RequestTypeLookupErrors.NoSearchParentList,   
					ResultSeverity.Error,
					"Failed to instantiate a parent list");
			}
			return result;
		}


		/// <summary>
		/// Pops each stack root-first so a parent is populated before its children are added to it.
		/// The expanded list keeps a shared ancestor from being populated twice.
		/// </summary>
		private Result ExpandTree(ArrayList oParentListArray, ArrayList oMatchList)
		{
			Result result = Result.Success;

			// hold the node ids that have been expanded so they aren't expanded more than once
			ArrayList oExpandedNodes = new ArrayList();		

			// loop through the list and expand all the matched nodes and their parents
			for(int i=0; ((result.IsSuccess) && (i < oParentListArray.Count)); i++)
			{
				Stack oParentList = (Stack)oParentListArray[i];
				object oParentID;
				while ((oParentList.Count > 0) && ((oParentID = oParentList.Pop()) != null))
				{
					// get the node id
					int nParentID = Converter.CastToInt(oParentID);

					// make sure it hasn't already been expanded
					if (!oExpandedNodes.Contains(nParentID))
					{
						// get the parent node id
						string strParentNodeID;
						if (nParentID == m_RootNodeKey)
						{
							strParentNodeID = m_Root_ID;
						}
						else
						{
							strParentNodeID = nParentID.ToString();
						}

						// populate the child nodes
						result = PopulateSelectedChildNodes(strParentNodeID, oMatchList);
						if (!result.IsSuccess)
						{
							break;
						}

						// mark this node as having been expanded
						oExpandedNodes.Add(nParentID);
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Counts a category as having children if it has any subcategory, or any request type that
		/// is effective now and not expired. A date of 1/1/0001 means no date is set.
		/// </summary>
		private bool HasChildNodes(int nNodeKey)
		{
			bool bHasChildNodes = false;

			// instantiate a request type category collection with a link to the parent
			IRequestTypeCategoryCollection oCatList = (IRequestTypeCategoryCollection)NewComponent("Welririx.CRM.RequestTypeCategoryCollection", CurrentUser);
			if (oCatList != null)
			{
				((IRequestTypeCategoryCollectionBase)oCatList).ParentCategory = nNodeKey;
				Result result = oCatList.Load();
				if ((result.IsSuccess) && (!(result.IsNoDataFound)))
				{
					bHasChildNodes = true;
				}
				else
				{
					// instantiate a service request type collection with a link to the category
					IServiceRequestTypeCollection  oTypeList = (IServiceRequestTypeCollection)NewComponent("Welririx.CRM.ServiceRequestTypeCollection"
						, CurrentUser);
					if (oTypeList != null)
					{
                        ((IServiceRequestTypeCollectionBase)oTypeList).Category = nNodeKey;
						result = oTypeList.Load();

                        
                        if ((result.IsSuccess) && (!(result.IsNoDataFound)))
                        {
                            DateTime oCurDate = ServerApplication.GetDateNow();
                            int nYear = oCurDate.Year;
                            int nMonth = oCurDate.Month;
                            int nDay = oCurDate.Day;

                            DateTime oCurDateCompare = new DateTime(nYear, nMonth, nDay);

                            DateTime oNoMaxDate = new DateTime(1, 1, 1);
                            //common use to find that there is no ExpireDate or EffectiveDate

                            foreach (IServiceRequestType oType in oTypeList)
                            {
                                //EFFECTIVE
                                if (oType.EffectiveDate.CompareTo(oNoMaxDate) != 0)
                                {
                                    // The effective date is compared with the current time, but
                                    // the expiry date is compared with midnight today. A type that
                                    // expires today therefore still shows for the whole day.
                                    if (oType.EffectiveDate.CompareTo(oCurDate) > 0)
                                    {
                                        //if the Effective Date is after the current date
                                        continue; //don't show this matching record type
                                    }
                                }

                                //EXPIRE
                                if (oType.ExpireDate.CompareTo(oNoMaxDate) != 0)
                                {
                                    if (oType.ExpireDate.CompareTo(oCurDateCompare) < 0)
                                    {
                                        //if the expire date is before today
                                        continue; //don't show this matching record type
                                    }
                                }

                                bHasChildNodes = true;
                                break;
                            }
                        }
					}
				}
			}
		
			return bHasChildNodes;
		}

			
		/// <summary>
		/// This function will fill a tree node with all its children categories or types
		/// </summary>
		private Result PopulateChildNodes(string sNodeID)
		{
			Result result = Result.Success;

			// Get the current node id
			int nNodeID = 0;
			// Converts a tree node id to a category key. "Root" maps to the root key; any other id
			// is parsed as a number.
			if (sNodeID == m_Root_ID)
			{
				nNodeID = m_RootNodeKey;
			}
			else
			{
				nNodeID = Converter.CastToInt(sNodeID);
			}

			// Remove any children the Node may have.  This handles the case where we are asked to
			// repopulate an existing Node.
			Page.AddCommand(new CmdResetNode(m_Tree_ID, sNodeID));

			// instantiate request type collection
			IRequestTypeCategoryCollection  oCategoryList = (IRequestTypeCategoryCollection)NewComponent(
				"Welririx.CRM.RequestTypeCategoryCollection"
				, CurrentUser);
			if (oCategoryList != null)
			{
				// set the parent category
				((IRequestTypeCategoryCollectionBase)oCategoryList).ParentCategory = nNodeID;

				result = oCategoryList.Load();
				if (result.IsSuccess)
				{
					// Types are still loaded when there are no subcategories, so a category can
					// hold both folders and pages.
					if (!(result.IsNoDataFound))
					{
						// add a node for each request type category
						foreach (IRequestTypeCategory oCat in oCategoryList)
						{
							// add a folder node for a category
							int nCatKey = ((IRequestTypeCategoryBase)oCat).CategoryKey;
							TreeNodeWeb oNewNode_Category = new TreeNodeWeb(nCatKey.ToString(), ((IRequestTypeCategoryBase)oCat).CategoryName);
							oNewNode_Category.IconUrl = "folder";
							oNewNode_Category.IsSortedByText = true; // sort this folder alphabetically
							Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oNewNode_Category));

							// check if the category node has children
							if (!HasChildNodes(nCatKey))
							{
								// There are no more children under this node
								Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, nCatKey.ToString()));
							}
						}
					}
					// instantiate request type collection
					IServiceRequestTypeCollection  oTypeList = (IServiceRequestTypeCollection)NewComponent(
						"Welririx.CRM.ServiceRequestTypeCollection"
						, CurrentUser);

					if (oTypeList != null)
					{
						// set the parent category
						((IServiceRequestTypeCollectionBase)oTypeList).Category = nNodeID;

						result = oTypeList.Load();
						if (result.IsSuccess)
						{
							if (!(result.IsNoDataFound))
							{
								int nSrtKey;
								string sType;

                                DateTime oCurDate = ServerApplication.GetDateNow();
                                int nYear = oCurDate.Year;
                                int nMonth = oCurDate.Month;
                                int nDay = oCurDate.Day;

                                DateTime oCurDateCompare = new DateTime(nYear, nMonth, nDay);

                                DateTime oNoMaxDate = new DateTime(1, 1, 1);
                                //common use to find that there is no ExpireDate or EffectiveDate

								// add a node for each request type
								foreach (IServiceRequestType oType in oTypeList)
								{
									//Don't add nodes for expired or inactive request types

                                    //EFFECTIVE
                                    if (oType.EffectiveDate.CompareTo(oNoMaxDate) != 0)
                                    {
                                        if (oType.EffectiveDate.CompareTo(oCurDate) > 0)
                                        {
                                            //if the Effective Date is after the current date
                                            continue; //don't show this matching record type
                                        }
                                    }

                                    //EXPIRE
                                    if (oType.ExpireDate.CompareTo(oNoMaxDate) != 0)
                                    {
                                        if (oType.ExpireDate.CompareTo(oCurDateCompare) < 0)
                                        {
                                            //if the expire date is before today, dont show it
                                            continue; //don't show this matching record type
                                        }
                                    }

									// add a page node for a type
									sType = ((IServiceRequestTypeBase)oType).RequestType;
									TreeNodeWeb oNewNode_Type = new TreeNodeWeb("TYPE_" + sType, sType + " - " + ((IServiceRequestTypeBase)oType).RequestDescription);
									oNewNode_Type.IconUrl = "page";
									oNewNode_Type.IsSortedByText = true;
									Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oNewNode_Type));
									// Type nodes are always leaves.
									Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + sType));
								}
							}
						}
					}
					else
					{
						result = new Result(
							RequestTypeLookupErrors.BadServiceRequestTypeCollection,   
							ResultSeverity.Error,
							"Failed to create ServiceRequestTypeCollection component");
					}
				}
			}
			else
			{
				result = new Result(
					RequestTypeLookupErrors.BadRequestTypeCategoryCollection,   
					ResultSeverity.Error,
					"Failed to create RequestTypeCategoryCollection component");
			}
			return result;
		}

			
		/// <summary>
		/// This function will fill a tree node with its matching children categories or types
		/// </summary>
		private Result PopulateSelectedChildNodes(string sNodeID, ArrayList oMatchList)
		{
			Result result = Result.Success;
			try
			{
				// Get the current node id
				int nNodeID = 0;
				if (sNodeID == m_Root_ID)
				{
					nNodeID = m_RootNodeKey;
				}
				else
				{
					nNodeID = Converter.CastToInt(sNodeID);
				}

				// instantiate request type collection
				IRequestTypeCategoryCollection  oCategoryList = (IRequestTypeCategoryCollection)NewComponent(
					"Welririx.CRM.RequestTypeCategoryCollection"
					, CurrentUser);
				if (oCategoryList != null)
				{
					// set the parent category
					((IRequestTypeCategoryCollectionBase)oCategoryList).ParentCategory = nNodeID;

					result = oCategoryList.Load();
					if (result.IsSuccess)
					{
						if (!(result.IsNoDataFound))
						{
							// add the matching nodes
							foreach (IRequestTypeCategory oCat in oCategoryList)
							{
								// make sure it's a match
								int nCatKey = ((IRequestTypeCategoryBase)oCat).CategoryKey;
								// Compares the int key against the stored int values, so this only
								// finds category entries that were added as ints.
								if (oMatchList.Contains(nCatKey))
								{
									// add a folder node for a category
									string sName = ((IRequestTypeCategoryBase)oCat).CategoryName;
									TreeNodeWeb oNewNode_Category = new TreeNodeWeb(nCatKey.ToString(), sName);
									oNewNode_Category.IconUrl = "folder";
									oNewNode_Category.IsSortedByText = true; // sort this folder alphabetically
									Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oNewNode_Category));

									// check if the category node has children
									if (!HasChildNodes(nCatKey))
									{
										// There are no more children under this node
										Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, nCatKey.ToString()));
									}
								}
							}
						}

						// instantiate request type collection
						IServiceRequestTypeCollection  oTypeList = (IServiceRequestTypeCollection)NewComponent(
							"Welririx.CRM.ServiceRequestTypeCollection"
							, CurrentUser);

						if (oTypeList != null)
						{
							// set the parent category
							((IServiceRequestTypeCollectionBase)oTypeList).Category = nNodeID;

							result = oTypeList.Load();
							if (result.IsSuccess)
							{
								if (!(result.IsNoDataFound))
								{
									// add a node for each matching request type
									foreach (IServiceRequestType oType in oTypeList)
									{
										// make sure it's a match
										string sType = ((IServiceRequestTypeBase)oType).RequestType;
										// Type codes are matched without regard to case, so a
										// search row and a collection row that differ only in case
										// still match.
										if (InsensitiveContains(oMatchList, "TYPE_" + sType))
										{
											// add a page node for a type
											TreeNodeWeb oNewNode_Type = new TreeNodeWeb("TYPE_" + sType
												, sType + " - " + ((IServiceRequestTypeBase)oType).RequestDescription);
											oNewNode_Type.IconUrl = "page";
											oNewNode_Type.IsSortedByText = true;
											Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, sNodeID, oNewNode_Type));
											Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + sType));
										}
									}
								}
							}
						}
						else
						{
							result = new Result(
								RequestTypeLookupErrors.BadServiceRequestTypeCollection,   
								ResultSeverity.Error,
								"Failed to create ServiceRequestTypeCollection component");
						}
					}
				}
				else
				{
					result = new Result(
						RequestTypeLookupErrors.BadRequestTypeCategoryCollection,   
						ResultSeverity.Error,
						"Failed to create RequestTypeCategoryCollection component");
				}
			}
			catch (Exception e)
			{
				// The error is shown to the user, but result keeps its last value, so an exception
				// here can return success.
				OpenErrorBox(e);
			}
			return result;
		}
		
		/// <summary>
		/// This function will do a case insensitive match of the objVal to what's in
		/// the objList
		/// </summary>
		private bool InsensitiveContains(ArrayList objList, object objVal)
		{
			// Both sides are uppercased, so "type_ab" matches "TYPE_AB". Every list item must be
			// non-null, or ToString throws.
			string strFindIt = objVal.ToString().ToUpper();
			foreach (object item in objList)
			{
				if (strFindIt == item.ToString().ToUpper())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Return to the Login Page when a session has has expired.
		/// </summary>
		/// <returns></returns>
		private Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			result = OpenMessageBox("Your session has expired.");
			if (result.IsSuccess)
			{
				result = base.CloseView();
			}
			return result;
		}
		#endregion
	}
}
