/*
 * Supplies a to-do list grid for a supervisor, listing open service requests assigned to
 * inspectors whom this user supervises. InitializeToDoListGrid saves the user's employee ID in
 * applet state under InspectorID, runs the search and lays out the columns sorted by assigned
 * inspector. UpdateToDoListGrid later reruns the same search from that saved ID and refills the
 * grid state. SearchCheckToDoRequests filters on the inspector's supervisor and on requests
 * neither inspected nor resolved, builds a schema of the joined tables and reads the rows as one
 * table. CleanUpStateSettings removes the saved ID.
 */
using Welririx.Core;
using Welririx.Core.Data;
using Welririx.Core.Data.Paging;
using Welririx.Core.AccessControl;
using Welririx.Core.SQL;
using Welririx.Core.Business;
using Welririx.Resources;
using Welririx.Property;
using Welririx.Forms;
using Welririx.Licensing;
using Welririx.Licensing.Licenses;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;

using System.Collections.Specialized;
using Welririx.UI.MVC;

namespace Welririx.CRM
{
public class MyWelririxSupervisorInspectorsRequestsApplet : VisualApplet, Welririx.UI.Web.Controls.IToDoList
{
	#region Constants
	/// <summary>
	/// Common ID of the service request component; each select column, condition and schema path
	/// below is this prefix plus a dotted member path, e.g. "ServiceRequest" +
	/// ".Inspector.EmployeeID".
	/// </summary>
	private const string m_ServiceRequestCompID = "ServiceRequest";
	#endregion

	#region Member Functions

	/// <summary>
	/// Runs the base cleanup, then drops the saved employee ID, so any search before the next
	/// InitializeToDoListGrid call runs without the supervisor filter.
	/// </summary>
	protected override void CleanUpStateSettings()
	{
		base.CleanUpStateSettings();

		ClearStateValue("InspectorID");
	}

	/// <summary>
	/// Does no work and always reports success; grid setup happens in InitializeToDoListGrid.
	/// </summary>
	public override Welririx.Core.Result InitView()
	{
		Welririx.Core.Result result = Welririx.Core.Result.Success;

		return result;
	}

	/// <summary>
	///  Called from Java script (UpdateToDoList()) from ToDoList.
	/// </summary>
	public Welririx.Core.Result UpdateToDoListGrid(
		string sGridId, 
		Welririx.UI.Web.Controls.GridState oGridState,
		Welririx.Core.AccessControl.IAccessUser oUser,
		StringDictionary oParameters)
	{
		Welririx.Core.Result result = Welririx.Core.Result.Success;
		// The search ignores oUser and reads the employee ID saved in state, so rows follow the ID
		// stored by the last InitializeToDoListGrid call.
		Welririx.Core.Data.Paging.DataSetPager dsp = null;

		// Perform search 
		result = SearchCheckToDoRequests(out dsp);
		// Rows are pushed only when the search succeeded and returned a pager; otherwise the error
		// Result is returned and the grid state is left as it was.
		if (result.IsSuccess && dsp != null)
		{
			result = oGridState.AddData(dsp.Tables[0], false);
		}

		return result;
	}

