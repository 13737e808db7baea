// Stand-in for the platform's signed-in user. Sign-in is not rebuilt: the user named in Web.config
// (setting Welririx.User) is the one signed in, and his employee row is the EMPLOYEE row of that
// id. Each user has his own database provider.
using System.Configuration;
using Welririx.Core.Data;
using Welririx.Resources;

namespace Welririx.Core.AccessControl
{
	public interface IAccessUser
	{
		IEmployee Employee { get; }
	}
}

namespace Welririx.Core.Prefs
{
	/// <summary>A user's preferences by a path of names, kept in USERPREF: a value is read when
	/// first asked for, and the values set are written by Save.</summary>
	public class ObjectPreferences
	{
		readonly System.Collections.Generic.Dictionary<string, object> m_Values = new System.Collections.Generic.Dictionary<string, object>();
		readonly System.Collections.Generic.List<string> m_Changed = new System.Collections.Generic.List<string>();
		readonly Welririx.Core.Users.User m_User;

		public ObjectPreferences(Welririx.Core.Users.User user)
		{
			m_User = user;
		}

		public object Get(params string[] path)
		{
			return this[path];
		}

		public object this[params string[] path]
		{
			get
			{
				string key = string.Join("/", path);
				object value;
				if (!m_Values.TryGetValue(key, out value))
					m_Values[key] = value = Read(key);
				return value;
			}
			set
			{
				string key = string.Join("/", path);
				m_Values[key] = value;
				if (!m_Changed.Contains(key))
					m_Changed.Add(key);
			}
		}

		/// <summary>The saved value of a path, of the type it was saved as; null when none is saved.</summary>
		object Read(string key)
		{
			System.Data.DataTable rows = m_User.GetProvider().Select("SELECT PREFTYPE, PREFVALUE FROM USERPREF WHERE EMPID = @user AND PREFPATH = @path", Parameters(key, null));
			if (rows.Rows.Count == 0 || rows.Rows[0][1] is System.DBNull)
				return null;
			return System.Convert.ChangeType(rows.Rows[0][1], System.Type.GetType((string)rows.Rows[0][0]), System.Globalization.CultureInfo.InvariantCulture);
		}

		public Result Save()
		{
			foreach (string key in m_Changed)
			{
				object value = m_Values[key];
				DBParameterCollection parameters = Parameters(key, value);
				m_User.GetProvider().Execute("DELETE FROM USERPREF WHERE EMPID = @user AND PREFPATH = @path", parameters);
				m_User.GetProvider().Execute("INSERT INTO USERPREF (EMPID, PREFPATH, PREFTYPE, PREFVALUE) VALUES (@user, @path, @type, @value)", parameters);
			}
			m_Changed.Clear();
			return Result.Success;
		}

		DBParameterCollection Parameters(string key, object value)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters["@user"] = m_User.Name;
			parameters["@path"] = key;
			parameters["@type"] = value == null ? null : value.GetType().FullName;
			parameters["@value"] = value == null ? null : System.Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
			return parameters;
		}
	}
}

namespace Welririx.Core.Users
{
	public class User : Welririx.Core.AccessControl.IAccessUser
	{
		CDBProvider m_Provider;
		Employee m_Employee;

		public string Name { get; private set; }

		public User(string name)
		{
			Name = name;
		}

		/// <summary>The user named in the configuration, "admin" when none is named.</summary>
		public static User FromConfiguration()
		{
			return new User(ConfigurationManager.AppSettings["Welririx.User"] ?? "admin");
		}

		public CDBProvider UsersDefaultProvider { get { return GetProvider(); } }

		/// <summary>True when the user holds the access right: a row of ACCESSRIGHT.</summary>
		public bool HasAccess(int accessId)
		{
			DBParameterCollection parameters = new DBParameterCollection();
			parameters["@user"] = Name;
			parameters["@id"] = accessId;
			return System.Convert.ToInt32(GetProvider().Scalar("SELECT COUNT(*) FROM ACCESSRIGHT WHERE EMPID = @user AND ACCESSID = @id", parameters)) > 0;
		}

		Welririx.Core.Prefs.ObjectPreferences m_Preferences;

		/// <summary>True when the user holds the right on the access item of that path, "CRM/…/Log/Add".</summary>
		public bool HaveAccRight(string path)
		{
			return HasAccess(path.Split('/'));
		}

		/// <summary>True when the user holds the access item at the path: groups (ACCESSGROUP) from the
		/// top down by name, then the item's name (ACCESSITEM).</summary>
		public bool HasAccess(string[] path)
		{
			object group = null;
			DBParameterCollection parameters = new DBParameterCollection();
			for (int i = 0; i < path.Length - 1 && (i == 0 || group != null); i++)
			{
				parameters["@name"] = path[i];
				parameters["@parent"] = group;
				group = GetProvider().Scalar("SELECT GROUPKEY FROM ACCESSGROUP WHERE GROUPNAME = @name AND PARENT IS @parent", parameters);
			}
			parameters["@name"] = path[path.Length - 1];
			parameters["@parent"] = group;
			object item = group == null ? null : GetProvider().Scalar("SELECT ACCESSID FROM ACCESSITEM WHERE ACCESSNAME = @name AND GROUPKEY = @parent", parameters);
			return item != null && HasAccess(System.Convert.ToInt32(item));
		}


		/// <summary>The user's preferences, by a path of names.</summary>
		public Welririx.Core.Prefs.ObjectPreferences Preferences { get { return m_Preferences ?? (m_Preferences = new Welririx.Core.Prefs.ObjectPreferences(this)); } }

		/// <summary>A transaction on the user's provider, for work on several components.</summary>
		public Result BeginTransaction(string name) { return GetProvider().BeginTransaction(name); }
		public Result CommitTransaction(string name) { return GetProvider().CommitTransaction(name); }
		public Result RollBackTransaction(string name) { return GetProvider().RollBackTransaction(name); }

		/// <summary>Licences stand in for a licence server that always refuses.</summary>
		public bool HasLicense(string product) { return false; }
		public bool HasAssignedServerLicense(string product) { return false; }
		public bool HasPurchasedServerLicense(string product) { return false; }

		/// <summary>What a module says when its licence refuses to make a record for a service request.</summary>
		public static string NotLicensed(string what, object serviceRequest, string product)
		{
			return "The " + what + " of service request " + serviceRequest + " was not created: " + product + " is not licensed.";
		}

		public CDBProvider GetProvider()
		{
			return m_Provider ?? (m_Provider = new CDBProvider());
		}

		public IEmployee Employee
		{
			get
			{
				if (m_Employee == null)
				{
					m_Employee = new Employee { EmployeeID = Name, CurrentUser = this };
					m_Employee.LoadByID();
				}
				return m_Employee;
			}
		}
	}
}
