using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Welririx.Core;
using Welririx.Search;
using Welririx.Property;
using Welririx.Core.Data;
using Welririx.UI.Web.Controls;
using System.Collections;
using Welririx.UI.Web.Events;
using Welririx.Core.Prefs;
using Welririx.Core.Data.Paging;
using Welririx.UI.Web;
using Welririx.Core.AccessControl;

namespace Welririx.CRM
{
	public class CheckToDoListApplet : SearchApplet
	{
		private const string m_ServiceRequest = "ServiceRequest";
		private string m_Search_Grid_ID = "gdCheckToDoList";
		protected const string _STATE_SCHEDULED_DATE = "ScheduledDate";
		protected const string _STATE_INSPECTOR_ID = "InspectorID";
		protected const string _STATE_ASSIGN_TO_INSPECTOR_ID = "AssignToInspectorID";

		protected override string PageUrl
		{
			get { return PagePath + "/CheckToDoList.ascx"; }
		}

		#region Initialization
		/// <summary>
		/// The component list is cleared first, then one ServiceRequest is created under
		/// m_ServiceRequest. Its inspector comes from state if set, otherwise from the current
		/// user.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			result = base.SetDefaultValues();

			if (result.IsSuccess)
				result = this.CompList.Clear();

			// Create property
			if (result.IsSuccess && this.CompList.GetByID(m_ServiceRequest) == null)
			{
				IServiceRequest serviceRequest = (IServiceRequest)base.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				if (serviceRequest != null)
				{
					string employeeId = this.CurrentUser.Employee.EmployeeID;
					if (GetStateValue(_STATE_INSPECTOR_ID) != null)
						employeeId = GetStateValue(_STATE_INSPECTOR_ID) as string;

					serviceRequest.Inspector.EmployeeID = employeeId;
					this.CompList.Add(serviceRequest, m_ServiceRequest);
				}
			}
			
			
			return result;
		}

        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            ClearStateValue(_STATE_INSPECTOR_ID);
            ClearStateValue("CheckDataTable");
            ClearStateValue("CurrentPage");
            ClearStateValue("CRMTODOListGridID");
            ClearStateValue("ShowLinkedRequests");
            ClearStateValue(_STATE_INSPECTOR_ID);
            ClearStateValue(_STATE_SCHEDULED_DATE);
        }

		public override Result InitView()
		{
			Result result = Result.Success;
			result = base.InitView(false, PageUrl);

			if (result.IsSuccess)
			{
				SaveStateValue("CurrentPage", "CheckToDoList.aspx");
			}
			return result;
		}
		#endregion

		#region InitialLoad

		protected override Result InitialLoad()
		{
			Result result = Result.Success;
			result = base.InitialLoad();

			if (result.IsSuccess)
			{
				this.IsClean = true;
			
				string currPageVal = GetStateValue("CurrentPage") as string;
				// CurrentPage decides which view this load serves. InitView sets it to the list
				// page, and each Open...Window method sets it to its popup page before opening.
				if ( currPageVal.CompareTo("CheckToDoList.aspx") == 0)
				{
					CheckBox cbShowLinkedRequests = (CheckBox)this.GetByID("SearchCheck_cbShowLinkedRequests");
					Grid grid = (Grid)this.GetByID(m_Search_Grid_ID);
					if (cbShowLinkedRequests != null && grid != null)
					{
						// This preference is saved per user. It is null until the user first
						// changes the Show Linked Requests box, and then the box starts unchecked.
						object obj = this.CurrentUser.Preferences["CheckToDoListApplet","ShowLinkedRequests"];
						// When user first logs in with CR logic added in 6.0.1
						//  If there is no saved object preference set it to false.
						if (obj == null)
						{
							cbShowLinkedRequests.Checked = false;
							SaveStateValue("ShowLinkedRequests", false);
						}
						else
						{
							cbShowLinkedRequests.Checked = (bool)obj;
							if ((bool)obj)
							{
								GridColumn gc = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
								gc.Moniker = "Welririx.CRM.ServiceRequest";
								gc.ConvertNullRecs = true;
								gc.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
								gc.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
								gc.ExcludeFromUniqueId = true;
								grid.Columns.Add(gc);
							}
							
							SaveStateValue("ShowLinkedRequests", obj);
						}
					}

					// The inspector filter falls back to the current user's employee ID and is
					// written back, so PerformSearch always reads a value after the list loads.
					string employeeIDVal = this.CurrentUser.Employee.EmployeeID;
					if (GetStateValue(_STATE_INSPECTOR_ID) != null)
						employeeIDVal = GetStateValue(_STATE_INSPECTOR_ID) as string;
					SaveStateValue(_STATE_INSPECTOR_ID, employeeIDVal);
					
					
					if (result.IsSuccess)
					{
						// Only inspectors see the filter box filled with the inspector ID.
						if (this.CurrentUser.Employee.IsInspector)
						{
							System.Web.UI.Control ctrl = GetByID("SearchEdit_ebInspector");
							if (ctrl != null)
							{
								((EditBox) ctrl).Text = employeeIDVal;
							}
						}
					}

					result = this.PerformSearch();
                }
				else if (currPageVal.CompareTo("AssignToPopup.aspx") == 0)
				{
					// OpenAssignToWindow stores "" here when several rows are selected, and a
					// DateTime when one request loaded. The cast below depends on a non-empty
					// value being that DateTime.
					string date = GetStateValue(_STATE_SCHEDULED_DATE).ToString();
					if (date != null && date != "")
					{
						result += SetControlValue("ebScheduleOn", (DateTime) GetStateValue(_STATE_SCHEDULED_DATE));
					}
					else
					{
						result += SetControlValue("ebScheduleOn", "");
					}
					// For a single selection this holds the inspector object saved by
					// OpenAssignToWindow, so its ToString text fills ebAssignTo.
					result += SetControlValue("ebAssignTo", GetStateValue(_STATE_ASSIGN_TO_INSPECTOR_ID).ToString());
				}
			}
			return result;
		}
		#endregion

		#region SetToDoListGridId
		public Result SetToDoListGridId(string gridId)
		{
			return Result.Success;
		}
		#endregion

		#region Open Action Popup
		public Result OpenAssignToWindow(string sGridID)
		{
			Result result = Result.Success;

			GridState gd = GetControlValueContaining(sGridID) as GridState;
			
			if (gd != null && gd.SelectedRows != null && gd.SelectedRows.Count > 0)
            {
				this.SaveStateValue(_STATE_ASSIGN_TO_INSPECTOR_ID, "");
				this.SaveStateValue(_STATE_SCHEDULED_DATE, "");

				// Inspector and date are prefilled only for a single selection. With several rows
				// selected the popup opens with the blanks saved just above.
				if (gd.SelectedRows.Count == 1)
				{
					IServiceRequest sr = (IServiceRequest) CompList.GetByID(m_ServiceRequest);
					if (sr != null)
					{
						// The first cell of the row must hold the service request number.
						int srNbr = Converter.CastToInt(gd.SelectedRows[0].Cells[0].Value);

						sr.ServiceRequestNumber = srNbr;
						result += sr.LoadByKey();
						
						if (result.IsSuccess)
						{
							this.SaveStateValue(_STATE_ASSIGN_TO_INSPECTOR_ID, sr.Inspector);
							this.SaveStateValue(_STATE_SCHEDULED_DATE, sr.ScheduledStartDateTime);
						}
					}
				}
				
				this.SaveStateValue("CRMTODOListGridID", sGridID);

				this.SaveStateValue("CurrentPage", "AssignToPopup.aspx");
                result = this.OpenModalWindow(this.PagePath + "/AssignToPopup.aspx", 350, 306, "Assign Inspector");
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
			return result;
		}
	
		public Result OpenChangeRespWindow(string sGridID)
		{
			Result result = Result.Success;

			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows != null && gd.SelectedRows.Count > 0)
			{
				this.SaveStateValue("CRMTODOListGridID", sGridID);

				this.SaveStateValue("CurrentPage", "ChangeRespPopup.aspx");
				result = this.OpenModalWindow(this.PagePath + "/ChangeRespPopup.aspx", 350, 306, "Change Service Request Responsibility");
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
			return result;
		}

		public Result OpenLinkWindow(string sGridID)
		{
			Result result = Result.Success;

			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows != null && gd.SelectedRows.Count > 0)
			{
				IServiceRequest sr = CompList.GetByID(m_ServiceRequest) as IServiceRequest;
				if (sr != null)
				{
					int linkedParent;
					string url;
					linkedParent = sr.LinkedServiceRequest.ServiceRequestNumber;
					url = "";
					// Only numbers above 1 go into the query string. For any other value the popup
					// opens with an empty "link=" parameter.
					if (linkedParent > 1)
					{
						url = linkedParent.ToString();
					}										


					this.SaveStateValue("CRMTODOListGridID", sGridID);

					this.SaveStateValue("CurrentPage", "LinkSRPopup.aspx");
					result = this.OpenModalWindow(this.PagePath + "/LinkSRPopup.aspx?link=" + url, 350, 306, "Link Service Requests");
				}
				else
				{
					result = HandleSessionExpiration();
				}
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
			return result;
		}
		#endregion

		#region Unlink
		/// <summary>
		/// Removes link to selected SR(s)
		/// </summary>
		public Result UnlinkServiceRequest(string sGridID)
		{
			Result result = Result.Success;
			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows != null && gd.SelectedRows.Count > 0)
            {
				this.SaveStateValue("CRMTODOListGridID", sGridID);
                
				//call update and pass action
				object objAction = 1;
				// Unlinking reuses the Link action with a target of 1, the same value the search
				// uses for rows that have no link.
				result = this.UpdateServiceRequest(new object[] { "Link", objAction });
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
			return result;
		}
		#endregion

		#region Inspect
		public Result CallInspectionApplet(string sGridID)
		{
			Result result = Result.Success;
			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows.Count > 0)
			{
				int _SRNum = 0;
				string _SRNumAsStr = "";
				ArrayList _ParamList = new ArrayList();

				foreach (GridState.GridRow row in gd.SelectedRows)
				{
					object srX = row.Cells[0].Value;
							
					_SRNumAsStr = srX.ToString();
					_SRNum = Welririx.Core.Converter.CastToInt(_SRNumAsStr);

					// Rows whose first cell converts to 0 are left out, so the child applet can
					// receive an empty list.
					if (_SRNum != 0)
					{
						_ParamList.Add(_SRNum);
					}
				}
				
				result = this.CallChildApplet("Welririx.CRM.InspectionApplet", 
											new EventDelegate(this.ReloadGridData),
											new object[] { _ParamList });
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
		
			return result;
		}
		#endregion

		#region Resolve Request
		public Result CallResolveRequestApplet(string sGridID)
		{
			Result result = Result.Success;
			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows.Count > 0)
			{
				int _SRNum = 0;
				string _SRNumAsStr = "";
				ArrayList _ParamList = new ArrayList();

				foreach (GridState.GridRow row in gd.SelectedRows)
				{
					object srX = row.Cells[0].Value;
							
					_SRNumAsStr = srX.ToString();
					_SRNum = Welririx.Core.Converter.CastToInt(_SRNumAsStr);

					if (_SRNum != 0)
					{
						_ParamList.Add(_SRNum);
					}
				}
				// The child applet gets the request numbers followed by a trailing true. Its
				// receiving code must treat the last element as a flag, not a number.
				_ParamList.Add(true);
				result = this.CallChildApplet("Welririx.CRM.ResolveRequestApplet", 
					new EventDelegate(this.ReloadGridData),
					new object[] { _ParamList });
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
		
			return result;
		}
		#endregion

		#region Schedule Inspection
		public Result OpenSchdInspWindow(string sGridID)
		{
			Result result = Result.Success;

			GridState gd = GetControlValueContaining(sGridID) as GridState;

			if (gd != null && gd.SelectedRows != null && gd.SelectedRows.Count > 0)
			{
				this.SaveStateValue("CRMTODOListGridID", sGridID);

				this.SaveStateValue("CurrentPage", "SchedulePopup.aspx");
                result = this.OpenModalWindow(this.PagePath + "/SchedulePopup.aspx", 350, 306, "Schedule Inspection");
			}
			else
			{
				this.OpenMessageBox("Select at least one service request to action.");
			}
			return result;
		}
		#endregion

        #region Events

        public Result OnSearch()
        {
            Result result = Result.Success;

            // The search runs only when the page validates and ebInspector has a value. Otherwise
            // nothing changes and Success is returned.
            if (this.ValidatePageControls() && this.GetControlValueContaining("ebInspector") != null)
            {
                string result2 = this.GetControlValueContaining("ebInspector") as string;
                this.SaveStateValue(_STATE_INSPECTOR_ID, result2);
                result = this.ReloadGridData();
            }

            return result;
        }

        public Result UpdateServiceRequest(params object[] objParams)
		{
			Result result = Result.Success;

            // A missing ServiceRequest in the component list is handled as an expired session.
            IServiceRequest serviceRequest = (IServiceRequest)CompList.GetByID(m_ServiceRequest);

			if (serviceRequest != null)
			{
                string ToDoListID = "";
				object tmpObj = this.GetStateValue("CRMTODOListGridID");
                if (tmpObj != null)
                {
					ToDoListID = tmpObj as string;
				}
				
				// An empty grid ID falls back to the main to-do grid.
				if (ToDoListID == "")
					ToDoListID = m_Search_Grid_ID;

                GridState gd = GetControlValueContaining(ToDoListID) as GridState;
				int _SRNum = 0;
				ArrayList ids = new ArrayList();

                foreach (GridState.GridRow row in gd.SelectedRows)
                {
					// Here the number is read by column ID rather than by position, so the grid
					// must contain the ServiceRequest.ServiceRequestNumber column.
					object srX = row.Cells["ServiceRequest.ServiceRequestNumber"].Value;
					_SRNum = Welririx.Core.Converter.CastToInt(srX);
					ids.Add(_SRNum);
				}

                #region Do task
                // objParams[0] is the action name passed from ClosePopupWithAction. An unknown
                // name changes nothing, and the grid still reloads.
                string action = objParams[0].ToString();
				string linkedSRParent = "";
                switch (action)
                {   // respond to action
                    case ("Assign"):       // Assign Inspector
						string sInspectorNBR = objParams[1].ToString();
						// objParams[2] arrives as text from OnAssignTo, either the entered date or
						// the 1/1/0001 placeholder.
						DateTime dtScheduleOn = DateTime.Parse(objParams[2].ToString());
			
						result = serviceRequest.AssignInspector(ids, sInspectorNBR, dtScheduleOn);
						break;
					case ("Resp"):		// Change Responsibility
						string sRespCode = objParams[1].ToString();
						result = serviceRequest.ChangeResponsibility(ids, sRespCode);
						break;
					case ("Priority"):		// Change Priority
						string sPriorityCode = objParams[1].ToString();
						result = serviceRequest.ChangePriority(ids, sPriorityCode);
						break;
					case ("Schd"):			// Schedule Inspection
						dtScheduleOn = DateTime.Parse(objParams[1].ToString());
						result = serviceRequest.ChangeScheduleStartDateTime(ids, dtScheduleOn);
						break;
					case ("Link"):			// Link/Unlink Service Request(s)
						int linkToServiceRequestNumber = Converter.CastToInt(objParams[1]);
						result = serviceRequest.LinkServiceRequest(ids,linkToServiceRequestNumber,
																				ref linkedSRParent);
						break;
				}
				#endregion
				// The grid reloads only when the action succeeded and LinkServiceRequest put no
				// message into linkedSRParent. Otherwise that text is shown in a message box.
				if (result.IsSuccess && linkedSRParent == "")
                {
                    // reload grid
					if (action == "Assign")
						serviceRequest.Inspector.EmployeeID = this.GetStateValue(_STATE_INSPECTOR_ID) as string;
					result = this.ReloadGridData();
                }
				else
				{
					result += OpenMessageBox(linkedSRParent);
				}
                // CurrentPage is reset to the list page so the next InitialLoad takes the list
                // branch, not a popup branch.
                this.SaveStateValue("CurrentPage", "CheckToDoList.aspx");
			}
            else
            {
                result = HandleSessionExpiration();
            }
			return result;
		}

		#region OnDoubleClickToDoList
		public Result OnDoubleClickToDoList()
		{
			Result result = Result.Success;
			GridState gd = GetControlValueContaining(m_Search_Grid_ID) as GridState;

			if (gd != null && gd.SelectedKey != null)
			{
				// The grid's selected key is taken as the service request number to show.
				int srNbr = Converter.CastToInt(gd.SelectedKey);
				result = this.CallChildApplet("Welririx.CRM.SRInfoViewerChildApplet", null, new object[] { srNbr });
			}
			return result;
		}
		#endregion

		#region OnLinkedRequestsChange
		/// <summary>
		/// User hit the Show Linked Requests check box so save preference
		///  - Post 6.0.1 CR project Added
		/// </summary>
		public Result OnLinkedRequestsChange()
		{
			Result result = Result.Success;

			object inspectorId = this.GetControlValueContaining("ebInspector");
			object showLinkedReqs = this.GetControlValueContaining("cbShowLinkedRequests");
			GridState gd = GetControlValueContaining(m_Search_Grid_ID) as GridState;
			GridColumnCollection removedColumns = new GridColumnCollection();
			bool showLinked = (bool)showLinkedReqs;

			if (inspectorId != null && showLinkedReqs != null && gd != null)
			{
				// The preference is saved straight away so the choice carries over to later
				// sessions through InitialLoad.
				this.CurrentUser.Preferences["CheckToDoListApplet","ShowLinkedRequests"] = showLinkedReqs;
				this.CurrentUser.Preferences.Save();

				this.SaveStateValue("ShowLinkedRequests", showLinkedReqs);
				this.SaveStateValue(_STATE_INSPECTOR_ID, inspectorId);
				
				if (showLinked)
				{
					// The column is added only if missing, so toggling the box on twice does not
					// add it twice.
					if (gd.Columns["ServiceRequest.LinkedServiceRequest.ServiceRequestNumber"] == null)
					{
						GridColumn gc = new GridColumn("ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Linked To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber");
						gc.Moniker = "Welririx.CRM.ServiceRequest";
						gc.ConvertNullRecs = true;
						gc.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
						gc.ZoomColumn = "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber";
						gc.ExcludeFromUniqueId = true;
						gd.AddColumn(gc);
					}
				}
				else
				{
					// To hide the linked column, every other column is kept, the grid is cleared
					// and the kept columns are added back in their original order.
					foreach (GridColumn gc in gd.Columns)
					{
						if (gc.ID != "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber")
						{
							removedColumns.Add(gc);
						}
					}
					result = gd.ClearColumns();
					if (result.IsSuccess)
					{
						foreach (GridColumn gc in removedColumns)
						{
							// The zoom on the request number column is set again when the columns
							// are rebuilt, so double-click detail still opens from that column.
							if (gc.ID == "ServiceRequest.ServiceRequestNumber")
							{
								gc.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
								gc.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
							}
							gd.AddColumn(gc);
						}
					}
				}
			}
			result = this.PerformSearch();
			return result;
		}
		#endregion

		#region OnTemporaryCancel
		public Result ClosePopupNoAction()
		{
			Result result = Result.Success;
			result = this.CloseModalView(false);

			return result;
		}
		#endregion

		#region OnAssignTo/OnChangeResp/OnScheduleOn
		public Result OnAssignTo()
		{
			Result result = Result.Success;

			// The entered ID is set on the shared component first, so an invalid ID fails here
			// before the popup closes.
			result = this.SetComponentProperty(m_ServiceRequest, "Inspector.EmployeeID", (string)this.GetControlValue("ebAssignTo"));
			
			if (this.ValidatePageControls() && result.Severity != ResultSeverity.Exception && result.IsSuccess)
			{
				object tmp_obj = this.GetControlValue("ebAssignTo");
				
				object tmp_obj2 = this.GetControlValue("ebScheduleOn");

				if (tmp_obj2 == null || tmp_obj2.ToString() == "")
				{
					// An empty date is sent as the text of 1/1/0001. UpdateServiceRequest then
					// always gets a string that DateTime.Parse can read back in the same culture.
					DateTime _date = new DateTime(1, 1, 1);
					tmp_obj2 = _date.ToString();
				}
				result = this.ClosePopupWithAction("Assign", tmp_obj, tmp_obj2);
			}
			return result;
		}

		public Result OnChangeResp()
		{
			Result result = Result.Success;

			// The code is set on the component first so it is validated before the action is sent.
			result = this.SetComponentProperty(m_ServiceRequest, "Responsibility.Code", (string) this.GetControlValue("ebNewResp"));

			if (this.ValidatePageControls() && result.Severity != ResultSeverity.Exception && result.IsSuccess)
			{
				object tmp_obj = this.GetControlValue("ebNewResp");
				result = this.ClosePopupWithAction("Resp", tmp_obj);
			}
			return result;   
		}

		public Result OnLinkSR()
		{
			Result result = Result.Success;

			if (this.ValidatePageControls())
			{
				int linkSRNbr = Converter.CastToInt(this.GetControlValue("ebLinkTo"));

				IServiceRequest sr = (IServiceRequest) ServerApplication.NewComponent("Welririx.CRM.ServiceRequest", this.CurrentUser);
				sr.ServiceRequestNumber = linkSRNbr;
				result = sr.LoadByKey();
				// LoadByKey can succeed without finding a row, so IsNoDataFound is checked as well
				// before the link is accepted.
				if (result.IsSuccess && !result.IsNoDataFound)
				{
					object tmp_obj = this.GetControlValue("ebLinkTo");
					result = this.ClosePopupWithAction("Link", tmp_obj);
				}
				else
				{
					result = this.SetValidationMessage("ebLinkTo", linkSRNbr.ToString()+" is not a valid Service Request number" );
				}
			}

			return result;
		}

		public Result OnSchedule()
		{
			Result result = Result.Success;

			if (this.ValidatePageControls())
			{
				object tmp_obj = this.GetControlValue("ebScheduleOn");
				if (tmp_obj == null || tmp_obj.ToString() == "")
				{
					DateTime _date = new DateTime(1, 1, 1);
					tmp_obj = _date.ToString();
				}
				result = this.ClosePopupWithAction("Schd", tmp_obj);
			}
			return result;   
		}

		public Result ClosePopupWithAction(params object[] args)
		{
			// The arguments go to UpdateServiceRequest when the modal closes. args[0] must match
			// one of its switch cases, and the remaining items are read by position.
			return this.CloseModalView("UpdateServiceRequest", args);
		}
		#endregion

		#region OnLinkSR
		public Result OpenServiceRequestLookupLite()
		{
			Result result = Result.Success;
			
			result = this.CallChildApplet("Welririx.CRM.SRLookupLiteApplet", new EventDelegate(CallBackDelegate));
			return result;
		}    
		#endregion

		#region Callback Events
		public Result CallBackDelegate(params object[] info)
		{
			Result result = Result.Success;

			if (info != null && info.Length > 0 && info[0] is GridState)
			{
					GridState gd = (GridState) info[0];
					
					if (gd.SelectedKey != null)
						{
						// The key picked in the lookup is copied into ebLinkTo, so OnLinkSR
						// validates it like a typed number.
						string _selectedSRNbr = gd.SelectedKey.ToString();
						this.SetControlValue("ebLinkTo", _selectedSRNbr);
					}
			}
			return result;
		}
		#endregion
		#endregion

		#region SearchCheckToDoRequests
        /// <summary>
        /// Performs search for check to do service requests and is reached by clicking the to do count link
        /// </summary>
        public override Result PerformSearch()
        {
            Result result = Result.Success;

            string provider = "CRM";
            string componentAlias = m_ServiceRequest;
            string inspector = GetStateValue(_STATE_INSPECTOR_ID) as string;
            // PerformSearch casts this state value straight to bool, so InitialLoad or
            // OnLinkedRequestsChange must have stored a bool under ShowLinkedRequests before any
            // search runs.
            bool showLinked = (bool)GetStateValue("ShowLinkedRequests");

            DBOperativeCollection opList = new DBOperativeCollection();
            DBOperativeCollection opSubList1 = new DBOperativeCollection();
            DBOperativeCollection opSubList2 = new DBOperativeCollection();

            // Null counts the same as "N", so requests with no inspection flag still show as
            // uninspected. The IsResolved group below handles nulls the same way.
            opSubList1.Add(new IDOperativeByCommonID(provider, componentAlias + ".WasInspected", ComparisonOperator.Equal, "N"));
            opSubList1.Add(new IDOperativeByCommonID(provider, componentAlias + ".WasInspected",
                                                               ComparisonOperator.Is, "null"));
            opList.Add(new IDOpNestCollection(opSubList1, Concatinator.OR, Concatinator.None));

            opSubList2.Add(new IDOperativeByCommonID(provider, componentAlias + ".IsResolved",
                                                               ComparisonOperator.Equal, "N"));
            opSubList2.Add(new IDOperativeByCommonID(provider, componentAlias + ".IsResolved",
                                                               ComparisonOperator.Is, "null"));
            opList.Add(new IDOpNestCollection(opSubList2, Concatinator.OR, Concatinator.None));
            
            // A null, empty or all-whitespace inspector adds no inspector filter, so requests for
            // every inspector are listed.
            if (inspector != null && inspector.Trim() != "")
            {
	            opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".Inspector.EmployeeID",
	                                                             ComparisonOperator.Equal, inspector));
            }

            if (!showLinked)
            {
	            // With linked requests hidden, only rows whose linked number equals 1 are kept.
	            // UnlinkServiceRequest writes this same value, so unlinked rows stay in the
	            // filtered list.
	            opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".LinkedServiceRequest.ServiceRequestNumber",
		                                                             ComparisonOperator.Equal,1));
            }
            result = this.PerformSearchAddingWhereOps(opList);
               

            return result;
		}
		#endregion

		#region ReloadGridData
		public Result ReloadGridData(params object[] keys)
		{
			Result result = Result.Success;
            result = this.PerformSearch();
            GridState gd = GetControlValueContaining(m_Search_Grid_ID) as GridState;

            if (gd != null)
            {
                // The selection is cleared after each search so later actions cannot act on rows
                // from the previous result.
                gd.SelectedRows.Clear();
            }

			return result;
		}
		#endregion

		#region SearchCheckToDoRequests
		/// <summary>
		/// Builds the column list and filters for the to-do query. It applies the same uninspected
		/// and unresolved rules as PerformSearch but has no linked-request filter.
		/// </summary>
		private Result SearchCheckToDoRequests(out DataSetPager dsp)
		{
			Result result = Result.Success;
			dsp = null;

			string inspector = GetStateValue(_STATE_INSPECTOR_ID) as string;

			string provider = "CRM";
			string componentAlias = m_ServiceRequest;

			DBOperativeCollection opList = new DBOperativeCollection();
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".ServiceRequestNumber"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".Priority.Code"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".Responsibility.Code"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".ScheduledStartDateTime"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".InspectionStartDueDateTime"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".RequestType.RequestType"));
			opList.Add(new IDOperativeByCommonID(provider, componentAlias + ".LinkedServiceRequest.ServiceRequestNumber"));

			IAddress address = (IAddress) this.NewComponent("Welririx.Property.Address");
			// The address fields are appended to opList so they come back in the same single-table
			// result.
			address.GetSearchParams(provider, componentAlias + ".Address", opList, null, null, false, false);

			DBOperativeCollection checkDateOpList = new DBOperativeCollection();

			DBOperativeCollection opList_1 = new DBOperativeCollection();
			DBOperativeCollection opList_2 = new DBOperativeCollection();
			opList_1.Add(new IDOperativeByCommonID(provider, componentAlias + ".WasInspected", ComparisonOperator.Equal, "N"));
			opList_1.Add(new IDOperativeByCommonID(provider, componentAlias + ".WasInspected", ComparisonOperator.Is, "null"));
			checkDateOpList.Add(new IDOpNestCollection(opList_1, Concatinator.OR, Concatinator.None));

			opList_2.Add(new IDOperativeByCommonID(provider, componentAlias + ".IsResolved", ComparisonOperator.Equal, "N"));
			opList_2.Add(new IDOperativeByCommonID(provider, componentAlias + ".IsResolved", ComparisonOperator.Is, "null"));
			checkDateOpList.Add(new IDOpNestCollection(opList_2, Concatinator.OR, Concatinator.None));
            
            if (inspector != null && inspector != "")
            {
                checkDateOpList.Add(new IDOperativeByCommonID(provider, componentAlias + ".Inspector.EmployeeID",
                                                                ComparisonOperator.Equal, inspector));
            }

			DataSource ds = new DataSource();

			if (ds != null)
			{
				SchemaLoader schemaLoader = ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());
				CDBSchema schema = null;
				
				// Each schema step runs only if the previous one succeeded, so the first failure
				// is the one returned.
				result = schemaLoader.GenerateSchemaByCommonID(provider, componentAlias + ".Priority", ref schema);
				if (result.IsSuccess)
					result = schemaLoader.AddToSchemaByCommonID(provider, componentAlias + ".Responsibility", ref schema);
				if (result.IsSuccess)
					result = schemaLoader.AddToSchemaByCommonID(provider, componentAlias + ".Inspector", ref schema);
				if (result.IsSuccess)
					result = schemaLoader.AddToSchemaByCommonID(provider, componentAlias + ".LinkedServiceRequest", ref schema);
				if (result.IsSuccess)
					result = schemaLoader.AddToSchemaByCommonID(provider, componentAlias + ".RequestType", ref schema);
				
				if (result.IsSuccess)
					result = address.AddTablesToSchema(schemaLoader, provider, componentAlias + ".Address", ref schema);

				if (result.IsSuccess)
					result = ds.Init(schema,this.CurrentUser.GetProvider());

				if (result.IsSuccess)
				{
					// At most 200 records are returned.
					ds.MaxRecords = 200;

					result = ds.Select_AsSingleTable(opList, checkDateOpList, null, ref dsp);
				}
			}
			return result;
		}
		#endregion
		
		#region Helper Methods
		
		/// <summary>
		/// Returns the handle to the applet object using the page controls collection
		/// </summary>
		/// <returns>The applet object.</returns>
		private Control GetUserControl()
		{
			Control ctrl = null;
			try
			{
				// Only the first HtmlForm on the page is searched. The first CheckToDoList control
				// found in it is returned.
				CustomSearch searchPage = this.Page as CustomSearch;
				foreach (Control topLvlCtrl in searchPage.Controls)
				{
					if (topLvlCtrl is HtmlForm)
					{
						foreach (Control htmlFormCtrl in topLvlCtrl.Controls)
						{
	                    	if (htmlFormCtrl is CheckToDoList)
							{
								ctrl = (Control) htmlFormCtrl;
								break;
							}
						}
						break;
					}
				}
			}
			catch (Exception e)
			{
				// Exceptions are reported in an error box, and null is returned instead of being
				// thrown.
				this.OpenErrorBox(e);
			}
			return ctrl;
		}
		
		/// <summary>
		/// Used when the ServiceRequest component is missing from the list. The view is closed only
		/// if the message box opened successfully.
		/// </summary>
		protected Result HandleSessionExpiration()
		{
			Result result = Result.Success;
			result = this.OpenMessageBox("Your session has expired.");
            if (result.IsSuccess)
            {
                result = this.CloseView();
            }
			return result;
		}
		#endregion

	}
}
