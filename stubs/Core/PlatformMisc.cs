// Stand-ins for smaller parts of the platform the service request viewer names: the context base
// of a visual context, monikers by name, the platform's constants, units of
// length, loading an XML file, and the query classes under their other namespace (Welririx.Data).
using System.Xml;

namespace Welririx.Core
{
	/// <summary>The context of a call: the applet instance it belongs to.</summary>
	public class Context
	{
		public string InstanceId { get; set; }
	}

	public static class Constants
	{
		public static class App
		{
			/// <summary>The key of a record entered in place and not saved yet (a new caller).</summary>
			public const int CompositeDataKey = -99;
		}
	}

	public static class XmlUtils
	{
		/// <summary>Loads an XML file; fails when there is none.</summary>
		public static Result LoadXMLDomFromFile(string path, ref XmlDocument document)
		{
			if (!System.IO.File.Exists(path))
				return new Result(1, ResultSeverity.Error, "No file " + path + ".");
			document = new XmlDocument();
			document.Load(path);
			return Result.Success;
		}
	}
}

namespace Welririx.Core.Business
{
	/// <summary>An applet or component's moniker (its class's full name).</summary>
	public class Moniker
	{
		public Moniker(string name) { MonikerName = name; }

		public string MonikerName { get; private set; }

		/// <summary>The component name of a moniker: its last part.</summary>
		public static string GetCompName(string moniker)
		{
			return moniker == null ? null : moniker.Substring(moniker.LastIndexOf('.') + 1);
		}

		public override string ToString() { return MonikerName; }
	}
}

namespace Welririx.Core.Configuration
{
	/// <summary>A unit of length, by how many feet make it.</summary>
	public class LinearUnit
	{
		public string UnitName { get; set; }
		public double FootMultiplier { get; set; }
	}

	public class UnitsOfMeasureConfig
	{
		/// <summary>Feet, metres, miles and kilometres by name; feet for any other name.</summary>
		public LinearUnit GetLinearUnit(string name)
		{
			switch ((name ?? "").ToUpperInvariant())
			{
				case "METERS": case "METRES": return new LinearUnit { UnitName = name, FootMultiplier = 3.28084 };
				case "MILES": return new LinearUnit { UnitName = name, FootMultiplier = 5280 };
				case "KILOMETERS": case "KILOMETRES": return new LinearUnit { UnitName = name, FootMultiplier = 3280.84 };
				default: return new LinearUnit { UnitName = "Feet", FootMultiplier = 1 };
			}
		}
	}
}

namespace Welririx.Data
{
	public enum OrderByDirection { Ascending, Descending }

	/// <summary>The query classes under the namespace some callers name them by.</summary>
	public class DBOperativeCollection : Welririx.Core.Data.DBOperativeCollection
	{
	}

	public class IDOperativeByCommonID : Welririx.Core.Data.IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string prefix, string commonID) : base(prefix, commonID) { }
		public IDOperativeByCommonID(string prefix, string commonID, Welririx.Core.Data.ComparisonOperator op, object value) : base(prefix, commonID, op, value) { }
		public IDOperativeByCommonID(string prefix, string commonID, OrderByDirection direction) : base(prefix, commonID) { Direction = direction; }

		public OrderByDirection Direction { get; private set; }
	}
}

namespace Welririx
{
	/// <summary>The treatments of the roadway module, by asset type.</summary>
	public static class HreTreatment
	{
		public enum AssetTypes { Road = 100 }
	}
}

namespace Welririx.AssetManagement
{
	/// <summary>The asset types the viewer tells apart.</summary>
	public static class AssetTypeEnum
	{
		public const int Sewer_Meter_SWR = 201;
		public const int Stormwater_Meter_STW = 202;
		public const int Water_Meter_WTR = 203;
	}
}
