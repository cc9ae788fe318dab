using System;
using System.Globalization;

namespace Geom
{
	/// <summary>
	/// Lengths as text. Values are written with a unit suffix (in, mil, mm, cm, um; sch for
	/// tenths of an inch, nu for native units), so a reader gets the right length whatever
	/// default it parses with: a suffix in the text wins over the default units.
	/// </summary>
	public static class UnitFuncs
	{
		/// <summary>Returned by Parse and StringToUnit for text that is not a length.</summary>
		public const int BadValue = int.MaxValue;
		/// <summary>Returned by ParseArea for text that is not an area.</summary>
		public const double BadDouble = double.MaxValue;

		/// <summary>The units Units.Display and ToString(int) stand for; Mil unless a caller sets it.</summary>
		public static Units DisplayUnits = Units.Mil;

		// Suffixes that may be typed, longest first within each group of shared endings.
		static readonly string[] _suffixes = { "inches", "inch", "in", "\"", "mils", "mil", "thou", "mm", "cm", "um", "µm", "micron", "sch", "nu" };
		static readonly Units[] _suffixUnits = { Units.In, Units.In, Units.In, Units.In, Units.Mil, Units.Mil, Units.Mil, Units.Mm, Units.Cm, Units.Micron, Units.Micron, Units.Micron, Units.Sch, Units.Native };

		static Units Resolve(Units u) {
			if (u == Units.Display) u = DisplayUnits;
			if (u == Units.InchFrac) return Units.In;
			return u;
		}

		/// <summary>Native units in one u (u resolved).</summary>
		static double Factor(Units u) {
			switch (u) {
			case Units.In: return Geom.UnitsPerInch;
			case Units.Cm: return Geom.UnitsPerInch / 2.54;
			case Units.Mil: return Geom.UnitsPerInch / 1000.0;
			case Units.Mm: return Geom.UnitsPerInch / 25.4;
			case Units.Micron: return Geom.UnitsPerInch / 25400.0;
			case Units.Sch: return Geom.UnitsPerInch / 10.0;
			default: return 1.0;
			}
		}

		static string Suffix(Units u) {
			switch (u) {
			case Units.In: return "in";
			case Units.Cm: return "cm";
			case Units.Mil: return "mil";
			case Units.Mm: return "mm";
			case Units.Micron: return "um";
			case Units.Sch: return "sch";
			default: return "nu";
			}
		}

		// Decimals that keep one native unit, so writing and parsing round-trips.
		static string Format(Units u) {
			switch (u) {
			case Units.In: case Units.Cm: return "0.#######";
			case Units.Mm: case Units.Sch: return "0.######";
			case Units.Mil: return "0.####";
			case Units.Micron: return "0.###";
			default: return "0";
			}
		}

		/// <summary>Splits off a known unit suffix; returns false for none (u untouched).</summary>
		static bool SplitSuffix(ref string s, ref Units u) {
			for (int i = 0; i < _suffixes.Length; ++i) {
				if (s.EndsWith(_suffixes[i], StringComparison.OrdinalIgnoreCase)) {
					s = s.Substring(0, s.Length - _suffixes[i].Length).TrimEnd();
					u = _suffixUnits[i];
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Parses a length such as "12.5", "12.5mil", "0.3 mm" or "1in" into native units.
		/// A suffix in the text wins; without one the number is in defUnits. Returns BadValue for
		/// empty or unreadable text or a length beyond the int range.
		/// </summary>
		public static int Parse(string s, Units defUnits) {
			if (s == null)
				return BadValue;
			s = s.Trim();
			Units u = defUnits;
			SplitSuffix(ref s, ref u);
			double d;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return BadValue;
			d = Math.Round(d * Factor(Resolve(u)));
			if (d >= BadValue || d < int.MinValue)
				return BadValue;
			return (int)d;
		}

		/// <summary>Parses a length written in native units unless its suffix says otherwise.</summary>
		public static int Parse(string s) { return Parse(s, Units.Native); }

		/// <summary>Checks and converts typed text; the same as Parse.</summary>
		public static int StringToUnit(string s, Units defUnits) { return Parse(s, defUnits); }

		/// <summary>Writes value (native units) in units u with the unit suffix, invariant culture.</summary>
		public static string ToString(this int value, Units u) {
			if (u == Units.InchFrac)
				return InchFracString(value);
			u = Resolve(u);
			return (value / Factor(u)).ToString(Format(u), CultureInfo.InvariantCulture) + Suffix(u);
		}

		/// <summary>Writes value in the current DisplayUnits.</summary>
		public static string ToString(int value) { return ToString(value, DisplayUnits); }

		// Whole inches and the rest in the nearest 1/16, reduced: "8 1/2in", "11in".
		static string InchFracString(int value) {
			long sixteenths = (long)Math.Round(Math.Abs(value) * 16.0 / Geom.UnitsPerInch);
			string r = value < 0 && sixteenths != 0 ? "-" : "";
			long whole = sixteenths / 16, num = sixteenths % 16, den = 16;
			while (num != 0 && num % 2 == 0) { num /= 2; den /= 2; }
			if (whole != 0 || num == 0) r += whole;
			if (num != 0) r += (whole != 0 ? " " : "") + num + "/" + den;
			return r + "in";
		}

		/// <summary>Writes an area (square native units) in square u, e.g. "0.25mm2".</summary>
		public static string ToAreaString(double area, Units u) {
			u = Resolve(u);
			double f = Factor(u);
			return (area / (f * f)).ToString("0.######", CultureInfo.InvariantCulture) + Suffix(u) + "2";
		}

		/// <summary>Parses an area in square units ("0.25mm2", "0.25mm²", "4"); BadDouble if unreadable.</summary>
		public static double ParseArea(string s, Units defUnits) {
			if (s == null)
				return BadDouble;
			s = s.Trim().TrimEnd('²');
			if (s.Length > 1 && s[s.Length - 1] == '2' && char.IsLetter(s[s.Length - 2]))
				s = s.Substring(0, s.Length - 1);
			Units u = defUnits;
			SplitSuffix(ref s, ref u);
			double d;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				return BadDouble;
			double f = Factor(Resolve(u));
			return d * f * f;
		}
	}
}
