/*
 * Drives a web knowledge-base screen that shows categories and entries as a tree, with add,
 * rename, open and delete actions and a keyword search. The tree control "trKBGroups" is changed
 * only by queuing page commands: add, replace or reset a node, or mark it as having no more
 * children. Two shared components, an entry and a category, are created in SetDefaultValues and
 * fetched by id from CompList; the context-menu handlers fill them and open a modal page, and the
 * save, update and validate handlers work on the same objects after the modal posts back. State
 * values "CurrentPage", "CurrentMode" and "ExpandTreeMode" carry the active page and mode between
 * requests. Search walks each match up to the top category and then expands the tree from the top
 * down, showing only matched nodes.
 */
using System;
using System.Web;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using System.Data;
using System.Collections;
using Welririx.CRM;
using Welririx.CRM.ForwardUIControls;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Modals;

namespace Welririx.CRM
{
	public class KnowledgeBaseApplet : CRMApplet
	{
		#region Constants
		/// <summary>
		/// Error codes for the Result objects built in this class when a list or collection
		/// component cannot be created or loaded.
		/// </summary>
		public struct KnowledgeBaseLookupErrors
		{
			public const long NoNewMatchList				=-3044000;
			public const long NoNewParentList				=-3044001;
			public const long NoSearchParentList			=-3044002;
			public const long BadKnowledgeBaseCategoryCollection = -3044003;
			public const long BadKnowledgeBaseCollection	= -3044004;
		}

		/// <summary>
		/// The tree nodes built below set IconUrl to "folder" or "page" rather than these image
		/// paths.
		/// </summary>
		private const string m_strCategoryImageFile		= "CRM/KnowledgeBaseGroup.gif";
		private const string m_strKBImageFile			= "CRM/KnowledgeBase.gif";
		private const string m_KnowledgeBase			= "KnowledgeBase";
		private const string m_KnowledgeBaseCategory	= "KnowledgeBaseCategory";
		private const string m_Tree_ID					= "trKBGroups";
		private const string m_Root_ID					= "Root";
		/// <summary>
		/// Category key of the top-level node; the lookups below map the tree id "Root" to the
		/// literal 1 with the same meaning.
		/// </summary>
		private const int m_RootNodeKey					= 1;
		#endregion

