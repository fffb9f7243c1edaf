/*
 * Splits font-family at each comma, trims each name and strips one matching pair of quotes, then
 * returns the names in order as StringProperty items in a FontFamilyValue.
 */
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// font-family: a comma-separated list of family names, quoted or not.
	/// </summary>
	internal class FontFamilyParser : AttributeParser
	{
		public FontFamilyParser(bool inherited, string initial) : base(inherited, initial, new object[0])
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			ArrayList families = new ArrayList();
			foreach(string part in value.Split(','))
			{
				string family = part.Trim();
				// Quotes are stripped only when both ends match, so 'Times' becomes Times but
				// 'Times stays as it is.
				if(family.Length > 1 && (family[0] == '"' || family[0] == '\'') && family[family.Length - 1] == family[0])
					family = family.Substring(1, family.Length - 2);
				// An empty entry, as in "a,,b" or a bare '', fails the whole value.
				if(family.Length == 0)
					return null;
				families.Add(new StringProperty(family));
			}
			return new FontFamilyValue(families);
		}
	}
}
