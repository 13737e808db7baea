/*
 * Supplies a to-do list grid of resolved service requests that fall under the current user's
 * responsibilities. InitializeToDoListGrid saves the user's employee ID in applet state under
 * InspectorID, runs the search and builds the column layout. UpdateToDoListGrid later reruns the
 * same search and refills the grid state, so it depends on that saved ID. SearchCheckToDoRequests
 * assembles the select list, the where conditions and a schema of the joined tables, then reads
 * the rows as one table through a DataSource. CleanUpStateSettings removes the saved ID.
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
public class MyWelririxRespResolvedRequestsApplet : VisualApplet, Welririx.UI.Web.Controls.IToDoList
{
	#region Constants
	/// <summary>
	/// Common ID of the service request component; every select column, condition and schema path
	/// in the search is this prefix plus a dotted member path, e.g. "ServiceRequest" +
	/// ".Priority.Code".
	/// </summary>
	private const string m_ServiceRequestCompID = "ServiceRequest";
	#endregion

	#region Member Functions
	/// <summary>
	/// Runs the base cleanup first, then drops the employee ID saved by InitializeToDoListGrid, so
	/// a later search runs without the employee filter until the grid is initialized again.
	/// </summary>
	protected override void CleanUpStateSettings()
	{
		base.CleanUpStateSettings();

		ClearStateValue("InspectorID");
	}

	/// <summary>
	/// Does no work and always reports success; all grid setup happens in InitializeToDoListGrid.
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
		// The search reads the employee ID from applet state rather than from oUser, so the rows
		// follow the ID saved by the last InitializeToDoListGrid call.
		Welririx.Core.Data.Paging.DataSetPager dsp = null;

		// Perform search 
		result = SearchCheckToDoRequests(out dsp);
		// Data is pushed only when the search succeeded and produced a pager; on failure the error
		// Result is returned and the grid state is left untouched.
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
		// Must be saved before the search below, which reads the ID from state rather than from
		// user; UpdateToDoListGrid relies on the same stored value on later requests.
		SaveStateValue("InspectorID", sEmployeeID);

		// Perform search 
		Welririx.Core.Data.Paging.DataSetPager dsp = null;
		result = SearchCheckToDoRequests(out dsp);

		// Build Grid
		if (result.IsSuccess)
		{
			grid.UseBindForId = true;

			// Set sorting
			grid.SortColumn    = "ServiceRequest.ResolvedDateTime";
			// Descending, so the most recently resolved requests come first.
			grid.SortAscending = false;

			// The request number is both the grid's key column and its zoom column, shown as a
			// number with no decimals and tied to the service request moniker.
			Welririx.UI.Web.Controls.GridColumn colRequestNumber = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.ServiceRequestNumber", 
				"Request #", "ServiceRequest.ServiceRequestNumber");
			colRequestNumber.DataType = Welririx.UI.Web.Controls.DataType.Number;
			colRequestNumber.ZoomColumn = "ServiceRequest.ServiceRequestNumber";
			colRequestNumber.DecimalPlaces = 0;
			colRequestNumber.Moniker = "Welririx.CRM.ServiceRequest";
			colRequestNumber.Zoom = "Welririx.CRM.SRInfoViewerChildApplet";

			grid.KeyColumn = "ServiceRequest.ServiceRequestNumber";

			// Each column takes an ID, a header and the select path it binds to; the bound paths
			// match the columns requested in SearchCheckToDoRequests.
			Welririx.UI.Web.Controls.GridColumn colResolutionDate = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.ResolvedDateTime", "Resolved Date", "ServiceRequest.ResolvedDateTime");
			Welririx.UI.Web.Controls.GridColumn colRequestDate = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.InitiatedDueDateTime", "Request Date", "ServiceRequest.InitiatedDateTime");
			Welririx.UI.Web.Controls.GridColumn colPriority = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Priority.Code", "Priority", "ServiceRequest.Priority.Code");
			Welririx.UI.Web.Controls.GridColumn colRequestType = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.RequestType.RequestType", "Request Type", "ServiceRequest.RequestType.RequestType");
			Welririx.UI.Web.Controls.GridColumn colResolutionCode = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Resolution.Code", "Resolution Code", "ServiceRequest.Resolution.Code");
			Welririx.UI.Web.Controls.GridColumn colAddress = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Address", "Address", "ServiceRequest.Address");
			Welririx.UI.Web.Controls.GridColumn colResponsibility = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.Responsibility.Code", "Responsibility", "ServiceRequest.Responsibility.Code");
			Welririx.UI.Web.Controls.GridColumn colResolved = new Welririx.UI.Web.Controls.GridColumn("ServiceRequest.InspectedDateTime", "Completed", "ServiceRequest.InspectedDateTime");

			if (grid != null &&
				colRequestNumber != null &&
				colAddress != null &&
				colRequestType != null &&
				colPriority != null &&
				colResponsibility != null &&
				colResolved != null &&
				colRequestDate != null &&
				colResolutionDate != null &&
				colResolutionCode != null)
			{
				// Widths are set only for these columns; the request number and address columns
				// keep their defaults.
				colResolutionDate.Width		= 100;
				colRequestDate.Width		= 100;
				colPriority.Width			= 50;
				colRequestType.Width		= 70;
				colResolutionCode.Width		= 70;
				colResponsibility.Width		= 80;
				colResolved.Width			= 100;

				// The address column takes its source from the address columns applet in compact
				// mode, which goes with the address columns the search adds through
				// IAddress.GetSearchParams.
				colAddress.SourceMoniker	= "Welririx.Property.AddressColumnsApplet";
				colAddress.SourceMode		= "Compact";

				// Existing columns are cleared first so repeated initialization does not duplicate
				// them; the Add order sets the left-to-right column order.
				grid.Columns.Clear();
				grid.Columns.Add(colRequestNumber);
				grid.Columns.Add(colResolutionDate);
				grid.Columns.Add(colRequestDate);
				grid.Columns.Add(colPriority);
				grid.Columns.Add(colRequestType);
				grid.Columns.Add(colResolutionCode);
				grid.Columns.Add(colAddress);
				grid.Columns.Add(colResponsibility);
				grid.Columns.Add(colResolved);

				// Add data to grid
				if (dsp != null)
					result = grid.AddData(dsp.Tables[0]);
			}
		}

		// Returns the search failure if there was one; a successful search with a null pager still
		// yields success, with columns but no rows.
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

		DBOperativeCollection renameSelectColumns = new DBOperativeCollection();

		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".ServiceRequestNumber"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".ResolvedDateTime"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".InitiatedDateTime"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Priority.Code"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".RequestType.RequestType"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Resolution.Code"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".Responsibility.Code"));
		renameSelectColumns.Add(new IDOperativeByCommonID(compID, compName + ".InspectedDateTime"));
		// This code comes from the Resources component and depends on the EmployeeResponsibility
		// tables added to the schema below.
		renameSelectColumns.Add(new IDOperativeByCommonID("Resources", "EmployeeResponsibility.Responsibility.Code"));

		// Add columns from PropertyAddress
		Welririx.Property.IAddress oAddress = (Welririx.Property.IAddress)this.NewComponent("Welririx.Property.Address");
		// Appends the columns for ServiceRequest.Address to the select list; the same path is
		// passed to AddTablesToSchema so the columns and their tables stay in step.
		oAddress.GetSearchParams(
			compID,
			compName + ".Address",
			renameSelectColumns, null, null, false, false);
      
		// Where clause
		DBOperativeCollection whereConditions = new DBOperativeCollection();

		// Left join Resposibility
		if (sEmpID != null && sEmpID != "")
		{
			// Only reached with a non-empty employee ID; on Sybase the responsibility codes are
			// compared after upper-casing both sides, other platforms compare them as stored.
			if (CurrentUser.GetProvider().PlatformVendor == PlatformVendor.Sybase)
			{
				whereConditions.Add(new IDOpFreeForm("UPPER(CUSTPROB.RESP) = UPPER(EMPRESP.RESP)"));
			}
			else
			{
				whereConditions.Add(new IDOpFreeForm("CUSTPROB.RESP = EMPRESP.RESP"));
			}
			// Restricts the joined responsibilities to the saved employee; single quotes are
			// doubled so the ID stays one SQL string literal, e.g. O'Neil becomes 'O''Neil'.
			whereConditions.Add(new IDOpFreeForm(
				string.Format("AND EMPRESP.EMPID = '{0}'", sEmpID.Replace("'", "''"))));
		}

		// Added in every case: only requests whose IsResolved flag equals "Y" are read, with or
		// without an employee ID.
		whereConditions.Add(new IDOperativeByCommonID(compID, compName + ".IsResolved", ComparisonOperator.Equal, 
			"Y"));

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
				result = oSchemaLoader.AddToSchemaByCommonID("Resources", "EmployeeResponsibility", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID("Resources", "EmployeeResponsibility.Responsibility", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID(compID, compName + ".RequestType", ref schema);
			if (result.IsSuccess)
				result = oSchemaLoader.AddToSchemaByCommonID(compID, compName + ".Resolution", ref schema);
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
