/*
 * Builds a static table of style property definitions the first time the type is used. Each field
 * initializer calls Define, which wraps a new Tag of the given code and name in an
 * ElementDefinition with no namespace and appends it to the all list in field order. The static
 * constructor then fills Inherited and InitialValues from those fields, and uses GetBorderSides to
 * seed the border width and style longhands. AddPropertyNames copies every name and code into a
 * rule keyword table, and GetBorderSides expands a border shorthand into its longhand triples.
 */
using System;
using System.Collections;
using System.Drawing;
using Publishing;
using Reader.Collections;

namespace Core.Model
{
	/// <summary>
	/// The style properties: one ElementDefinition each, keyed by the property's keyword code, and
	/// Inherited the properties a child takes from its parent.
	/// </summary>
	internal sealed class MessageIds
	{
		/// <summary>
		/// Must stay above every Define call: static field initializers run in textual order, so if
		/// this field came after them, Define would call Add on a null list. It holds each
		/// definition once, in declaration order, and only AddPropertyNames reads it.
		/// </summary>
		private static readonly ArrayList all = new ArrayList();

		/// <summary>
		/// Because the namespace is null, the definition's Id equals its code, so color has Id 101
		/// and margin-top has Id 401. Define does not check whether a code or name is already in
		/// use.
		/// </summary>
		private static ElementDefinition Define(string name, int code)
		{
			ElementDefinition definition = new ElementDefinition(new Tag(code, name), null);
			all.Add(definition);
			return definition;
		}

		/// <summary>
		/// The fields are built and appended in the order written. The codes are grouped by area
		/// but are not contiguous, so a field's code cannot be derived from its position.
		/// </summary>
		public static readonly ElementDefinition Color = Define("color", 101);
		public static readonly ElementDefinition Font = Define("font", 240);
		public static readonly ElementDefinition FontFamily = Define("font-family", 247);
		public static readonly ElementDefinition FontSize = Define("font-size", 248);
		public static readonly ElementDefinition FontSizeAdjust = Define("font-size-adjust", 515);
		public static readonly ElementDefinition FontStretch = Define("font-stretch", 249);
		public static readonly ElementDefinition FontStyle = Define("font-style", 250);
		public static readonly ElementDefinition FontVariant = Define("font-variant", 251);
		public static readonly ElementDefinition FontWeight = Define("font-weight", 252);
		public static readonly ElementDefinition LineHeight = Define("line-height", 253);

		public static readonly ElementDefinition Margin = Define("margin", 400);
		public static readonly ElementDefinition MarginTop = Define("margin-top", 401);
		public static readonly ElementDefinition MarginRight = Define("margin-right", 402);
		public static readonly ElementDefinition MarginBottom = Define("margin-bottom", 403);
		public static readonly ElementDefinition MarginLeft = Define("margin-left", 404);
		public static readonly ElementDefinition Padding = Define("padding", 410);
		public static readonly ElementDefinition PaddingTop = Define("padding-top", 411);
		public static readonly ElementDefinition PaddingRight = Define("padding-right", 412);
		public static readonly ElementDefinition PaddingBottom = Define("padding-bottom", 413);
		public static readonly ElementDefinition PaddingLeft = Define("padding-left", 414);

		public static readonly ElementDefinition Border = Define("border", 150);
		public static readonly ElementDefinition BorderTop = Define("border-top", 151);
		public static readonly ElementDefinition BorderRight = Define("border-right", 152);
		public static readonly ElementDefinition BorderBottom = Define("border-bottom", 153);
		public static readonly ElementDefinition BorderLeft = Define("border-left", 154);
		public static readonly ElementDefinition BorderWidth = Define("border-width", 160);
		public static readonly ElementDefinition BorderTopWidth = Define("border-top-width", 161);
		public static readonly ElementDefinition BorderRightWidth = Define("border-right-width", 162);
		public static readonly ElementDefinition BorderBottomWidth = Define("border-bottom-width", 163);
		public static readonly ElementDefinition BorderLeftWidth = Define("border-left-width", 164);
		public static readonly ElementDefinition BorderStyle = Define("border-style", 170);
		public static readonly ElementDefinition BorderTopStyle = Define("border-top-style", 171);
		public static readonly ElementDefinition BorderRightStyle = Define("border-right-style", 172);
		public static readonly ElementDefinition BorderBottomStyle = Define("border-bottom-style", 173);
		public static readonly ElementDefinition BorderLeftStyle = Define("border-left-style", 174);
		public static readonly ElementDefinition BorderColor = Define("border-color", 180);
		public static readonly ElementDefinition BorderTopColor = Define("border-top-color", 181);
		public static readonly ElementDefinition BorderRightColor = Define("border-right-color", 182);
		public static readonly ElementDefinition BorderBottomColor = Define("border-bottom-color", 183);
		public static readonly ElementDefinition BorderLeftColor = Define("border-left-color", 184);
		public static readonly ElementDefinition BorderCollapse = Define("border-collapse", 190);
		public static readonly ElementDefinition BorderSpacing = Define("border-spacing", 191);

