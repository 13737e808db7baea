// Stand-in for the platform's application services (Welririx.Core.ServerApplication).
using Welririx.Core.Business;
using Welririx.Core.Data;
using Welririx.Core.Users;

namespace Welririx.Core
{
	public static class ServerApplication
	{
		/// <summary>The named queries of a moniker, from the application's Queries.xml.</summary>
		public static Result GetQueries(string moniker, out QueryList queries)
		{
			return DataServices.GetQueries(moniker, out queries);
		}

		public static SchemaLoader GetSchemaLoader(CDBProvider provider)
		{
			return new SchemaLoader(provider);
		}

		public static readonly LocalStrings Strings = new LocalStrings();

		/// <summary>The platform's sample members, which a page imports and uses none of.</summary>
		public static class Sample
		{
		}

		public static readonly Welririx.Core.Configuration.UnitsOfMeasureConfig UnitsOfMeasureConfig = new Welririx.Core.Configuration.UnitsOfMeasureConfig();

		/// <summary>The folder of the application.</summary>
		public static string Path { get { return System.AppDomain.CurrentDomain.BaseDirectory; } }

		/// <summary>The page extensions of these classes (pages): one each.</summary>
		public static Result GetPageExtensionCollection(System.Collections.ArrayList classNames, out Welririx.UI.Web.AgencyPageExtensionColl coll)
		{
			coll = new Welririx.UI.Web.AgencyPageExtensionColl();
			foreach (string name in classNames)
				coll.Add(new Welririx.UI.Web.AgencyPageExtension { AppletName = name });
			return Result.Success;
		}

		public static System.DateTime GetDateNow()
		{
			return System.DateTime.Now;
		}

		public static System.DateTime GetDateToday()
		{
			return System.DateTime.Today;
		}

		/// <summary>The application's settings files by name.</summary>
		public static readonly Welririx.Core.ConfigurationNew.ConfigContext ConfigContext = new Welririx.Core.ConfigurationNew.ConfigContext();

		public static IComponent NewComponent(string moniker, User user)
		{
			return NewComponent(moniker, null, user);
		}

		/// <summary>The component class that implements an interface.</summary>
		public static T NewComponent<T>() where T : class
		{
			return Monikers.CreateImplementation(typeof(T)) as T;
		}

		/// <summary>Makes the component a moniker names, for a user. The callers pass no context.</summary>
		public static IComponent NewComponent(string moniker, object context, User user)
		{
			IComponent component = Monikers.Create(moniker) as IComponent;
			if (component != null)
				component.CurrentUser = user;
			return component;
		}
	}

	/// <summary>The module's localizable texts: Strings.txt beside the application, "key=text" a line.</summary>
	public class LocalStrings
	{
		static System.Collections.Generic.Dictionary<string, string> s_Texts;

		public static string Get(string key)
		{
			if (s_Texts == null)
			{
				System.Collections.Generic.Dictionary<string, string> texts = new System.Collections.Generic.Dictionary<string, string>();
				string path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Strings.txt");
				foreach (string line in System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path) : new string[0])
				{
					int i = line.IndexOf('=');
					if (i > 0)
						texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim().Replace("\\n", "\n");
				}
				s_Texts = texts;
			}
			string text;
			return s_Texts.TryGetValue(key, out text) ? text : key;
		}

		/// <summary>The owner's own text of a key ("InspectionApplet.WindowTitle"), else the key's.</summary>
		public static string Get(object owner, string key)
		{
			System.Type type = owner as System.Type ?? (owner == null ? null : owner.GetType());
			string text = type == null ? key : Get(type.Name + "." + key);
			return type == null || text == type.Name + "." + key ? Get(key) : text;
		}

		public Result LoadLocalString(out string text, object owner, string key)
		{
			text = Get(owner, key);
			return Result.Success;
		}

		public string LoadLocalString(string key, object owner, params object[] args)
		{
			string text = Get(owner, key);
			return args == null || args.Length == 0 ? text : string.Format(text, args);
		}

		public Result LoadLocalString(ref string text, object owner, string key, params string[] args)
		{
			text = LoadLocalString(key, owner, args);
			return Result.Success;
		}
	}
}
