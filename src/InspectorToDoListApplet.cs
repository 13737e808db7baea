using System;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Core;
using Welririx.UI.Web;
using Welririx.Property;

namespace Welririx.CRM
{
	/// <summary>
	///This is the Inspector To Do List Search Applet
	/// </summary>
	public class InspectorToDoListApplet:Welririx.Search.SearchApplet
	{
	
		#region member variables

		private const string m_SERVREQ = "ServiceRequest";
		private const string m_Search_Grid_ID = "gdToDoInspReq";
		private const string m_Moniker_SERVREQ = "Welririx.CRM.ServiceRequest";
		private const string m_Moniker_Address = "Welririx.Property.Address";

		#endregion
		#region applet extensions

		/// <summary>
		/// The control path is relative to PagePath, so this applet's .ascx must be deployed
		/// alongside the page PagePath points to.
		/// </summary>
		protected override string PageUrl
		{
			get
			{
				return PagePath + "/InspectorToDoList.ascx";
			}
		}
		#region SetDefaultValues
		/// <summary>
		/// Starts every load with an empty component list; this applet keeps no business components
		/// between requests.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result res = Result.Success;

			res = base.SetDefaultValues ();

			if (res.IsSuccess)
			{
				res = CompList.Clear ();
			}

			return res; 
		}
		#endregion
		#region CleanUpStateSettings
		/// <summary>
		/// These are the four state keys this applet writes. They are cleared here so the next
		/// opening starts from the user's own inspector ID and saved preference.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();

