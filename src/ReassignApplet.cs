/*
 * Lists service requests that are assigned but neither inspected nor resolved, and assigns or
 * unassigns an inspector for either the selected grid rows or a list sent from the map drawer.
 * OnSearch saves the responsibility filter to state and reloads the grid through PerformSearch.
 * OpenAssignToWindow opens the modal popup, and OnAssignTo closes it, naming UpdateServiceRequest
 * with the action arguments. UpdateServiceRequest gathers request numbers and calls
 * AssignInspector on the ServiceRequest component that SetDefaultValues put in CompList. The
 * methods share session state under the keys Responsibility, CurrentPage, ShowLinkedRequests,
 * MapDrawerList and FromMapDrawer.
 */
namespace Welririx.CRM
{
	using System;
	using System.Collections;
	using System.Web;
	using Welririx.Core;
	using Welririx.Core.Business;
	using Welririx.Core.Data;
	using Welririx.Core.Data.Paging;
	using Welririx.Core.Extensions;
	using Welririx.Search;
	using Welririx.UI.Web;
	using Welririx.UI.Web.Controls;
	using Welririx.UI.Web.Events;
	using Welririx.UI.Web.Utilities;
	
	using Welririx.Property;

	public class ReassignApplet : SearchApplet
	{
		/// <summary>
		/// Serves both as the CompList key of the service request component and as the field prefix
		/// in search criteria, as in "ServiceRequest.IsAssigned".
		/// </summary>
		private const string m_SERVREQ = "ServiceRequest";
		/// <summary>
		/// Some methods below use this same grid ID as a literal string instead of the constant.
		/// </summary>
		private const string m_Search_Grid_ID = "gdReassignList";

		#region CLASS_PROPERTIES

		protected override string PageUrl
		{
			get { return (PagePath+"/ReassignInspector.ascx"); }
		}

		#endregion

		#region COMPONENT_MEMEBERS

