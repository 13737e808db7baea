// Plain stand-ins for the other modules' applets that the CRM module opens as children, one class
// per kind, mapped from their monikers (Monikers.Create): a lookup lists a table and returns the
// key and text of the row the user ticks; a create wizard asks for a name and returns it; a
// create-applet answers with its module's licence refusal and adds nothing; an editor shows what
// it would edit and returns nothing. They show the page StandIn.aspx.
using System;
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
			{ "Welririx.Billing.AccountNumberPopupApplet", new[] { "LookupGrid", "ACCOUNT", "ACCTKEY", "ACCTNO" } },
			{ "Welririx.Core.AgencyUtils.CreateDetailPageWizard", new[] { "Create" } },
			{ "Welririx.Content.Editor.PageEditorApplet", new[] { "Editor" } },
			{ "Welririx.Resources.ContactControlApplet", new[] { "Contact" } },
			{ "Welririx.Resources.ContactDisableCanEditApplet", new[] { "ContactView" } },
			{ "Welririx.Property.AddressFullApplet", new[] { "Address" } },
			{ "Welririx.ResourcesManager.Scheduling.ScheduleRequestApplet", new[] { "Schedule" } },
			{ "Welririx.CRM.InspectionLogApplet.GenericLookup", new[] { "LookupGrid", "SRLOGTYPE", "CODE", "DESCRIPTION" } },
			{ "Welririx.WorkManagement.CreateWorkOrderApplet", new[] { "CreateFor", "Welririx.WorkManagement.WorkOrder", "Work Management", "work order" } },
			{ "Welririx.CDR.CodeEnforcement.CreateCodeEnforcementApplet", new[] { "CreateFor", "Welririx.CDR.CodeEnforcement.Case", "CDR Code Enforcement", "case" } },
			{ "Welririx.AssetManagement.AssetCreateInspectionApplet", new[] { "CreateFor", "Welririx.AssetManagement.AssetInspection", "Asset Management", "asset inspection" } },
			{ "Welririx.Billing.AddOneoffChargeApplet", new[] { "CreateFor", "Welririx.Billing.OneoffCharge", "Billing", "one-off charge" } },
		};

		internal static VisualApplet Create(string moniker)
		{
			string[] kind;
			if (!Kinds.TryGetValue(moniker, out kind))
				return null;
			if (kind[0] == "Contact")
				return new ContactControlStandIn();
			if (kind[0] == "ContactView")
				return new ContactViewStandIn();
			if (kind[0] == "Address")
				return new AddressControlStandIn();
			StandInApplet applet;
			if (kind[0].StartsWith("Lookup"))
			{
				applet = new LookupStandIn();
			}
			else if (kind[0] == "Create")
			{
				applet = new CreateStandIn();
			}
			else if (kind[0] == "CreateFor")
			{
				applet = new CreateForStandIn();
			}
			else if (kind[0] == "Schedule")
			{
				applet = new ScheduleStandIn();
			}
			else
			{
				applet = new EditorStandIn();
			}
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

		/// <summary>Closes the window without calling back its opener: the page below comes back as it was.</summary>
		public Result OnCancel()
		{
			return CloseModalView(false);
		}
	}

	public class LookupStandIn : StandInApplet
	{
		protected override string Prompt { get { return "Tick one row of " + Kind[1] + "."; } }

		protected override Result InitialLoad()
		{
			DataTable rows = CurrentUser.GetProvider().Select("SELECT " + Kind[2] + " AS \"Key\", " + Kind[3] + " AS \"Text\" FROM " + Kind[1], null);
			GridState grid = GetControlValue("gdRows") as GridState ?? new GridState("gdRows", null);
			Client.Values["gdRows"] = grid;
			grid.KeyColumn = "Key";
			grid.AddData(rows);
			return base.InitialLoad();
		}

		/// <summary>Returns the key and text of the ticked row, or the grid itself for the lookups
		/// whose callers read it (kind LookupGrid).</summary>
		public Result OnOK()
		{
			GridState grid = GetControlValue("gdRows") as GridState;
			if (grid == null || grid.SelectedRows.Count == 0)
				return OpenMessageBox("Tick a row.");
			if (Kind[0] == "LookupGrid")
				return CloseModalView(grid);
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

	/// <summary>The resource scheduler: (request or its number) in; it books an employee for the
	/// request and returns (start, completion, employee id).</summary>
	public class ScheduleStandIn : StandInApplet
	{
		object RequestNumber
		{
			get
			{
				Welririx.Core.Business.IComponent request = Arguments[0] as Welririx.Core.Business.IComponent;
				if (request != null)
					return request.PrimaryKey;
				return Arguments[0];
			}
		}

		protected override string Prompt { get { return "Book an employee for request " + RequestNumber + ": employee id, start, completion (yyyy-MM-dd HH:mm), separated by commas"; } }

		public Result OnOK()
		{
			string[] parts = (GetControlValue("ebValue") as string ?? "").Split(',');
			DateTime start, end;
			if (parts.Length != 3 || !DateTime.TryParse(parts[1], out start) || !DateTime.TryParse(parts[2], out end))
				return OpenMessageBox("Enter an employee id, a start and a completion.");
			ResourcesManager.Scheduling.EmployeeSchedule booking = new ResourcesManager.Scheduling.EmployeeSchedule { CurrentUser = CurrentUser, ScheduledStartDateTime = start, ScheduledCompletionDateTime = end };
			booking.ServiceRequestNumber.PrimaryKey = Converter.CastToInt(RequestNumber);
			booking.Employee.EmployeeID = parts[0].Trim();
			Result result = booking.Add();
			return result.IsSuccess ? CloseModalView(start, end, parts[0].Trim()) : result;
		}
	}

	/// <summary>A create-applet of another module: (request or its number, …) in, or for a charge
	/// (account key, request number, …). It asks, then answers with its module's licence refusal
	/// (Kind[2]) and adds nothing.</summary>
	public class CreateForStandIn : StandInApplet
	{
		bool IsCharge { get { return Kind[1] == "Welririx.Billing.OneoffCharge"; } }

		Welririx.Core.Business.IComponent Request
		{
			get
			{
				Welririx.Core.Business.IComponent request = Arguments.Length > 0 ? Arguments[0] as Welririx.Core.Business.IComponent : null;
				if (request != null)
					return request;
				request = (Welririx.Core.Business.IComponent)Monikers.Create("Welririx.CRM.ServiceRequest");
				request.CurrentUser = CurrentUser;
				request.PrimaryKey = Arguments[IsCharge ? 1 : 0];
				return request;
			}
		}

		protected override string Prompt { get { return "Create a " + Welririx.Core.Business.Moniker.GetCompName(Kind[1]) + " for service request " + Request.PrimaryKey + "?"; } }

		public Result OnOK()
		{
			return OpenMessageBox(Welririx.Core.Users.User.NotLicensed(Kind[3], Request.PrimaryKey, Kind[2]));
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

namespace Welririx.UI.Web.StandIns
{
	/// <summary>A field of a control stand-in: its label, the record's property path, and the
	/// choices (key, text) when it is picked from a table.</summary>
	public class StandInField
	{
		public string Name { get; set; }
		public string Label { get; set; }
		public string Path { get; set; }
		public DataTable Choices { get; set; }
	}

	/// <summary>A control applet that edits one record inside its parent's page.</summary>
	public abstract class ControlStandIn : ChildVisualApplet
	{
		public abstract StandInField[] Fields { get; }
		public abstract Welririx.Core.Business.IComponent Record { get; }
		public bool Required { get; set; }

		public string GetField(StandInField field)
		{
			return Binding.Text(Binding.GetPath(Record, field.Path));
		}

		public void SetField(StandInField field, string value)
		{
			Binding.SetPath(Record, field.Path, value);
		}

		protected DataTable Choices(string sql)
		{
			return CurrentUser.GetProvider().Select(sql, null);
		}

		public Result OnValidate(params object[] args)
		{
			return Result.Success;
		}

		/// <summary>The component path of the host that holds this control's key.</summary>
		public abstract string Bind { get; }

		/// <summary>Shows the record whose key the host holds.</summary>
		internal abstract void LoadKey(object key);
	}

	/// <summary>The caller: an existing contact picked from CONTACT, or a new caller's details,
	/// which the parent keeps with the call (key -99).</summary>
	public class ContactControlStandIn : ControlStandIn
	{
		Welririx.Resources.Contact m_Contact = new Welririx.Resources.Contact();

		public override Welririx.Core.Business.IComponent Record { get { return m_Contact; } }

		public override StandInField[] Fields
		{
			get
			{
				return new[]
				{
					new StandInField { Name = "key", Label = "Caller", Path = "ContactKey", Choices = Choices("SELECT 1 AS KEY, '(new caller)' AS TEXT UNION ALL SELECT CONTACTKEY, FIRSTNAME || ' ' || LASTNAME FROM CONTACT WHERE CONTACTKEY > 1") },
					new StandInField { Name = "first", Label = "First name", Path = "Identity.FirstName" },
					new StandInField { Name = "last", Label = "Last name", Path = "Identity.LastName" },
					new StandInField { Name = "phone", Label = "Day phone", Path = "DayPhone" },
					new StandInField { Name = "email", Label = "E-mail", Path = "EMailAddress" },
				};
			}
		}

		/// <summary>The picked contact's key; a new caller's details as a contact of key -99; 1 for none.</summary>
		public virtual object PrimaryKey
		{
			get
			{
				if (m_Contact.ContactKey > 1)
					return m_Contact.ContactKey;
				if (string.IsNullOrEmpty(m_Contact.Identity.LastName) && string.IsNullOrEmpty(m_Contact.Identity.FirstName))
					return 1;
				m_Contact.ContactKey = -99;
				return m_Contact;
			}
		}

		public override string Bind { get { return "CustomerCall.Contact.ContactKey"; } }

		internal override void LoadKey(object key)
		{
			m_Contact = new Welririx.Resources.Contact { CurrentUser = CurrentUser, ContactKey = Converter.CastToInt(key) };
			if (m_Contact.ContactKey > 1)
				m_Contact.LoadByKey();
		}

		/// <summary>Shows the contact of that key (the viewer's caller control).</summary>
		public Result LoadContact(int contactKey)
		{
			LoadKey(contactKey);
			return Result.Success;
		}

		public Result LoadContact(Welririx.Resources.IContact contact)
		{
			m_Contact = new Welririx.Resources.Contact { CurrentUser = CurrentUser, ContactKey = contact.ContactKey };
			return contact.ContactKey > 1 ? m_Contact.LoadByKey() : Result.Success;
		}

		public Result SetRequired(bool required)
		{
			Required = required;
			return Result.Success;
		}
	}

	/// <summary>The caller of a saved call, as a viewer shows it: the picked contact's key, or
	/// CompositeDataKey (-99) when no saved contact is picked.</summary>
	public class ContactViewStandIn : ContactControlStandIn
	{
		public override object PrimaryKey
		{
			get
			{
				object key = base.PrimaryKey;
				return key is int && (int)key > 1 ? key : Constants.App.CompositeDataKey;
			}
		}
	}

	/// <summary>The location: an address picked from ADDRESS (1 is none).</summary>
	public class AddressControlStandIn : ControlStandIn
	{
		readonly Welririx.Property.Address m_Address = new Welririx.Property.Address { AddressKey = 1 };

		public override Welririx.Core.Business.IComponent Record { get { return m_Address; } }

		public override StandInField[] Fields
		{
			get
			{
				return new[] { new StandInField { Name = "key", Label = "Address", Path = "AddressKey", Choices = Choices("SELECT ADDRKEY, TRIM(IFNULL(STNO, '') || ' ' || IFNULL(STNAME, '') || ', ' || IFNULL(CITY, ''), ' ,') FROM ADDRESS ORDER BY ADDRKEY") } };
			}
		}

		public object PrimaryKey { get { return m_Address.AddressKey; } }

		public override string Bind { get { return "ServiceRequest.Address.AddressKey"; } }

		internal override void LoadKey(object key)
		{
			m_Address.AddressKey = Math.Max(1, Converter.CastToInt(key));
		}

		/// <summary>Shows again the address the host holds (after the host moved to another record).</summary>
		public Result Rule_AddrPanelDropdown()
		{
			LoadKey(Binding.GetValue(ParentApplet.CompList, Bind));
			return Result.Success;
		}

		public Result ClearAddress()
		{
			m_Address.AddressKey = 1;
			return Result.Success;
		}

		public Result LoadPrimaryKey(object key)
		{
			m_Address.AddressKey = Converter.CastToInt(key);
			return Result.Success;
		}

		public Result SetRequiredAppearance(bool required)
		{
			Required = required;
			return Result.Success;
		}
	}
}
