using System;
using System.Globalization;
using System.Text;

namespace App.Core {
	/// <summary>
	/// Reads and writes the values kept in configuration files: booleans, numbers and lengths
	/// with a unit. Lengths are held in points (angles in radians) and written back in the unit they
	/// were read in.
	/// </summary>
	internal sealed class BoolConverter {
		private static readonly string[] LengthUnits = { "", "pt", "pc", "in", "cm", "mm", "px", "rad", "deg" };
		private static readonly double[] LengthFactors = { 1, 1, 12, 72, 72 / 2.54, 72 / 25.4, 0.7443, 1, Math.PI / 180 };

		private BoolConverter() {
		}

		public static bool Parse(string text) {
			switch (text.Trim().ToLower(CultureInfo.InvariantCulture)) {
				case "true":
				case "yes":
				case "on":
				case "1":
					return true;
				case "false":
				case "no":
				case "off":
				case "0":
					return false;
			}
			throw new FormatException("Invalid boolean value: '" + text + "'");
		}

		public static bool ParseBool(string text) {
			return Parse(text);
		}

		public static bool ToBoolean(string text) {
			return Parse(text);
		}

		public static double ParseDouble(string text) {
			return double.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
		}

		public static double ToDouble(string text) {
			return ParseDouble(text);
		}

		/// <summary>
		/// Returns fallback when the text is not an integer.
		/// </summary>
		public static int ParseInt(string text, int fallback) {
			int result;
			if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result)) {
				return result;
			}
			return fallback;
		}

		/// <summary>
		/// Splits "12.5cm" into its number and its unit. The unit is returned as written, and
		/// the index of the unit in units (-1 for a unit not listed) is the result.
		/// </summary>
		public static int ParseWithUnits(string text, ref double value, string[] units) {
			text = text.Trim();
			int end = text.Length;
			while (end > 0 && (Char.IsLetter(text[end - 1]) || text[end - 1] == '%')) {
				end--;
			}
			value = ParseDouble(text.Substring(0, end));
			string unit = text.Substring(end);
			for (int i = 0; i < units.Length; i++) {
				if (String.Compare(units[i], unit, true, CultureInfo.InvariantCulture) == 0) {
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Reads a number with one of the given units; any other unit throws.
		/// </summary>
		public static int ParseLength(string text, ref double value, params string[] units) {
			double result = 0;
			int index = ParseWithUnits(text, ref result, units);
			if (index < 0) {
				throw new FormatException("Invalid unit in '" + text + "'");
			}
			value = result;
			return index;
		}

		/// <summary>
		/// Reads a length and returns it in points; units receives the unit it was written in.
		/// </summary>
		public static double ParseLength(string text, out string units) {
			double value = 0;
			int index = ParseWithUnits(text, ref value, LengthUnits);
			if (index < 0) {
				throw new FormatException("Invalid length: '" + text + "'");
			}
			units = LengthUnits[index];
			return value * LengthFactors[index];
		}

		public static double ToLength(string text, out string units) {
			return ParseLength(text, out units);
		}

		/// <summary>
		/// Returns the next token from position on, skipping blanks and commas; a token in
		/// single or double quotes may hold blanks. Null when nothing is left.
		/// </summary>
		public static string ReadToken(string text, ref int position) {
			while (position < text.Length && (Char.IsWhiteSpace(text[position]) || text[position] == ',')) {
				position++;
			}
			if (position >= text.Length) {
				return null;
			}
			int start = position;
			char quote = text[position];
			if (quote == '\'' || quote == '"') {
				int close = text.IndexOf(quote, start + 1);
				position = close < 0 ? text.Length : close + 1;
				return text.Substring(start + 1, (close < 0 ? text.Length : close) - start - 1);
			}
			while (position < text.Length && !Char.IsWhiteSpace(text[position]) && text[position] != ',') {
				position++;
			}
			return text.Substring(start, position - start);
		}

		public static void Write(double value, StringBuilder builder, int digits) {
			builder.Append(ToString(value, digits));
		}

		public static string ToString(bool value) {
			return value ? "true" : "false";
		}

		public static string ToString(double value, int digits) {
			return Math.Round(value, digits).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes a length held in points in the given unit, for example 72 and "in" give "1in".
		/// </summary>
		public static string ToString(double value, string units) {
			int index = Array.IndexOf(LengthUnits, units == null ? "" : units);
			if (index < 0) {
				return ToString(value, 4) + units;
			}
			return ToString(value / LengthFactors[index], 4) + units;
		}
	}
}
