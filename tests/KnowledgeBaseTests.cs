/*
 * Drives the knowledge base applets through their pages the way a user would: the tree page for
 * categories and entries, the setup page for one entry opened by its key, and the search pages
 * with their grids. The static helpers pair a rule with the view page it should leave behind, and
 * return either a node ID or a sorted list of cell values so each test can assert plainly. All
 * tests of the class share one fixture database. For that reason NewEntry reuses categories by
 * name, and the two custom search tests confine themselves to their own category through the
 * ebGroup field.
 */
using System.Linq;
using Welririx.Search;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Xunit;

namespace Welririx.CRM.Tests
{
	/// <summary>The knowledge base: built on its tree, an entry edited by key, searched and read.</summary>
	public class KnowledgeBaseTests : IClassFixture<FreshDatabase>
	{
		/// <summary>
		/// Shared by every test in the class through IClassFixture, so rows added by one test stay
		/// in the database for the next.
		/// </summary>
		readonly FreshDatabase m_Database;

		public KnowledgeBaseTests(FreshDatabase database)
		{
			m_Database = database;
		}

		/// <summary>
		/// The page's tree.
		/// </summary>
		const string TREE = "trKBGroups";

		/// <summary>Saves a category made (or renamed) on a node through its dialog.</summary>
		static string SaveCategory(VisualApplet applet, string nodeId, string rule, string name)
		{
			// OnNode selects the node before running the rule, so the rule acts on it; the rule
			// must switch to the category dialog before the name can be set there.
			Assert.True(Trees.OnNode(applet, TREE, nodeId, rule).IsSuccess);
			Assert.Equal("~/KnowledgeBaseCategoryDef.aspx", applet.ViewPage);
			((IKnowledgeBaseCategory)applet.CompList.GetByID("KnowledgeBaseCategory")).CategoryName = name;
			// A return to the tree page means the save went through. Staying on the dialog, as
			// with a duplicate name, makes the helper return null and leaves the dialog open for
			// the caller to close.
			Assert.True(applet.RunRule("button1", "OnSaveCategory").IsSuccess);
			TreeNodeWeb node = applet.ViewPage == "~/KnowledgeBaseTree.aspx" ? Trees.Node(applet, TREE, name) : null;
			return node == null ? null : node.ID;
		}

