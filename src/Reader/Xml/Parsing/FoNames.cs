/*
 * Builds the XSL-FO vocabulary once, on first use of the class. Each static field interns a name
 * in one of two NameDictionary instances and sets its Handler: an element builder for elements, an
 * AttributeParser for properties. Field initializers run in text order before the static
 * constructor, so the named elements and properties come first, and Register then fills in other
 * elements only where no handler is set yet. Shorthand parsers take the per-side names declared
 * above them, so those fields must keep coming first or they would still be null.
 */
using Core.Xml;
using Reader.Unicode;
using Reader.Xml.Parsing.Attributes;
using App.Xml.Formatting.PageLayout;
using Xml.Layout.Blocks;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// The XSL-FO vocabulary: the element names with the parser that builds each element, and the
	/// property names with the parser that reads each property's values (and knows whether it is
	/// inherited and its initial value). Namespace holds the property names, Elements the element
	/// names.
	/// </summary>
	internal class FoNames
	{
		public const string Uri = "http://www.w3.org/1999/XSL/Format";

		/// <summary>
		/// Kept apart from Elements so that a word which is both an element and a property, such as
		/// character, gets a separate name, each with its own handler.
		/// </summary>
		public static readonly NameDictionary Namespace = new NameDictionary();
		public static readonly NameDictionary Elements = new NameDictionary();

		/// <summary>
		/// Holds local names, not QualifiedNames; IsTextContainer compares them with name.Name.
		/// </summary>
		private static readonly System.Collections.ArrayList textContainers = new System.Collections.ArrayList(new string[] {
			"bookmark-title", "marker", "bidi-override", "multi-case", "folio-prefix", "folio-suffix", "index-page-number-prefix", "index-page-number-suffix" });

		/// <summary>
		/// Keyword codes of font-size beyond xx-small (1) to xx-large (7).
		/// </summary>
		public const int FontSizeSmaller = 8;
		/// <summary>
		/// Kept out of 1 to 7, so GetFontSize can tell the relative keywords from the absolute
		/// sizes in its switch.
		/// </summary>
		public const int FontSizeLarger = 9;

		// Elements.
		public static readonly QualifiedName Text = Elements["#text"];
		/// <summary>
		/// The two flags are inline and block, as in Element(name, inline, block, kind); root is
		/// neither and is a container.
		/// </summary>
		public static readonly QualifiedName Root = Element("root", false, false, ElementKind.Container);
		/// <summary>
		/// Uses a parser from the page layout code in place of a builder made here.
		/// </summary>
		public static readonly QualifiedName LayoutMasterSet = Element("layout-master-set", App.Xml.Formatting.PageLayout.PageSequence.Factory);
		public static readonly QualifiedName SimplePageMaster = Element("simple-page-master", PageMaster.Factory);
		public static readonly QualifiedName PageSequenceMaster = Element("page-sequence-master", App.Xml.Formatting.PageLayout.PageSequenceMaster.Factory);
		/// <summary>
		/// The master references and regions are empty elements of neither flow; ElementLookup
		/// gives the children each master may hold.
		/// </summary>
		public static readonly QualifiedName SinglePageMasterReference = Element("single-page-master-reference", false, false, ElementKind.Empty);
		public static readonly QualifiedName RepeatablePageMasterReference = Element("repeatable-page-master-reference", false, false, ElementKind.Empty);
		public static readonly QualifiedName RepeatablePageMasterAlternatives = Element("repeatable-page-master-alternatives", false, false, ElementKind.Empty);
		public static readonly QualifiedName ConditionalPageMasterReference = Element("conditional-page-master-reference", false, false, ElementKind.Empty);
		public static readonly QualifiedName RegionBody = Element("region-body", false, false, ElementKind.Empty);
		public static readonly QualifiedName RegionBefore = Element("region-before", false, false, ElementKind.Empty);
		public static readonly QualifiedName RegionAfter = Element("region-after", false, false, ElementKind.Empty);
		public static readonly QualifiedName RegionStart = Element("region-start", false, false, ElementKind.Empty);
		public static readonly QualifiedName RegionEnd = Element("region-end", false, false, ElementKind.Empty);
		/// <summary>
		/// Only interned, with no handler, so IsElement is false for it while its Handler stays
		/// null.
		/// </summary>
		public static readonly QualifiedName RegionReferenceElement = Elements["region-name-specifier"];
		public static readonly QualifiedName Declarations = Element("declarations", false, false, ElementKind.Empty);
		public static readonly QualifiedName BookmarkTree = Element("bookmark-tree", false, false, ElementKind.Empty);
		public static readonly QualifiedName PageSequenceWrapper = Element("page-sequence-wrapper", false, false, ElementKind.Container);
		public static readonly QualifiedName PageSequence = Element("page-sequence", false, false, ElementKind.Container);
		/// <summary>
		/// title is inline-level; IsTextContainer lists it, so it may hold character data.
		/// </summary>
		public static readonly QualifiedName Title = Element("title", true, false, ElementKind.Container);
		/// <summary>
		/// The name is read from Elements for the builder and again inside Element, which sets that
		/// builder as its handler; the dictionary keeps equal names as one key, so both reads see
		/// one name.
		/// </summary>
		public static readonly QualifiedName StaticContent = Element("static-content", new FoElementBuilder(Elements["static-content"], false, false, ElementKind.Container, FlowRoot.Create, null));
		public static readonly QualifiedName Flow = Element("flow", new FoElementBuilder(Elements["flow"], false, false, ElementKind.Container, FlowRoot.Create, null));
		/// <summary>
		/// block and block-container are block-level, by the second flag, and build with
		/// FlowObject.Create.
		/// </summary>
		public static readonly QualifiedName Block = Element("block", new FoElementBuilder(Elements["block"], false, true, ElementKind.Container, FlowObject.Create, null));
		public static readonly QualifiedName BlockContainer = Element("block-container", new FoElementBuilder(Elements["block-container"], false, true, ElementKind.Container, FlowObject.Create, null));
		public static readonly QualifiedName Inline = Element("inline", true, false, ElementKind.Container);
		public static readonly QualifiedName Wrapper = Element("wrapper", true, false, ElementKind.Container);
		public static readonly QualifiedName BasicLink = Element("basic-link", true, false, ElementKind.Container);
		public static readonly QualifiedName Character = Element("character", true, false, ElementKind.Text);
		public static readonly QualifiedName PageNumber = Element("page-number", true, false, ElementKind.Text);
		public static readonly QualifiedName Leader = Element("leader", true, false, ElementKind.Container);
		public static readonly QualifiedName ExternalGraphic = Element("external-graphic", true, false, ElementKind.Image);
		public static readonly QualifiedName InstreamForeignObject = Element("instream-foreign-object", true, false, ElementKind.Image);
		/// <summary>
		/// The index range markers fill both factory slots, while the other builders made here pass
		/// null for the second.
		/// </summary>
		public static readonly QualifiedName IndexRangeBegin = Element("index-range-begin", new FoElementBuilder(Elements["index-range-begin"], true, false, ElementKind.Empty, global::Xml.Formatting.Index.IndexRangeArea.Create, global::Xml.Formatting.Index.IndexRangeObject.Create));
		public static readonly QualifiedName IndexRangeEnd = Element("index-range-end", new FoElementBuilder(Elements["index-range-end"], true, false, ElementKind.Empty, global::Xml.Formatting.Index.IndexRangeArea.Create, global::Xml.Formatting.Index.IndexRangeObject.Create));
		public static readonly QualifiedName IndexPageCitationList = Element("index-page-citation-list", new FoElementBuilder(Elements["index-page-citation-list"], true, false, ElementKind.Container, global::Xml.Formatting.Index.SequenceArea.Create, null));
		/// <summary>
		/// Only interned here; Register in the static constructor gives it a default inline
		/// container builder, because its Handler is still null then.
		/// </summary>
		public static readonly QualifiedName IndexKeyReference = Elements["index-key-reference"];

		// Properties.
		public static readonly QualifiedName Display = Property("display", new DisplayParser());
		/// <summary>
		/// Each name-valued property uses NameParser, is not inherited and starts empty;
		/// region-name alone works out its initial from the element.
		/// </summary>
		public static readonly QualifiedName MasterName = Property("master-name", new NameParser(false, ""));
		public static readonly QualifiedName MasterReference = Property("master-reference", new NameParser(false, ""));
		public static readonly QualifiedName FlowName = Property("flow-name", new NameParser(false, ""));
		/// <summary>
		/// Its initial is "xsl-" plus the element's local name, such as xsl-region-body, not the
		/// empty text passed to the base.
		/// </summary>
		public static readonly QualifiedName RegionName = Property("region-name", new RegionNameParser());
		public static readonly QualifiedName RegionNameReference = Property("region-name-reference", new NameParser(false, ""));
		public static readonly QualifiedName Id = Property("id", new NameParser(false, ""));
		public static readonly QualifiedName RefId = Property("ref-id", new NameParser(false, ""));
		/// <summary>
		/// Index keys are read as StringProperty text, while id and ref-id go through NameParser
		/// into the name dictionary.
		/// </summary>
		public static readonly QualifiedName IndexKey = Property("index-key", new StringParser(false, ""));
		public static readonly QualifiedName RefIndexKey = Property("ref-index-key", new StringParser(false, ""));
		/// <summary>
		/// After the inherited flag and the initial text come keyword and code pairs: "indefinite"
		/// is code 1 and "auto" code 2, and the initial "auto" names one of them.
		/// </summary>
		public static readonly QualifiedName PageWidth = Property("page-width", new LengthParser(false, "auto", "indefinite", 1, "auto", 2));
		public static readonly QualifiedName PageHeight = Property("page-height", new LengthParser(false, "auto", "indefinite", 1, "auto", 2));
		/// <summary>
		/// Margins are not inherited and start at zero; the margin shorthand below fills whichever
		/// of them an element lacks.
		/// </summary>
		public static readonly QualifiedName MarginTop = Property("margin-top", new LengthParser(false, "0pt"));
		public static readonly QualifiedName MarginBottom = Property("margin-bottom", new LengthParser(false, "0pt"));
		public static readonly QualifiedName MarginLeft = Property("margin-left", new LengthParser(false, "0pt"));
		public static readonly QualifiedName MarginRight = Property("margin-right", new LengthParser(false, "0pt"));
		public static readonly QualifiedName Extent = Property("extent", new LengthParser(false, "0pt"));
		/// <summary>
		/// Codes differ by property: here they start at 1, while properties led by any or auto use
		/// 0, so callers must test the codes that each property defines.
		/// </summary>
		public static readonly QualifiedName Precedence = Property("precedence", new KeywordParser(false, "false", "false", 1, "true", 2));
		/// <summary>
		/// maximum-repeats takes a number or no-limit (code 1), and no-limit is its initial.
		/// </summary>
		public static readonly QualifiedName MaximumRepeats = Property("maximum-repeats", new LengthParser(false, "no-limit", "no-limit", 1));
		public static readonly QualifiedName OddOrEven = Property("odd-or-even", new KeywordParser(false, "any", "any", 0, "odd", 1, "even", 2));
		public static readonly QualifiedName PagePosition = Property("page-position", new KeywordParser(false, "any", "any", 0, "only", 1, "first", 2, "last", 3, "rest", 4));
		public static readonly QualifiedName BlankOrNotBlank = Property("blank-or-not-blank", new KeywordParser(false, "any", "any", 0, "blank", 1, "not-blank", 2));
		/// <summary>
		/// Inherited, with serif as the initial; FoElement.Style also falls back to serif when no
		/// family in the list resolves.
		/// </summary>
		public static readonly QualifiedName FontFamily = Property("font-family", new FontFamilyParser(true, "serif"));
		/// <summary>
		/// GetFontSize turns the codes 1 to 7 into 12 * 1.2^(code - 4), so small (3) is 10pt and
		/// x-large (6) 17.28pt. smaller (8) and larger (9) divide or multiply the parent size by
		/// 1.2, and lengths such as 1.5em are measured against it.
		/// </summary>
		public static readonly QualifiedName FontSize = Property("font-size", new LengthParser(true, "medium", "xx-small", 1, "x-small", 2, "small", 3, "medium", 4, "large", 5, "x-large", 6, "xx-large", 7, "smaller", FontSizeSmaller, "larger", FontSizeLarger));
		/// <summary>
		/// FoElement.Style reads Type 2 (bold) or 3 (bolder) as weight 700 and a numeric value
		/// clamped to 100..900; anything else, normal and lighter included, gives 400.
		/// </summary>
		public static readonly QualifiedName FontWeight = Property("font-weight", new LengthParser(true, "normal", "normal", 1, "bold", 2, "bolder", 3, "lighter", 4));
		/// <summary>
		/// FoElement.Style gives an italic face for codes 2 (italic) and 3 (oblique), and a normal
		/// face for normal and backslant.
		/// </summary>
		public static readonly QualifiedName FontStyle = Property("font-style", new KeywordParser(true, "normal", "normal", 1, "italic", 2, "oblique", 3, "backslant", 4));
		/// <summary>
		/// color is inherited with black as its initial; background-color below is not inherited
		/// and starts transparent, which ColorParser reads as alpha 0.
		/// </summary>
		public static readonly QualifiedName Color = Property("color", new ColorParser(true, "black"));
		public static readonly QualifiedName BackgroundColor = Property("background-color", new ColorParser(false, "transparent"));
		/// <summary>
		/// background-image is text, bare or as url(...), with none as keyword 1.
		/// </summary>
		public static readonly QualifiedName BackgroundImage = Property("background-image", new StringParser(false, "none", "none", 1));
		/// <summary>
		/// The repeat codes start at 3, not 0 or 1.
		/// </summary>
		public static readonly QualifiedName BackgroundRepeat = Property("background-repeat", new KeywordParser(false, "repeat", "repeat", 3, "repeat-x", 4, "repeat-y", 5, "no-repeat", 6));
		public static readonly QualifiedName BackgroundPositionHorizontal = Property("background-position-horizontal", new LengthParser(false, "0%"));
		public static readonly QualifiedName BackgroundPositionVertical = Property("background-position-vertical", new LengthParser(false, "0%"));

		/// <summary>
		/// The shorthand takes one to four lengths, each read by its own LengthParser, and copies
		/// them onto these four names; the four must be set above for this initializer to see them.
		/// </summary>
		public static readonly QualifiedName Margin = Property("margin", new BoxShorthandParser(new LengthParser(false, "0pt"), MarginTop, MarginRight, MarginBottom, MarginLeft));
		public static readonly QualifiedName SpaceBefore = Property("space-before", new LengthParser(false, "0pt"));
		public static readonly QualifiedName SpaceAfter = Property("space-after", new LengthParser(false, "0pt"));
		/// <summary>
		/// The indents are inherited, unlike the margins, spaces and padding around them.
		/// </summary>
		public static readonly QualifiedName StartIndent = Property("start-indent", new LengthParser(true, "0pt"));
		public static readonly QualifiedName EndIndent = Property("end-indent", new LengthParser(true, "0pt"));
		public static readonly QualifiedName PaddingTop = Property("padding-top", new LengthParser(false, "0pt"));
		public static readonly QualifiedName PaddingBottom = Property("padding-bottom", new LengthParser(false, "0pt"));
		public static readonly QualifiedName PaddingLeft = Property("padding-left", new LengthParser(false, "0pt"));
		public static readonly QualifiedName PaddingRight = Property("padding-right", new LengthParser(false, "0pt"));
		public static readonly QualifiedName Padding = Property("padding", new BoxShorthandParser(new LengthParser(false, "0pt"), PaddingTop, PaddingRight, PaddingBottom, PaddingLeft));
		/// <summary>
		/// Each width, style and shorthand gets a fresh parser from the helpers below rather than
		/// sharing one instance.
		/// </summary>
		public static readonly QualifiedName BorderTopWidth = Property("border-top-width", BorderWidthParser());
		public static readonly QualifiedName BorderBottomWidth = Property("border-bottom-width", BorderWidthParser());
		public static readonly QualifiedName BorderLeftWidth = Property("border-left-width", BorderWidthParser());
		public static readonly QualifiedName BorderRightWidth = Property("border-right-width", BorderWidthParser());
		public static readonly QualifiedName BorderTopStyle = Property("border-top-style", BorderStyleParser());
		public static readonly QualifiedName BorderBottomStyle = Property("border-bottom-style", BorderStyleParser());
		public static readonly QualifiedName BorderLeftStyle = Property("border-left-style", BorderStyleParser());
		public static readonly QualifiedName BorderRightStyle = Property("border-right-style", BorderStyleParser());
		public static readonly QualifiedName BorderTopColor = Property("border-top-color", new ColorParser(false, "black"));
		public static readonly QualifiedName BorderBottomColor = Property("border-bottom-color", new ColorParser(false, "black"));
		public static readonly QualifiedName BorderLeftColor = Property("border-left-color", new ColorParser(false, "black"));
		public static readonly QualifiedName BorderRightColor = Property("border-right-color", new ColorParser(false, "black"));
		/// <summary>
		/// The sides are passed as top, right, bottom, left, the order BoxShorthandParser expects,
		/// so "1pt 2pt" gives 1pt to top and bottom and 2pt to right and left.
		/// </summary>
		public static readonly QualifiedName BorderWidth = Property("border-width", new BoxShorthandParser(BorderWidthParser(), BorderTopWidth, BorderRightWidth, BorderBottomWidth, BorderLeftWidth));
		public static readonly QualifiedName BorderStyle = Property("border-style", new BoxShorthandParser(BorderStyleParser(), BorderTopStyle, BorderRightStyle, BorderBottomStyle, BorderLeftStyle));
		public static readonly QualifiedName BorderColor = Property("border-color", new BoxShorthandParser(new ColorParser(false, "black"), BorderTopColor, BorderRightColor, BorderBottomColor, BorderLeftColor));
		/// <summary>
		/// border covers all four sides: its width, style and colour each go to every name in the
		/// matching array.
		/// </summary>
		public static readonly QualifiedName Border = Property("border", BorderParser(
			new QualifiedName[] { BorderTopWidth, BorderRightWidth, BorderBottomWidth, BorderLeftWidth },
			new QualifiedName[] { BorderTopStyle, BorderRightStyle, BorderBottomStyle, BorderLeftStyle },
			new QualifiedName[] { BorderTopColor, BorderRightColor, BorderBottomColor, BorderLeftColor }));
		/// <summary>
		/// The single-side forms give one name per group, so only that side changes.
		/// </summary>
		public static readonly QualifiedName BorderTop = Property("border-top", BorderParser(new QualifiedName[] { BorderTopWidth }, new QualifiedName[] { BorderTopStyle }, new QualifiedName[] { BorderTopColor }));
		public static readonly QualifiedName BorderBottom = Property("border-bottom", BorderParser(new QualifiedName[] { BorderBottomWidth }, new QualifiedName[] { BorderBottomStyle }, new QualifiedName[] { BorderBottomColor }));
		public static readonly QualifiedName BorderLeft = Property("border-left", BorderParser(new QualifiedName[] { BorderLeftWidth }, new QualifiedName[] { BorderLeftStyle }, new QualifiedName[] { BorderLeftColor }));
		public static readonly QualifiedName BorderRight = Property("border-right", BorderParser(new QualifiedName[] { BorderRightWidth }, new QualifiedName[] { BorderRightStyle }, new QualifiedName[] { BorderRightColor }));
		/// <summary>
		/// text-align starts its codes at 1 (start); text-align-last adds relative at 0 as its
		/// initial.
		/// </summary>
		public static readonly QualifiedName TextAlign = Property("text-align", new KeywordParser(true, "start", "start", 1, "center", 2, "end", 3, "justify", 4, "left", 5, "right", 6, "inside", 7, "outside", 8));
		public static readonly QualifiedName TextAlignLast = Property("text-align-last", new KeywordParser(true, "relative", "relative", 0, "start", 1, "center", 2, "end", 3, "justify", 4, "left", 5, "right", 6, "inside", 7, "outside", 8));
		public static readonly QualifiedName TextIndent = Property("text-indent", new LengthParser(true, "0pt"));
		/// <summary>
		/// line-height, letter-spacing and word-spacing are inherited and take a length or normal
		/// (code 1).
		/// </summary>
		public static readonly QualifiedName LineHeight = Property("line-height", new LengthParser(true, "normal", "normal", 1));
		public static readonly QualifiedName LetterSpacing = Property("letter-spacing", new LengthParser(true, "normal", "normal", 1));
		public static readonly QualifiedName WordSpacing = Property("word-spacing", new LengthParser(true, "normal", "normal", 1));
		public static readonly QualifiedName BaselineShift = Property("baseline-shift", new LengthParser(false, "baseline", "baseline", 1, "sub", 2, "super", 3));
		public static readonly QualifiedName BreakBefore = Property("break-before", new KeywordParser(false, "auto", "auto", 0, "column", 1, "page", 2, "even-page", 3, "odd-page", 4));
		public static readonly QualifiedName BreakAfter = Property("break-after", new KeywordParser(false, "auto", "auto", 0, "column", 1, "page", 2, "even-page", 3, "odd-page", 4));
		/// <summary>
		/// Keeps take auto (0), always (1) or a number through LengthParser; of the three, only
		/// keep-together is inherited.
		/// </summary>
		public static readonly QualifiedName KeepWithNext = Property("keep-with-next", new LengthParser(false, "auto", "auto", 0, "always", 1));
		public static readonly QualifiedName KeepWithPrevious = Property("keep-with-previous", new LengthParser(false, "auto", "auto", 0, "always", 1));
		public static readonly QualifiedName KeepTogether = Property("keep-together", new LengthParser(true, "auto", "auto", 0, "always", 1));
		/// <summary>
		/// language and country are text with none as keyword 1; FoElement.Language gives text only
		/// for a StringProperty value.
		/// </summary>
		public static readonly QualifiedName Language = Property("language", new StringParser(true, "none", "none", 1));
		public static readonly QualifiedName Hyphenate = Property("hyphenate", new KeywordParser(true, "false", "false", 1, "true", 2));
		public static readonly QualifiedName Country = Property("country", new StringParser(true, "none", "none", 1));
		public static readonly QualifiedName HyphenateCharacter = Property("hyphenate-character", new StringParser(true, "-"));
		/// <summary>
		/// The hyphenation counts are plain numbers, so "2" parses with no unit.
		/// </summary>
		public static readonly QualifiedName HyphenationPushCharacterCount = Property("hyphenation-push-character-count", new LengthParser(true, "2"));
		public static readonly QualifiedName HyphenationRemainCharacterCount = Property("hyphenation-remain-character-count", new LengthParser(true, "2"));
		/// <summary>
		/// When unicode-bidi is bidi-override, FoElement.BidiOverride reads code 2 (rtl) as
		/// right-to-left and any other value as left-to-right.
		/// </summary>
		public static readonly QualifiedName Direction = Property("direction", new KeywordParser(true, "ltr", "ltr", 1, "rtl", 2));
		/// <summary>
		/// unicode-bidi is not inherited; BidiOverride reads it only from the element's own
		/// attributes and acts only on code 3.
		/// </summary>
		public static readonly QualifiedName UnicodeBidi = Property("unicode-bidi", new KeywordParser(false, "normal", "normal", 1, "embed", 2, "bidi-override", 3));
		public static readonly QualifiedName TextShadow = Property("text-shadow", new TextShadowParser());
		/// <summary>
		/// The character property shares its word with the character element but is interned in
		/// Namespace, so each keeps its own handler.
		/// </summary>
		public static readonly QualifiedName CharacterProperty = Property("character", new StringParser(false, ""));
		/// <summary>
		/// The two-letter forms are aliases: lr shares code 1 with lr-tb, rl code 2 with rl-tb, and
		/// tb code 3 with tb-rl.
		/// </summary>
		public static readonly QualifiedName WritingMode = Property("writing-mode", new KeywordParser(true, "lr-tb", "lr-tb", 1, "rl-tb", 2, "tb-rl", 3, "tb-lr", 4, "bt-lr", 5, "bt-rl", 6, "lr-bt", 7, "rl-bt", 8, "lr", 1, "rl", 2, "tb", 3));
		public static readonly QualifiedName ReferenceOrientation = Property("reference-orientation", new LengthParser(true, "0"));
		public static readonly QualifiedName ColumnCount = Property("column-count", new LengthParser(false, "1"));
		public static readonly QualifiedName InitialPageNumber = Property("initial-page-number", new LengthParser(false, "auto", "auto", 1, "auto-odd", 2, "auto-even", 3));

		/// <summary>
		/// The other XSL 1.1 elements, block-level, inline-level and the rest; one named above keeps its builder.
		/// </summary>
		static FoNames()
		{
			// Block-level containers: the inline flag is false and the block flag true.
			Register(false, true, ElementKind.Container, "inline-container", "table-and-caption", "table", "table-caption", "list-block", "list-item", "list-item-label", "list-item-body", "footnote-body", "float");
			// Containers of neither flow: table parts, markers, bookmarks, the multi- elements and
			// the flow map elements.
			Register(false, false, ElementKind.Container, "table-header", "table-footer", "table-body", "table-row", "table-cell", "marker", "bookmark", "multi-switch", "multi-case", "multi-properties", "flow-map", "flow-assignment", "flow-source-list", "flow-target-list");
			// Inline containers; index-key-reference gets its builder here, and
			// index-page-citation-list keeps the one set above.
			Register(true, false, ElementKind.Container, "bidi-override", "footnote", "multi-toggle", "bookmark-title", "folio-prefix", "folio-suffix", "index-page-number-prefix", "index-page-number-suffix", "index-key-reference", "index-page-citation-list");
			Register(true, false, ElementKind.Text, "page-number-citation", "page-number-citation-last", "scaling-value-citation", "retrieve-marker", "retrieve-table-marker", "initial-property-set");
			// index-range-begin and index-range-end are listed again, but they keep their builders
			// from above, because Register skips names that already have a handler.
			Register(false, false, ElementKind.Empty, "color-profile", "table-column", "multi-property-set", "change-bar-begin", "change-bar-end", "index-range-begin", "index-range-end", "index-page-citation-list-separator", "index-page-citation-range-separator", "flow-name-specifier");
			// Runs after every element and property field is set, so anything it reads from this
			// class is ready.
			FoObjectNames.Initialize();
		}

		private static void Register(bool inline, bool block, ElementKind kind, params string[] names)
		{
			foreach(string name in names)
			{
				// An element a field above names keeps the builder given there.
				if(Elements[name].Handler == null)
					Element(name, inline, block, kind);
			}
		}

		/// <summary>
		/// Returns a new parser on each call, so each width property owns its instance; thin,
		/// medium and thick are codes 1 to 3, and medium is the initial.
		/// </summary>
		private static AttributeParser BorderWidthParser()
		{
			return new LengthParser(false, "medium", "thin", 1, "medium", 2, "thick", 3);
		}

		private static AttributeParser BorderStyleParser()
		{
			// Styles run from none (0) to outset (9), with none as the initial;
			// BorderShorthandParser tries these keywords before colour or width.
			return new KeywordParser(false, "none", "none", 0, "hidden", 1, "dotted", 2, "dashed", 3, "solid", 4, "double", 5, "groove", 6, "ridge", 7, "inset", 8, "outset", 9);
		}

		private static AttributeParser BorderParser(QualifiedName[] widths, QualifiedName[] styles, QualifiedName[] colors)
		{
			// The colour part starts black, like the per-side colour properties.
			return new BorderShorthandParser(BorderWidthParser(), BorderStyleParser(), new ColorParser(false, "black"), widths, styles, colors);
		}

		private static QualifiedName Element(string name, IElementParser parser)
		{
			// Sets the Handler on the interned name itself; a second call for the same name would
			// replace it, which is why Register checks for null first.
			QualifiedName result = Elements[name];
			result.Handler = parser;
			return result;
		}

		private static QualifiedName Element(string name, bool inline, bool block, ElementKind kind)
		{
			QualifiedName result = Elements[name];
			// The default builder passes null for both factories.
			result.Handler = new FoElementBuilder(result, inline, block, kind, null, null);
			return result;
		}

		private static QualifiedName Property(string name, AttributeParser parser)
		{
			QualifiedName result = Namespace[name];
			// The FoElement indexer casts this handler to AttributeParser for inheritance and
			// initial values, and returns null for a name without one.
			result.Handler = parser;
			return result;
		}

		/// <summary>
		/// True for the names of FO elements this parser builds.
		/// </summary>
		public static bool IsElement(QualifiedName name)
		{
			// A name counts when its Handler is an element parser, including those from Register;
			// a name interned without a handler does not.
			return name.Handler is IElementParser;
		}

		public static bool IsRegion(QualifiedName name)
		{
			// Compares against the five region fields only.
			return name == RegionBody || name == RegionBefore || name == RegionAfter || name == RegionStart || name == RegionEnd;
		}

		/// <summary>
		/// True for the elements whose content may hold character data.
		/// </summary>
		public static bool IsTextContainer(QualifiedName name)
		{
			// The six common containers are tested as fields, the rest by local name against
			// textContainers, so the list must spell each element exactly.
			return name == Block || name == Inline || name == Wrapper || name == BasicLink || name == Title || name == Leader
				|| textContainers.Contains(name.Name);
		}
	}
}
