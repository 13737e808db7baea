/*
 * Drives the request type applet the way its pages would, by running rules on tree nodes and
 * buttons, and checks both the tree and what the business objects load back from the database.
 * AddCategory and AddType open the category or type dialog from a node, fill the component that
 * dialog binds, and save. AddCategory returns the new node's ID, and AddType returns the save
 * result. OpenedType chains the two and reopens the new type, and CreateDetailPage walks the
 * detail page wizard from an open type dialog. Type nodes carry the ID "TYPE_" plus the code and
 * show the code, a dash and the description, so tests find them by either.
 */
using System.Linq;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>The request type tree: categories and types made, renamed, deleted and picked.</summary>
	public class RequestTypeTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// One fixture instance is shared by every test in the class, so records saved by one test
		/// stay in the database for the others.
		/// </summary>
		readonly FreshDatabase m_Database;

		public RequestTypeTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>
		/// The page's tree.
		/// </summary>
		const string TREE = "trReqTypes";

		/// <summary>
		/// Adds a category under the node parentId through the category dialog. It returns the ID
		/// of the tree node shown with that name, or null when there is none. A refused save still
		/// lands back on the tree page, so a duplicate name yields null rather than a failed
		/// assert.
		/// </summary>
		static string AddCategory(VisualApplet applet, string parentId, string name)
		{
			Assert.True(Trees.OnNode(applet, TREE, parentId, "OnAddCategory").IsSuccess);
			Assert.Equal("~/RequestTypeCategoryDef.aspx", applet.ViewPage);
			((IRequestTypeCategory)applet.CompList.GetByID("RequestTypeCategory")).CategoryName = name;
			Assert.True(applet.RunRule("button1", "OnSaveCategory").IsSuccess);
			Assert.Equal("~/RequestTypes.aspx", applet.ViewPage);
			// Nodes are found by their shown text, so a refused or renamed category reads as an
			// absent node.
			TreeNodeWeb node = Trees.Node(applet, TREE, name);
			return node == null ? null : node.ID;
		}

		/// <summary>
		/// Opens the new type dialog from the category node, fills the bound type component and
		/// returns the save rule's result without checking it. A refused save still reports
		/// success, leaves its reason as the last client message and keeps the dialog open, so
		/// callers read the message and close the window themselves.
		/// </summary>
		static Core.Result AddType(VisualApplet applet, string categoryId, string code, string description, bool weekdays)
		{
			Assert.True(Trees.OnNode(applet, TREE, categoryId, "OnCreateRequestType").IsSuccess);
			Assert.Equal("~/RequestTypeDefinition.aspx?Mode=Add&ResPool=", applet.ViewPage);
			IServiceRequestType type = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");
			type.RequestType = code;
			type.RequestDescription = description;
			type.ValidOnWeekday = weekdays;
			return applet.RunRule("button1", "OnSaveRequestType");
		}

		/// <summary>
		/// The tree's applet with the dialog open of a new type (valid on weekdays) of a new category.
		/// </summary>
		VisualApplet OpenedType(string category, string code, string description)
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			Assert.True(AddType(applet, AddCategory(applet, "Root", category), code, description, true).IsSuccess);
			// Type nodes are keyed "TYPE_" plus the code, so the new type is reopened by its code
			// alone. This leaves the dialog on the saved type for the caller.
			Assert.True(Trees.OnNode(applet, TREE, "TYPE_" + code, "OnOpenRequestType").IsSuccess);
			return applet;
		}

		/// <summary>
		/// Makes the type's detail page of the name through the wizard's "create" option.
		/// </summary>
		static void CreateDetailPage(VisualApplet applet, string name)
		{
			// OnPage opens the wizard as the applet's active child. The wizard opens a child of
			// its own for the page name, and after OK control returns to the type dialog.
			Assert.True(applet.RunRule("btnDetailPage", "OnPage").IsSuccess);
			VisualApplet wizard = applet.ActiveChild;
			// Option "1" picks creating a page, while TheWizardRemovesTheTypesDetailPage posts "4"
			// to remove one.
			wizard.Client.Values["rbaCreateDetailPageOption"] = "1";
			Assert.True(wizard.RunRule("btnNext", "OnNext").IsSuccess);
			wizard.ActiveChild.Client.Values["ebValue"] = name;
			Assert.True(wizard.ActiveChild.RunRule("btnOK", "OnOK").IsSuccess);
		}

		[Fact]
		public void CategoriesAreMadeRenamedAndDeletedOnTheTree()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			string roads = AddCategory(applet, "Root", "Roads");
			Assert.NotNull(roads);
			// A fresh category with no children offers a delete command in its context menu.
			Assert.Contains(Trees.Node(applet, TREE, "Roads").ContextMenu, command => command.Rule == "OnDeleteCategory");

			// The name differs from "Roads" only in case and a trailing space, yet it is refused
			// as a duplicate. AddCategory then finds no node named "ROADS " and returns null.
			Assert.Null(AddCategory(applet, "Root", "ROADS "));
			Assert.Equal("Category Name already exists.", applet.Client.Messages.Last());

			string potholes = AddCategory(applet, roads, "Potholes");
			// A category that holds a child category is kept: the rule succeeds but posts a
			// refusal.
			Assert.True(Trees.OnNode(applet, TREE, roads, "OnDeleteCategory").IsSuccess);
			Assert.StartsWith("You cannot delete a Service Request Type Category", applet.Client.Messages.Last());

			// The update dialog binds the same RequestTypeCategory component as the add dialog, so
			// the rename is saved by the same rule.
			Assert.True(Trees.OnNode(applet, TREE, potholes, "OnUpdateCategory").IsSuccess);
			((IRequestTypeCategory)applet.CompList.GetByID("RequestTypeCategory")).CategoryName = "Pot holes";
			Assert.True(applet.RunRule("button1", "OnSaveCategory").IsSuccess);
			Assert.NotNull(Trees.Node(applet, TREE, "Pot holes"));

			// Deleting the child first frees the parent, so the parent's second delete now removes
			// it.
			Assert.True(Trees.OnNode(applet, TREE, potholes, "OnDeleteCategory").IsSuccess);
			Assert.Null(Trees.Node(applet, TREE, "Pot holes"));
			Assert.True(Trees.OnNode(applet, TREE, roads, "OnDeleteCategory").IsSuccess);
			Assert.Null(Trees.Node(applet, TREE, "Roads"));
		}

		[Fact]
		public void ARequestTypeIsDefinedFoundAndPickedThroughTheLookup()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			string water = AddCategory(applet, "Root", "Water");
			Assert.True(AddType(applet, water, "LEAK", "Water main leak", true).IsSuccess);
			Assert.NotNull(Trees.Node(applet, TREE, "LEAK - Water main leak"));

			// A second type with an existing code is refused by message, not by a failed result.
			// CloseWindow then drops the dialog left open.
			Assert.True(AddType(applet, water, "LEAK", "Another leak", true).IsSuccess);
			Assert.Equal("Request type already exists.", applet.Client.Messages.Last());
			applet.CloseWindow();
			// AddType sets only the weekday flag, so with it false the save is refused and the add
			// page stays open.
			Assert.True(AddType(applet, water, "HYD", "Hydrant", false).IsSuccess);
			Assert.Equal("Specify weekdays or weekends.", applet.Client.Messages.Last());
			Assert.Equal("~/RequestTypeDefinition.aspx?Mode=Add&ResPool=", applet.ViewPage);
			applet.CloseWindow();

			// Opening the type loads its category, so the component reports Water. Editing the
			// description renames the node, whose text is the code and the description.
			Assert.True(Trees.OnNode(applet, TREE, "TYPE_LEAK", "OnOpenRequestType").IsSuccess);
			IServiceRequestType leak = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");
			Assert.Equal("Water", leak.Category.CategoryName);
			leak.RequestDescription = "Leaking main";
			Assert.True(applet.RunRule("button1", "OnSaveRequestType").IsSuccess);
			Assert.NotNull(Trees.Node(applet, TREE, "LEAK - Leaking main"));

			// A second applet filters a fresh tree by text: "main" matches the new description, so
			// the renamed node appears in the filtered tree.
			VisualApplet search = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			search.Client.Values["ebSearchContent"] = "main";
			Assert.True(search.RunRule("button1", "OnSearch").IsSuccess);
			Assert.NotNull(Trees.Node(search, TREE, "LEAK - Leaking main"));

			string picked = null;
			VisualApplet lookup = null;
			// The lookup is a child applet whose callback receives the chosen values. The first
			// value, when present, is kept as the picked code, and "leak" goes to the lookup as
			// its argument.
			Assert.True(search.CallChildApplet("Welririx.CRM.RequestTypeLookupApplet", delegate(object[] values) { picked = values.Length > 0 ? (string)values[0] : null; return Core.Result.Success; }, "leak").IsSuccess);
			lookup = search.ActiveChild;
			Assert.True(lookup.LoadPage().IsSuccess);
			// A category node is not a type, so selecting it posts a message instead of returning
			// a code.
			lookup.Client.Values["trReqTypes"] = new TreeSelectionState(water);
			Assert.True(lookup.RunRule("button1", "OnSelect").IsSuccess);
			Assert.Equal("The selection is not valid. Select a request type from the tree.", lookup.Client.Messages.Last());
			// Selecting the type node by its TYPE_ ID passes its code, LEAK, to the callback.
			lookup.Client.Values["trReqTypes"] = new TreeSelectionState("TYPE_LEAK");
			Assert.True(lookup.RunRule("button1", "OnSelect").IsSuccess);
			Assert.Equal("LEAK", picked);
		}

		[Fact]
		public void ARequestTypeInUseIsNotDeleted()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			string parks = AddCategory(applet, "Root", "Parks");
			Assert.True(AddType(applet, parks, "TREE", "Fallen tree", true).IsSuccess);
			Assert.True(AddType(applet, parks, "GRASS", "Long grass", true).IsSuccess);
			// The dialog's type component is reused as a loader: set to the code TREE, LoadByID
			// fills it, including the key the request needs.
			IServiceRequestType tree = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");
			tree.RequestType = "TREE";
			Assert.True(tree.LoadByID().IsSuccess);
			// A service request saved against that key puts the type in use.
			ServiceRequest request = new ServiceRequest { CurrentUser = applet.CurrentUser };
			((ServiceRequestType)request.RequestType).RequestTypeKey = tree.RequestTypeKey;
			Assert.True(request.Add().IsSuccess);

			// Deleting the type in use posts a refusal and leaves its node. The unused GRASS type
			// in the same category is then deleted.
			Assert.True(Trees.OnNode(applet, TREE, "TYPE_TREE", "OnDeleteRequestType").IsSuccess);
			Assert.Equal("Cannot delete the selected request type. It is being used by the service requests.", applet.Client.Messages.Last());
			Assert.NotNull(Trees.Node(applet, TREE, "TREE - Fallen tree"));

			Assert.True(Trees.OnNode(applet, TREE, "TYPE_GRASS", "OnDeleteRequestType").IsSuccess);
			Assert.Null(Trees.Node(applet, TREE, "GRASS - Long grass"));
		}

		[Fact]
		public void ADeletedTypesMailingListAndImpactsGoWithIt()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			string streets = AddCategory(applet, "Root", "Streets");
			Assert.True(AddType(applet, streets, "GRAF", "Graffiti", true).IsSuccess);
			// The type is loaded and extended outside the applet: one mailing list entry and one
			// impact are added and stored with Update.
			ServiceRequestType graf = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = "GRAF" };
			Assert.True(graf.LoadByID().IsSuccess);
			((ServiceRequestTypeMailingList)graf.MailingList.NewItem()).Employee.EmployeeID = "jsmith";
			((ServiceRequestImpact)graf.Impacts.NewItem()).Code = "SAFETY";
			Assert.True(graf.Update().IsSuccess);

			// After the delete, a type added to the same category is loaded back and must come
			// with no mailing list entries and no impacts.
			Assert.True(Trees.OnNode(applet, TREE, "TYPE_GRAF", "OnDeleteRequestType").IsSuccess);
			Assert.True(AddType(applet, streets, "SIGN", "Damaged sign", true).IsSuccess);
			ServiceRequestType sign = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = "SIGN" };
			Assert.True(sign.LoadByID().IsSuccess);
			Assert.Equal(0, sign.MailingList.Count);
			Assert.Equal(0, sign.Impacts.Count);
		}

		[Fact]
		public void GlobalParametersAreSavedAndClearedWithTheDuplicateSearch()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			// button2 switches the tree page to the global settings page, whose controls are
			// filled only once LoadPage runs.
			Assert.True(applet.RunRule("button2", "OnEditGlobalSetting").IsSuccess);
			Assert.Equal("~/RequestTypeGlobalDef.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			// Values are posted in the form the page posts them: checkboxes as booleans and
			// numbers as text.
			applet.Client.Values["cbSearchDuplicateRequest"] = true;
			applet.Client.Values["cbSameRequestType"] = true;
			applet.Client.Values["cbLocalSearch"] = false;
			applet.Client.Values["ebCreatedInLastXMin"] = "30";
			applet.Client.Values["ebSearchRadius"] = "150";
			applet.Client.Values["cbNotifyCustomer"] = true;
			applet.Client.Values["ebGlobalCorrespondenceSetup"] = "";
			// the correspondence setup picked in its lookup; what was entered is kept across it
			Assert.True(applet.RunRule("btnCorrespondence", "OnGlobalCorrespondenceProcessSetupPopup").IsSuccess);
			VisualApplet lookup = applet.ActiveChild;
			Assert.True(lookup.LoadPage().IsSuccess);
			((GridState)lookup.Client.Values["gdRows"]).Select(1);
			Assert.True(lookup.RunRule("btnOK", "OnOK").IsSuccess);
			Assert.Equal("~/RequestTypeGlobalDef.aspx", applet.ViewPage);
			Assert.Equal("Standard letters", applet.Client.Values["ebGlobalCorrespondenceSetup"]);
			Assert.True(applet.RunRule("btnSave", "OnSaveGlobalSetting").IsSuccess);
			Assert.Equal("~/RequestTypes.aspx", applet.ViewPage);

			// A separate settings object reads back what was stored, so the checks see the
			// database rather than the page.
			ServiceRequestTypeGlobalSetting saved = new ServiceRequestTypeGlobalSetting { CurrentUser = applet.CurrentUser };
			Assert.True(saved.LoadGlobalSettingsInstance().IsSuccess);
			Assert.True(saved.CheckDuplicateRequest && saved.SameRequestType && saved.NotifyCustomerForSRProgress);
			Assert.Equal(30, saved.CreatedInLastXMin);
			Assert.Equal(150, saved.SearchRadius);
			Assert.Equal(2, saved.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey);

			// Turning the duplicate search off clears the fields that depend on it on save.
			// SameRequestType and CreatedInLastXMin come back false and 0 although they were not
			// touched, and the empty correspondence field saves as key 0.
			Assert.True(applet.RunRule("button2", "OnEditGlobalSetting").IsSuccess);
			applet.Client.Values["cbSearchDuplicateRequest"] = false;
			applet.Client.Values["ebGlobalCorrespondenceSetup"] = "";
			Assert.True(applet.RunRule("btnSave", "OnSaveGlobalSetting").IsSuccess);
			Assert.True(saved.LoadGlobalSettingsInstance().IsSuccess);
			Assert.False(saved.SameRequestType);
			Assert.Equal(0, saved.CreatedInLastXMin);
			Assert.Equal(0, saved.CorrespondenceProcessSetup.CorrespondenceProcessSetupKey);
		}

		[Fact]
		public void TheWizardMakesADetailPageThatThePopupReturns()
		{
			VisualApplet applet = OpenedType("Signs", "SIGN", "Sign down");
			IServiceRequestType sign = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");

			// An expire date of yesterday puts the type out of force, and the wizard will not
			// open. Resetting the date to DateTime.MinValue lets the wizard run.
			sign.ExpireDate = System.DateTime.Today.AddDays(-1);
			Assert.True(applet.RunRule("btnDetailPage", "OnPage").IsSuccess);
			Assert.Equal("Detail pages cannot be set up for a request type that is not in force.", applet.Client.Messages.Last());
			sign.ExpireDate = System.DateTime.MinValue;

			// The wizard closes itself after OK and stores the page under the CRM folder with an
			// .ascx ending. "SignDetail" therefore becomes "CRM/SignDetail.ascx", both on the type
			// and in its link row.
			CreateDetailPage(applet, "SignDetail");
			Assert.Null(applet.ActiveChild);
			Assert.Equal("CRM/SignDetail.ascx", sign.DetailPage);
			ServiceRequestTypeDetailPageCollection links = new ServiceRequestTypeDetailPageCollection { CurrentUser = applet.CurrentUser, ServiceRequestType = sign.RequestTypeKey };
			Assert.True(links.Load().IsSuccess);
			Assert.Equal("CRM/SignDetail.ascx", links[0].DetailPageKey.ClassName);
			Assert.True(links[0].DetailPageKey.AccessIDView.AccessId > 1);
			Assert.True(applet.RunRule("btnOK", "OnSaveRequestType").IsSuccess);

			object[] picked = null;
			// The popup's callback gets the chosen row: the class name without its ending, the
			// ending on its own, then the type key.
			Assert.True(applet.CallChildApplet("Welririx.CRM.RequestTypeDetailPagePopupApplet", delegate(object[] values) { picked = values; return Core.Result.Success; }).IsSuccess);
			VisualApplet popup = applet.ActiveChild;
			// An empty grid state is posted before LoadPage so the page has a grid to fill, and
			// row 0 is then picked.
			popup.Client.Values["DetailTypeGrid"] = new GridState("DetailTypeGrid", null);
			Assert.True(popup.LoadPage().IsSuccess);
			((GridState)popup.Client.Values["DetailTypeGrid"]).Select(0);
			Assert.True(popup.RunRule("btnSelect", "OnSelect").IsSuccess);
			Assert.Equal(new object[] { "CRM/SignDetail", "ascx" }, picked.Take(2));
			Assert.Equal(sign.RequestTypeKey, System.Convert.ToInt32(picked[2]));
		}

		/// <summary>The module's public check of a result: a failure is thrown with the message
		/// before its description; a success passes.</summary>
		[Fact]
		public void CheckResultThrowsAFailureWithItsMessageAndPassesASuccess()
		{
			// A success passes without throwing. For a failure, the exception message is the
			// description, a blank line and the result's message, and the result travels on the
			// exception with its code 7.
			WelririxErrorHandler.CheckResult(Core.Result.Success, "Saving the type");
			WelririxException thrown = Assert.Throws<WelririxException>(() =>
				WelririxErrorHandler.CheckResult(new Core.Result(7, Core.ResultSeverity.Error, "The code exists."), "Saving the type"));
			Assert.Equal("Saving the type\r\n\r\nThe code exists.", thrown.Message);
			Assert.Equal(7, thrown.Res.Code);
		}

		[Fact]
		public void TheWizardRemovesTheTypesDetailPage()
		{
			VisualApplet applet = OpenedType("Kerbs", "KERB", "Kerb broken");
			IServiceRequestType kerb = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");
			CreateDetailPage(applet, "KerbDetail");
			Assert.Null(applet.ActiveChild);
			Assert.True(applet.RunRule("btnDetailPage", "OnPage").IsSuccess);
			// Option "4" removes the page, and the wizard closes after Next without a second step.
			applet.ActiveChild.Client.Values["rbaCreateDetailPageOption"] = "4";
			Assert.True(applet.ActiveChild.RunRule("btnNext", "OnNext").IsSuccess);
			Assert.Null(applet.ActiveChild);
			// The type's detail page is cleared to an empty string, its link rows are gone, and no
			// detail page with that class name is left.
			Assert.Equal("", kerb.DetailPage);
			ServiceRequestTypeDetailPageCollection links = new ServiceRequestTypeDetailPageCollection { CurrentUser = applet.CurrentUser, ServiceRequestType = kerb.RequestTypeKey };
			links.Load();
			Assert.Empty(links.Items);
			DetailPageCollection pages = new DetailPageCollection { CurrentUser = applet.CurrentUser };
			pages.Load();
			Assert.DoesNotContain(pages.Items.Cast<DetailPage>(), page => page.ClassName == "CRM/KerbDetail.ascx");
		}

		[Fact]
		public void ADetailPageMadeBeforeANewTypeIsSavedIsLinkedToIt()
		{
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.RequestTypeApplet", "~/RequestTypes.aspx");
			string parks = AddCategory(applet, "Root", "Parks");
			// The type is filled in but not saved when the wizard runs, so it has no key yet. The
			// page made in between is linked once the save gives the type its key.
			Assert.True(Trees.OnNode(applet, TREE, parks, "OnCreateRequestType").IsSuccess);
			IServiceRequestType bench = (IServiceRequestType)applet.CompList.GetByID("ServiceRequestType");
			bench.RequestType = "BENCH";
			bench.RequestDescription = "Broken bench";
			bench.ValidOnWeekday = true;
			CreateDetailPage(applet, "BenchDetail");
			Assert.True(applet.RunRule("button1", "OnSaveRequestType").IsSuccess);

			// After the save the key is above 1, and both the link row and the type's own
			// DetailPage point at the new page.
			Assert.True(bench.RequestTypeKey > 1);
			ServiceRequestTypeDetailPageCollection links = new ServiceRequestTypeDetailPageCollection { CurrentUser = applet.CurrentUser, ServiceRequestType = bench.RequestTypeKey };
			Assert.True(links.Load().IsSuccess);
			Assert.Equal("CRM/BenchDetail.ascx", links[0].DetailPageKey.ClassName);
			ServiceRequestType saved = new ServiceRequestType { CurrentUser = applet.CurrentUser, RequestType = "BENCH" };
			Assert.True(saved.LoadByID().IsSuccess);
			Assert.Equal("CRM/BenchDetail.ascx", saved.DetailPage);
		}

		/// <summary>
		/// The pages the type dialog's Detail pages tab lists, opened as its page opens it: the tab's
		/// rule runs unless the window shows the tab already.
		/// </summary>
		static string[] DetailPages(VisualApplet applet)
		{
			// The grid is posted only once the tab is shown, so the tab's rule runs first when the
			// client does not have the tab.
			if (!applet.Client.Tabs.ContainsKey("tabPage3"))
				Assert.True(applet.RunRule("tabPage3", "SwapDetails", "tabPage3").IsSuccess);
			GridState grid = (GridState)applet.Client.Values["detailListGrid"];
			// Reads the gridClassName cell of each row in order and turns each into text.
			return Enumerable.Range(0, grid.Data.Count).Select(i => System.Convert.ToString(grid.Row(i).Cells["gridClassName"].Value)).ToArray();
		}

		[Fact]
		public void ATypesDetailPagesTabListsItsOwnPagesAfterAnotherTypesDialog()
		{
			VisualApplet applet = OpenedType("Closures", "TMPC", "Temporary closure");
			// An empty grid state is posted so the Detail pages tab has a grid to fill.
			applet.Client.Values["detailListGrid"] = new GridState("detailListGrid", null);
			CreateDetailPage(applet, "TempCDetails");
			Assert.Equal(new[] { "CRM/TempCDetails.ascx" }, DetailPages(applet));
			applet.CloseWindow();

			// A new type dialog under Root must start with an empty list, not with the pages of
			// the type shown before it.
			Assert.True(Trees.OnNode(applet, TREE, "Root", "OnCreateRequestType").IsSuccess);
			Assert.Empty(DetailPages(applet));
		}
	}
}
