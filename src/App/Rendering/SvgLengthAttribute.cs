using System.Collections;
using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// A length as written: a number with an optional unit. User units are points; the absolute
	/// units are converted at 72 to the inch. Percentages, em and ex need a reference, which
	/// ToDouble takes.
	/// </summary>
	internal class SvgLengthAttribute
	{
		/// <summary>
		/// The font size em and ex refer to where no font size is given.
		/// </summary>
		public const double DefaultFontSize = 12;

		public enum LengthDirection
		{
			X,
			Y,
			Width,
			Height
		}

		private double value;
		private string unit = "";
		private bool isDefault;

		public SvgLengthAttribute(double value)
		{
			this.value = value;
			isDefault = true;
		}

		/// <summary>
		/// Text that is no length leaves the default value.
		/// </summary>
		public SvgLengthAttribute(string text, double defaultValue)
		{
			value = defaultValue;
			isDefault = true;
			if (text == null)
				return;
			text = text.Trim();
			int end = text.Length;
			while (end > 0 && (char.IsLetter(text[end - 1]) || text[end - 1] == '%'))
				end--;
			double number;
			if (end > 0 && SvgNode.TryParseNumber(text.Substring(0, end), out number))
			{
				string suffix = text.Substring(end).ToLowerInvariant();
				if (suffix.Length == 0 || suffix == "%" || suffix == "px" || suffix == "pt" || suffix == "pc" || suffix == "in" || suffix == "cm" || suffix == "mm" || suffix == "em" || suffix == "ex")
				{
					value = number;
					unit = suffix;
					isDefault = false;
				}
			}
		}

		/// <summary>
		/// The number as written, without its unit.
		/// </summary>
		public double Value
		{
			get { return value; }
		}

		public bool IsPercentage
		{
			get { return unit == "%"; }
		}

		public bool IsDefault
		{
			get { return isDefault; }
		}

		/// <summary>
		/// The length in user units; a percentage gives its number, em and ex take the default
		/// font size.
		/// </summary>
		public double GetValue()
		{
			switch (unit)
			{
				case "pc": return value * 12;
				case "in": return value * 72;
				case "cm": return value * 72 / 2.54;
				case "mm": return value * 72 / 25.4;
				case "em": return value * DefaultFontSize;
				case "ex": return value * DefaultFontSize / 2;
			}
			return value;
		}

		/// <summary>
		/// The length in user units, a percentage taken of reference.
		/// </summary>
		public double ToDouble(double em, double ex, double reference)
		{
			switch (unit)
			{
				case "%": return value * reference / 100;
				case "em": return value * em;
				case "ex": return value * ex;
			}
			return GetValue();
		}

		/// <summary>
		/// A percentage of a box: positions are taken from its origin, sizes of its extent.
		/// </summary>
		public double ToDouble(double em, double ex, BoundingBox bounds, LengthDirection direction)
		{
			switch (direction)
			{
				case LengthDirection.X:
					return IsPercentage ? bounds.Left + ToDouble(em, ex, bounds.Width) : ToDouble(em, ex, bounds.Width);
				case LengthDirection.Y:
					return IsPercentage ? bounds.Bottom + ToDouble(em, ex, bounds.Height) : ToDouble(em, ex, bounds.Height);
				case LengthDirection.Width:
					return ToDouble(em, ex, bounds.Width);
			}
			return ToDouble(em, ex, bounds.Height);
		}

		/// <summary>
		/// A list of lengths separated by commas or blanks, as x, dx or stroke-dasharray hold.
		/// </summary>
		public static ArrayList ParseList(string text)
		{
			ArrayList list = new ArrayList();
			if (text == null || text.Trim() == "none")
				return list;
			foreach (string item in text.Split(new char[] { ',', ' ', '\t', '\r', '\n' }))
			{
				if (item.Length == 0)
					continue;
				SvgLengthAttribute length = new SvgLengthAttribute(item, 0);
				if (!length.IsDefault)
					list.Add(length);
			}
			return list;
		}
	}
}
