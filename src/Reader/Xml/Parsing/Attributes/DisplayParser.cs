using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// The internal display property: block (1) or inline (2), as the element's parser says of
	/// the element.
	/// </summary>
	internal class DisplayParser : KeywordParser
	{
		public DisplayParser() : base(false, "block", "block", 1, "inline", 2)
		{
		}

		public override IXmlAttribute GetInitial(FoElement element)
		{
			IElementParser builder = element == null ? null : element.Name.Handler as IElementParser;
			if(builder != null && builder.IsInline(element))
				return ParseKeyword("inline");
			return base.GetInitial(element);
		}
	}
}
