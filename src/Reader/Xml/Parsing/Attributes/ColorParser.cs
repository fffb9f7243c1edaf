/*
 * Reads a colour value into a ColorValue whose components run from 0 to 1. ParseValue lowercases
 * the text, maps transparent to alpha 0, and replaces a known name with its hex form from the
 * static table. It then reads either hex digits through ParseHex or an rgb() triple; anything else
 * gives null.
 */
using System;
using System.Collections;
using System.Globalization;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// Colours: #rgb, #rrggbb, rgb(r, g, b) in numbers or percentages, the sixteen HTML colour
	/// names with orange, and transparent.
	/// </summary>
	internal class ColorParser : AttributeParser
	{
		/// <summary>
		/// Maps each name to six hex digits; it is filled once by the static constructor and only
		/// read after that.
		/// </summary>
		private static readonly Hashtable names = new Hashtable();

		static ColorParser()
		{
			string[] table = {
				"black", "000000", "silver", "c0c0c0", "gray", "808080", "white", "ffffff",
				"maroon", "800000", "red", "ff0000", "purple", "800080", "fuchsia", "ff00ff",
				"green", "008000", "lime", "00ff00", "olive", "808000", "yellow", "ffff00",
				"navy", "000080", "blue", "0000ff", "teal", "008080", "aqua", "00ffff",
				"orange", "ffa500" };
			// The table alternates name and digits, so the loop steps by two.
			for(int i = 0; i < table.Length; i += 2)
				names[table[i]] = table[i + 1];
		}

		public ColorParser(bool inherited, string initial) : base(inherited, initial, new object[0])
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary dictionary)
		{
			string text = value.ToLower(CultureInfo.InvariantCulture);
			if(text == "transparent")
				return new ColorValue(0, 0, 0, 0);
			// A name becomes "#" plus its digits, so it takes the same path as "#rrggbb".
			if(names.ContainsKey(text))
				text = "#" + names[text];
			if(text.StartsWith("#"))
				return ParseHex(text.Substring(1));
			if(text.StartsWith("rgb(") && text.EndsWith(")"))
			{
				// Strips "rgb(" and ")" and splits at commas; "rgb(255, 50%, 0)" gives "255", "
				// 50%" and " 0", which are trimmed below.
				string[] parts = text.Substring(4, text.Length - 5).Split(',');
				if(parts.Length != 3)
					return null;
				double[] rgb = new double[3];
				for(int i = 0; i < 3; i++)
				{
					string part = parts[i].Trim();
					bool percent = part.EndsWith("%");
					double number;
					if(!double.TryParse(percent ? part.Substring(0, part.Length - 1) : part, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
						return null;
					// A percentage scales to 0..255 first, so 50% gives 127.5.
					if(percent)
						number = number * 255 / 100;
					// Clamps to 0..255 before dividing by 255, so 300 reads as 1 and -5 as 0.
					rgb[i] = Math.Max(0, Math.Min(255, number)) / 255;
				}
				return new ColorValue(rgb[0], rgb[1], rgb[2], 1);
			}
			return null;
		}

		private static IXmlAttribute ParseHex(string digits)
		{
			// Three digits are doubled, so "f80" becomes "ff8800".
			if(digits.Length == 3)
				digits = new string(new char[] { digits[0], digits[0], digits[1], digits[1], digits[2], digits[2] });
			int rgb;
			if(digits.Length != 6 || !int.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
				return null;
			// Red is bits 16 to 23, green 8 to 15 and blue 0 to 7, so "ff8800" gives 1, 136/255
			// and 0.
			return new ColorValue(((rgb >> 16) & 255) / 255.0, ((rgb >> 8) & 255) / 255.0, (rgb & 255) / 255.0, 1);
		}
	}
}
