/*
 * A per-tag element handler. Parse reads an element from an XmlReader along with line info,
 * Assemble builds a FlowNode under a parent, and Finish produces a BlockObject. Kind, inline and
 * block queries classify an element.
 */
using System.Xml;

using Core.Xml;

using Reader.Xml.Parsing.Elements;
using Xml.Layout.Blocks;
using Reader.Unicode;

namespace Reader.Xml.Parsing
{
	internal interface IElementParser
	{
		FoElement Parse( QualifiedName name, XmlReader reader, FoParser parser, FoElement parent, ElementContext context, IXmlLineInfo lineInfo );

		FlowNode Assemble( FoElement element, FlowNode parent, ContentContext context );

		BlockObject Finish( FoElement element, BlockObject block, ContentContext context );

		ElementKind GetKind( FoElement element );

		bool IsInline( FoElement element );

		bool IsBlock( FoElement element );

		QualifiedName TagName { get; }
	}
}
