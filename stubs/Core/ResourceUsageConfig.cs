// Stand-in for the platform's settings files (Welririx.Core.ConfigurationNew): a setting of a name
// is the XML file <name>.config beside the application. The resource usage settings
// (ResourceUsage.config) say, for service requests and for work orders, how materials are costed
// ("No Checks", "Auto Record" or "Check Issues") and which kinds of cost the add window offers, each
// with the right that lets a user add it:
//   <resourceUsage>
//     <serviceRequest costingMethod="No Checks">
//       <item name="Labor" id="Labor" accessId="1332" /> ...
//     </serviceRequest>
//     <workOrder costingMethod="No Checks" />
//   </resourceUsage>
// Also here: the platform's day lists, table ids and values kept in the database session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Welririx.Core.ConfigurationNew
{
	public class ConfigContext
	{
		/// <summary>The setting of that name; null when there is no file for it.</summary>
		public object GetConfig(string name)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name + ".config");
			if (!File.Exists(path))
				return null;
			XmlDocument document = new XmlDocument();
			document.Load(path);
			return name == "ResourceUsage" ? new Derived.ResourceUsage.ResourceUsageConfig(document.DocumentElement) : null;
		}
	}
}

namespace Welririx.Core.ConfigurationNew.Derived.ResourceUsage
{
	public class ResourceUsageConfig
	{
		public ResourceUsageConfig(XmlElement root)
		{
			Config = new ResourceUsageSections(root);
		}

		public ResourceUsageSections Config { get; private set; }
	}

	public class ResourceUsageSections
	{
		readonly XmlElement m_Root;
		internal ResourceUsageSections(XmlElement root) { m_Root = root; }

		/// <summary>The section of service requests; null when the file has none.</summary>
		public SectionConfigElement GetSectionServiceRequest() { return Section("serviceRequest"); }
		public SectionConfigElement GetSectionWorkOrder() { return Section("workOrder"); }

		SectionConfigElement Section(string name)
		{
			XmlElement section = m_Root.SelectSingleNode(name) as XmlElement;
			return section == null ? null : new SectionConfigElement(section);
		}
	}

	public class SectionConfigElement
	{
		internal SectionConfigElement(XmlElement section)
		{
			CostingMethod = new CostingMethodElement { Type = section.GetAttribute("costingMethod") };
			Menu = new MenuConfigElement();
			foreach (XmlElement item in section.SelectNodes("item"))
				Menu.Items.Add(new ItemConfigElement { Name = item.GetAttribute("name"), Id = item.GetAttribute("id"), AccessId = Converter.CastToInt(item.GetAttribute("accessId")) });
		}

		public CostingMethodElement CostingMethod { get; private set; }
		public MenuConfigElement Menu { get; private set; }
	}

	public class CostingMethodElement
	{
		public string Type { get; set; }
	}

	public class MenuConfigElement
	{
		readonly List<ItemConfigElement> m_Items = new List<ItemConfigElement>();
		public List<ItemConfigElement> Items { get { return m_Items; } }
	}

	/// <summary>A kind of cost: its name, the id the window knows it by, the right to add it.</summary>
	public class ItemConfigElement
	{
		public string Name { get; set; }
		public string Id { get; set; }
		public int AccessId { get; set; }
	}
}

namespace Welririx.Core
{
	public static class DateUtils
	{
		/// <summary>The days from the start on: as many as count, a step of days apart (1 when 0).
		/// The flags (weekends, holidays) of the platform's calendar make no difference here.</summary>
		public static Result GetDays(ref DateTime[] days, DateTime start, int step, int count, bool skipWeekends, bool includeStart, bool calendarDays, Users.User user)
		{
			List<DateTime> found = new List<DateTime>();
			for (int i = 0; i < count; i++)
				found.Add(start.Date.AddDays(i * Math.Max(1, step)));
			days = found.ToArray();
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Metadata
{
	/// <summary>The platform's tables by id, as lookups name them.</summary>
	public enum TableID { ASSET = 37 }
}

namespace Welririx.UI.Web
{
	public static class SessionUtils
	{
		/// <summary>A value an applet of the session kept under the key; null when none.</summary>
		public static object GetDatabaseSessionValue(System.Collections.Hashtable session, Welririx.Core.Users.User user, string key)
		{
			return session == null || key == null ? null : session[key];
		}
	}
}
