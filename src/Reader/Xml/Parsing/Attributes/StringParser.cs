using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// Text values, such as a URI (given bare or as url(...), with or without quotes), or one of
	/// the property's keywords.
	/// </summary>
	internal class StringParser : AttributeParser
	{
		public StringParser(bool inherited, string initial, params object[] keywords) : base(inherited, initial, keywords)
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			IXmlAttribute keyword = ParseKeyword(value);
			if(keyword != null)
				return keyword;
			if(value.StartsWith("url(") && value.EndsWith(")"))
				value = value.Substring(4, value.Length - 5).Trim();
			if(value.Length > 1 && (value[0] == '"' || value[0] == '\'') && value[value.Length - 1] == value[0])
				value = value.Substring(1, value.Length - 2);
			return new StringProperty(value);
		}
	}
}
