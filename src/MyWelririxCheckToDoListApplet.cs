using System;
using System.Collections;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

using Welririx.Core;
using Welririx.Core.AccessControl;
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Property;
using Welririx.Resources;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.CRM
{
	public class MyWelririxCheckToDoListApplet : VisualApplet, IToDoList
	{
		const string m_ServiceRequestCompID = "ServiceRequest";

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings ();
			// This clears the inspector filter, so the next search is unfiltered until
			// InitializeToDoListGrid saves it again.
			ClearStateValue( "InspectorID" );
		}
		
		public override Result InitView()
		{
			Result result = Result.Success;
			return result;
		}
		
		public Result UpdateToDoListGrid( string sGridId, GridState oGridState, IAccessUser oUser, StringDictionary oParameters )
		{
			Result result = Result.Success;
			
			DataSetPager dsp = null;
			result = SearchCheckToDoRequests( out dsp );
			if ( result.IsSuccess && dsp != null )
			{
				// The grid is refreshed only when the search succeeded and returned data.
				result = oGridState.AddData( dsp.Tables[0], false );
			}
			return result;
		}

		public Result InitializeToDoListGrid( Grid grid, IAccessUser user, StringDictionary parameters )
		{
			Result result = Result.Success;
			
			// The inspector is saved before the search because SearchCheckToDoRequests filters on
			// it from state. Without it, requests for all inspectors are listed.
			string sInspectorID = user.Employee.EmployeeID;
			this.SaveStateValue( "InspectorID", sInspectorID );

			DataSetPager dsp = null;
			result = SearchCheckToDoRequests( out dsp );
			if ( result.IsSuccess )
			{
				grid.UseBindForId = true;
				// The column IDs must match the operatives selected in SearchCheckToDoRequests, or
				// the grid cannot bind them.
				grid.SortColumn = "ServiceRequest.InspectionStartDueDateTime";

				GridColumn colReqNo = new GridColumn( "ServiceRequest.ServiceRequestNumber", "Request #", "ServiceRequest.ServiceRequestNumber" );
				colReqNo.DataType = DataType.Int;
				colReqNo.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
				colReqNo.DecimalPlaces = 0;
				colReqNo.Moniker = "Welririx.CRM.ServiceRequest";
				colReqNo.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";
				colReqNo.Width = 70;
				// The key column makes SelectedKey the request number, which the Open methods cast
				// to int.
				grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";

				GridColumn colInspDue = new GridColumn( "ServiceRequest.InspectionStartDueDateTime", "Inspection Due", "ServiceRequest.InspectionStartDueDateTime" );
				GridColumn colPriority = new GridColumn( "ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code" );
				GridColumn colResDue = new GridColumn( "ServiceRequest.ResolutionDueDateTime", "Resolution Due", "ServiceRequest.ResolutionDueDateTime" );
				GridColumn colReqDate = new GridColumn( "ServiceRequest.InitiatedDateTime", "Request Date", "ServiceRequest.InitiatedDateTime" );
				GridColumn colReqType = new GridColumn( "ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType" );
				GridColumn colAddress = new GridColumn( "ServiceRequest.Address", "Address", "ServiceRequest.Address" );
				GridColumn colResp = new GridColumn( "ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code" );
				GridColumn colScheduled = new GridColumn( "ServiceRequest.ScheduledStartDateTime", "Scheduled On", "ServiceRequest.ScheduledStartDateTime" );
				GridColumn colLink = new GridColumn( "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber", "Link To", "ServiceRequest.LinkedServiceRequest.ServiceRequestNumber" );

				Grid grdData = grid;

				if ( grdData != null && colReqNo != null && colAddress != null &&  colReqType != null && colPriority != null && colResp != null &&
					colInspDue != null && colResDue != null && colReqDate != null && colLink != null && colScheduled != null )
				{
					colInspDue.Width = 100;
					colPriority.Width = 50;
					colResDue.Width = 100;
					colReqType.Width = 70;
					colReqDate.Width = 100;
					colResp.Width = 80;
					
					colAddress.SourceMoniker = "Welririx.Property.AddressColumnsApplet";
					colAddress.SourceMode = "Compact";
	
					// order of columns in grid
					grdData.Columns.Clear();
					grdData.Columns.Add( colReqNo );
					grdData.Columns.Add( colInspDue );
					grdData.Columns.Add( colPriority );
					grdData.Columns.Add( colResDue );
					grdData.Columns.Add( colReqDate );
					grdData.Columns.Add( colReqType );
					grdData.Columns.Add( colAddress );
					grdData.Columns.Add( colResp );
					grdData.Columns.Add( colScheduled );
					grdData.Columns.Add( colLink );

					if ( dsp != null )
					{
						result = grdData.AddData( dsp.Tables[0] );
					}
				}
			}
			return result;
		}

		public Result PopulateToDoListActionCommands( MenuCommandCollection commands )
		{
			// The second argument names the method on this applet that the command runs, and it is
			// called with the grid ID.
			commands.Add( new MenuCommand( "Change responsibility", "OpenChangeRespWindow" ) );
			commands.Add( new MenuCommand( "Link", "OpenLinkWindow" ) );
			commands.Add( new MenuCommand( "Schedule Inspection", "OpenSchdInspWindow" ) );
			commands.Add( new MenuCommand( "Unlink", "UnlinkServiceRequest" ) );
			
			return Result.Success;
		}

		public Result OnValidate()
		{
			return Result.Success;
		}

		public Result OpenChangeRespWindow( string sGridID )
		{
			Result result = Result.Success;
			GridState grdData = this.GetControlValueContaining( sGridID ) as GridState;

			if ( grdData != null  && grdData.SelectedRows != null && grdData.SelectedRows.Count > 0 )
			{
				this.SaveStateValue( "CRMTODOListGridID", sGridID );
				
				// The request is registered under a fixed component ID so the popup's later
				// UpdateServiceRequest call can find it.
				object oService = NewComponent( "Welririx.CRM.ServiceRequest", CurrentUser );
				IServiceRequest serviceRequest = oService as IServiceRequest;
				serviceRequest.ServiceRequestNumber = (int)grdData.SelectedKey;
				AddComponent( serviceRequest, m_ServiceRequestCompID );

				result = OpenModalWindow(this.PagePath + "/ChangeRespPopup.aspx", 350, 306, "Change Service Request Responsibility" );
			}
			return result;
		}

		public Result OpenLinkWindow( string sGridID )
		{
			Result result = Result.Success;
			GridState grdData = this.GetControlValueContaining( sGridID ) as GridState;

			if ( grdData != null  && grdData.SelectedRows != null && grdData.SelectedRows.Count > 0 )
			{
				IServiceRequest serviceRequest = NewComponent( "Welririx.CRM.ServiceRequest", CurrentUser ) as IServiceRequest;
				serviceRequest.ServiceRequestNumber = (int)grdData.SelectedKey;
				AddComponent( serviceRequest, m_ServiceRequestCompID );
				// The request is loaded so its current link can be read.
				result = serviceRequest.LoadByKey();

				if ( serviceRequest != null )
				{
					int nServiceRequestNumber = serviceRequest.LinkedServiceRequest.ServiceRequestNumber;
					string sSRNumber = "";
					// Numbers of 1 or less leave the query value empty, so the popup opens with no
					// link pre-filled.
					if ( nServiceRequestNumber > 1 )
					{
						sSRNumber = nServiceRequestNumber.ToString();
					}
					
					this.SaveStateValue( "CRMTODOListGridID", sGridID );
					this.SaveStateValue( "CurrentPage", "LinkSRPopup.aspx");
	
					result = OpenModalWindow( this.PagePath + "/LinkSRPopup.aspx?link=" + sSRNumber, 350, 306, "Link Service Requests" );
				}
			}
			return result;
		}
		
		public Result UnlinkServiceRequest( string sGridID )
		{
			Result result = Result.Success;
			GridState grdData = this.GetControlValueContaining( sGridID ) as GridState;

			if ( grdData != null  && grdData.SelectedRows != null && grdData.SelectedRows.Count > 0 )
			{
				// This is saved before calling UpdateServiceRequest, which reads the grid ID back
				// from state.
				this.SaveStateValue( "CRMTODOListGridID", sGridID );
				
				object ObjLinkType = 1;
				object oService = NewComponent( "Welririx.CRM.ServiceRequest", CurrentUser );
				IServiceRequest serviceRequest = oService as IServiceRequest;
				serviceRequest.ServiceRequestNumber = (int)grdData.SelectedKey;
				AddComponent( serviceRequest, m_ServiceRequestCompID );

				// The value 1 is passed as the new link number. OpenLinkWindow pre-fills only
				// numbers above 1, so a request linked to 1 shows an empty link field.
				result = UpdateServiceRequest( "Link", ObjLinkType );
			}
			return result;
		}
		
		public Result OpenSchdInspWindow( string sGridID )
		{
			Result result = Result.Success;
			GridState grdData = this.GetControlValueContaining( sGridID ) as GridState;

			if ( grdData != null  && grdData.SelectedRows != null && grdData.SelectedRows.Count > 0 )
			{
				this.SaveStateValue( "CRMTODOListGridID", sGridID );
				
				object oService = NewComponent( "Welririx.CRM.ServiceRequest", CurrentUser );
				IServiceRequest serviceRequest = oService as IServiceRequest;
				serviceRequest.ServiceRequestNumber = (int)grdData.SelectedKey;
				AddComponent( serviceRequest, m_ServiceRequestCompID );
				
				result = OpenModalWindow(this.PagePath + "/SchedulePopup.aspx", 350, 306, "Schedule Inspection" );
			}
			return result;
		}

		public Result UpdateServiceRequest( params object[] objParams )
		{
    		Result result = Result.Success;
			
			// The grid ID was saved to state by whichever Open method launched the popup, so this
			// method only works after one of them has run.
			string 		sGridName = this.GetStateValue( "CRMTODOListGridID" ) as string;
			GridState	grdData = this.GetControlValue( sGridName ) as GridState;

			// This is the component the Open methods registered under the fixed ID; if none is
			// registered, nothing is updated, but the grid is still refreshed.
			IServiceRequest serviceRequest = CompList.GetByID( m_ServiceRequestCompID ) as IServiceRequest;

			if ( serviceRequest != null  )
			{
				ArrayList arServiceNumber = new ArrayList();
				// This acts on every selected row, not just the single key the popup component was
				// created with.
				foreach (GridState.GridRow row in grdData.SelectedRows)
				{
					// Cell 0 holds the request number only because the request number column is
					// added to the grid first; reordering the columns changes which value is
					// collected here.
					int grdResults = Converter.CastToInt(row.Cells[ 0 ].Value);
					arServiceNumber.Add( grdResults );
				}

				string sMsg = "";
				// objParams[0] is the action name passed through ClosePopupWithAction; the rest
				// follow in the order the matching On handler supplied them.
				switch (objParams[0].ToString())
				{
					case "Assign":
						string sInspectorID = objParams[1].ToString();
						DateTime dtScheduledStartDatetime = DateTime.Parse(objParams[2].ToString());
						result = serviceRequest.AssignInspector( arServiceNumber, sInspectorID, dtScheduledStartDatetime);
						break;
					case "Resp":
						string sResponsibility = objParams[1].ToString();
						result = serviceRequest.ChangeResponsibility( arServiceNumber, sResponsibility );
						break;
					case "Priority":
						string sPriority = objParams[1].ToString();
						result = serviceRequest.ChangePriority( arServiceNumber, sPriority );
						break;
					case "Schd":
						DateTime dtScheduleOn = DateTime.Parse( objParams[1].ToString() );
						result = serviceRequest.ChangeScheduleStartDateTime( arServiceNumber, dtScheduleOn );
                        break;
					case "Link":
						int nNewLink = Converter.CastToInt( objParams[1] );
						result = serviceRequest.LinkServiceRequest( arServiceNumber, nNewLink, ref sMsg );
                        break;
					// An unknown action leaves the result successful, so only the grid refresh
					// happens.
					default:
						break;
				}
				// User input errors, e.g. no assignment selected
				if( result.IsSuccess && sMsg == "" )
				{
					if ( objParams[0].ToString() == "Assign" )
					{
						serviceRequest.Inspector.EmployeeID = this.GetStateValue( "InspectorID" ) as string;
					}
				}
				else
				{
					result += this.OpenMessageBox( sMsg );
				}
			}
			
			if( result.IsSuccess )
			{
				UpdateToDoListGrid( sGridName, grdData, CurrentUser, null );
			}
			return result;
		}

		public Result ClosePopupNoAction()
		{
			Result result = Result.Success;
			result = CloseModalView( false );
			return result;
		}

		public Result OnAssignTo()
		{
			Result result = Result.Success;
			if( ValidatePageControls() )
			{
				object oInspectorID = GetControlValue("ebAssignTo"); 
				object oInspectionStart = GetControlValue("ebScheduleOn");
				if ( oInspectionStart == null || oInspectionStart.ToString() == "" )
				{
					// An empty date becomes DateTime(1,1,1) as text, because UpdateServiceRequest
					// calls DateTime.Parse on it and would throw on an empty string. Both ToString
					// and Parse use the current culture, so the value round-trips.
					DateTime dteEmpty = new DateTime(1, 1, 1);
					oInspectionStart = dteEmpty.ToString();
				}
				result = ClosePopupWithAction( "Assign", oInspectorID, oInspectionStart );
			}
			return result;
		}

		public Result OnChangeResp()
		{
			Result result = Result.Success;
			if( ValidatePageControls() )
			{
				object oResp = GetControlValue("ebNewResp");
				result = ClosePopupWithAction( "Resp", oResp );
			}
			return result;
		}

		public Result OnLinkSR()
		{
			Result result = Result.Success;
			if( ValidatePageControls() )
			{
				object oLinkTo = GetControlValue("ebLinkTo");
				result = ClosePopupWithAction( "Link", oLinkTo );
			}
			return result;
		}

		public Result OnSchedule()
		{
			Result result = Result.Success;
			// If validation fails, the method returns success without closing, so the popup stays
			// open.
			if( !ValidatePageControls() )
			{
				return result;
			}
			object oScheduleOn = GetControlValue("ebScheduleOn");
			if ( oScheduleOn == null || oScheduleOn.ToString() == "" )
			{
				// This uses the same empty-date placeholder as OnAssignTo, so the "Schd" branch
				// can parse it.
				DateTime dteEmpty = new DateTime(1, 1, 1);
				oScheduleOn = dteEmpty.ToString();
			}
			result = ClosePopupWithAction( "Schd", oScheduleOn );
			return result;
		}

		public Result ClosePopupWithAction( params object[] args )
		{
			// The popup closes by invoking UpdateServiceRequest on this applet, with args as its
			// objParams.
			return CloseModalView( "UpdateServiceRequest", args );
		}

		public Result OpenServiceRequestLookupLite()
		{
			Result result = Result.Success;
			result = CallChildApplet( "Welririx.CRM.SRLookupLiteApplet",
				new EventDelegate( this.CallBackDelegate ) );
				
			return result;
		}

		public Result CallBackDelegate(params object[] info)
		{
			Result result = Result.Success;

			// The lookup child applet returns its grid state, and the selected key is copied into
			// the link field.
			if ( info != null && info.Length > 0 && info[0] is GridState) 
			{ 
				GridState grdData = info[0] as GridState;
				if ( grdData.SelectedKey != null )
				{
					string sSRNumber = grdData.SelectedKey.ToString();
					this.SetControlValue("ebLinkTo", sSRNumber);
				}
			}

			return result;
		}

		#region Private Methods

		/// <summary>
		/// This lists requests that are neither inspected nor resolved, where "N" or null counts as
		/// no, and limits them to the saved inspector when one is set. On any failure, dsp stays
		/// null.
		/// </summary>
		private Result SearchCheckToDoRequests( out DataSetPager dsp )
		{
			Result result = Result.Success;
			dsp = null;
			
			string sInspectorID = this.GetStateValue( "InspectorID" ) as string;

			const string sModule = "CRM";
			const string sMasterComponent = m_ServiceRequestCompID;

			DBOperativeCollection dbops = new DBOperativeCollection();
			// return these columns
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".ServiceRequestNumber" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".InspectionStartDueDateTime" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".Priority.Code" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".ResolutionDueDateTime" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".InitiatedDateTime" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".RequestType.RequestType" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".Responsibility.Code" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".ScheduledStartDateTime" ) );
			dbops.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".LinkedServiceRequest.ServiceRequestNumber" ) );

			IAddress iAddr = (IAddress)NewComponent( "Welririx.Property.Address" );
			iAddr.GetSearchParams( sModule, sMasterComponent + ".Address", dbops, null, null, false, false );

			DBOperativeCollection dbopsWhere = new DBOperativeCollection();

			DBOperativeCollection dbopNested2 = new DBOperativeCollection();
			// The nest joins its two tests with OR, and the nest is joined to the rest of the
			// WHERE clause with AND.
			dbopNested2.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".WasInspected", ComparisonOperator.IsEquals, "N" ) );
			dbopNested2.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".WasInspected", ComparisonOperator.IsNull, "null" ) );
			dbopsWhere.Add( new IDOpNestCollection( dbopNested2, Concatinator.Or, Concatinator.And ) );

			DBOperativeCollection dbopNested3 = new DBOperativeCollection();
			dbopNested3.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".IsResolved", ComparisonOperator.IsEquals, "N" ) );
			dbopNested3.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".IsResolved", ComparisonOperator.IsNull, "null" ) );
			dbopsWhere.Add( new IDOpNestCollection( dbopNested3, Concatinator.Or, Concatinator.And ) );

			// An empty or missing inspector ID drops this filter instead of matching an empty
			// value.
			if ( sInspectorID != null && sInspectorID != "" )
			{
				dbopsWhere.Add( new IDOperativeByCommonID( sModule, sMasterComponent + ".Inspector.EmployeeID", ComparisonOperator.IsEquals, sInspectorID ) );
			}

			DataSource ds = new DataSource();
			if ( ds != null )
			{
				SchemaLoader schemaLoader = ServerApplication.GetSchemaLoader( CurrentUser.GetProvider() );
				CDBSchema schema = null;

				// The schema starts from Priority, and each later step adds a related table that a
				// selected column or filter needs, such as Inspector for the filter. The chain
				// stops at the first failure.
				result = schemaLoader.GenerateSchemaByCommonID( sModule, sMasterComponent + ".Priority", ref schema );
				if ( result.IsSuccess )
				{
					result = schemaLoader.AddToSchemaByCommonID( sModule, sMasterComponent + ".Responsibility", ref schema );
				}
				if ( result.IsSuccess )
				{
					result = schemaLoader.AddToSchemaByCommonID( sModule, sMasterComponent + ".Inspector", ref schema );
				}
				if ( result.IsSuccess )
				{
					result = schemaLoader.AddToSchemaByCommonID( sModule, sMasterComponent + ".LinkedServiceRequest", ref schema );
				}
				if ( result.IsSuccess )
				{
					result = schemaLoader.AddToSchemaByCommonID( sModule, sMasterComponent + ".RequestType", ref schema );
				}
				if ( result.IsSuccess )
				{
					// The address tables must be in the schema for the address columns requested
					// by GetSearchParams above.
					result = iAddr.AddTablesToSchema( schemaLoader, sModule, sMasterComponent + ".Address", ref schema );
				}
				if ( result.IsSuccess )
				{
					result = ds.Init( schema, CurrentUser.GetProvider() );
				}
				if ( result.IsSuccess )
				{
					result = ds.Select_AsSingleTable( dbops, dbopsWhere, null, ref dsp );
				}

			}
			return result;
		}

		#endregion
	}
}