	/// <summary>
	///  Called from ToDoList to initialize the grid
	/// </summary>
	public Welririx.Core.Result InitializeToDoListGrid(
		Grid grid, 
		Welririx.Core.AccessControl.IAccessUser user,
		StringDictionary parameters)
	{
		Welririx.Core.Result result = Welririx.Core.Result.Success;

		// Save Employee ID for this applet
		string sEmployeeID = user.Employee.EmployeeID;
		// The key is named InspectorID but here holds the supervisor's own employee ID, which the
		// search compares with each inspector's supervisor; it must be saved before the search
		// reads it.
		SaveStateValue("InspectorID", sEmployeeID);

		// Perform search 
		Welririx.Core.Data.Paging.DataSetPager dsp = null;
		result = SearchCheckToDoRequests(out dsp);

		// Build Grid
		if (result.IsSuccess)
		{
			grid.UseBindForId = true;

			// Set sorting
			grid.SortColumn    = "ServiceRequest.Inspector.EmployeeID";
			// Ascending by inspector employee ID, so each inspector's requests sit together.
			grid.SortAscending = true;

			// The request number is both the key column and the zoom column, shown as a whole
			// number and tied to the service request moniker.
			Welririx.UI.Web.Controls.GridColumn colRequestNumber = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.ServiceRequestNumber", 
				"Request #", "ServiceRequest.ServiceRequestNumber");
			colRequestNumber.DataType = Welririx.UI.Web.Controls.DataType.Number;
			colRequestNumber.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
			colRequestNumber.DecimalPlaces = 0;
			colRequestNumber.Moniker = "Welririx.CRM.ServiceRequest";
			colRequestNumber.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";

			grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";

			// Each column takes an ID, a header and the select path it binds to; these paths match
			// the columns requested in SearchCheckToDoRequests.
			Welririx.UI.Web.Controls.GridColumn colAssignedInspector = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Inspector.EmployeeID", "Assigned Inspector", "ServiceRequest.Inspector.EmployeeID");
			Welririx.UI.Web.Controls.GridColumn colInspectionDue = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.InspectionStartDueDateTime", "Inspection Due", "ServiceRequest.InspectionStartDueDateTime");
			Welririx.UI.Web.Controls.GridColumn colPriority = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code");
			Welririx.UI.Web.Controls.GridColumn colResolutionDue = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.ResolutionDueDateTime", "Resolution Due", "ServiceRequest.ResolutionDueDateTime");
			Welririx.UI.Web.Controls.GridColumn colRequestDate = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.InitiatedDateTime", "Request Date", "ServiceRequest.InitiatedDateTime");
			Welririx.UI.Web.Controls.GridColumn colRequestType = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType");
			Welririx.UI.Web.Controls.GridColumn colAddress = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Address", "Address", "ServiceRequest.Address");
			Welririx.UI.Web.Controls.GridColumn colResponsibility = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code");

			if (grid != null &&
				colRequestNumber != null &&
				colAddress != null &&
				colRequestType != null &&
				colPriority != null &&
				colResponsibility != null &&
				colInspectionDue != null &&
				colResolutionDue != null &&
				colRequestDate != null &&
				colAssignedInspector != null)
			{
				// Widths are set only for these columns; the request number and address columns
				// keep their defaults.
				colAssignedInspector.Width	= 70;
				colInspectionDue.Width		= 100;
				colPriority.Width			= 50;
				colResolutionDue.Width		= 100;
				colRequestType.Width		= 70;
				colRequestDate.Width		= 100;
				colResponsibility.Width		= 80;

				// The address column takes its source from the address columns applet in compact
				// mode, which goes with the address columns the search adds through
				// IAddress.GetSearchParams.
				colAddress.SourceMoniker	= "Welririx.Property.AddressColumnsApplet";
				colAddress.SourceMode		= "Compact";

				// Existing columns are cleared so repeated initialization does not duplicate them;
				// the Add order sets the displayed column order.
				grid.Columns.Clear();
				grid.Columns.Add(colRequestNumber);
				grid.Columns.Add(colAssignedInspector);
				grid.Columns.Add(colInspectionDue);
				grid.Columns.Add(colPriority);
				grid.Columns.Add(colResolutionDue);
				grid.Columns.Add(colRequestDate);
				grid.Columns.Add(colRequestType);
				grid.Columns.Add(colAddress);
				grid.Columns.Add(colResponsibility);

				// Add data to grid
				if (dsp != null)
					result = grid.AddData(dsp.Tables[0]);
			}
		}

		// Returns the search failure if there was one; a successful search with a null pager
		// yields success with columns but no rows.
		return result;
	}
	
	/// <summary>
	///  Called from ToDoList to add action commands
	/// </summary>
	public Welririx.Core.Result PopulateToDoListActionCommands(
		MenuCommandCollection commands)
	{
		// Offers no action commands; the collection is left unchanged.
		return Welririx.Core.Result.Success;
	} // PopulateToDoListActionCommands()

	/// <summary>
	/// Always succeeds; no validation is performed.
	/// </summary>
	public Welririx.Core.Result OnValidate()
	{
		return Welririx.Core.Result.Success;
	}

