using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// A name given or referred to (master-name, master-reference, flow-name, id, ...). Names are
	/// kept in the document's name dictionary, so equal names are one key.
	/// </summary>
	internal class NameParser : AttributeParser
	{
		public NameParser(bool inherited, string initial) : base(inherited, initial, new object[0])
		{
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			return new MasterReference(value, names);
		}
	}
}
