using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// A property whose values are keywords only.
	/// </summary>
	internal class KeywordParser : AttributeParser
	{
		public KeywordParser(bool inherited, string initial, params object[] keywords) : base(inherited, initial, keywords)
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			return ParseKeyword(value);
		}
	}
}
