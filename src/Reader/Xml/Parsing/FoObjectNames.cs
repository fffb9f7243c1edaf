/*
 * Binds FO property names to the parsers that read their values, and gives four block-level
 * elements builders that assemble them. The class's static initializer fills the property fields
 * through Property, which sets the handler on the QualifiedName that FoNames.Namespace returns and
 * keeps that same object as the field. Initialize then wraps the handlers that FoNames.Elements
 * already holds. The namespace and the element table must both be filled before either step runs.
 */
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing.Attributes;
using Xml.Layout.Blocks;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// The properties of tables, lists, graphics, links, leaders, citations, footnotes, containers
	/// and bookmarks, and the assemble handlers of tables, list items and block-containers (the
	/// inline objects go into the lines, LineObjects). FoNames registers them once it has its own
	/// names.
	/// </summary>
	internal class FoObjectNames
	{
		/// <summary>
		/// Each parser takes a flag, then the text of its starting value, then optional keyword and
		/// number pairs; column-width lists only "auto", numbered 1.
		/// </summary>
		public static readonly QualifiedName ColumnWidth = Property("column-width", new LengthParser(false, "auto", "auto", 1));
		/// <summary>
		/// column-number starts at "0", and the repeated and spanned counts start at "1"; none of
		/// these lists a keyword.
		/// </summary>
		public static readonly QualifiedName ColumnNumber = Property("column-number", new LengthParser(false, "0"));
		public static readonly QualifiedName NumberColumnsRepeated = Property("number-columns-repeated", new LengthParser(false, "1"));
		public static readonly QualifiedName NumberColumnsSpanned = Property("number-columns-spanned", new LengthParser(false, "1"));
		public static readonly QualifiedName NumberRowsSpanned = Property("number-rows-spanned", new LengthParser(false, "1"));
		/// <summary>
		/// The numbers after the keywords start at 1 and rise by one in list order, so collapse is
		/// 1, collapse-with-precedence is 2 and separate is 3.
		/// </summary>
		public static readonly QualifiedName BorderCollapse = Property("border-collapse", new KeywordParser(true, "collapse", "collapse", 1, "collapse-with-precedence", 2, "separate", 3));
		public static readonly QualifiedName BorderSeparation = Property("border-separation", new LengthParser(true, "0pt"));
		public static readonly QualifiedName TableLayout = Property("table-layout", new KeywordParser(false, "auto", "auto", 1, "fixed", 2));
		/// <summary>
		/// Boolean properties are keywords too: false maps to 1 and true to 2, so the number is not
		/// a 0 or 1 truth value.
		/// </summary>
		public static readonly QualifiedName TableOmitHeaderAtBreak = Property("table-omit-header-at-break", new KeywordParser(false, "false", "false", 1, "true", 2));
		public static readonly QualifiedName TableOmitFooterAtBreak = Property("table-omit-footer-at-break", new KeywordParser(false, "false", "false", 1, "true", 2));
		public static readonly QualifiedName DisplayAlign = Property("display-align", new KeywordParser(true, "auto", "auto", 1, "before", 2, "center", 3, "after", 4));
		public static readonly QualifiedName ProvisionalDistanceBetweenStarts = Property("provisional-distance-between-starts", new LengthParser(true, "24pt"));
		public static readonly QualifiedName ProvisionalLabelSeparation = Property("provisional-label-separation", new LengthParser(true, "6pt"));
		public static readonly QualifiedName Src = Property("src", new StringParser(false, ""));
		public static readonly QualifiedName Width = Property("width", new LengthParser(false, "auto", "auto", 1));
		public static readonly QualifiedName Height = Property("height", new LengthParser(false, "auto", "auto", 1));
		/// <summary>
		/// After auto's 1, content-width takes three scale keywords numbered 2 to 4; content-height
		/// uses the same table.
		/// </summary>
		public static readonly QualifiedName ContentWidth = Property("content-width", new LengthParser(false, "auto", "auto", 1, "scale-to-fit", 2, "scale-down-to-fit", 3, "scale-up-to-fit", 4));
		public static readonly QualifiedName ContentHeight = Property("content-height", new LengthParser(false, "auto", "auto", 1, "scale-to-fit", 2, "scale-down-to-fit", 3, "scale-up-to-fit", 4));
		public static readonly QualifiedName Scaling = Property("scaling", new KeywordParser(false, "uniform", "uniform", 1, "non-uniform", 2));
		public static readonly QualifiedName InternalDestination = Property("internal-destination", new NameParser(false, ""));
		public static readonly QualifiedName ExternalDestination = Property("external-destination", new StringParser(false, ""));
		public static readonly QualifiedName StartingState = Property("starting-state", new KeywordParser(false, "show", "show", 1, "hide", 2));
		public static readonly QualifiedName AbsolutePosition = Property("absolute-position", new KeywordParser(false, "auto", "auto", 1, "absolute", 2, "fixed", 3));
		public static readonly QualifiedName Top = Property("top", new LengthParser(false, "auto", "auto", 1));
		public static readonly QualifiedName Left = Property("left", new LengthParser(false, "auto", "auto", 1));
		public static readonly QualifiedName LeaderPattern = Property("leader-pattern", new KeywordParser(true, "space", "space", 1, "rule", 2, "dots", 3, "use-content", 4));
		// The longest the leader may be; alone in its line it is as long as that.
		public static readonly QualifiedName LeaderLength = Property("leader-length", new LengthParser(true, "100%"));
		/// <summary>
		/// The starting text here is itself the keyword, not a length.
		/// </summary>
		public static readonly QualifiedName LeaderPatternWidth = Property("leader-pattern-width", new LengthParser(true, "use-font-metrics", "use-font-metrics", 1));
		public static readonly QualifiedName RuleThickness = Property("rule-thickness", new LengthParser(true, "1pt"));
		/// <summary>
		/// The starting text "solid" is the fourth keyword, numbered 4, not the first; the numbers
		/// follow list order, not the starting value.
		/// </summary>
		public static readonly QualifiedName RuleStyle = Property("rule-style", new KeywordParser(true, "solid", "none", 1, "dotted", 2, "dashed", 3, "solid", 4, "double", 5, "groove", 6, "ridge", 7));
		public static readonly QualifiedName ReferenceOrientation = Property("reference-orientation", new LengthParser(true, "0"));

		/// <summary>
		/// Gives the block-level elements of this part their assemble handlers.
		/// </summary>
		public static void Initialize()
		{
			// table and list-item also get GridPosition.Create as their finish handler; list-block
			// and block-container pass null and get none.
			Assemble("table", TableObject.Create, GridPosition.Create);
			Assemble("list-block", FlowObject.Create, null);
			Assemble("list-item", ListItem.Create, GridPosition.Create);
			Assemble("block-container", BlockContainer.Create, null);
		}

		/// <summary>
		/// Replaces an element's handler with an FoElementBuilder that takes the old handler's
		/// inline, block and kind answers, asked once here with null as the argument, and adds the
		/// assemble and finish handlers. The element must already be in FoNames.Elements and hold
		/// an IElementParser, or the cast throws.
		/// </summary>
		private static void Assemble(string name, FoElementBuilder.FormatHandler assemble, FoElementBuilder.LayoutHandler finish)
		{
			QualifiedName element = FoNames.Elements[name];
			IElementParser builder = (IElementParser)element.Handler;
			element.Handler = new FoElementBuilder(element, builder.IsInline(null), builder.IsBlock(null), builder.GetKind(null), assemble, finish);
		}

		/// <summary>
		/// Returns the namespace's own QualifiedName object after setting its handler, so the field
		/// and the namespace share one object, and a later change to its Handler shows through
		/// both.
		/// </summary>
		private static QualifiedName Property(string name, AttributeParser parser)
		{
			QualifiedName result = FoNames.Namespace[name];
			result.Handler = parser;
			return result;
		}
	}
}
