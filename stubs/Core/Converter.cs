// Stand-in for the platform's lenient conversions (Welririx.Core.Converter).
using System;
using System.Globalization;

namespace Welririx.Core
{
	public static class Converter
	{
		/// <summary>The value as an integer; 0 when it is empty or no number.</summary>
		public static int CastToInt(object value)
		{
			if (value == null || value is DBNull)
				return 0;
			if (value is IConvertible && !(value is string))
				return Convert.ToInt32(value, CultureInfo.InvariantCulture);
			double number;
			return double.TryParse(value.ToString().Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
		}

		/// <summary>The value as a number; 0 when it is empty or no number.</summary>
		public static double CastToDouble(object value)
		{
			double number;
			return value != null && !(value is DBNull) && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture).Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? number : 0;
		}

		public static int ConvertToInt32(object value)
		{
			return CastToInt(value);
		}

		public static short CastToShort(object value)
		{
			return (short)CastToInt(value);
		}

		public static string CastToString(object value)
		{
			return value == null || value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		public static decimal ConvertToDecimal(object value)
		{
			return (decimal)CastToDouble(value);
		}

		/// <summary>True for "true", "yes", "y" and "ok" (any case); false for anything else.</summary>
		public static bool StringToBoolean(string value)
		{
			switch ((value ?? "").Trim().ToUpperInvariant())
			{
				case "TRUE": case "YES": case "Y": case "OK": return true;
				default: return false;
			}
		}
	}
}

namespace Welririx.Core.Business
{
	/// <summary>The values that stand for "not set".</summary>
	public static class NullDefault
	{
		public const string StringDefault = "";
		public const bool BoolDefault = false;
		public const int IntDefault = 0;
		public static readonly DateTime DateTimeDefault = DateTime.MinValue;
	}
}
