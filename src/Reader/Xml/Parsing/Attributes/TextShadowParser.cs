/*
 * Parses text-shadow into the none keyword or a FontFamilyValue of ShadowValue items. SplitShadows
 * cuts the value at top-level commas, and ShorthandParts splits each shadow into parts. Each part
 * is read as a length, or else, once per shadow, as a colour through the private ColorParser. An
 * unreadable part, a second colour, or a length count other than two or three makes the whole
 * value null.
 */
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// text-shadow: none, or shadows separated by commas, each two or three lengths (the offsets
	/// and a blur, which is not used) and an optional colour before or after them.
	/// </summary>
	internal class TextShadowParser : AttributeParser
	{
		private ColorParser color = new ColorParser(false, "black");

		public TextShadowParser() : base(true, "none", new object[] { "none", 0 })
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			IXmlAttribute keyword = ParseKeyword(value);
			if(keyword != null)
				return keyword;
			ArrayList shadows = new ArrayList();
			foreach(string shadow in SplitShadows(value))
			{
				ArrayList lengths = new ArrayList();
				IXmlAttribute shadowColor = null;
				foreach(string part in ShorthandParts.Split(shadow))
				{
					// Length is tried first, so a part such as "0" always counts as an offset.
					NumericAttribute length = LengthParser.ParseLength(part);
					if(length != null)
						lengths.Add(length);
					else if(shadowColor == null && (shadowColor = color.ParseValue(part, names)) != null)
						continue;
					else
						return null;
				}
				// An empty shadow, as from "a,,b", has no lengths and fails here.
				if(lengths.Count < 2 || lengths.Count > 3)
					return null;
				// Only the first two lengths are kept, so a third is accepted and dropped; a
				// shadow without a colour passes null.
				shadows.Add(new ShadowValue((IXmlAttribute)lengths[0], (IXmlAttribute)lengths[1], shadowColor));
			}
			return new FontFamilyValue(shadows);
		}

		private static string[] SplitShadows(string value)
		{
			ArrayList parts = new ArrayList();
			int depth = 0;
			int start = 0;
			for(int i = 0; i <= value.Length; i++)
			{
				// A comma put past the end flushes the last shadow. Depth keeps the commas inside
				// rgb(...) from splitting, so "1pt 1pt rgb(0,0,0), 2pt 2pt" gives two shadows.
				char c = i < value.Length ? value[i] : ',';
				if(c == '(')
					depth++;
				else if(c == ')')
					depth--;
				else if(c == ',' && depth == 0)
				{
					parts.Add(value.Substring(start, i - start).Trim());
					start = i + 1;
				}
			}
			return (string[])parts.ToArray(typeof(string));
		}
	}
}