		public static readonly ElementDefinition Background = Define("background", 120);
		public static readonly ElementDefinition BackgroundAttachment = Define("background-attachment", 121);
		public static readonly ElementDefinition BackgroundColor = Define("background-color", 122);
		public static readonly ElementDefinition BackgroundImage = Define("background-image", 123);
		public static readonly ElementDefinition BackgroundPosition = Define("background-position", 124);
		public static readonly ElementDefinition BackgroundRepeat = Define("background-repeat", 125);

		public static readonly ElementDefinition Width = Define("width", 440);
		public static readonly ElementDefinition Height = Define("height", 441);
		public static readonly ElementDefinition MinWidth = Define("min-width", 291);
		public static readonly ElementDefinition Top = Define("top", 450);
		public static readonly ElementDefinition Right = Define("right", 451);
		public static readonly ElementDefinition Bottom = Define("bottom", 452);
		public static readonly ElementDefinition Left = Define("left", 453);
		public static readonly ElementDefinition Position = Define("position", 454);
		public static readonly ElementDefinition Float = Define("float", 455);
		public static readonly ElementDefinition Clear = Define("clear", 456);
		public static readonly ElementDefinition Clip = Define("clip", 457);
		public static readonly ElementDefinition Overflow = Define("overflow", 458);
		public static readonly ElementDefinition ZIndex = Define("z-index", 459);
		public static readonly ElementDefinition Visibility = Define("visibility", 460);
		public static readonly ElementDefinition Display = Define("display", 461);

		public static readonly ElementDefinition TextAlign = Define("text-align", 600);
		public static readonly ElementDefinition TextDecoration = Define("text-decoration", 601);
		public static readonly ElementDefinition TextTransform = Define("text-transform", 602);
		public static readonly ElementDefinition TextIndent = Define("text-indent", 621);
		public static readonly ElementDefinition LetterSpacing = Define("letter-spacing", 338);
		public static readonly ElementDefinition WordSpacing = Define("word-spacing", 677);
		public static readonly ElementDefinition VerticalAlign = Define("vertical-align", 603);
		public static readonly ElementDefinition WhiteSpace = Define("white-space", 604);
		public static readonly ElementDefinition UnicodeBidi = Define("unicode-bidi", 605);
		public static readonly ElementDefinition Content = Define("content", 337);
		public static readonly ElementDefinition Quotes = Define("quotes", 702);
		public static readonly ElementDefinition CounterReset = Define("counter-reset", 703);
		public static readonly ElementDefinition CounterIncrement = Define("counter-increment", 704);

		public static readonly ElementDefinition ListStyle = Define("list-style", 300);
		public static readonly ElementDefinition ListStyleType = Define("list-style-type", 301);
		public static readonly ElementDefinition ListStylePosition = Define("list-style-position", 302);
		public static readonly ElementDefinition PageBreakBefore = Define("page-break-before", 310);
		public static readonly ElementDefinition PageBreakAfter = Define("page-break-after", 311);
		public static readonly ElementDefinition PageBreakInside = Define("page-break-inside", 312);
		public static readonly ElementDefinition Orphans = Define("orphans", 313);
		public static readonly ElementDefinition Widows = Define("widows", 314);
		public static readonly ElementDefinition CaptionSide = Define("caption-side", 320);
		public static readonly ElementDefinition TableLayout = Define("table-layout", 321);

		/// <summary>
		/// Properties a child inherits from its parent when no rule sets them.
		/// </summary>
		public static readonly Hashtable Inherited = new Hashtable();

		/// <summary>
		/// Initial values by property.
		/// </summary>
		public static readonly Hashtable InitialValues = new Hashtable();

