/*
 * Describes one kind of XSL-FO element by its tag name, inline and block flags, element kind and
 * two optional delegates, and hands these to the parser and layout stages through IElementParser.
 * Parse picks the parser's content-reading path for block elements, Assemble builds flow nodes and
 * Finish produces the block layout, each by calling the matching delegate when one was supplied.
 */
using Core.Xml;
using Reader.Unicode;
using Xml.Layout.Spans;
using Reader.Xml.Parsing.Elements;
using System.Drawing.Drawing2D;
using App.Core;
using Xml.Layout.Blocks;
using App.Drawing.Document.Loaders;
using Reader.Drawing.Colors;

namespace Reader.Xml.Parsing {
	/// <summary>
	/// XSL-FOノードの種類
	/// </summary>
	internal class FoElementBuilder : IElementParser {

		QualifiedName tagName;
		bool isInline;
		bool isBlock;
		ElementKind kind;
		FormatHandler ParseFunc;
		LayoutHandler ProcessFunc;

		/// <summary>
		/// Leaves both delegates null and the kind Empty, so Assemble yields null and Finish falls
		/// back to a plain ElementLayout.
		/// </summary>
		public FoElementBuilder(QualifiedName tagName) {
			this.tagName = tagName;
			isInline = false;
			isBlock = false;
			kind = ElementKind.Empty;
		}

		public FoElementBuilder( QualifiedName tagName, bool inline, bool block, ElementKind elementKind, FormatHandler assemble, LayoutHandler finish ) {
			this.tagName = tagName;
			isInline = inline;
			isBlock = block;
			kind = elementKind;
			ParseFunc = assemble;
			ProcessFunc = finish;
		}

		public delegate FlowNode FormatHandler(FoElement element, FlowNode parent, ContentContext context);
		public delegate BlockObject LayoutHandler(FoElement element, BlockObject block, ContentContext context);

		#region IElementParser メンバ

		/// <summary>
		/// Block elements go through ParseElementContent with their name, parent, context and line
		/// position; all others go through ParseElement with the name and parent only.
		/// </summary>
		virtual public FoElement Parse( QualifiedName name, System.Xml.XmlReader reader, FoParser parser, FoElement parent, ElementContext context, System.Xml.IXmlLineInfo lineInfo ) {
			if ( isBlock ) {
				return parser.ParseElementContent( new ElementLocationInfo( name, parent, context, lineInfo ), parent, null ) as FoElement;
			}
			return parser.ParseElement( name, parent, null ) as FoElement;
		}

        virtual public FlowNode Assemble(FoElement element, FlowNode parent, ContentContext context)
        {
            if (ParseFunc != null)
            {
                return ParseFunc(element, parent, context);
            }
			return null;
		}
        
		virtual public BlockObject Finish(FoElement element, BlockObject block, ContentContext context) {
			if ( ProcessFunc != null ) {
				return ProcessFunc( element, block, context );
			}
			return new ElementLayout( element );
		}

		/// <summary>
		/// The element argument is ignored, so every element handled by this builder gets the same
		/// kind.
		/// </summary>
		public ElementKind GetKind(FoElement element) {
			return kind;
		}

		virtual public bool IsInline(FoElement element) {
			return isInline;
		}

		virtual public bool IsBlock(FoElement element) {
			return isBlock;
		}

		public QualifiedName TagName {
			get { return tagName; }
		}

		#endregion
	}
}
