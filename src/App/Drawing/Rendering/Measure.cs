using System;
using System.Globalization;
using Core.Xml;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// A MathML length: a number with a unit (pt, px, in, cm, mm, pc, em, ex or %), a bare number,
	/// one of the named math spaces, or auto. Text that is none of these is warned about and read
	/// as auto.
	/// </summary>
	internal class Measure
	{
		public enum Units
		{
			None,
			Point,
			Pixel,
			Inch,
			Centimeter,
			Millimeter,
			Pica,
			Em,
			Ex,
			Percent,
			Auto
		}

		private static readonly string[] spaceNames = {
			"veryverythinmathspace", "verythinmathspace", "thinmathspace", "mediummathspace",
			"thickmathspace", "verythickmathspace", "veryverythickmathspace" };

		private static readonly string[] unitNames = { "", "pt", "px", "in", "cm", "mm", "pc", "em", "ex", "%" };

		private double value;
		private Units unit = Units.Auto;
		private double fraction;

		public Measure(string text, XmlLoader loader)
		{
			string trimmed = text == null ? "" : text.Trim().ToLowerInvariant();
			if(trimmed.Length == 0 || trimmed == "auto")
				return;
			bool negative = trimmed.StartsWith("negative");
			int space = Array.IndexOf(spaceNames, negative ? trimmed.Substring(8) : trimmed);
			if(space >= 0)
			{
				value = (negative ? -1 : 1) * (space + 1) / 18.0;
				unit = Units.Em;
				return;
			}
			int end = 0;
			while(end < trimmed.Length && ("+-.0123456789".IndexOf(trimmed[end]) >= 0))
				end++;
			int unitIndex = Array.IndexOf(unitNames, trimmed.Substring(end).Trim());
			if(end == 0 || unitIndex < 0 || !double.TryParse(trimmed.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				value = 0;
				if(loader != null)
					loader.AddWarning("Invalid length", text);
				return;
			}
			unit = (Units)unitIndex;
		}

		public double Value
		{
			get { return value; }
		}

		public Units Unit
		{
			get { return unit; }
		}

		public bool IsAuto
		{
			get { return unit == Units.Auto; }
		}

		/// <summary>
		/// A percentage, a share of what it is measured against.
		/// </summary>
		public bool IsRelative
		{
			get { return unit == Units.Percent; }
		}

		/// <summary>
		/// The share Evaluate found: a percentage over 100.
		/// </summary>
		public double Fraction
		{
			get { return fraction; }
		}

		public void Evaluate(double size, double em)
		{
			fraction = unit == Units.Percent ? value / 100 : (size == 0 ? 0 : ToDouble(size, em) / size);
		}

		/// <summary>
		/// The length in points for a font of size points whose em is em points: a bare number and
		/// a percentage are shares of the size, ex half an em. Auto gives the first fallback (0
		/// without one).
		/// </summary>
		public double ToDouble(double size, double em, params double[] fallback)
		{
			switch(unit)
			{
				case Units.Auto: return fallback.Length > 0 ? fallback[0] : 0;
				case Units.None: return value * size;
				case Units.Percent: return value * size / 100;
				case Units.Em: return value * em;
				case Units.Ex: return value * em / 2;
				case Units.Pixel: return value * 0.75;
				case Units.Inch: return value * 72;
				case Units.Centimeter: return value * 72 / 2.54;
				case Units.Millimeter: return value * 72 / 25.4;
				case Units.Pica: return value * 12;
				default: return value;
			}
		}
	}
}