	/// <summary>
	///  Called from ToDoList to execute a Query and Populate data and column definitions
	/// </summary>
	private Welririx.Core.Result SearchCheckToDoRequests(
		out DataSetPager dsp)
	{
		// dsp is set to null first so every failure path returns without a pager, which both
		// callers check before reading Tables[0].
		Result result	= Welririx.Core.Result.Success;
		dsp				= null;

		// Get Employee ID
		string sEmpID = GetStateValue("InspectorID") as string;

		// Select Statement
		string compID				 = "CRM";
		string compName				 = m_ServiceRequestCompID;

		// Select list of member paths; the grid columns bind to these same paths.
		DBOperativeCollection renameSelectColumns = new DBOperativeCollection();

		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".ServiceRequestNumber"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Inspector.EmployeeID"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".InspectionStartDueDateTime"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Priority.Code"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".ResolutionDueDateTime"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".InitiatedDateTime"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".RequestType.RequestType"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Responsibility.Code"));

		// Add columns from PropertyAddress
		Welririx.Property.IAddress oAddress = (Welririx.Property.IAddress)this.NewComponent("Welririx.Property.Address");
		// Appends the columns for ServiceRequest.Address to the select list; the same path goes to
		// AddTablesToSchema so columns and tables stay in step.
		oAddress.GetSearchParams(
			compID,
			compName + ".Address",
			renameSelectColumns, null, null, false, false);
      
		// Where clause
		DBOperativeCollection whereConditions = new DBOperativeCollection();

		// Add EmployeeID == supervisor	
		if (sEmpID != null && sEmpID != "")
		{
			// Matches requests whose assigned inspector's supervisor is the saved employee; with
			// no saved ID this condition is skipped and requests under every supervisor qualify.
			whereConditions.Add(new IDOperativeByCommonID(compID, compName + ".Inspector.Supervisor.EmployeeID", ComparisonOperator.Equal, sEmpID));
		}

		// Check to do request means:
		// WasInspected is not "Y" and 
		// IsResolved is not "Y".
		DBOperativeCollection whereCondInspected = new DBOperativeCollection();
		// Builds (WasInspected = 'N' OR WasInspected IS NULL) as one nested group joined to the
		// other conditions with And, so a request whose flag holds "Y" or any other value is left
		// out.
		whereCondInspected.Add(new IDOperativeByCommonID(compID, compName + ".WasInspected", ComparisonOperator.Equal, 
			"N"));
		whereCondInspected.Add(new IDOperativeByCommonID(compID, compName + ".WasInspected", ComparisonOperator.IsNull, "null"));
		whereConditions.Add(new IDOpNestCollection(whereCondInspected, Welririx.Core.Data.Concatinator.Or, Concatinator.And));

		DBOperativeCollection whereCondResolved = new DBOperativeCollection();
		// Same pattern for IsResolved; both groups must hold, e.g. a request with WasInspected "Y"
		// and IsResolved null is still excluded by the first group.
		whereCondResolved.Add(new IDOperativeByCommonID(compID, compName + ".IsResolved", ComparisonOperator.Equal, 
			"N"));
		whereCondResolved.Add(new IDOperativeByCommonID(compID, compName + ".IsResolved", ComparisonOperator.IsNull, "null"));
		whereConditions.Add(new IDOpNestCollection(whereCondResolved, Welririx.Core.Data.Concatinator.Or, Concatinator.And));

		DataSource src = new DataSource();

		if (src != null)
		{
			// Add component tables to the Schema using the delegated code array
			SchemaLoader oSchemaLoader = Welririx.Core.ServerApplication.GetSchemaLoader(this.CurrentUser.GetProvider());
			CDBSchema schema = null;
			// The schema starts from the priority table and each later call adds another joined
			// table; each step runs only if the previous one succeeded, so the first failing
			// Result is returned and dsp stays null.
			result = oSchemaLoader.GenerateSchemaByCommonID(compID, compName + ".Priority", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID(compID, compName + ".Responsibility", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID(compID, compName + ".Inspector", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID(compID, compName + ".RequestType", ref schema);
			if (result.IsSuccess)
				result = oAddress.AddTablesToSchema(oSchemaLoader, compID, compName + ".Address", ref schema);
			// Init DataSource with schema
			if (result.IsSuccess)
				result = src.Init(schema, this.CurrentUser.GetProvider());

			// Read rows
			if (result.IsSuccess)
				result = src.Select_AsSingleTable(renameSelectColumns, whereConditions, null, ref dsp);
		}

		// On success dsp holds the selected rows as a single table at Tables[0].
		return result;
	}
	#endregion
}
}
