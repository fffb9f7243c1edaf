using System;
using System.Collections;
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
			int open = value.IndexOf('(');
			if(open > 0 && value.EndsWith(")"))
				return ParseFunction(value.Substring(0, open).Trim(), value.Substring(open + 1, value.Length - open - 2), names);
			return ParseLength(value);
		}

		/// <summary>
		/// A function call: its arguments are lengths or numbers where they read as such, and
		/// names otherwise.
		/// </summary>
		private static IXmlAttribute ParseFunction(string function, string text, NameDictionary names)
		{
			if(function.Length == 0)
				return null;
			ArrayList arguments = new ArrayList();
			if(text.Trim().Length > 0)
			{
				foreach(string part in text.Split(','))
				{
					string argument = part.Trim();
					IXmlAttribute length = ParseLength(argument);
					arguments.Add(length != null ? length : (IXmlAttribute)new global::Xml.Parsing.Name(argument, names));
				}
			}
			return new FunctionValue(names[function], (IXmlAttribute[])arguments.ToArray(typeof(IXmlAttribute)));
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