		/// <summary>Makes an entry in a category through the entry dialog: a text, or a location.</summary>
		static string AddEntry(VisualApplet applet, string categoryId, string description, Type type, string data)
		{
			// Creating an entry is offered on a category node and opens the setup dialog, whose
			// page is loaded before the type dropdown is read.
			Assert.True(Trees.OnNode(applet, TREE, categoryId, "OnCreateNewKB").IsSuccess);
			Assert.Equal("~/KnowledgeBaseSetup.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			// A new entry starts as a Document, as the posted dropdown value shows once it is
			// parsed into the Type enum.
			Assert.Equal(Type.Document, System.Enum.Parse(typeof(Type), (string)applet.Client.Values["ddbKBType"]));
			IKnowledgeBase entry = (IKnowledgeBase)applet.CompList.GetByID("KnowledgeBase");
			entry.Description = description;
			entry.Type = type;
			// OnTypeChange runs after the type is set so the page swaps its controls: the text
			// editor for Text, the location box and its buttons for the other types, as the Shown
			// checks expect.
			Assert.True(applet.RunRule("ddbKBType", "OnTypeChange").IsSuccess);
			if (type == Type.Text)
				entry.Text = data;
			else
			{
				// The location goes through the posted box and its validation rule, and whatever
				// the box holds afterwards becomes AttachedData; a posted \manuals\potholes.pdf is
				// read back from the table as KnowledgeBase/manuals/potholes.pdf.
				applet.Client.Values["ebLocation"] = data;
				Assert.True(applet.RunRule("ebLocation", "OnValidateLocation").IsSuccess);
				entry.AttachedData = (string)applet.Client.Values["ebLocation"];
			}
			// As with categories, only a save that returns to the tree yields the new node's ID,
			// which is TYPE_ followed by the entry's key; a rejected save gives null.
			Assert.True(applet.RunRule("button1", "OnSaveKnowledgeBase").IsSuccess);
			TreeNodeWeb node = applet.ViewPage == "~/KnowledgeBaseTree.aspx" ? Trees.Node(applet, TREE, description) : null;
			return node == null ? null : node.ID;
		}

		/// <summary>
		/// Reads the control's visible attribute on the client; any value other than a boxed true
		/// counts as hidden.
		/// </summary>
		static bool Shown(VisualApplet applet, string id)
		{
			object visible = applet.Client.Attributes(id)["visible"];
			return visible is bool && (bool)visible;
		}

		/// <summary>An entry made straight in the table, in a category made on the tree.</summary>
		int NewEntry(string category, string description, Type type, string data)
		{
			// Bypasses the pages so a test can start from known rows, using the user of a fresh
			// session.
			Core.Users.User user = m_Database.NewSession().User;
			KnowledgeBaseCategory folder = new KnowledgeBaseCategory { CurrentUser = user, CategoryName = category };
			// The category is loaded by name first and added under the category with key 1 only
			// when the load fails or finds no row, so repeated calls with one name, such as Lights
			// three times, share a single category.
			if (!folder.LoadByID().IsSuccess || !folder.IsLoaded)
			{
				folder.ParentCategory.CategoryKey = 1;
				Assert.True(folder.Add().IsSuccess);
			}
			KnowledgeBase entry = new KnowledgeBase { CurrentUser = user, Description = description, Type = type };
			entry.Category.CategoryKey = folder.CategoryKey;
			// Text entries keep their content in Text; every other type keeps its location in
			// AttachedData, stored exactly as given because the setup page's validation is not
			// involved.
			if (type == Type.Text)
				entry.Text = data;
			else
				entry.AttachedData = data;
			Assert.True(entry.Add().IsSuccess);
			// The key is read after Add, which sets it for the new row.
			return entry.KnowledgeBaseKey;
		}

		static string[] Rows(VisualApplet applet, string gridId, string column)
		{
			// Returns an empty array when the grid has no data yet. Otherwise it returns each
			// row's cell in the column as a string, sorted so that assertions do not depend on the
			// order the query returns.
			GridState grid = (GridState)applet.Client.Values[gridId];
			return grid.Data == null ? new string[0] : Enumerable.Range(0, grid.Data.Rows.Count).Select(i => System.Convert.ToString(grid.Row(i).Cells[column].Value)).OrderBy(t => t).ToArray();
		}

		/// <summary>Searches with the option and keywords the page posts; the rows found, by a column.</summary>
		static string[] Search(VisualApplet applet, string rule, string option, string keywords, string column)
		{
			// The search rule reads the option and the keywords from the posted values, so both
			// are set before the button's rule runs.
			applet.Client.Values["ddbOptions"] = option;
			applet.Client.Values["ebKeywords"] = keywords;
			Assert.True(applet.RunRule("btnSearch", rule).IsSuccess);
			return Rows(applet, "gdKnowledgeBase", column);
		}

		/// <summary>Ticks a row of the result grid, alone, and opens it.</summary>
		static void Open(VisualApplet applet, int row)
		{
			GridState grid = (GridState)applet.Client.Values["gdKnowledgeBase"];
			// The selection is cleared first so only the given row is ticked; the index follows
			// the grid's own row order, not the sorted order Rows returns.
			grid.SelectedRows.Clear();
			grid.Select(row);
			Assert.True(applet.RunRule("btnSelect", "OnKBSelection").IsSuccess);
		}

		[Fact]
		public void TheKnowledgeBaseIsBuiltOnItsTree()
		{
			// The applet must open on the tree page and load it before any node rule can run.
			VisualApplet applet = Trees.Open(m_Database, "Welririx.CRM.KnowledgeBaseApplet", "~/KnowledgeBaseTree.aspx");
			// Root is the tree's top node ID; a saved category comes back as its new node's ID.
			string roads = SaveCategory(applet, "Root", "OnAddCategory", "Roads");
			Assert.NotNull(roads);
			Assert.Contains(Trees.Node(applet, TREE, "Roads").ContextMenu, command => command.Rule == "OnCreateNewKB");
			// A second Roads under Root is refused: the dialog stays open, null comes back and the
			// message is the last one shown. CloseWindow then returns to the tree so the following
			// node rules run there.
			Assert.Null(SaveCategory(applet, "Root", "OnAddCategory", "Roads"));
			Assert.Equal("Category name already exists.", applet.Client.Messages.Last());
			applet.CloseWindow();
			string potholes = SaveCategory(applet, roads, "OnAddCategory", "Potholes");
			// Renaming through OnUpdateCategory keeps the node's ID.
			Assert.Equal(potholes, SaveCategory(applet, potholes, "OnUpdateCategory", "Pot holes"));

			string manual = AddEntry(applet, potholes, "Pothole repair manual", Type.Document, @"\manuals\potholes.pdf");
			Assert.StartsWith("TYPE_", manual);
			// A Document entry shows the open-file button and hides the text editor.
			Assert.True(Shown(applet, "btnOpenFile") && !Shown(applet, "htmText"));
			string page = AddEntry(applet, potholes, "Pothole page", Type.Html, "http://roads.example/potholes");
			Assert.True(Shown(applet, "btnOpenURL"));
			Assert.NotNull(AddEntry(applet, potholes, "Pothole photo", Type.Image, "photos/pothole.jpg"));
			string script = AddEntry(applet, potholes, "Pothole script", Type.Text, "Ask where the pothole is.");
			Assert.True(Shown(applet, "htmText") && !Shown(applet, "ebLocation"));
			// The description check ignores letter case and category: POTHOLE PAGE is refused
			// under Roads while Pothole page exists under Pot holes.
			Assert.Null(AddEntry(applet, roads, "POTHOLE PAGE", Type.Html, "x"));
			Assert.Equal("The description already exists.", applet.Client.Messages.Last());
			applet.CloseWindow();

			// Substring(5) drops the five characters of the TYPE_ prefix, leaving the key the row
			// is loaded by.
			KnowledgeBase saved = new KnowledgeBase { CurrentUser = applet.CurrentUser, KnowledgeBaseKey = int.Parse(manual.Substring(5)) };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal("KnowledgeBase/manuals/potholes.pdf", saved.AttachedData);
			// The entry reports the category's renamed name.
			Assert.Equal("Pot holes", saved.Category.CategoryName);

			// OnOpenKB on an entry node opens its dialog, which is loaded before its component is
			// read; saving a new description renames the node on the tree.
			Assert.True(Trees.OnNode(applet, TREE, script, "OnOpenKB").IsSuccess);
			Assert.True(applet.LoadPage().IsSuccess);
			IKnowledgeBase entry = (IKnowledgeBase)applet.CompList.GetByID("KnowledgeBase");
			Assert.Equal("Ask where the pothole is.", entry.Text);
			entry.Description = "Pothole call script";
			Assert.True(applet.RunRule("button1", "OnSaveKnowledgeBase").IsSuccess);
			Assert.NotNull(Trees.Node(applet, TREE, "Pothole call script"));

			// A category that still holds entries is kept; the rule still succeeds and only shows
			// the message.
			Assert.True(Trees.OnNode(applet, TREE, potholes, "OnDeleteCategory").IsSuccess);
			Assert.Equal("Remove the children nodes before deleting this category.", applet.Client.Messages.Last());
			Assert.True(Trees.OnNode(applet, TREE, page, "OnDeleteKB").IsSuccess);
			Assert.Null(Trees.Node(applet, TREE, "Pothole page"));
			// An empty category, made just for this step, is deleted and its node leaves the tree.
			string bridges = SaveCategory(applet, roads, "OnAddCategory", "Bridges");
			Assert.True(Trees.OnNode(applet, TREE, bridges, "OnDeleteCategory").IsSuccess);
			Assert.Null(Trees.Node(applet, TREE, "Bridges"));

			// A second applet opened on the tree applies the ebSearchContent filter: the renamed
			// script entry matches the word script, the photo does not.
			VisualApplet search = Trees.Open(m_Database, "Welririx.CRM.KnowledgeBaseApplet", "~/KnowledgeBaseTree.aspx");
			search.Client.Values["ebSearchContent"] = "script";
			Assert.True(search.RunRule("button1", "OnSearch").IsSuccess);
			Assert.NotNull(Trees.Node(search, TREE, "Pothole call script"));
			Assert.Null(Trees.Node(search, TREE, "Pothole photo"));
		}

		[Fact]
		public void AnEntryIsEditedByItsKey()
		{
			int key = NewEntry("Water", "Hydrant map", Type.Html, "http://water.example/hydrants");
			// The setup applet is opened directly with the key as its argument, not from the tree.
			VisualApplet applet = m_Database.NewSession().Create("Welririx.CRM.KnowledgeBaseSetupApplet");
			Assert.True(applet.Open(key.ToString()).IsSuccess);
			applet.VContext.Page = applet.Page;
			Assert.Equal("~/KnowledgeBaseSetup.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			// An Html entry shows the open-URL button and hides the open-file one.
			Assert.True(Shown(applet, "btnOpenURL") && !Shown(applet, "btnOpenFile"));
			IKnowledgeBase entry = (IKnowledgeBase)applet.CompList.GetByID("KnowledgeBase");
			Assert.Equal("Water", entry.Category.CategoryName);

			entry.Type = Type.Document;
			Assert.True(applet.RunRule("ddbKBType", "OnTypeChange").IsSuccess);
			Assert.True(Shown(applet, "btnOpenFile") && !Shown(applet, "btnOpenURL"));
			// A location with mixed slashes is validated and then opened: the browser is sent to
			// KnowledgeBase/maps/hydrants.pdf, the same form that is saved.
			applet.Client.Values["ebLocation"] = @"/maps\hydrants.pdf";
			Assert.True(applet.RunRule("ebLocation", "OnValidateLocation").IsSuccess);
			entry.AttachedData = (string)applet.Client.Values["ebLocation"];
			Assert.True(applet.RunRule("btnOpenFile", "OnOpenLocation").IsSuccess);
			Assert.Equal("KnowledgeBase/maps/hydrants.pdf", applet.Client.Browsers.Last());
			entry.Description = "Hydrant map (PDF)";
			Assert.True(applet.RunRule("button1", "OnSaveKnowledgeBase").IsSuccess);
			// When opened directly, the applet closes after a save instead of returning to a tree.
			Assert.True(applet.IsClosed);

			KnowledgeBase saved = new KnowledgeBase { CurrentUser = applet.CurrentUser, KnowledgeBaseKey = key };
			Assert.True(saved.LoadByKey().IsSuccess);
			Assert.Equal("Hydrant map (PDF)", saved.Description);
			Assert.Equal(Type.Document, saved.Type);
			Assert.Equal("KnowledgeBase/maps/hydrants.pdf", saved.AttachedData);
		}

		[Fact]
		public void ArticlesAreSearchedAndReadWithTheirViewsCounted()
		{
			// All three entries share the Lights category; the text entry ends with a script
			// element.
			int outage = NewEntry("Lights", "Street light out", Type.Text, "Ask for the pole number.<script>alert(1)</script>");
			int schedule = NewEntry("Lights", "Street light schedule", Type.Document, "KnowledgeBase/lights.pdf");
			NewEntry("Lights", "Lamp post knocked down", Type.Image, "KnowledgeBase/lamp.jpg");
			VisualApplet applet = m_Database.NewSession().Create("Welririx.CRM.SearchKnowledgeBaseApplet");
			Assert.True(applet.Open().IsSuccess);
			applet.VContext.Page = applet.Page;
			Assert.Equal("~/SearchKnowledgeBase.aspx", applet.ViewPage);
			Assert.True(applet.LoadPage().IsSuccess);
			// The result grid is posted empty, keyed on KBKEY, before any search runs.
			applet.Client.Values["gdKnowledgeBase"] = new GridState("gdKnowledgeBase", null) { KeyColumn = "KBKEY" };

			// AND with light street needs both words, so both street light entries match; OR with
			// lamp, schedule takes either word; ALL with light out brings only Street light out.
			Assert.Equal(new[] { "Street light out", "Street light schedule" }, Search(applet, "OnSearchKB", "AND", "light street", "KBDESC"));
			Assert.Equal(new[] { "Lamp post knocked down", "Street light schedule" }, Search(applet, "OnSearchKB", "OR", "lamp, schedule", "KBDESC"));
			Assert.Equal(new[] { "Street light out" }, Search(applet, "OnSearchKB", "ALL", "light out", "KBDESC"));

			// After that search one row remains, so row 0 is the text entry. It opens on the text
			// page, and its Text no longer holds the script element.
			Open(applet, 0);
			Assert.Equal("~/KnowledgeBaseText.aspx", applet.ViewPage);
			Assert.Equal("Ask for the pole number.", ((IKnowledgeBase)applet.CompList.GetByID("KnowledgeBase")).Text);
			Assert.True(applet.CloseWindow().IsSuccess);
			Open(applet, 0);
			KnowledgeBase read = new KnowledgeBase { CurrentUser = applet.CurrentUser, KnowledgeBaseKey = outage };
			Assert.True(read.LoadByKey().IsSuccess);
			// Two opens of the entry give a stored view count of 2.
			Assert.Equal(2, read.ViewCount);
			Assert.True(applet.CloseWindow().IsSuccess);

			// A Document entry has no page of its own: opening it sends the browser to its
			// location, and the view stays on the search page.
			Assert.Equal(new[] { "Street light schedule" }, Search(applet, "OnSearchKB", "ALL", "schedule", "KBDESC"));
			Open(applet, 0);
			Assert.Equal("KnowledgeBase/lights.pdf", applet.Client.Browsers.Last());
			Assert.Equal("~/SearchKnowledgeBase.aspx", applet.ViewPage);

			// A search with no match gives an empty list, whether the grid ends with no data or
			// with no rows.
			Assert.Empty(Search(applet, "OnSearchKB", "ALL", "snow", "KBDESC"));
		}

		/// <summary>A search applet's page as its markup sets it up: the search control's grid.</summary>
		SearchApplet OpenSearch(string moniker, params GridColumn[] columns)
		{
			// Builds the state the CustomSearch markup would give: a result grid keyed on the
			// entry key, with a description column and any extra columns, the grid named as the
			// search grid, and an ebGroup field bound to the category name. The page is loaded
			// only after all of this is posted.
			SearchApplet applet = (SearchApplet)m_Database.NewSession().Create(moniker);
			Assert.True(applet.Open().IsSuccess);
			Assert.Equal("~/CustomSearch.aspx", applet.ViewPage);
			GridState grid = new GridState("gdKnowledgeBase", null) { KeyColumn = "KnowledgeBase.KnowledgeBaseKey", Prefix = "CRM" };
			grid.Columns.Add(new GridColumn("gcDescription", "Description", "KnowledgeBase.Description"));
			grid.Columns.AddRange(columns);
			applet.Client.Values["gdKnowledgeBase"] = grid;
			applet.Client.SearchGrid = "gdKnowledgeBase";
			applet.Client.SearchFields["ebGroup"] = new SearchField { CommonID = "KnowledgeBase.Category.CategoryName" };
			Assert.True(applet.LoadPage().IsSuccess);
			return applet;
		}

		[Fact]
		public void TheSearchGridFindsByTypePickedInItsPopupAndByKeywords()
		{
			NewEntry("Parks", "Tree fell on path", Type.Text, "Ask which path.");
			NewEntry("Parks", "Tree planting guide", Type.Document, "KnowledgeBase/trees.pdf");
			NewEntry("Parks", "Path closures", Type.Html, "http://parks.example/paths");
			NewEntry("Parks", "Bench repair", Type.Document, "KnowledgeBase/bench.pdf");
			// gcTypeText has a header but no bound field, and gcType is bound to the entry's type;
			// the text of the type column is read back below.
			SearchApplet applet = OpenSearch("Welririx.CRM.KnowledgeBaseLookupApplet", new GridColumn("gcTypeText", "Type", null), new GridColumn("gcType", null, "KnowledgeBase.Type"));

			applet.Client.Values["ebGroup"] = "Parks";
			// The type popup opens over the search page. Its grid is posted with four types, and
			// row 3, Text, is ticked before OnTypeSelect copies it into ebType on the search page.
			Assert.True(applet.RunRule("btnType", "OnOpenTypePopup").IsSuccess);
			Assert.Equal("~/KnowledgeBaseLookupPopup.aspx", applet.ViewPage);
			applet.Client.Values["gdType"] = new GridState("gdType", new System.Data.DataTable { Columns = { "gcType" }, Rows = { { "Document" }, { "HTML" }, { "Image" }, { "Text" } } });
			((GridState)applet.Client.Values["gdType"]).Select(3);
			Assert.True(applet.RunRule("btnSelect", "OnTypeSelect").IsSuccess);
			Assert.Equal("~/CustomSearch.aspx", applet.ViewPage);
			Assert.Equal("Text", applet.Client.Values["ebType"]);

			// With Text in ebType and no keywords, ALL finds only the Parks text entry, and its
			// gcTypeText cell shows Text.
			Assert.Equal(new[] { "Tree fell on path" }, Search(applet, "PerformSearch", "ALL", "", "KnowledgeBase.Description"));
			Assert.Equal("Text", Rows(applet, "gdKnowledgeBase", "gcTypeText").Single());

			// With the type cleared, AND needs both path and tree, while OR with the same words
			// also brings Path closures and Tree planting guide; Bench repair matches neither
			// word.
			applet.Client.Values["ebType"] = "";
			Assert.Equal(new[] { "Tree fell on path" }, Search(applet, "PerformSearch", "AND", "path tree", "KnowledgeBase.Description"));
			Assert.Equal(new[] { "Path closures", "Tree fell on path", "Tree planting guide" }, Search(applet, "PerformSearch", "OR", "path tree", "KnowledgeBase.Description"));
			Assert.DoesNotContain("Bench repair", Search(applet, "PerformSearch", "OR", "path, tree", "KnowledgeBase.Description"));
			Assert.Equal(new[] { "Tree planting guide" }, Search(applet, "PerformSearch", "ALL", "planting guide", "KnowledgeBase.Description"));
		}

		[Fact]
		public void TheEmbeddedSearchMatchesExactlyAnyOrNone()
		{
			NewEntry("Snow", "Snow plow route", Type.Document, "KnowledgeBase/plow.pdf");
			NewEntry("Snow", "Salt bins", Type.Html, "http://snow.example/salt");
			NewEntry("Snow", "Icy sidewalk", Type.Text, "Ask for the address.");
			SearchApplet applet = OpenSearch("Welririx.CRM.CRMKnowledgeBaseSearchApplet");
			// Every search below is confined to the Snow category through ebGroup.
			applet.Client.Values["ebGroup"] = "Snow";

			// ExactMatch keeps word order: plow route matches, route plow finds nothing; AnyMatch
			// takes either word, and NotContain keeps only the entry that holds neither.
			Assert.Equal(new[] { "Snow plow route" }, Search(applet, "PerformSearch", "ExactMatch", "plow route", "KnowledgeBase.Description"));
			Assert.Empty(Search(applet, "PerformSearch", "ExactMatch", "route plow", "KnowledgeBase.Description"));
			Assert.Equal(new[] { "Salt bins", "Snow plow route" }, Search(applet, "PerformSearch", "AnyMatch", "plow, salt", "KnowledgeBase.Description"));
			Assert.Equal(new[] { "Icy sidewalk" }, Search(applet, "PerformSearch", "NotContain", "plow, salt", "KnowledgeBase.Description"));
		}
	}
}