		#region Protected Properties
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/KnowledgeBaseTree.aspx";
			}
		}
		#endregion

		#region Base Class Overridable Methods
		/// <summary>
		/// Clears CompList and registers a fresh entry component under "KnowledgeBase" and a
		/// category component under "KnowledgeBaseCategory". Every handler fetches them by these
		/// ids and calls HandleSessionExpiration when the lookup returns null.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;

			result = base.SetDefaultValues();

			if (result.IsSuccess)
			{
				// Clearing first means each reset starts with exactly these two components and no
				// stale ones.
				result=CompList.Clear();
			}

			if(result.IsSuccess)
			{
				// AutoLoad is turned off so the component is filled only by the explicit Clear and
				// LoadByKey calls in the handlers. If NewComponent returns null, the component is
				// simply not added.
				IKnowledgeBase comp = (IKnowledgeBase)NewComponent("Welririx.CRM.KnowledgeBase", CurrentUser);

				if (comp != null)
				{
					comp.AutoLoad = false;
					CompList.Add(comp, m_KnowledgeBase);
				}

				IKnowledgeBaseCategory compCategory = (IKnowledgeBaseCategory)NewComponent("Welririx.CRM.KnowledgeBaseCategory", CurrentUser);

				if (compCategory != null)
				{
					compCategory.AutoLoad = false;
					CompList.Add(compCategory, m_KnowledgeBaseCategory);
				}
			}
			return result;

		}

		/// <summary>
		/// Removes the three state keys this class keeps between requests, so a new session starts
		/// with no page, mode or search-expand flag.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			//Initialize the state settings
			ClearStateValue ( "CurrentPage");
			ClearStateValue ( "CurrentMode");
			ClearStateValue ("ExpandTreeMode");
		}

		/// <summary>
		/// Records the tree page as current before showing it, because InitialLoad branches on this
		/// value.
		/// </summary>
		public override Result InitView()
		{
		
			SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
			return SetViewPage(PageUrl);
		}

		/// <summary>
		/// Runs setup for whichever page "CurrentPage" names. Any other page value, such as the
		/// category definition page, needs no extra setup here.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;

			result = base.InitialLoad();
			if(result.IsSuccess)
			{
				string strCurrentPage = GetStateValue("CurrentPage") as string;

				// Tree page: only the root's children are checked here. If key 1 has no
				// subcategories and no entries, the Root node is marked as having no more nodes,
				// so it offers nothing to expand.
				if(strCurrentPage.CompareTo("KnowledgeBaseTree.aspx") == 0)
				{
					// Popupate root nodes
					bool bHasChildren = false;
					result = HasChildNodes(1,out bHasChildren);
					if(result.IsSuccess && bHasChildren == false)
					{
						result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, m_Root_ID));
					}

				}
				else if(strCurrentPage.CompareTo("KnowledgeBaseSetup.aspx") == 0)
				{
					// Setup page: the entry component was filled by OnCreateNewKB or OnOpenKB
					// before the modal opened.
					IKnowledgeBase comp = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);
					if(comp != null)
					{
						//Initialize the description and the text
						comp.Description = comp.GetFilteredDescription();
						comp.Text = comp.GetFilteredText();
						// The drop-down is set before SwapDataControl runs, so the visible fields
						// match the type being shown.
						Type type = comp.Type;
						
						// If the user does not specify the type, defaults to document type.
						if(type == Type.None)
							type = Type.Document;

						//Set the control value of the field Type first.
						SetControlValue("ddbKBType", type.ToString());

						//Modify data control fields based on the selected controls.
						result = SwapDataControl(type);
					}
					else
					{
						result = HandleSessionExpiration();
					}
				}
			}		

			return result;
		}

		/// <summary>
		/// Fills the tree node named by the tree's ActionNodeId. Nothing happens when the tree
		/// control posted no selection state.
		/// </summary>
		public Result GetChildNodes()
		{
			Result result = Result.Success;

			TreeSelectionState objTreeState = GetControlValue(m_Tree_ID) as TreeSelectionState;
			
			if(objTreeState != null)
			{
				string sNodeID = GetSelectedNodeId();
				result = PopulateChildNodes(sNodeID);
			}
			return result;
		}

		
		//save the new knowledge base entry	
		public Result SaveKnowledgeBase()
		{
			// Saves a new entry only after the page controls validate. The tree node to refresh is
			// taken from the entry's category key, because the entry's parent is the node to
			// rebuild.
			Result result = Result.Success;

			//Not use custom validator method in this case
			if(ValidatePageControls())
			{
			
				IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);

				if(objKnowledgeBase != null)
				{
				
					string sNodeId;

					int categoryKey = objKnowledgeBase.Category.CategoryKey;
					
					sNodeId = categoryKey.ToString();

					// The top category's tree id is "Root", not "1". For example, a category key
					// of 1 matches GetNodeKey("Root").ToString(), which is "1", so the id becomes
					// "Root", while a key of 12 stays "12".
					if(sNodeId == GetNodeKey(m_Root_ID).ToString())
					{
						sNodeId = m_Root_ID;
					}

					result = objKnowledgeBase.Add();
					//add the new item into the collection
					if(result.IsSuccess)
					{
						// The refresh result is not assigned, so the method returns the outcome of
						// Add.
						PopulateChildNodes(sNodeId);
					}
					// This is set whenever the component exists, whether or not Add succeeded.
					SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");

				}
				else
				{
					result = HandleSessionExpiration();
				}

			}

			return result;

		}
		
		//Update the KnowledgeBase entry	
		public Result UpdateKnowledgeBase()
		{
			Result result = Result.Success;

			// Persists edits to the shared entry and then redraws its tree node in place under the
			// tree's ActionNodeId, which has the "TYPE_n" form used for entry nodes.
			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);

			if(objKnowledgeBase != null)
			{
				//Persist to the DB
				result = objKnowledgeBase.Update();

				//Make change in the tree view
				if(result.IsSuccess)
				{
					// Permissions are read again because the replacement node is built from
					// scratch. Without them its context menu would lose Open and Delete.
					bool bDeleteKB = CurrentUser.HasAccess(SecureResource.DELETE_KNOWLEDGE_BASE);

					bool bOpenKB = CurrentUser.HasAccess(SecureResource.OPEN_KNOWLEDGE_BASE);

					//Get the selected node value
					TreeSelectionState objTreeState = GetControlValue(m_Tree_ID) as TreeSelectionState;
			
					if(objTreeState != null)
					{

						#region Refresh Node

						string sNodeId = objTreeState.ActionNodeId;

						//Refresh the node on the tree view by creating a TreeNodeWeb with the identical node ID
						TreeNodeWeb nodeKB = new TreeNodeWeb(sNodeId, objKnowledgeBase.Description);
						nodeKB.IconUrl = "page";
						// Entries are leaves, so the node is marked as having no children.
						nodeKB.MightHaveChildren = false;
						if(bOpenKB)
						{
							nodeKB.ContextMenu.Add(new MenuCommand("Open Knowledge Base Entry", "OnOpenKB"));
						}
					
						if (bDeleteKB)
						{
							nodeKB.ContextMenu.Add(new MenuCommand("Delete Knowledge Base Entry", "OnDeleteKB"));
						}
					
						result = Page.AddCommand(new CmdTreeReplaceNode(m_Tree_ID, sNodeId , nodeKB) );

						#endregion

						if(result.IsSuccess)
						{
							SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
						}
					}
				
				}
			}
			else
			{
				result = HandleSessionExpiration();
			}

			return result;
		}
		
		
		//Delete KnowledgeBase entry
		public Result DeleteKnowledgeBase(int nKnowledgeBaseKey)
		{
			Result result = Result.Success;

			// A separate component is used, so the shared entry that the setup page edits is left
			// untouched.
			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase) NewComponent("Welririx.CRM.KnowledgeBase", CurrentUser);
			
			if (objKnowledgeBase != null)
			{
				//Load from DB
				objKnowledgeBase.KnowledgeBaseKey = nKnowledgeBaseKey;
				// The entry is loaded before deletion to learn its category, which is the tree
				// node to rebuild afterwards.
				result = objKnowledgeBase.LoadByKey();

				if(result.IsSuccess && !result.IsNoDataFound)
				{
					int categoryKey = objKnowledgeBase.Category.CategoryKey;

					string sNodeId ;

					sNodeId = categoryKey.ToString();

					if(sNodeId == (GetNodeKey(m_Root_ID).ToString()))
					{
						sNodeId = m_Root_ID;
					}

					result = objKnowledgeBase.Delete();
				
					if(result.IsSuccess)
					{
						//Repopulate the child node from its parent node
						result = PopulateChildNodes(sNodeId);
					
						if(result.IsSuccess)
						{
							//See if the node has is now a childless node
							bool bHasChildren = false;
							// After the delete the category may be empty. If so, its node is
							// marked as having no more nodes, using the "Root" id for key 1.
							result = HasChildNodes(categoryKey, out bHasChildren);
							if(result.IsSuccess && bHasChildren == false)
							{
								result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, sNodeId));
							}
							if(result.IsSuccess)
							{
								SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
							}

						}
					}
				}
			}
			return result;
		}
		
		
		//Save Category, update the tree node
		public Result SaveCategory()
		{
			// Adds the shared category and rebuilds the node that was right-clicked for "Create
			// Category", since that node is the new category's parent.
			Result result = Result.Success;

			IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory) CompList.GetByID(m_KnowledgeBaseCategory);
			
			if(objCategory != null)
			{

				//Get current node_ID
				string sNodeID = GetSelectedNodeId();
				
				//Insert into DB
				result = objCategory.Add();

				if(result.IsSuccess)
				{
					//Repopulate the child node from its parent node
					result = PopulateChildNodes(sNodeID);
					
					if(result.IsSuccess)
					{
						SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
					}
				}
				
			}
			else
			{
				result = HandleSessionExpiration();
			}

			return result;
		}
		
		//Update Category
		public Result UpdateCategory()
		{
			// Persists a renamed category and replaces its tree node, id = CategoryKey, with a
			// freshly built folder node whose menu is based on the current user's permissions.
			Result result = Result.Success;

			IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory)CompList.GetByID(m_KnowledgeBaseCategory);

			if(objCategory != null)
			{
				//Persist to the DB
				result = objCategory.Update();

				if(result.IsSuccess)
				{
					//Store temp variables in order to use for creating TreeNodeWeb and refreshing the node.
					bool bCreateCategory = CurrentUser.HasAccess(SecureResource.CREATE_CATEGORY);

					bool bRenameCategory = CurrentUser.HasAccess(SecureResource.RENAME_CATEGORY);

					bool bDeleteCategory = CurrentUser.HasAccess(SecureResource.DELETE_CATEGORY);

					bool bCreateKB = CurrentUser.HasAccess(SecureResource.CREATE_KNOWLEDGE_BASE);
				

					//Replace the tree node
					string sNodeID = GetSelectedNodeId();

					// The selected node's key drives the child check below. The replaced node has
					// no child flag of its own, so an empty category must be marked again.
					int nNodeKey = GetNodeKey(sNodeID);

					//Make change in the tree view
					TreeNodeWeb objTreeNode = new TreeNodeWeb(objCategory.CategoryKey.ToString(), objCategory.CategoryName);
					objTreeNode.IconUrl = "folder";

					if(bCreateCategory)
					{
						objTreeNode.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));
					}
					if(bRenameCategory)
					{
						objTreeNode.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
					}
					if(bDeleteCategory)
					{
						objTreeNode.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
					}
					if(bCreateKB)
					{
						objTreeNode.ContextMenu.Add(new MenuCommand("Create Knowledge Base Entry", "OnCreateNewKB"));
					}


					result = Page.AddCommand(
						new CmdTreeReplaceNode(m_Tree_ID, objCategory.CategoryKey.ToString(), objTreeNode)
						);

					if(result.IsSuccess)
					{
						//See if the node has children nodes
						bool bHasChildren = false;
						result = HasChildNodes(nNodeKey, out bHasChildren);
						if(result.IsSuccess && bHasChildren == false)
						{
							result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, nNodeKey.ToString()));
						}
						if(result.IsSuccess)
						{
							SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
						}
					}
				}
			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}
		
		
		//Delete Category
		public Result DeleteCategory()
		{
			// Deletes the selected category. A successful child check that finds subcategories or
			// entries stops the delete with a message. If the check itself fails, the flag stays
			// false and the delete goes on.
			Result result = Result.Success;

			string sNodeID = GetSelectedNodeId();

			int nNodeKey = GetNodeKey(sNodeID);

			//Make sure the selected node is a childless node
			bool bHasChildren = false;
			result = HasChildNodes(nNodeKey , out bHasChildren);
			if (result.IsSuccess && bHasChildren != false)
			{
				result = OpenMessageBox("Remove the children nodes before deleting this category.");
				return result;
			}
			
			//Load component first
			IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory)NewComponent("Welririx.CRM.KnowledgeBaseCategory", CurrentUser);
			
			if (objCategory != null)
			{
				objCategory.CategoryKey = nNodeKey;

				result = objCategory.LoadByKey();

				if(result.IsSuccess && !result.IsNoDataFound)
				{
					int nParentNodeKey = objCategory.ParentCategory.CategoryKey;
					
					result = objCategory.Delete();

					if(result.IsSuccess)
					{
						//Reset the sNodeID
						if(nParentNodeKey == 1)
						{
							sNodeID = m_Root_ID;
						}
						else
						{
							sNodeID = nParentNodeKey.ToString();
						}

						result = PopulateChildNodes(sNodeID);
						if(result.IsSuccess)
						{
							//See if the node has children nodes
							result = HasChildNodes(nParentNodeKey, out bHasChildren);
							if(result.IsSuccess && bHasChildren == false)
							{
								result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, sNodeID.ToString()));
							}
							if(result.IsSuccess)
							{
								SaveStateValue("CurrentPage", "KnowledgeBaseTree.aspx");
							}
						}
					}
				}

			}
			return result;
		}

		//Search 
		public Result OnSearch()
		{
			
			// First queues a reset of the Root node, collapsing the tree. Then, when a keyword is
			// given, it collects the matches into two shared lists and expands only those paths.
			// With an empty keyword the method returns the reset result and nothing is searched.
			Result result = Result.Success;

			#region reset tree			

			//Collapse the tree first.

			result = Page.AddCommand(new CmdResetNode(m_Tree_ID, m_Root_ID));

			#endregion
	
			//Perform searching through knowlegde base
			
			#region Integretion

			#region Initialization
			

			string strKeyword = "";
			// The keyword comes from the "ebSearchContent" box. If the control has no value, the
			// keyword stays empty.
			if(GetControlValue("ebSearchContent") != null)
			{
				//Get the keyword from Description Search
				strKeyword = GetControlValue("ebSearchContent").ToString();
				// Every single quote becomes '%', so "o'brien" is searched as "o%brien".
				strKeyword = strKeyword.Replace("'","%");
			}
		
			//match list
			if(!(""== strKeyword))
			{
				// objMatchList holds category keys as ints and entry ids as "TYPE_n" strings.
				// objParentListArray gets one ancestor stack per match.
				ArrayList objMatchList = new ArrayList();
			
				if (objMatchList != null)
				{
					//parent list
					ArrayList objParentListArray = new ArrayList();
				
					if (objParentListArray != null)
					{
						string strSearchBy = "All";
						if(GetControlValue("ddbSearchBy")!= null)
							strSearchBy = GetControlValue("ddbSearchBy").ToString();
						// Enum.Parse expects a SearchBy name such as "All", "Category" or
						// "Description", or its number. Any other text throws. An empty drop-down
						// defaults to "All".
						SearchBy searchBy = (SearchBy)Enum.Parse(typeof(SearchBy), strSearchBy);						
						// With "All", both searches append to the same lists, so ExpandTree opens
						// the paths to category-name matches and description matches together.
						if (searchBy == SearchBy.All)
						{
							//display all nodes where the keywords are either found in category name or description
							result = SearchByCategory(strKeyword, objMatchList, objParentListArray);
							if(result.IsSuccess)
								result = SearchByDescription(strKeyword, objMatchList, objParentListArray);
						}
						else if (searchBy == SearchBy.Category)
						{
							//display only nodes where keywords are found in category name
							result = SearchByCategory(strKeyword, objMatchList, objParentListArray);
						}
						else if (searchBy ==  SearchBy.Description)
						{
							//display only nodes where keywords are found in description
							result = SearchByDescription(strKeyword, objMatchList, objParentListArray);
						}
						//expand the tree
						if(result.IsSuccess)
							result = ExpandTree(objParentListArray, objMatchList);
					}
					else
					{
						//Error in creating an parent list
						result = new Result(KnowledgeBaseLookupErrors.NoNewParentList, ResultSeverity.Error, "Could not instantiate a parent list");
					}
				
				}
				else
				{
					//Error in creating a match list
					result = new Result(KnowledgeBaseLookupErrors.NoNewMatchList, ResultSeverity.Error, "Could not instantiate a match list");
				}
			}
			#endregion

		#endregion
			
		
			

			return result;
		}

		
		
		//Context menu - CreateNewKB
		public Result OnCreateNewKB()
		{
			// Prepares the shared entry for a new record under the right-clicked category. It
			// clears the entry, sets its category key (1 for "Root") and opens the setup page in
			// "Add" mode. InitialLoad then fills that page from this component.
			Result result = Result.Success;

			string sNodeId = GetSelectedNodeId();
			
			int nNodeKey = GetNodeKey(sNodeId);
			
			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase) CompList.GetByID(m_KnowledgeBase);
			
			if(objKnowledgeBase != null)
			{
				//Clear all the fields in the component first
				result = objKnowledgeBase.Clear();
				if(result.IsSuccess)
				{
					//Set the Parent KnowledgeBaseCategoryID for KnowledgeBase
					objKnowledgeBase.Category.CategoryKey = nNodeKey;

					// These state values tell InitialLoad which page to prepare and tell
					// OnSaveKnowledgeBase to check for a duplicate description before saving.
					SaveStateValue("CurrentPage", "KnowledgeBaseSetup.aspx");
					SaveStateValue("CurrentMode", "Add");

					//Open the jump page
					result = OpenModalWindow(PagePath + "/KnowledgeBaseSetup.aspx",
						650, 536, "Create Knowledge Base Entry");

				}
			}
			else
			{
				result = HandleSessionExpiration();
			}
			
			return result;
		}
		
		//Context menu - OpenKB
		public Result OnOpenKB()
		{
			// The selected node id has the "TYPE_n" form, so GetLeafKey takes the number after the
			// underscore. For example, "TYPE_42" gives entry key 42.
			Result result = Result.Success;
			
			string sNodeId = GetSelectedNodeId();
			int nNodeKey = GetLeafKey(sNodeId);

			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);

			if(objKnowledgeBase != null)
			{

				result = objKnowledgeBase.Clear();
				
				if(result.IsSuccess)
				{
					//Load by key

					objKnowledgeBase.Category.AutoLoad = false;
					objKnowledgeBase.KnowledgeBaseKey = nNodeKey;
			
					result = objKnowledgeBase.LoadByKey();
			
					if(result.IsSuccess && !result.IsNoDataFound)
					{
						result = objKnowledgeBase.Category.Load();
					}

					if(result.IsSuccess && !result.IsNoDataFound)
					{
					
						SaveStateValue("CurrentPage", "KnowledgeBaseSetup.aspx");
						// "Update" mode makes OnSaveKnowledgeBase skip the duplicate check and
						// close the modal with "UpdateKnowledgeBase".
						SaveStateValue("CurrentMode", "Update");

						result = OpenModalWindow(PagePath + "/KnowledgeBaseSetup.aspx",
							650, 536,  "Knowledge Base Entry");
				
					}
				}
			}

			return result;
		}
		
		//Context menu - DeleteKB
		public Result OnDeleteKB()
		{
			// The entry key is taken from the "TYPE_n" node id and handed to DeleteKnowledgeBase,
			// which reloads the entry and rebuilds its category node.
			Result result = Result.Success;

			string sNodeId = GetSelectedNodeId();
			int nNodeKey = GetLeafKey(sNodeId);
			result = DeleteKnowledgeBase(nNodeKey);
			
			return result;
		}

		//Context menu - Add category
		public Result OnAddCategory()
		{
			// Clears the shared category and sets its parent to the right-clicked node before
			// opening the category page in "Add" mode. "Root" gives parent key 1.
			Result result = Result.Success;

			string sParentNodeID = GetSelectedNodeId();
			int nParentNodeKey = GetNodeKey(sParentNodeID);
			
			IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory)CompList.GetByID(m_KnowledgeBaseCategory);
			
			if(objCategory != null)
			{
				
				//clear all the data in the object first
				result = objCategory.Clear();
				if(result.IsSuccess)
				{
					//Set the parent KnowledegBaseCategoryKey in KnowledgeBaseCategory
					objCategory.ParentCategory.CategoryKey = nParentNodeKey;
					
					SaveStateValue("CurrentPage", "KnowledgeBaseCategoryDef.aspx");
					SaveStateValue("CurrentMode", "Add");

					//Open jump page
					result = OpenModalWindow(PagePath + "/KnowledgeBaseCategoryDef.aspx",
						350, 306,  "Create Knowledge Base Category");
				}
			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}

		//Context menu - rename category
		public Result OnUpdateCategory()
		{
			// Loads the right-clicked category into the shared component so the category page
			// shows its current name. The modal opens only if the load returns data.
			Result result = Result.Success;

			//Get CurrentNode_ID
			string sNodeId = GetSelectedNodeId();
			
			//Get current nodeKey
			int nNodeKey = GetNodeKey(sNodeId);

			IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory)CompList.GetByID(m_KnowledgeBaseCategory);
			
			//Load first and then show on the JumpPage

			if(objCategory!=null)
			{

				//clear all the data in the object first
				result = objCategory.Clear();
				if(result.IsSuccess)
				{
					objCategory.CategoryKey = nNodeKey;
					// It is not loaded when user click right-click menu of tree node
					result = objCategory.LoadByKey();

					if(result.IsSuccess && !result.IsNoDataFound)
					{
						SaveStateValue("CurrentPage", "KnowledgeBaseCategoryDef.aspx");
						SaveStateValue("CurrentMode", "Update");

						result = OpenModalWindow(PagePath + "/KnowledgeBaseCategoryDef.aspx",
							350, 306, "Update Knowledge Base Category");

					}
				}
				
			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;

		}
		
		//Context menu - delete category
		public Result OnDeleteCategory()
		{
			// The context-menu action maps directly onto DeleteCategory, which reads the selected
			// node itself.
			Result result = Result.Success;

			result = DeleteCategory();

			return result;


		}

		//close popup window
		public Result CancelPopupWindow()
		{
			// Closing the popup needs no server-side work, so this always reports success.
			return Result.Success;
		}

		//access to  the URL on the KB Entry form
		public Result OnOpenLocation()
		{	
			// Opens the location typed in "ebLocation" in an 800 by 600 child browser for
			// Document, File and URL entries. Text entries, other types and an empty location do
			// nothing.
			Result result = Result.Success;
			
			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);
			
			if(objKnowledgeBase != null)
			{
				Type type = objKnowledgeBase.Type;

				string sLocation = GetControlValue("ebLocation") as string;

				switch(type)
				{
					case Type.Document:
					case Type.File:
					case Type.URL:
					{
						if(sLocation != null && sLocation.Length > 0)
						{
							result = VContext.Page.AddCommand
								(new CmdOpenChildBrowser(sLocation, 800, 600));
						}
						break;
					}
		
				}

			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}


		//Validate the Location field
		public Result OnValidateLocation()
		{
			// For Document and File entries, rewrites the location as a relative path under
			// "KnowledgeBase/". Backslashes become slashes, one leading slash is dropped, and the
			// prefix is added unless the path already starts with "knowledgebase" in any case.
			Result result = Result.Success;

			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);
			
			if(objKnowledgeBase != null)
			{
				Type type = objKnowledgeBase.Type;

				string sLocation = GetControlValue("ebLocation") as string;
	
				if((type == Type.Document || type == Type.File) && (sLocation != null && sLocation.Length > 0))
				{

					// For example, "\docs\guide.pdf" becomes "/docs/guide.pdf", then
					// "docs/guide.pdf", then "KnowledgeBase/docs/guide.pdf". "KnowledgeBase\a.doc"
					// becomes "KnowledgeBase/a.doc" and gets no prefix.
					sLocation = sLocation.Replace("\\","/");

					if(sLocation[0]== '/')
					{
						sLocation = sLocation.Substring(1);
					}

					
					//Add a prefix of KnowledgeBase to the path
					string sLocationLC = sLocation.ToLower();
					int nIndex = sLocationLC.IndexOf("knowledgebase");
				
					// IndexOf must be exactly 0. A path such as "docs/knowledgebase/a.pdf"
					// contains the word later on and still gets the prefix.
					if(nIndex != 0)
					{
						sLocation = "KnowledgeBase/" + sLocation;
					}


					result = SetControlValue("ebLocation", sLocation);
				}
			}
			else
			{
				result = HandleSessionExpiration();
			}

			return result;

		}

		//Save standard category 
		public Result OnSaveCategory()
		{
			// Validates the category page and then closes the modal with "UpdateCategory" or
			// "SaveCategory", names matching this class's methods. In "Add" mode every existing
			// category is loaded first, and a name that is already taken keeps the modal open with
			// a message.
			Result result = Result.Success;
			
			//Validate first
			if(ValidatePageControls())
			{
				bool bAllow = true;

				string sMode = GetStateValue("CurrentMode") as string;

				if(sMode == "Update")
				{
					result = CloseModalView("UpdateCategory");
				}
				else
				{
					IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory)CompList.GetByID(m_KnowledgeBaseCategory);
				
					if(objCategory != null)
					{
						
						// Get all the category first and see if the new category name exists.
						// If it exists, throw a error
					
						IKnowledgeBaseCategoryCollection objCatecoryCollection = (IKnowledgeBaseCategoryCollection)NewComponent("Welririx.CRM.KnowledgeBaseCategoryCollection", CurrentUser);
					
						if(objCatecoryCollection != null)
						{
						
							result = objCatecoryCollection.Load();

							if(result.IsSuccess)
							{
								if(!result.IsNoDataFound)
								{
									// The names are compared with ==, so the match is
									// case-sensitive: "FAQ" and "faq" are both allowed.
									foreach(IKnowledgeBaseCategory objCategoryItem in objCatecoryCollection)
									{
										if(objCategoryItem.CategoryName == objCategory.CategoryName)
										{
											
											bAllow = false;
											result = OpenMessageBox("Category name already exists.");
											break;
										}
									}
									if(bAllow)
										result = CloseModalView("SaveCategory");
								}
								else
								{
									//No category record, simply proceed.
									result = CloseModalView("SaveCategory");
								}
							}
							else
							{
								//Error in loading category collection
								result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCategoryCollection,ResultSeverity.Error,
									"Failed to load KnowledgeBaseCategoryCollection component");
							}
						}
						else
						{
							//Error in creating category collection
							result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCategoryCollection,ResultSeverity.Error,
								"Failed to create KnowledgeBaseCategoryCollection component");
						}
					}
					else
					{
						result = HandleSessionExpiration();
					}
				}
			}
			return result;
		}
		
		//Save standard knowledgebase entry
		public Result OnSaveKnowledgeBase()
		{
			// Validates the setup page and then closes the modal with "UpdateKnowledgeBase" or
			// "SaveKnowledgeBase", names matching this class's methods. In "Add" mode all entries
			// are loaded, and an equal description keeps the modal open with a message.
			Result result = Result.Success;
			
			//Validate first
			if(ValidatePageControls())
			{
				bool bAllow = true;

				string sMode = GetStateValue("CurrentMode") as string;

				if(sMode == "Update")
				{
					result = CloseModalView("UpdateKnowledgeBase");
				}
				else
				{
					IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);
				
					if(objKnowledgeBase != null)
					{
						// Get all the KnowledgeBase first and see if the new description entered into
						// the description field exists
						// If it exists, throw a error
					
						IKnowledgeBaseCollection objKnowledgeBaseCollection = (IKnowledgeBaseCollection)NewComponent("Welririx.CRM.KnowledgeBaseCollection", CurrentUser);
					
						if(objKnowledgeBaseCollection != null)
						{
						
							result = objKnowledgeBaseCollection.Load();

							// A failed or empty load leaves bAllow true, so the modal still closes
							// for saving, and its result replaces the load result.
							if(result.IsSuccess && !result.IsNoDataFound)
							{
								foreach(IKnowledgeBase objKnowledgeBaseItem in objKnowledgeBaseCollection)
								{
									// Both sides are lower-cased, so "FAQ" and "faq" count as the
									// same description.
									if(objKnowledgeBaseItem.Description.ToLower() == objKnowledgeBase.Description.ToLower())
									{
											
										bAllow = false;
										result = OpenMessageBox("The description already exists.");
										break;
									}
								}
							}

							if(bAllow)
								result = CloseModalView("SaveKnowledgeBase");

						}
						else
						{
							// Error in loading the KnowledgeBase for the current category
							result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCollection,ResultSeverity.Error,
								"Failed to load the KnowledgeBaseCollection component");
						}
					}
					else
					{
						result = HandleSessionExpiration();
					}
				}
			}
			return result;
		}
		
		//Handle the change of Type

		public Result OnTypeChange()
		{

			// Reads the type already held by the shared entry and shows the matching fields
			// through SwapDataControl.
			Result result = Result.Success;

			IKnowledgeBase objKnowledgeBase = (IKnowledgeBase)CompList.GetByID(m_KnowledgeBase);

			if(objKnowledgeBase != null)
			{
				Type type = objKnowledgeBase.Type;


				result = SwapDataControl(type);

			}
			else
			{
				result = HandleSessionExpiration();
			}
			return result;
		}
		#endregion

		#region Private/Protected Methods

		//CheckChildNodes
		private Result HasChildNodes(int nNodeKey, out bool bHasChildren)
		{
			// Sets bHasChildren when the category has at least one direct subcategory or, failing
			// that, at least one entry. The returned result is from the last load tried.
			// bHasChildren stays false when the loads fail or find no data.
			Result result = Result.Success;

			bHasChildren = false;
			// check if there are any direct subcategories
			IKnowledgeBaseCategoryCollection objCategoryNode = (IKnowledgeBaseCategoryCollection)NewComponent("Welririx.CRM.KnowledgeBaseCategoryCollection", CurrentUser);
			if (objCategoryNode != null)
			{ 
				objCategoryNode.ParentCategory = nNodeKey;
			
				result = objCategoryNode.Load();
			
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					bHasChildren = true;
				}
				else
				{
					// check if there is any knowledge base entry in this node
					IKnowledgeBaseCollection objCommandNode = (IKnowledgeBaseCollection)NewComponent("Welririx.CRM.KnowledgeBaseCollection", CurrentUser);
					if (objCommandNode != null)
					{
						objCommandNode.Category = nNodeKey;
			
						result = objCommandNode.Load();
				
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							bHasChildren = true;
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the tree's ActionNodeId: "Root", a category key such as "12", or an entry id
		/// such as "TYPE_42". Returns "" when the tree posted no selection state.
		/// </summary>
		private string GetSelectedNodeId()
		{
			string sNodeId = "";
			TreeSelectionState objTreeState = GetControlValue(m_Tree_ID) as TreeSelectionState;
			
			if(objTreeState != null)
			{
				sNodeId = objTreeState.ActionNodeId;

			}

			return sNodeId;

		}


		//populate the child nodes
		private Result PopulateChildNodes(string sNodeID)
		{
			// Rebuilds one node's children. It queues a reset of the node, then adds every
			// subcategory as a folder and every entry as a leaf. The node id "Root" maps to key 1,
			// and any other id is cast to an int.
			Result result = Result.Success;


			//Precheck the rights 
			bool bCreateCategory = CurrentUser.HasAccess(SecureResource.CREATE_CATEGORY);
			bool bDeleteCategory = CurrentUser.HasAccess(SecureResource.DELETE_CATEGORY);
			bool bRenameCategory = CurrentUser.HasAccess(SecureResource.RENAME_CATEGORY);
			bool bCreateKB = CurrentUser.HasAccess(SecureResource.CREATE_KNOWLEDGE_BASE);
			bool bOpenKB = CurrentUser.HasAccess(SecureResource.OPEN_KNOWLEDGE_BASE);
			bool bDeleteKB = CurrentUser.HasAccess(SecureResource.DELETE_KNOWLEDGE_BASE);


			int nNodeKey = 0;
			if(sNodeID == m_Root_ID)
			{
				nNodeKey = 1;
			}
			else
			{
				nNodeKey = Converter.CastToInt(sNodeID);
			}

			// The reset comes first so that re-adding children after an add or delete does not
			// duplicate the nodes already shown.
			Page.AddCommand(new CmdResetNode(m_Tree_ID, sNodeID));

			// category nodes
			IKnowledgeBaseCategoryCollection objCategoryNode = (IKnowledgeBaseCategoryCollection)NewComponent("Welririx.CRM.KnowledgeBaseCategoryCollection", CurrentUser);
			if (objCategoryNode != null)
			{ 
				objCategoryNode.ParentCategory = nNodeKey;
			
				result = objCategoryNode.Load();
			
				if (result.IsSuccess)
				{

					if(! result.IsNoDataFound)
					{

						// result is overwritten for each category, so only the last child check
						// decides what reaches the entry step.
						foreach (IKnowledgeBaseCategory obj in objCategoryNode)
						{
							int nKey = obj.CategoryKey;
							string sText = obj.CategoryName;

							TreeNodeWeb node = new TreeNodeWeb(
								nKey.ToString(), 
								sText);
								node.IconUrl = "folder";
								node.IsSortedByText = true;
							
							if(bCreateCategory)
							{
								node.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));				
							}
							
							if(bRenameCategory)
							{
								node.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
							}
							
							if(bDeleteCategory)
							{
								node.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
							}
							
							if(bCreateKB)
							{
								node.ContextMenu.Add(new MenuCommand("Create Knowledge Base Entry", "OnCreateNewKB"));
							}
							
							result = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, 
								sNodeID, node));
						
							if (result.IsSuccess)
							{
								// check if node has children nodes
								bool bHasChildren = false;
								// Each new folder is checked against the database. An empty one is
								// marked as having no more nodes so no expand arrow is offered.
								result = HasChildNodes(nKey, out bHasChildren);
								if(result.IsSuccess && bHasChildren == false)
								{
									result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID,nKey.ToString()));
								}
							}
						}
					}
					
					// check if there is any KnowledgeBase in this node
					IKnowledgeBaseCollection objKnowledgeBaseCommandNode = (IKnowledgeBaseCollection)NewComponent("Welririx.CRM.KnowledgeBaseCollection", CurrentUser);
				
					if (objKnowledgeBaseCommandNode != null)
					{
						// The tree node id is passed as is, for example "Root" for the top level,
						// rather than the numeric key.
						result = objKnowledgeBaseCommandNode.GetCategoryMembers(sNodeID);
						
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							foreach (IKnowledgeBase objKnowledgeBase in objKnowledgeBaseCommandNode )
							{
								int nKey = objKnowledgeBase.KnowledgeBaseKey;

								string sDescription = objKnowledgeBase.GetFilteredDescription();
								
								string sText = sDescription;
								
								// Entry ids get the "TYPE_" prefix so that they never collide with
								// the plain numeric ids of category nodes. GetLeafKey strips the
								// prefix again.
								TreeNodeWeb node = new TreeNodeWeb(
									"TYPE_" + nKey.ToString(), 
									sText);
								node.IconUrl = "page";
								node.IsSortedByText = true;
								if(bOpenKB)
								{
									node.ContextMenu.Add(new MenuCommand("Open Knowledge Base Entry", "OnOpenKB"));
								}
								
								if(bDeleteKB)
								{
									node.ContextMenu.Add(new MenuCommand("Delete Knowledge Base Entry", "OnDeleteKB"));
								}
								
								result = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, 
									sNodeID, node)); 

								if(result.IsSuccess)
								{
									result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + nKey.ToString()));
								}
							}
						}
					}
	
					else
					{
						//Error in creating a command node object.
						result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCollection,ResultSeverity.Error,
							"Failed to create KnowledgeBaseCollection component");
					}
				}
			}
			else
			{
				//Error in creating a category node object.
				result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCategoryCollection,ResultSeverity.Error,
					"Failed to create KnowledgeBaseCategoryCollection component");

			}


			return result;
		}

		//When the Type of the knowledge base entry changes, swap the controls
		private Result SwapDataControl(Type typeKB)
		{
			// Shows the edit fields that suit the entry type. Document and File show the location
			// box and the file button. URL shows the location box and the URL button. Text shows
			// the rich-text field. Any other type hides all of them. Each command's result is
			// combined into result with the Result += operator.
			Result result = Result.Success;

			if(typeKB == Type.Document || typeKB == Type.File)
			{
				result = Page.AddCommand(new CmdSetControlAttribute("htmText","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("ebLocation","Visible",true));

	
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","enabled",true));


				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","visible",true));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","enabled",true));

			}
			else if(typeKB == Type.URL)
			{
				result = Page.AddCommand(new CmdSetControlAttribute("htmText","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("ebLocation","Visible",true));

				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","visible",true));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","enabled",true));

			
				result+= Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","enabled",true));

			}
			else if(typeKB == Type.Text)
			{
				result = Page.AddCommand(new CmdSetControlAttribute("htmText","visible",true));
				result += Page.AddCommand(new CmdSetControlAttribute("ebLocation","Visible",false));

				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","enabled",false));

			
				result+= Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","enabled",false));

			}
			else
			{
				result = Page.AddCommand(new CmdSetControlAttribute("htmText","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("ebLocation","Visible",false));

				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenURL","enabled",false));

			
				result+= Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","visible",false));
				result += Page.AddCommand(new CmdSetControlAttribute("btnOpenFile","enabled",false));
			}
			return result;

		}


		//Set the NodeID according to the nodekey
		private int GetNodeKey(string sSelectedNodeID)
		{
			// Converts a tree node id to a category key: "Root" gives 1, and any other id is cast,
			// so "12" gives 12.
			int nNodeKey = 0;

			if(sSelectedNodeID == m_Root_ID)
			{
				nNodeKey = 1;
			}
			else
			{
				nNodeKey = Converter.CastToInt(sSelectedNodeID);
			}
			return nNodeKey;
		}
		
		
		//Get the leaf key based on the treenode ID
		private int GetLeafKey(string sSelectedNodeID)
		{
			// Expects an entry id such as "TYPE_42" and returns the cast of the part after the
			// first underscore, 42.
			int nKeyType;

			string[] sSelectedNodeIDList = sSelectedNodeID.Split('_');
			
			nKeyType = Converter.CastToInt(sSelectedNodeIDList[1].ToString());

			return nKeyType;
		}


		/// <summary>
		/// Looks up categories whose names match the keyword. Each matching category key goes into
		/// the match list, and the ancestor chain is built from its parent key. The matched
		/// category is therefore shown under its parent but is not itself expanded.
		/// </summary>
		private Result SearchByCategory(string strKeyword, ArrayList objMatchList, ArrayList objParentListArray)
		{
			Result result = Result.Success;
			//Create KnowledgeBaseCategory object to complete the search
			IKnowledgeBaseCategory compCategory = 
				(IKnowledgeBaseCategory)NewComponent("Welririx.CRM.KnowledgeBaseCategory", CurrentUser);
			
			if(compCategory != null )
			{
				//Dataset to hold the search results
				System.Data.DataSet dsResults = null;

				//Search the category names in the DB
				result = compCategory.SearchByName(strKeyword, ref dsResults);

				//Use the dataset from the search to assemble the tree
				if(result.IsSuccess && dsResults != null && dsResults.Tables.Count > 0)
				{
					int nCategoryKey;
					int nParentKey;

					foreach (DataRow objRow in dsResults.Tables[0].Rows)
					{
						//Obtain the values from the row in the dataset
						nCategoryKey = CurrentUser.GetProvider().GetInt(objRow["CATKEY"]);
						
						//Add the node to the match list
						objMatchList.Add(nCategoryKey);
						
						// result is overwritten on each row, so the method returns the outcome of
						// the last row's ancestor walk.
						nParentKey = CurrentUser.UsersDefaultProvider.GetInt(objRow["PARENT"]);
						
						//Add all the parent nodes of the current node.Include itself.
						result = SearchParentNodes(nParentKey, objMatchList, objParentListArray);
					}
				}
			}
			return result;

		}
		

		/// <summary>
		/// Searches the entries and adds each match as "TYPE_" plus its key. Each entry is then
		/// loaded to find its category, and the ancestor chain is built from there, so the entry's
		/// own category is expanded to show it.
		/// </summary>
		private Result SearchByDescription(string strKeyword, ArrayList objMatchList, ArrayList objParentListArray)
		{
			Result result = Result.Success;

			//Create a KnowledgeBase object to complete the search
			IKnowledgeBase compKnowledgeBase = (IKnowledgeBase) NewComponent("Welririx.CRM.KnowledgeBase", CurrentUser);
			
			if (compKnowledgeBase != null)
			{
				//Found results are returned in a datatable pager
				DataTablePager results = null;

				result = compKnowledgeBase.SearchKnowledgeBase("All",strKeyword,ref results);

				if(results != null)
				{
					int nKBKey;
					int nCategoryKey;

					foreach (DataRow objRow in results.Rows)
					{
						objMatchList.Add("TYPE_" + objRow["KBKey"].ToString());

						nKBKey = CurrentUser.GetProvider().GetInt(objRow["KBKey"]);

						// If the load fails, the category key stays 0. SearchParentNodes then
						// pushes 0 alone, because the walk only continues while the key is above
						// 1.
						nCategoryKey = 0;

						compKnowledgeBase.KnowledgeBaseKey = nKBKey;
						result = compKnowledgeBase.LoadByKey();
						if(result.IsSuccess)
						{
							nCategoryKey = compKnowledgeBase.Category.CategoryKey;
						}
						
						//Add all the parent nodes of the current node. Include itself.
						result = SearchParentNodes(nCategoryKey, objMatchList, objParentListArray);
					}
				}
			}			
			return result;
		}


		/// <summary>
		/// Builds one stack of category keys from the given category up to the top and appends it
		/// to objParentListArray. Each key is also added once to the match list, so the filtered
		/// tree shows the path. For example, category 7 with parent 4 whose parent is 1 pushes 7,
		/// then 4, then 1, leaving 1 on top.
		/// </summary>
		private Result SearchParentNodes(int nCategoryNodeID, ArrayList oMatchList, ArrayList objParentListArray)
		{
			Result result = Result.Success;

			Stack oParentNodes = new Stack();
			
			if(oParentNodes != null)
			{
				//add first ancestor
				oParentNodes.Push(nCategoryNodeID);
				// also in the match list
				if(!oMatchList.Contains(nCategoryNodeID))
				{
					oMatchList.Add(nCategoryNodeID);
				}
		
				// the rest of the ancestors
				IKnowledgeBaseCategory objCategory = (IKnowledgeBaseCategory) NewComponent("Welririx.CRM.KnowledgeBaseCategory", CurrentUser);
				if (objCategory != null) 
				{
					int nKey = nCategoryNodeID;

					// The loop stops once it reaches key 1, the top category, or when a load fails
					// or finds no data, so a broken chain yields a shorter stack.
					while (nKey > 1)
					{
						//Load objCategory using the CategoryKey
						objCategory.CategoryKey = nKey;
						result = objCategory.LoadByKey();
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							nKey = objCategory.ParentCategory.CategoryKey;
							oParentNodes.Push(nKey);
							// also to the match list
							if(!oMatchList.Contains(nKey))
							{
								oMatchList.Add(nKey);
							}
						}
						else
						{
							break;
						}
					}
				}
				
				objParentListArray.Add(oParentNodes);
			}
			else
			{
				result = new Result(KnowledgeBaseLookupErrors.NoSearchParentList,ResultSeverity.Error,
					"Failed to instantiate a parent list");
			}
				
			return result;
		}


		/// <summary>
		/// Expands the tree along every ancestor stack, popping from the top so that parents are
		/// filled before their children. For example, the stack 1, 4, 7 fills "Root", then "4",
		/// then "7". arrayExpandedNode skips keys already filled, such as the root shared by every
		/// stack.
		/// </summary>
		private Result ExpandTree(ArrayList objParentListArray, ArrayList objMatchList)
		{
			Result result = Result.Success;

			//Store the expanded node
			ArrayList arrayExpandedNode = new ArrayList();
			
			//loop through all the parent list(s)
			for (int i = 0; result.IsSuccess && i < objParentListArray.Count; i++)
			{
				Stack nodeKeys =  (Stack)objParentListArray[i];
				
				
				//loop through the node key(controls) until the node is totally expanded
				do
				{
					// PopulateSelectedChildNodes does not reset the node, so filling a key twice
					// would add its children twice. The expanded list prevents that.
					object element = nodeKeys.Pop();

					if(element != null)
					{
						int categoryKey = Converter.CastToInt(element);
						if (!arrayExpandedNode.Contains(categoryKey))
						{
							string sParentNodeID;

							//Set ParentNodeID
							if(categoryKey == 1)
							{
								sParentNodeID = m_Root_ID;
							}
							else
							{
								sParentNodeID = categoryKey.ToString();
							}

							//Populate the children nodes
							result = PopulateSelectedChildNodes(sParentNodeID,objMatchList);
	
							//Break out of this loop if any error occurred in the activity.
							if(!result.IsSuccess)
								break;

							//Save the current node Id
							arrayExpandedNode.Add(categoryKey);
						}
					}
					else
					{
						break;
					}
				} while (nodeKeys.Count > 0);
			}

			return result;
		}
		
		
		//Populate selected children nodes
		//Only show children nodes which are in the match list
		private Result PopulateSelectedChildNodes(string sNodeID, ArrayList objMatchList)
		{
			// Adds to one node only the subcategories and entries found in the match list, using
			// the same node ids and context menus as PopulateChildNodes. It does not reset the
			// node first; ExpandTree ensures each node is filled once.
			Result result = Result.Success;


			//Inherit from the basic plan first, but needs extra filter work 						

			//Precheck the rights 

			bool bCreateCategory = CurrentUser.HasAccess(SecureResource.CREATE_CATEGORY);

			bool bDeleteCategory = CurrentUser.HasAccess(SecureResource.DELETE_CATEGORY);

			bool bRenameCategory = CurrentUser.HasAccess(SecureResource.RENAME_CATEGORY);

			bool bCreateKB = CurrentUser.HasAccess(SecureResource.CREATE_KNOWLEDGE_BASE);

			bool bAccessKB = CurrentUser.HasAccess(SecureResource.OPEN_KNOWLEDGE_BASE);

			bool bDeleteKB = CurrentUser.HasAccess(SecureResource.DELETE_KNOWLEDGE_BASE);

			int nNodeKey = 0;
			if(sNodeID == m_Root_ID)
			{
				nNodeKey = 1;
			}
			else
			{
				nNodeKey = Converter.CastToInt(sNodeID);
			}


			// category nodes
			IKnowledgeBaseCategoryCollection objCategoryNode = (IKnowledgeBaseCategoryCollection)NewComponent("Welririx.CRM.KnowledgeBaseCategoryCollection", CurrentUser);
			if (objCategoryNode != null)
			{ 
				objCategoryNode.ParentCategory = nNodeKey;
			
				result = objCategoryNode.Load();
			
				if (result.IsSuccess)
				{

					if(! result.IsNoDataFound)
					{

						foreach (IKnowledgeBaseCategory obj in objCategoryNode)
						{
							//Only show the category included in match list

							int nKey = obj.CategoryKey;

							// Category keys are stored as ints, so Contains matches by value: 4
							// matches int 4 but not the string "4".
							if(objMatchList.Contains(nKey))
							{
								string sText = obj.CategoryName;

								TreeNodeWeb node = new TreeNodeWeb(
									nKey.ToString(), 
									sText);

								node.IconUrl = "folder";
								node.IsSortedByText = true;
							
								if(bCreateCategory)
								{
									node.ContextMenu.Add(new MenuCommand("Create Category", "OnAddCategory"));				
								}
							
								if(bRenameCategory)
								{
									node.ContextMenu.Add(new MenuCommand("Rename Category", "OnUpdateCategory"));
								}
							
								if(bDeleteCategory)
								{
									node.ContextMenu.Add(new MenuCommand("Delete Category", "OnDeleteCategory"));
								}
							
								if(bCreateKB)
								{
									node.ContextMenu.Add(new MenuCommand("Create Knowledge Base Entry", "OnCreateNewKB"));
								}
							
								result = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, 
									sNodeID, node));
						
								if (result.IsSuccess)
								{
									// check if node has children nodes
									bool bHasChildren = false;
									// The child check looks at all children in the database, not
									// just matched ones, so a matched folder with unmatched
									// children is still expandable.
									result = HasChildNodes(nKey, out bHasChildren);
									if(result.IsSuccess && bHasChildren == false)
									{
										result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID,nKey.ToString()));
									}
								}
							}
						}
					}
					
					// check if there is any KnowledgeBase in this node
					IKnowledgeBaseCollection objKnowledgeBaseCommandNode = (IKnowledgeBaseCollection)NewComponent("Welririx.CRM.KnowledgeBaseCollection", CurrentUser);					
				
					if (objKnowledgeBaseCommandNode != null)
					{
						objKnowledgeBaseCommandNode.Category = nNodeKey;
						
						result = objKnowledgeBaseCommandNode.Load();
						
						if(result.IsSuccess && !result.IsNoDataFound)
						{
							foreach (IKnowledgeBase objKnowledgeBase in objKnowledgeBaseCommandNode )
							{
								//Only show the entries included in match list
								
								int nKey = objKnowledgeBase.KnowledgeBaseKey;

								// Entry ids are matched on their text without regard to case, so
								// the "TYPE_n" strings added by SearchByDescription match the ids
								// built here.
								if(InsensitiveContains(objMatchList, "TYPE_" + nKey.ToString()))
								{
									string sDescription = objKnowledgeBase.GetFilteredDescription();
								
									string sText = sDescription;
								
									TreeNodeWeb node = new TreeNodeWeb(
										"TYPE_" + nKey.ToString(), 
										sText);

									node.IconUrl = "page";
									node.IsSortedByText = true;
									if(bAccessKB)
									{
										node.ContextMenu.Add(new MenuCommand("Open Knowledge Base Entry", "OnOpenKB"));
									}
								
									if(bDeleteKB)
									{
										node.ContextMenu.Add(new MenuCommand("Delete Knowledge Base Entry", "OnDeleteKB"));
									}
								
									result = Page.AddCommand(new CmdAddTreeNode(m_Tree_ID, 
										sNodeID, node));
							
									if(result.IsSuccess)
									{
										result = Page.AddCommand(new CmdNoMoreTreeNodes(m_Tree_ID, "TYPE_" + nKey.ToString()));
									}

									//Set the ExpandTreeMode in order to be used by other functions
									if(result.IsSuccess)
									{
										// Added entries set "ExpandTreeMode" to "Search", a flag
										// that CleanUpStateSettings clears.
										SaveStateValue("ExpandTreeMode","Search");
									}
								}
							}
						}
					}
	
					else
					{
						//Error in creating a command node object.
						result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCollection,ResultSeverity.Error,
							"Failed to create KnowledgeBaseCollection component");
					}
				}
			}
			else
			{
				//Error in creating a category node object.
				result = new Result(KnowledgeBaseLookupErrors.BadKnowledgeBaseCategoryCollection,ResultSeverity.Error,
					"Failed to create KnowledgeBaseCategoryCollection component");

			}

			return result;
		}



		/// <summary>
		/// Compares the upper-cased ToString of each list item with that of the value. Both int and
		/// string items are therefore compared as text, and the first hit ends the scan.
		/// </summary>
		bool InsensitiveContains (ArrayList objList, object objVal)
		{
			bool retVal = false;
			string strVal = objVal.ToString().ToUpper();
			foreach (object o in objList)
			{
				if (strVal == o.ToString().ToUpper())
				{
					retVal = true;
					break;
				}
			}
			return retVal;
		}

		#endregion

		/// <summary>
		/// Names parsed from the "ddbSearchBy" drop-down in OnSearch. All runs both the category
		/// and the description search.
		/// </summary>
		private enum SearchBy
		{
			/// <summary>
			/// Search for keywords in category name nad description
			/// </summary>
			All = 0x1,
			/// <summary>
			/// Search fro keywords in category name
			/// </summary>
			Category = 0x2,
			/// <summary>
			/// Search for keywords in description
			/// </summary>
			Description = 0x3
		}
	}
}