			// Clear any state values that we had
			this.ClearStateValue ("InspectorID");
			this.ClearStateValue ("Responsibility");
			this.ClearStateValue ("CurrentPage");
			this.ClearStateValue ("ShowLinkedRequests");

		}
		#endregion
		#region CleanUp
		public override Result CleanUp()
		{
			Result res = Result.Success;

			res = base.CleanUp ();

			return res;

		}
		#endregion
		#region InitView
		/// <summary>
		/// The CurrentPage marker is saved only after the base view starts successfully.
		/// InitialLoad checks this marker before it builds the grid or runs a search.
		/// </summary>
		public override Result InitView ()
		{
			Result res = Result.Success;
			res = base.InitView (false, this.PageUrl);
			if (res.IsSuccess)
				this.SaveStateValue ("CurrentPage", "InspectorToDoList.aspx");
			return res;
		}
		#endregion
		#region InitialLoad
		/// <summary>
		/// Runs once when the view opens. It restores the linked-requests choice from the user's
		/// preferences, seeds the inspector and responsibility state, and runs the first search.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result res = Result.Success;
			bool optHide = false;

			res = base.InitialLoad ();

			if (res.IsSuccess)
			{
				IsClean = true;

				String sCurrentPage = GetStateValue ("CurrentPage") as String;
				// Only the to-do list page proceeds. Any other CurrentPage value skips the grid
				// setup and the initial search entirely.
				if (sCurrentPage.CompareTo ("InspectorToDoList.aspx") == 0)
				{
					CheckBox cbShowLinkedRequests = (CheckBox)GetByID ("SearchCheck_cbShowLinkedRequests");
					Grid grid = (Grid)GetByID (m_Search_Grid_ID);

					if (cbShowLinkedRequests != null && grid != null)
					{

						// If no preference has been saved yet, linked requests start hidden
						// (optHide is false). Either way, ShowLinkedRequests is put into state
						// here because PerformSearch casts it to bool unconditionally.
						object oPref = this.CurrentUser.Preferences ["InspectorToDoListApplet", "ShowLinkedRequests"];

						if (oPref == null)
						{
							cbShowLinkedRequests.Checked = optHide;
							SaveStateValue ("ShowLinkedRequests", optHide);
						}
						else
						{
							cbShowLinkedRequests.Checked = (bool)oPref;
							if ((bool)oPref)
							{
								GridColumn col = new GridColumn ("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
								col.Moniker = m_Moniker_SERVREQ;
								col.ConvertNullRecs = true;
								col.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
								col.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
								col.ExcludeFromUniqueId = true;
								grid.Columns.Add (col);
							}
							SaveStateValue ("ShowLinkedRequests", oPref);
						}
					}

					// Display the inspectors ID
					String InspectorID = CurrentUser.Employee.EmployeeID;

					// Check to see if already seaching by Inspector
					if (GetStateValue ("InspectorID") != null)
					{
						// An inspector ID already in state, from an earlier search or postback,
						// takes precedence over the logged-in employee's own ID.
						InspectorID = GetStateValue ("InspectorID") as string;
					}

					SaveStateValue ("InspectorID", InspectorID);

					// Display the inspector responsibility code
					String Responsibility = "";

					// Check to see if already seaching by Responsibility
					if (GetStateValue ("Responsibility") != null)
					{
						Responsibility = GetStateValue ("Responsibility") as string;
					}

					// This is saved even when empty, so later reads of "Responsibility" return an
					// empty string rather than null.
					SaveStateValue ("Responsibility", Responsibility);

					// Only inspectors get their ID written into the search box. Other users see an
					// empty box, but the search is still filtered by the inspector ID held in
					// state.
					if (res.IsSuccess && CurrentUser.Employee.IsInspector)
					{
						// Set the Inspector ID and disable editing in the search form
						EditBox ebInspector = (EditBox)GetByID ("SearchEdit_ebInspector");
						if (ebInspector != null)
						{
							ebInspector.Text = InspectorID;
						}
					}

					res = PerformSearch ();
				}
			}


			return res;
		}
		#endregion
		#endregion
		#region event handling functions

		#region OnSearch
		/// <summary>
		/// Copies the search box values into state before reloading, because PerformSearch reads
		/// only state, never the controls.
		/// </summary>
		public Result OnSearch()
		{
			Result result = Result.Success;

			string sInspectorID = GetControlValueContaining("ebInspector") as string;
			SaveStateValue ("InspectorID", sInspectorID);

			string sResponsibility = GetControlValueContaining("ebRespCode") as string;
			SaveStateValue ("Responsibility", sResponsibility);
			result = ReloadGridData();

			return result;
		}
		#endregion
		#region OnInspect
		/// <summary>
		/// Collects the request numbers of every selected row and opens the inspection applet with
		/// them. When that applet returns, ReloadGridData runs as the callback so inspected
		/// requests leave the list.
		/// </summary>
		public Result OnInspect()
		{
			Result result = Result.Success;


			GridState gridState = GetControlValueContaining(m_Search_Grid_ID) as GridState;
		
			// The selection is gated on SelectedKey, but the loop walks SelectedRows, so a
			// multi-row selection passes all of those rows on.
			if (gridState != null && gridState.SelectedKey != null)
			{
				int SRNum = 0;
			    string sSRNum="";
				ArrayList ServiceRequestIDs = new ArrayList();
				foreach (GridState.GridRow gridRow in gridState.SelectedRows)
				{
					object objSRNum = gridRow.Cells[m_SERVREQ + ".ServiceRequestNumber"].Value;
					sSRNum = objSRNum.ToString(); 
                    SRNum =  Converter.CastToInt(sSRNum) ;
					// Rows whose number converts to 0 are skipped. If every row converts to 0, the
					// child applet still opens, with an empty list.
					if (SRNum != 0)  
					{
						ServiceRequestIDs.Add (SRNum);
					}
				}

				// Open inspections applet 
				result = CallChildApplet ("Welririx.CRM.InspectionApplet", new EventDelegate (ReloadGridData), ServiceRequestIDs);

			}
			return result;
		}
		#endregion
		#region OnDoubleClickToDoList

		public Result OnDoubleClickToDoList()
		{
			Result result = Result.Success;

			GridState gridState = GetControlValueContaining(m_Search_Grid_ID) as GridState;
			if (gridState != null && gridState.SelectedKey != null)
			{
				// The grid key is taken as the service request number, which is what the info
				// viewer receives.
				int SRNum = Converter.CastToInt(gridState.SelectedKey); 
				result = CallChildApplet ("Welririx.CRM.SRInfoViewerChildApplet",null, SRNum);
			}
			return result;

		}
		#endregion
		#region ReloadGridData
		/// <summary>
		/// On refresh we need to reload the grid and clear the selected rows.
		/// </summary>
		/// <param name="keys"></param>
		/// <returns></returns>
		public Result ReloadGridData(params object[] keys)
		{
			Result result = Result.Success;
			result = PerformSearch ();

			GridState gridState = GetControlValueContaining(m_Search_Grid_ID) as GridState;
			if(null != gridState && gridState.SelectedRows.Count > 0 )
			{
				gridState.SelectedRows.Clear();
			}

			return result;
		}
		#endregion
		#region OnLinkedRequestsChange
		/// <summary>
		/// Does nothing unless all four controls return a value. Any null leaves the preference,
		/// state, and grid untouched.
		/// </summary>
		public Result OnLinkedRequestsChange()
		{
			Result res = Result.Success;

			object inspector = GetControlValueContaining ("ebInspector");
			object responsibility = GetControlValueContaining ("ebRespCode");
			object oPref = GetControlValueContaining ("cbShowLinkedRequests");

			GridState SearchGridState = GetControlValueContaining (m_Search_Grid_ID) as GridState;

			if (inspector != null && responsibility != null && oPref != null && SearchGridState != null)
			{
				// The choice is persisted in the user's preferences, so InitialLoad restores it on
				// the next visit.
				this.CurrentUser.Preferences ["InspectorToDoListApplet", "ShowLinkedRequests"] = oPref;
				this.CurrentUser.Preferences.Save ();
				this.SaveStateValue ("ShowLinkedRequests", oPref);
				this.SaveStateValue ("InspectorID", inspector);
				this.SaveStateValue ("Responsibility", responsibility);
	
				// Remove columns from grid before adding them, because some may contain non-updated info
				GridColumnCollection oSearchGridColCollection = SearchGridState.Columns;
			
				// Set the request number width back to default and set it back to a zoom column
				oSearchGridColCollection [m_SERVREQ + ".ServiceRequestNumber"].Width = 75;
				oSearchGridColCollection [m_SERVREQ + ".ServiceRequestNumber"].Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
				oSearchGridColCollection[m_SERVREQ + ".ServiceRequestNumber"].ZoomColumn = m_SERVREQ + ".ServiceRequestNumber";
				oSearchGridColCollection [m_SERVREQ + ".ServiceRequestNumber"].DataType = DataType.Char;
				oSearchGridColCollection [m_SERVREQ + ".RequestType.RequestType"].Width = 100;
				oSearchGridColCollection [m_SERVREQ + ".Address.AddressKey"].HideAlways = true;
				// Positions 3 and 4 are addressed by index, so this depends on the grid's column
				// order. Reordering the columns in the .ascx would hide or resize the wrong
				// column.
				oSearchGridColCollection [3].HideAlways = true;
				oSearchGridColCollection [4].Width = 250;
				oSearchGridColCollection [m_SERVREQ + ".Priority.Code"].Width = 50;
				oSearchGridColCollection [m_SERVREQ + ".Responsibility.Code"].Width = 85;
				oSearchGridColCollection [m_SERVREQ + ".ScheduledStartDateTime"].Width = 110;
				oSearchGridColCollection [m_SERVREQ + ".InspectionStartDueDateTime"].Width = 110;

				// Copies every column except the linked-request one. Clearing the grid and
				// re-adding the copies avoids a duplicate "Linked To" column when the box is
				// toggled on twice.
				GridColumnCollection colCollection = new GridColumnCollection ();
				foreach (GridColumn column in oSearchGridColCollection)
				{
					if (column.ID != m_SERVREQ + ".LinkedServiceRequest.ServiceRequestNumber")
					{
						colCollection.Add (column);
					}
				}

				res = SearchGridState.ClearColumns ();
				if (res.IsSuccess)
				{
					foreach (GridColumn column in colCollection)
					{
						SearchGridState.AddColumn (column);
					}

					// The checkbox value must be a bool here; any other type throws an
					// InvalidCastException.
					bool bShowLinkedRequests = (bool)oPref;

					if (bShowLinkedRequests)
					{
						GridColumn col = new GridColumn (m_SERVREQ + ".LinkedServiceRequest.ServiceRequestNumber", "Linked To", m_SERVREQ + ".LinkedServiceRequest.ServiceRequestNumber");
						col.Moniker = m_Moniker_SERVREQ;
						col.ConvertNullRecs = true;
						col.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
						col.ZoomColumn = m_SERVREQ + ".LinkedServiceRequest.ServiceRequestNumber";
						col.ExcludeFromUniqueId = true;
						SearchGridState.AddColumn (col);
					}

					res = PerformSearch ();
				}

			}
			return res;
		}
		#endregion

		#endregion
		#region functions

		#region PerformSearch
		/// <summary>
		/// Lists requests where WasInspected is 'N' or null and IsResolved is 'N' or null. Each
		/// pair is nested so the null test and the 'N' test form their own group. The
		/// responsibility value is read but not applied here.
		/// </summary>
		public override Result PerformSearch()
		{
			Result result = Result.Success;

		
			string sCommonID = "CRM";
			string sTableName = m_SERVREQ;

			string responsibility = GetStateValue ("Responsibility") as string;
			string inspector = GetStateValue ("InspectorID") as string;
			// Precondition: "ShowLinkedRequests" must already be in state, or this unboxing
			// throws. InitialLoad and OnLinkedRequestsChange are the places that set it.
			bool showLinkedRequests = (bool)GetStateValue ("ShowLinkedRequests");

			DBOperativeCollection SearchOpsCollection = new DBOperativeCollection ();

			DBOperativeCollection IsInspectedOps = new DBOperativeCollection ();
			IsInspectedOps.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".WasInspected", ComparisonOperator.Equals, "N"));
			IsInspectedOps.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".WasInspected", ComparisonOperator.IsNull, "null"));
			SearchOpsCollection.Add (new IDOpNestCollection (IsInspectedOps, Concatinator.Or, Concatinator.Null));

			DBOperativeCollection IsResolvedOps = new DBOperativeCollection ();
			IsResolvedOps.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".IsResolved", ComparisonOperator.Equals, "N"));
			IsResolvedOps.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".IsResolved", ComparisonOperator.IsNull, "null"));
			SearchOpsCollection.Add (new IDOpNestCollection (IsResolvedOps, Concatinator.Or, Concatinator.Null));
			// A whitespace-only inspector ID counts as no filter, so all inspectors' requests are
			// shown.
			if (inspector != null && inspector.Trim () != "")
			{
				SearchOpsCollection.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".Inspector.EmployeeID", ComparisonOperator.Equals, inspector));
			}

			// When linked requests are hidden, an extra condition on the linked request number is
			// added to the where-clause.
			if (!showLinkedRequests)
			{
				SearchOpsCollection.Add (new IDOperativeByCommonID (sCommonID, sTableName + ".LinkedServiceRequest.ServiceRequestNumber", ComparisonOperator.Equals, 1));
			}

			result = PerformSearchAddingWhereOps (SearchOpsCollection);

			return result;
		}

		#endregion 
		
		#region SearchUninspectedRequest
		/// <summary>
		/// Builds its own single-table query capped at 200 rows. Unlike PerformSearch, it also
		/// filters by responsibility code.
		/// </summary>
		private Result SearchUninspectedRequest(
			out DataSetPager dsp)
		{
			Result result = Result.Success;
			dsp = null;

			string responsibility = GetStateValue ("Responsibility") as string;
			string inspector = GetStateValue ("InspectorID") as string;
			string sCommonID = "CRM";
			string sTableName = m_SERVREQ;

			DBOperativeCollection ColOps = new DBOperativeCollection();
			
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".ServiceRequestNumber"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".Priority.Code"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".Responsibility.Code"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".ScheduledStartDateTime"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".InspectionStartDueDateTime"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".Inspector.EmployeeID"));
			ColOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".RequestType.RequestType"));

			// The address component adds its own columns to ColOps. It must then add its tables to
			// the schema below, or those columns cannot be resolved.
			IAddress iAddress = (IAddress)NewComponent(m_Moniker_Address);
			iAddress.GetSearchParams(sCommonID, sTableName + ".Address", ColOps, null, null, false, false);

			DBOperativeCollection SearchOpsCollection = new DBOperativeCollection();

			DBOperativeCollection IsInspectedOps = new DBOperativeCollection();
			IsInspectedOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".WasInspected", ComparisonOperator.Equals, "N"));
			IsInspectedOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".WasInspected", ComparisonOperator.IsNull, "null"));
			SearchOpsCollection.Add(new IDOpNestCollection( IsInspectedOps, Concatinator.And, Concatinator.Null  ));

			DBOperativeCollection IsResolvedOps = new DBOperativeCollection();
			IsResolvedOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".IsResolved", ComparisonOperator.Equals, "N"));
			IsResolvedOps.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".IsResolved", ComparisonOperator.IsNull, "null"));
			SearchOpsCollection.Add(new IDOpNestCollection( IsResolvedOps, Concatinator.And, Concatinator.Null  ));

			// Unlike PerformSearch, a whitespace-only inspector ID here is used as a filter value.
			if (inspector != null && inspector != "")
			{
				SearchOpsCollection.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".Inspector.EmployeeID", ComparisonOperator.Equals, inspector));
			}

			if (responsibility != null && responsibility != "")
			{
				SearchOpsCollection.Add(new IDOperativeByCommonID(sCommonID, sTableName + ".Responsibility.Code", ComparisonOperator.Equals, responsibility));
			}
		
			DataSource tempDS = new DataSource();
		
			if (null != tempDS)
			{
				SchemaLoader schemaLoader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());
				CDBSchema tempSchema = null;
				//// The reason for getting the schema this way..it's easier to see
				//// what's going on.
				//// Note that because we have multiple clashing tables,
				//// we need to rename the tables before adding them to the schema
				result = schemaLoader.GenerateSchemaByCommonID(sCommonID, sTableName +".Priority", ref tempSchema);
				if (result.IsSuccess)
				{
					result = schemaLoader.AddToSchemaByCommonID(sCommonID, sTableName + ".Responsibility", ref tempSchema);
				}
				if (result.IsSuccess)
				{
					result = schemaLoader.AddToSchemaByCommonID(sCommonID, sTableName + ".Inspector", ref tempSchema);
				}
				if (result.IsSuccess)
				{
					result = schemaLoader.AddToSchemaByCommonID(sCommonID, sTableName + ".RequestType", ref tempSchema);
				}
				if (result.IsSuccess)
				{
					result = iAddress.AddTablesToSchema(schemaLoader, sCommonID, sTableName + ".Address", ref tempSchema);
				}
				if (result.IsSuccess)
				{
					result = tempDS.Init(tempSchema, CurrentUser.GetProvider());
				}
				if (result.IsSuccess)
				{
					tempDS.MaxRecords = 200;
					result = tempDS.Select_AsSingleTable(ColOps, SearchOpsCollection, null, ref dsp);
				}
	
			}
			return result;
		}
		#endregion
		#region GetUserControl
		/// <summary>
		/// Returns null if the page has no form or no InspectorToDoList1 control. Any exception is
		/// shown in an error box and null is returned.
		/// </summary>
		private System.Web.UI.Control GetUserControl()
		{
			System.Web.UI.Control oUserControl = null;

			try
			{
				// Find the <form> tag
				Welririx.Search.CustomSearch hanSearchPage = this.Page as Welririx.Search.CustomSearch;
				foreach (System.Web.UI.Control oControl in hanSearchPage.Controls)
				{
					if (oControl is System.Web.UI.HtmlControls.HtmlForm)
					{
						// Fint the InspectorToDoList UserControl
						foreach (System.Web.UI.Control oSubControl in oControl.Controls)
						{
							if (oSubControl is InspectorToDoList1)
							{
								oUserControl = oSubControl;
								break;
							}
						}//for
						// Only the first form on the page is searched.
						break;
					}
				}//for
			}
			catch (Exception ex)
			{
				this.OpenErrorBox (ex);
			}

			return oUserControl;
		}
		#endregion

		/// <summary>
		/// The window is closed only if the message box opened successfully.
		/// </summary>
		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;

			// notify client that the session has expired
			result = OpenMessageBox("Your session has expired.");
			if (result.IsSuccess)
			{
				// Close the window
				result = CloseView();
			}

		    return result;
		}

		#endregion
	}
}
