// Plain stand-ins for the other modules' applets that the CRM module opens as children, one class
// per kind, mapped from their monikers (Monikers.Create): a lookup lists a table and returns the
// key and text of the row the user ticks; a create wizard asks for a name and returns it; an
// editor shows what it would edit and returns nothing. They show the page StandIn.aspx.
using System.Collections.Generic;
using System.Data;
using Welririx.Core;
using Welririx.UI.Web.Controls;

namespace Welririx.UI.Web.StandIns
{
	public abstract class StandInApplet : ChildVisualApplet
	{
		/// <summary>The stand-ins by moniker: the kind, and for a lookup its table, key and text columns.</summary>
		internal static readonly Dictionary<string, string[]> Kinds = new Dictionary<string, string[]>
		{
			{ "Welririx.Core.Correspondence.CorrespondenceSetupLookupApplet", new[] { "Lookup", "CORRSETUP", "SETUPKEY", "NAME" } },
			{ "Welririx.Resources.EmployeeEmailLookupApplet", new[] { "Lookup", "EMPLOYEE", "EMPID", "EMPLAST" } },
			{ "Welririx.WorkManagement.ActivityDefnPopupApplet", new[] { "Lookup", "ACTIVITY", "CODE", "CODE" } },
			{ "Welririx.WorkManagement.StandardWorkOrderPopupApplet", new[] { "Lookup", "SWO", "SWOKEY", "NAME" } },
			{ "Welririx.Core.AgencyUtils.CreateDetailPageWizard", new[] { "Create" } },
			{ "Welririx.Content.Editor.PageEditorApplet", new[] { "Editor" } },
		};

		internal static StandInApplet Create(string moniker)
		{
			string[] kind;
			if (!Kinds.TryGetValue(moniker, out kind))
				return null;
			StandInApplet applet = kind[0] == "Lookup" ? new LookupStandIn() : kind[0] == "Create" ? (StandInApplet)new CreateStandIn() : new EditorStandIn();
			applet.Kind = kind;
			return applet;
		}

		protected string[] Kind { get; private set; }
		protected object[] Arguments { get; private set; }

		protected abstract string Prompt { get; }

		public Result InitView(params object[] args)
		{
			Arguments = args ?? new object[0];
			return OpenModalWindow(PagePath + "/StandIn.aspx", 400, 300, Prompt);
		}

		protected override Result InitialLoad()
		{
			return SetControlValue("lblPrompt", Prompt);
		}

		public Result OnCancel()
		{
			return CloseModalView();
		}
	}

	public class LookupStandIn : StandInApplet
	{
		protected override string Prompt { get { return "Tick one row of " + Kind[1] + "."; } }

		protected override Result InitialLoad()
		{
			DataTable rows = CurrentUser.GetProvider().Select("SELECT " + Kind[2] + " AS \"Key\", " + Kind[3] + " AS \"Text\" FROM " + Kind[1], null);
			GridState grid = GetControlValue("gdRows") as GridState ?? new GridState("gdRows", null);
			Page.Values["gdRows"] = grid;
			grid.KeyColumn = "Key";
			grid.AddData(rows);
			return base.InitialLoad();
		}

		/// <summary>Returns the key and text of the ticked row.</summary>
		public Result OnOK()
		{
			GridState grid = GetControlValue("gdRows") as GridState;
			if (grid == null || grid.SelectedRows.Count == 0)
				return OpenMessageBox("Tick a row.");
			return CloseModalView(grid.SelectedRows[0].Key, grid.SelectedRows[0].Cells["Text"].Value);
		}
	}

	/// <summary>The page wizard: (title, moniker, search applet, folder) in, (folder + name, "ascx") out.</summary>
	public class CreateStandIn : StandInApplet
	{
		protected override string Prompt { get { return Arguments.Length > 0 ? Arguments[0] + ": name of the new page" : "Name"; } }

		public Result OnOK()
		{
			string name = (GetControlValue("ebValue") as string ?? "").Trim();
			if (name == "")
				return OpenMessageBox("Enter a name.");
			return CloseModalView((Arguments.Length > 3 ? Arguments[3] : "") + name, "ascx");
		}
	}

	/// <summary>The page editor: it shows the page it was asked to edit; OK closes.</summary>
	public class EditorStandIn : StandInApplet
	{
		protected override string Prompt { get { return "Page " + (Arguments.Length > 1 ? Arguments[1] : "") + " (the page editor is not part of this module)."; } }

		public Result OnOK()
		{
			return CloseModalView();
		}
	}

	/// <summary>The page of the stand-ins.</summary>
	public class StandInPage : Controls.Page
	{
	}
}