		/// <summary>
		/// Runs once, after every field initializer above, before any member is first used. All
		/// definitions, Inherited and InitialValues therefore already exist here, and an outside
		/// call to AddPropertyNames or GetBorderSides triggers this constructor first.
		/// </summary>
		static MessageIds()
		{
			// Inherited is used as a set: each key maps to itself, so a lookup returns the
			// definition or null. Keys match through ElementDefinition.Equals and the hash of the
			// name tag, so look them up with these same definition objects.
			foreach (ElementDefinition key in new ElementDefinition[] { Color, FontFamily, FontSize, FontStretch, FontStyle, FontVariant, FontWeight, LineHeight,
				TextAlign, TextIndent, TextTransform, LetterSpacing, WordSpacing, WhiteSpace, Visibility, ListStyle, ListStyleType, ListStylePosition, BorderCollapse, BorderSpacing, CaptionSide, Orphans, Widows })
			{
				Inherited[key] = key;
			}

			// Initial values are kept only for longhands. The shorthands font, margin, padding,
			// border, background and list-style get no entry, so looking one of them up returns
			// null.
			InitialValues[Color] = new ColorValue(System.Drawing.Color.Black);
			// With no measure context, ExpressionEvaluator.GetLength turns this into 16 pixels:
			// the point-to-pixel factor is 1 / 0.75, and 12 × 1.333… = 16.
			InitialValues[FontSize] = new ExpressionEvaluator(12, LengthUnit.Point);
			InitialValues[FontStyle] = new KeywordValue(Conditions.CssFontParser.Style.Normal, "normal");
			InitialValues[FontWeight] = new KeywordValue(Conditions.CssFontParser.FontWeight.Normal, "normal");
			InitialValues[FontVariant] = new KeywordValue(Conditions.CssFontParser.FontVariant.Normal, "normal");
			InitialValues[BackgroundColor] = new ColorValue(System.Drawing.Color.Transparent);
			// This one zero-point object is stored under all eight margin and padding keys.
			// ExpressionEvaluator has public setters for Value and Unit, so changing the value
			// fetched for one key changes it for the other seven; copy it before adjusting.
			ExpressionEvaluator zero = new ExpressionEvaluator(0, LengthUnit.Point);
			// Both defaults come from the border parser. The locals none and medium are only
			// labels here, and each object is shared by every side it is stored under.
			KeywordValue none = Conditions.BorderParser.Style.Default;
			KeywordValue medium = Conditions.BorderParser.Width.Default;
			foreach (ElementDefinition key in new ElementDefinition[] { MarginTop, MarginRight, MarginBottom, MarginLeft, PaddingTop, PaddingRight, PaddingBottom, PaddingLeft })
			{
				InitialValues[key] = zero;
			}
			// GetBorderSides(Border) yields four (width, style, colour) triples in the order top,
			// right, bottom, left. The first pass stores medium under BorderTopWidth and none
			// under BorderTopStyle. Index 2, the colour longhand, is never read, so no border
			// colour gets an initial value here.
			foreach (ElementDefinition[] side in GetBorderSides(Border))
			{
				InitialValues[side[0]] = medium;
				InitialValues[side[1]] = none;
			}
		}

		/// <summary>
		/// Every member is static; the private constructor keeps instances from being made.
		/// </summary>
		private MessageIds()
		{
		}

		/// <summary>
		/// Gives every property name its code in the rule keyword table.
		/// </summary>
		public static void AddPropertyNames(KeywordTable rules)
		{
			// Walks all in declaration order, shorthands and longhands alike, so the table comes
			// to map "color" to 101 and "margin-top" to 401. Running this twice on one table calls
			// Add for each name again.
			foreach (ElementDefinition definition in all)
			{
				rules.Add(definition.Name.Label, definition.Name.Code);
			}
		}

		/// <summary>
		/// The (width, style, colour) longhands a border shorthand sets: all four sides for
		/// "border", one side for "border-top" and the like, none for any other key.
		/// </summary>
		public static ElementDefinition[][] GetBorderSides(ElementDefinition shorthand)
		{
			// The four triples are rebuilt on every call, so a caller may change the returned
			// arrays without affecting later results. Each triple is ordered width, style, colour,
			// and the static constructor relies on that order when it reads side[0] and side[1].
			ElementDefinition[] top = new ElementDefinition[] { BorderTopWidth, BorderTopStyle, BorderTopColor };
			ElementDefinition[] right = new ElementDefinition[] { BorderRightWidth, BorderRightStyle, BorderRightColor };
			ElementDefinition[] bottom = new ElementDefinition[] { BorderBottomWidth, BorderBottomStyle, BorderBottomColor };
			ElementDefinition[] left = new ElementDefinition[] { BorderLeftWidth, BorderLeftStyle, BorderLeftColor };
			// Matching uses ElementDefinition.Equals, which compares the name and namespace tags
			// with ==, so pass the definitions declared here. A null argument fails every test.
			if (Border.Equals(shorthand))
			{
				return new ElementDefinition[][] { top, right, bottom, left };
			}
			if (BorderTop.Equals(shorthand))
			{
				return new ElementDefinition[][] { top };
			}
			if (BorderRight.Equals(shorthand))
			{
				return new ElementDefinition[][] { right };
			}
			if (BorderBottom.Equals(shorthand))
			{
				return new ElementDefinition[][] { bottom };
			}
			if (BorderLeft.Equals(shorthand))
			{
				return new ElementDefinition[][] { left };
			}
			// Any other key, such as Margin or null, gets an empty array rather than null, so a
			// foreach over the result does nothing.
			return new ElementDefinition[0][];
		}
	}
}