		/// <summary>
		/// Runs the base defaults, then clears CompList so it holds only what is added here: a new
		/// ServiceRequest component stored under m_SERVREQ. Each step runs only if the one before
		/// it succeeded.
		/// </summary>
		protected override Welririx.Core.Result SetDefaultValues()
		{
			Result result = Result.Success;

			// base first
			result = base.SetDefaultValues();

			// empty all components in the complist first
			// so we can define our own
			if (result.IsSuccess)
				result = CompList.Clear();

			if(result.IsSuccess)
			{
				if (CompList.GetByID(m_SERVREQ) == null)
				{
					// instantiation of new components with result:
					IServiceRequest objServiceRequest = (IServiceRequest)NewComponent("Welririx.CRM.ServiceRequest", CurrentUser);

					if (objServiceRequest != null)
					{
						// An empty code is used when no Responsibility value is in state.
						string strResp = "";
						//	 Bug #49406 - RESOLUTION : strResp should be blank by default.
						if (GetStateValue("Responsibility") != null)
						{
							strResp = GetStateValue("Responsibility") as string;
						}
						objServiceRequest.Responsibility.Code = strResp;
						// UpdateServiceRequest and MapDrawerUnassignInspectors look the component
						// up by this key, and OnAssignTo sets properties on it through the same
						// key.
						CompList.Add(objServiceRequest, m_SERVREQ);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the base cleanup, then removes the state values this applet uses.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue("Responsibility");
			ClearStateValue("ReassignDataTable");
			ClearStateValue("CurrentPage");
			ClearStateValue("MapDrawerList");
			ClearStateValue("FromMapDrawer");
			ClearStateValue("ShowLinkedRequests");
			ClearStateValue("Responsibility");
		}

		/// <summary>
		/// Marks the inspector page as current only if the view initialised, because InitialLoad
		/// restores grid preferences only when CurrentPage names this page.
		/// </summary>
		public override Welririx.Core.Result InitView()
		{
			Result result = Result.Success;
			result = InitView(false, PageUrl);
			if (result.IsSuccess)
			{
				this.SaveStateValue("CurrentPage", "ReassignInspector.aspx");
			}
			return result;
		}

		/// <summary>
		/// Marks the view clean and adds an Address component. On the inspector page it also
		/// restores the linked-request checkbox from the user's preferences and stores the
		/// responsibility in state.
		/// </summary>
		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();

			if (result.IsSuccess)
			{
				// Set the flag to false since nothing has changed at the point
				IsClean = true;

				// add address component to the component list 
				CompList.Add("Welririx.Property.Address", "Address");

				string strCurrentPage = GetStateValue("CurrentPage") as string;
				if (strCurrentPage.CompareTo("ReassignInspector.aspx") == 0)
				{
					#region Save Web Control states
					// Preferences
					CheckBox cbShowLinkedRequests = (CheckBox)GetByID("SearchCheck_cbShowLinkedRequests");
					Grid MainGrid = (Grid)GetByID(m_Search_Grid_ID);

					if ((cbShowLinkedRequests != null) && (MainGrid != null))
					{
						// The same preference key is written by OnLinkedRequestsChange whenever
						// the checkbox changes.
						object pref = CurrentUser.Preferences["ReassignApplet", "ShowLinkedRequests"];
						// With no saved preference, false is stored, so the bool cast in
						// PerformSearch still finds a value.
						if (pref == null)
						{
							cbShowLinkedRequests.Checked = false;
							SaveStateValue("ShowLinkedRequests", false);
						}
						else
						{
							cbShowLinkedRequests.Checked = (bool)pref;

							// add linked request column
							if ((bool)pref)
							{
								// When the preference is true, a "Linked To" column is appended.
								// Zooming on it opens the SR info viewer on the linked request
								// number.
								GridColumn linkedReqColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
								linkedReqColumn.Moniker = "Welririx.CRM.ServiceRequest";
								linkedReqColumn.ConvertNullRecs = true;
								linkedReqColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
								linkedReqColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
								linkedReqColumn.ExcludeFromUniqueId = true;
								MainGrid.Columns.Add(linkedReqColumn);
							}

							SaveStateValue("ShowLinkedRequests", pref);
						}
					}

					// Bug 49406 : to store Responsibility in State
					string strResp = "";
					// Writes the responsibility back to state, as "" when none was stored, so
					// later `as string` reads get a non-null value.
					if (GetStateValue("Responsibility") != null)
					{
						strResp = GetStateValue("Responsibility") as string;
					}
					this.SaveStateValue("Responsibility", strResp);

					#endregion
				}
			}
			return result;
		}

		#endregion

		#region USER_INTERFACE

		/// <summary>
		/// Opens the popup only when the grid state exists and has at least one selected row. With
		/// no selection it returns Success and opens nothing.
		/// </summary>
		public Result OpenAssignToWindow()
		{
			Result result = Result.Success;

			// Bug 49681 - RESOLUTION - should bring up the Assign To window only if there is at least one row selected.

			GridState grdState = GetControlValueContaining(m_Search_Grid_ID) as GridState;
			if (grdState != null)
			{
				if (grdState.SelectedRows != null)
				{
					if (grdState.SelectedRows.Count > 0)
					{
						result = OpenAssignToWindow("");
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A Source of "MAPDRAWER" keeps the map drawer state. Any other value clears it, so
		/// UpdateServiceRequest falls back to the grid selection. CurrentPage is set to the popup
		/// before it opens.
		/// </summary>
		private Result OpenAssignToWindow(string Source)
		{
			// clear all state values only when
			// the call to this is not from the mapdrawer
			if (Source != "MAPDRAWER")
			{
				ClearStateValue("MapDrawerList");
				ClearStateValue("FromMapDrawer");
			}

			this.SaveStateValue("CurrentPage", "AssignToPopup.aspx");
			return OpenModalWindow(PagePath + "/AssignToPopup.aspx", 350, 306, "Assign Inspector");
		}

		/// <summary>
		/// Takes the responsibility from the edit box, saves it to state, and reloads the grid.
		/// </summary>
		public Result OnSearch()
		{
			Result result = Result.Success;

			// get data from the search string
			string strResponsibility = GetControlValueContaining("ebResponsibility") as string;
			this.SaveStateValue("Responsibility", strResponsibility);

			//call a method to do search
			result = ReloadGridData();
			return result;
		}

		#endregion

		#region APPLET EVENTS RECEIVED

		/// <summary>
		/// Opens the popup first with the "MAPDRAWER" source, so the state it is about to save is
		/// not cleared. Only if the window opens does it store the list and set the flag to "Y" for
		/// UpdateServiceRequest.
		/// </summary>
		public Result MapDrawerReassignInspectors(ComponentList complist)
		{
			Result result = Result.Success;
			result = OpenAssignToWindow("MAPDRAWER");

			if (result.IsSuccess)
			{
				// only if the function succeeded save the maplist to State
				this.SaveStateValue("MapDrawerList", complist);
				this.SaveStateValue("FromMapDrawer", "Y");
			}

			return result;
		}

		// Collection method: UpdateServiceRequest
		public Result UpdateServiceRequest(params object [] objParams)
		{
			Result result = Result.Success;

			// If the component is missing from CompList, the else branch handles it as an expired
			// session.
			IServiceRequest objSrvRequest = (IServiceRequest)CompList.GetByID(m_SERVREQ) as IServiceRequest;

			if (objSrvRequest != null)
			{
				ArrayList requestNumberArray = new ArrayList();

				// Bug 49681 - RESOLUTION - get the state information 
				// this is required to understand whether the list 
				// has come from the mapdrawer or is from the query screen itself

				string strIsListAttached = this.GetStateValue("FromMapDrawer") as string;

				// When the flag is "Y", the request numbers come from the stored map drawer list.
				// Otherwise they come from the selected grid rows.
				if ((strIsListAttached != null) && (strIsListAttached == "Y"))
				{
					// go through the maplist and get all IDs
					ComponentList mapList = this.GetStateValue("MapDrawerList") as ComponentList;
					// Each entry value is cast to IServiceRequest and its ServiceRequestNumber is
					// collected.
					foreach (DictionaryEntry entry in mapList)
					{
						IServiceRequest sr;
						int reqNumber;

						sr = (IServiceRequest)entry.Value;
						reqNumber = sr.ServiceRequestNumber;

						requestNumberArray.Add(reqNumber);
					}
				}
				else
				{
					GridState grdState = GetControlValueContaining(m_Search_Grid_ID) as GridState;

					foreach (GridState.GridRow row in grdState.SelectedRows)
					{
						int reqNumSelected;
						// The request number is read from the row's ServiceRequestNumber cell and
						// converted to an int.
						reqNumSelected = Converter.CastToInt(row.Cells["ServiceRequest.ServiceRequestNumber"].Value);
						requestNumberArray.Add(reqNumSelected);
					}
				}

				// objParams[0] names the action, and only "Assign" is handled. It reads
				// objParams[1] as the inspector and parses objParams[2] as a date. For example,
				// UnassignInspector passes ("Assign", "", 1/1/0001), which assigns an empty
				// inspector to every collected number.
				switch (objParams[0].ToString())
				{
					case "Assign":
					{
						// call the OOB method of the component that does the assigning of inspectors
						string strInspector = objParams[1].ToString();
						DateTime dtScheduledOn = DateTime.Parse(objParams[2].ToString());
						result = objSrvRequest.AssignInspector(requestNumberArray, strInspector, dtScheduledOn);
						break;
					}

				}

				// The grid reloads only when the assignment succeeded.
				if (result.IsSuccess)
				{
					ReloadGridData();
				}

				// Whatever the result, CurrentPage returns to the inspector page and the map
				// drawer state is cleared, so the next assignment uses the grid selection.
				this.SaveStateValue("CurrentPage", "ReassignInspector.aspx");

				// Bug 49681 - RESOLUTION - clear state information
				// so that the next query works normally
				ClearStateValue("MapDrawerList");
				ClearStateValue("FromMapDrawer");
			}
			else
			{
				result = HandleSessionExpiration();
			}

			return result;
		}


		/// <summary>
		/// Unassigns the current grid selection by sending an "Assign" action with an empty
		/// inspector and the date 1/1/0001.
		/// </summary>
		public Result UnassignInspector()
		{
			Result result = Result.Success;

			DateTime dtScheduledOn = new DateTime(1, 1, 1);
			object objDateTime = dtScheduledOn;
			result = UpdateServiceRequest("Assign", "", objDateTime);

			return result;
		}

		/// <summary>
		/// Unassigns the map drawer list directly. It skips the popup and the state values, and
		/// calls AssignInspector with an empty inspector and the date 1/1/0001.
		/// </summary>
		public Result MapDrawerUnassignInspectors(ComponentList complist)
		{
			Result result = Result.Success;

			IServiceRequest objSrvRequest = (IServiceRequest)CompList.GetByID(m_SERVREQ) as IServiceRequest;
			ArrayList requestNumberArray = new ArrayList();

			// create the arraylist to pass to the component method
			foreach (DictionaryEntry entry in complist)
			{
				IServiceRequest sr;
				int reqNumber;

				sr = (IServiceRequest)entry.Value;
				reqNumber = sr.ServiceRequestNumber;

				requestNumberArray.Add(reqNumber);
			}

			string strInspector = "";
			DateTime dtScheduledOn = new DateTime(1, 1, 1);

			// call the OOB method of the component that does the unassigning of inspectors
			result = objSrvRequest.AssignInspector(requestNumberArray, strInspector, dtScheduledOn);

			if (result.IsSuccess)
			{
				ReloadGridData();
			}

			return result;
		}


		/// <summary>
		/// Converts the grid's selected key to an int and passes it as the only argument to the SR
		/// info viewer child applet.
		/// </summary>
		public Result OnDoubleClickToDoList()
		{
			Result result = Result.Success;
			GridState grdState = GetControlValueContaining("gdReassignList") as GridState;

			if ((grdState != null) && (grdState.SelectedKey != null))
			{
				int iReqNbr = Converter.CastToInt(grdState.SelectedKey);

				//invoke the SR info viewer child applet
				result = CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, new object[] { iReqNbr });
			}

			return result;
		}

		/// <summary>
		/// Saves the checkbox value to the user preferences and to state, resets the column layout,
		/// rebuilds the columns with the linked-request column only when the box is checked, and
		/// then searches again.
		/// </summary>
		public Result OnLinkedRequestsChange()
		{
			Result result = Result.Success;

			// search parameters
			object respFromApplet = this.GetControlValueContaining("ebResponsibility");

			// check for the state of the checkbox
			object linkedreq = this.GetControlValueContaining("cbShowLinkedRequests");
			GridState MainGrid = this.GetControlValueContaining("gdReassignList") as GridState;

			if ((linkedreq != null) && (MainGrid != null))
			{
				CurrentUser.Preferences["ReassignApplet", "ShowLinkedRequests"] = linkedreq;
				CurrentUser.Preferences.Save();
				SaveStateValue("ShowLinkedRequests", linkedreq);
				// Bug 49406 : to store the responsibility in State
				SaveStateValue("Responsibility", respFromApplet);


				// adjust grid column widths--this is done whether linkedreq column gets added or removed respectively
				MainGrid.Columns["ServiceRequest.ServiceRequestNumber"].Width = 75;
				MainGrid.Columns["ServiceRequest.ServiceRequestNumber"].Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
				MainGrid.Columns["ServiceRequest.ServiceRequestNumber"].ZoomColumn = "ServiceRequest.ServiceRequestNumber";
				MainGrid.Columns["ServiceRequest.ServiceRequestNumber"].DataType = Welririx.UI.Web.Controls.DataType.s;
				MainGrid.Columns["ServiceRequest.RequestType.RequestType"].Width = 100;
				MainGrid.Columns["ServiceRequest.Address.AddressKey"].HideAlways = true;
				MainGrid.Columns["ServiceRequest.Address.StreetNumberSortAs"].HideAlways = true;
				// This column is addressed by position, so its width depends on the grid's column
				// order.
				MainGrid.Columns[5].Width = 200;
				MainGrid.Columns["ServiceRequest.Priority.Code"].Width = 50;
				MainGrid.Columns["ServiceRequest.Inspector.EmployeeID"].Width = 60;
				MainGrid.Columns["ServiceRequest.InitiatedDateTime"].Width = 80;
				MainGrid.Columns["ServiceRequest.InspectionStartDueDateTime"].Width = 80;
				MainGrid.Columns["ServiceRequest.ResolutionDueDateTime"].Width = 80;

				GridColumn linkedReqColumn = MainGrid.Columns["ServiceRequest.LinkedServiceRequest.ServiceRequestNumber"];
				bool hasLinkedReq = (linkedReqColumn == null) ? false : true;

				// make a copy of the columns first
				GridColumnCollection copyCols = new GridColumnCollection();
				foreach (GridColumn col in MainGrid.Columns)
				{
					// Copies every column except an existing linked-request column, so a re-added
					// linked column always ends up last.
					if (!hasLinkedReq || ((hasLinkedReq) && (linkedReqColumn != col)))
					{
						copyCols.Add(col);
					}
				}

				// plug in the linkedreq column if any
				bool isCheckboxChecked = (bool)linkedreq;
				result = MainGrid.ClearColumns();
				if (result.IsSuccess)
				{
					foreach (GridColumn col in copyCols)
					{
						MainGrid.AddColumn(col);
					}

					if (isCheckboxChecked)
					{
						linkedReqColumn = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
						linkedReqColumn.Moniker = "Welririx.CRM.ServiceRequest";
						linkedReqColumn.ConvertNullRecs = true;
						linkedReqColumn.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
						linkedReqColumn.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
						MainGrid.AddColumn(linkedReqColumn);
					}
				}

				result = PerformSearch();
			}

			return result;
		}

		#endregion

		/// <summary>
		/// Closes the popup without running any action.
		/// </summary>
		public Result ClosePopupNoAction()
		{
			Result result = Result.Success;

			// close the modal window when done
			result = CloseModalView(false);
			return result;
		}

		/// <summary>
		/// Sets the inspector ID on the component first. If that result is an error or a failure,
		/// or page validation fails, the popup stays open. An empty schedule date becomes the
		/// string of 1/1/0001.
		/// </summary>
		public Result OnAssignTo()
		{
			Result result = Result.Success;

			result = SetComponentProperty(m_SERVREQ, "Inspector.EmployeeID", (string)GetControlValue("ebAssignTo"));

			if ((ValidatePageControls()) && (result.Severity != ResultSeverity.Error) && (result.IsSuccess))
			{
				object objAssignTo = GetControlValue("ebAssignTo") as object;
				object objScheduledOn = GetControlValue("ebScheduleOn") as object;

				if ((objScheduledOn == null) || (objScheduledOn.ToString() == ""))
				{
					DateTime dtScheduledOn = new DateTime(1, 1, 1);
					objScheduledOn = dtScheduledOn.ToString();
				}
				// These arguments become objParams in UpdateServiceRequest: the action name, the
				// inspector, and the date string.
				result = ClosePopupWithAction("Assign", objAssignTo, objScheduledOn);
			}

			return result;
		}

		/// <summary>
		/// Closes the modal view, passing UpdateServiceRequest as the method name together with the
		/// given arguments.
		/// </summary>
		public Result ClosePopupWithAction(params object [] args)
		{
			return CloseModalView("UpdateServiceRequest", args);
		}

		#region SEARCH METHODS

		/// <summary>
		/// Filters for requests where IsAssigned is "Y" and both WasInspected and IsResolved are
		/// "N". The ShowLinkedRequests value in state must already hold a bool, which InitialLoad
		/// or OnLinkedRequestsChange stores.
		/// </summary>
		public override Result PerformSearch()
		{
			Result result;
			result = Result.Success;

			string commonID = "CRM";
			string moniker = m_SERVREQ;

			string responsibility = this.GetStateValue("Responsibility") as string;

			bool showLinkedReqs = (bool)this.GetStateValue("ShowLinkedRequests");

			DBOperativeCollection crit = new DBOperativeCollection();

			crit.Add(new IDOperativeByCommonID(commonID, moniker + ".IsAssigned", ComparisonOperator.Equal, "Y"));
			crit.Add(new IDOperativeByCommonID(commonID, moniker + ".WasInspected", ComparisonOperator.Equal, "N"));
			crit.Add(new IDOperativeByCommonID(commonID, moniker + ".IsResolved", ComparisonOperator.Equal, "N"));

			// add column only necessary if not "showing" 
			if (!showLinkedReqs)
				crit.Add(new IDOperativeByCommonID(commonID, moniker + ".LinkedServiceRequest.ServiceRequestNumber", ComparisonOperator.Equal, 1));

			result = PerformSearchAddingWhereOps(crit);

			return result;

		}

		/// <summary>
		/// Clears the selected rows after searching, so OpenAssignToWindow needs a new selection
		/// before it opens again.
		/// </summary>
		private Result ReloadGridData(params object[] keys)
		{
			Result result = Result.Success;
			result = PerformSearch();

			GridState grdState = GetControlValueContaining("gdReassignList") as GridState;
			if (grdState != null)
				grdState.SelectedRows.Clear();

			return result;
		}

		private Result SearchReassignRequests(out DataSetPager dsp)
		{
			Result result = Result.Success;
			dsp = null;

			// get data from the search string
			string responsibility = this.GetStateValue("Responsibility") as string;


			string commonID = "CRM";
			string moniker = m_SERVREQ;

			DBOperativeCollection crit = new DBOperativeCollection();

			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".ServiceRequestNumber")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".Priority.Code")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".InitiatedDateTime")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".InspectionStartDueDateTime")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".ResolutionDueDateTime")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".Inspector.EmployeeID")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".RequestType.RequestType")));
			crit.Add(new IDOperativeByCommonID(commonID, (moniker + ".LinkedServiceRequest.ServiceRequestNumber")));

			// Add Address PromptModes to collection
			Welririx.Property.IAddress objAddress = (Welririx.Property.IAddress)NewComponent("Welririx.Property.Address");
			objAddress.GetSearchParams(commonID, moniker + ".Address", crit, null, null, false, false);

			DBOperativeCollection whereOps = new DBOperativeCollection();

			whereOps.Add(new IDOperativeByCommonID(commonID, moniker + ".IsAssigned", ComparisonOperator.Equal, "Y"));
			whereOps.Add(new IDOperativeByCommonID(commonID, moniker + ".WasInspected", ComparisonOperator.Equal, "N"));
			whereOps.Add(new IDOperativeByCommonID(commonID, moniker + ".IsResolved", ComparisonOperator.Equal, "N"));

			if ((responsibility != null) && (responsibility != ""))
			{
				whereOps.Add(new IDOperativeByCommonID(commonID, moniker + ".Responsibility.Code", ComparisonOperator.Equal, responsibility));
			}

			DataSource dsReassignRequest = new DataSource();
			if (dsReassignRequest != null)
			{
				SchemaLoader loader = ServerApplication.GetSchemaLoader(CurrentUser.GetProvider());
				CDBSchema schemaReassignRequest = null;

				result = loader.GenerateSchemaByCommonID(commonID, moniker + ".Priority", out schemaReassignRequest);
				if (result.IsSuccess)
				{
					result = loader.AddToSchemaByCommonID(commonID, moniker + ".Responsibility", ref schemaReassignRequest);
				}
				if (result.IsSuccess)
				{
					result = loader.AddToSchemaByCommonID(commonID, moniker + ".LinkedServiceRequest", ref schemaReassignRequest);
				}
				if (result.IsSuccess)
				{
					result = loader.AddToSchemaByCommonID(commonID, moniker + ".Inspector", ref schemaReassignRequest);
				}
				if (result.IsSuccess)
				{
					result = loader.AddToSchemaByCommonID(commonID, moniker + ".RequestType", ref schemaReassignRequest);
				}

				if (result.IsSuccess)
				{
					result = objAddress.AddTablesToSchema(loader, commonID, moniker + ".Address", ref schemaReassignRequest);
				}
				if (result.IsSuccess)
				{
					result = dsReassignRequest.Init(schemaReassignRequest, CurrentUser.GetProvider());
				}
				if (result.IsSuccess)
				{
					dsReassignRequest.MaxRecords = 200;
					result = dsReassignRequest.Select_AsSingleTable(crit, whereOps, null, out dsp);
				}
			}

			return result;
		}

		#endregion

		#region Helper functions...
		/// <summary>
		/// Shows an expiry message, and closes the view only if the message box succeeded.
		/// </summary>
		protected Welririx.Core.Result HandleSessionExpiration()
		{
			Welririx.Core.Result result = Welririx.Core.Result.Success;

			result = OpenMessageBox("Your session has expired.");

			if (result.IsSuccess)
				result = CloseView();

			return result;
		}
		#endregion
	}
}
