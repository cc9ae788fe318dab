using System;
using System.Globalization;

namespace Geom
{
	/// <summary>
	/// Unit conversions and small numeric helpers. The internal length unit is
	/// 1/10,000,000 inch (2.54 nm), so an int spans about +/-214 inches.
	/// </summary>
	public static class Geom
	{
		internal const double UnitsPerInch = 10000000.0;

		public static int InchToUnit(double inches) { return (int)Math.Round(inches * UnitsPerInch); }
		public static int MilToUnit(double mils) { return (int)Math.Round(mils * UnitsPerInch / 1000.0); }
		public static int MmToUnit(double mm) { return (int)Math.Round(mm * UnitsPerInch / 25.4); }

		public static double UnitToInch(int u) { return u / UnitsPerInch; }
		public static double UnitToMil(int u) { return u * 1000.0 / UnitsPerInch; }
		public static double UnitToMm(int u) { return u * 25.4 / UnitsPerInch; }
		public static double UnitToCm(int u) { return u * 2.54 / UnitsPerInch; }

		/// <summary>Combines two hash codes into one; the order of a and b matters.</summary>
		public static int PerfectlyHashThem(int a, int b) {
			unchecked { return (a * 397) ^ b; }
		}

		public static double DegreesToRadians(double deg) { return deg * Math.PI / 180.0; }
		public static double RadiansToDegrees(double rad) { return rad * 180.0 / Math.PI; }

		/// <summary>Rounds value to the nearest multiple of grid (halves away from zero).</summary>
		public static int Snap(int value, int grid) {
			return (int)(Math.Round((double)value / grid, MidpointRounding.AwayFromZero) * grid);
		}

		public static bool AboutZero(double d) { return Math.Abs(d) < 1e-9; }

		/// <summary>
		/// Reads an angle in degrees ("90", "45.5", "-30deg", "30°"), invariant culture.
		/// Returns double.MinValue when the text is not an angle.
		/// </summary>
		public static double StringToAngle(string s) {
			if (s == null)
				return double.MinValue;
			s = s.Trim().TrimEnd('°');
			if (s.EndsWith("deg", StringComparison.OrdinalIgnoreCase))
				s = s.Substring(0, s.Length - 3);
			double d;
			if (!double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return double.MinValue;
			return d;
		}

		/// <summary>Writes an angle in degrees so that StringToAngle reads it back.</summary>
		public static string AngleToString(double deg) {
			return deg.ToString("0.###", CultureInfo.InvariantCulture);
		}

		/// <summary>Packs a, r, g and b (0-255) into an ARGB pixel value.</summary>
		public static uint Make32BitColors(int a, int r, int g, int b) {
			return ((uint)(a & 0xFF) << 24) | ((uint)(r & 0xFF) << 16) | ((uint)(g & 0xFF) << 8) | (uint)(b & 0xFF);
		}
	}
}
