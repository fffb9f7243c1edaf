using System;
using System.Globalization;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// A length, percentage or plain number with an optional unit (pt, mm, cm, in, pc, px, em,
	/// %), or one of the property's keywords.
	/// </summary>
	internal class LengthParser : AttributeParser
	{
		private static readonly string[] unitNames = { "pt", "mm", "cm", "in", "pc", "px", "em", "%" };
		private static readonly NumericAttribute.LengthKind[] units = {
			NumericAttribute.LengthKind.Point, NumericAttribute.LengthKind.Millimeter, NumericAttribute.LengthKind.Centimeter,
			NumericAttribute.LengthKind.Inch, NumericAttribute.LengthKind.Pica, NumericAttribute.LengthKind.Pixel,
			NumericAttribute.LengthKind.Em, NumericAttribute.LengthKind.Percent };

		public LengthParser(bool inherited, string initial, params object[] keywords) : base(inherited, initial, keywords)
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			IXmlAttribute keyword = ParseKeyword(value);
			if(keyword != null)
				return keyword;
			return ParseLength(value);
		}

		/// <summary>
		/// The number and unit of text such as "12pt", "-1.5em" or "50%"; null when it is none.
		/// </summary>
		public static NumericAttribute ParseLength(string value)
		{
			int end = 0;
			while(end < value.Length && (char.IsDigit(value[end]) || value[end] == '.' || (end == 0 && (value[end] == '-' || value[end] == '+'))))
				end++;
			double number;
			if(end == 0 || !double.TryParse(value.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
				return null;
			string unit = value.Substring(end).Trim();
			if(unit.Length == 0)
				return new NumericAttribute(number, NumericAttribute.LengthKind.None);
			int index = Array.IndexOf(unitNames, unit);
			if(index < 0)
				return null;
			return new NumericAttribute(number, units[index]);
		}
	}
}
