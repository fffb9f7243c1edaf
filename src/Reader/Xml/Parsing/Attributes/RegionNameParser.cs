using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// region-name: a region's initial name is "xsl-" and its element name, as xsl-region-body.
	/// </summary>
	internal class RegionNameParser : NameParser
	{
		public RegionNameParser() : base(false, "")
		{
		}

		public override IXmlAttribute GetInitial(FoElement element)
		{
			return ParseValue("xsl-" + element.Name.Name, GetNames(element));
		}
	}
}
