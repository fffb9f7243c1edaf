/*
 * Turns the text of border, margin and padding declarations into CSS values stored on a
 * StyleTarget. Each handler takes the current name and value from an XmlTokenReader and first
 * accepts a bare inherit. Otherwise it reads the value with small helpers that share a position
 * and a token length, where a length of -1 means the token at the position has not been measured
 * yet. Single-value handlers store one value under the declared name. Box handlers spread one to
 * four values over four sides, and the border shorthand fills width, style and color slots.
 * Failures go to AttributeParser.ReportInvalidValue, and the static constructor builds the
 * delegates and keyword tables once.
 */
namespace Core.Model.Conditions {
	using System;
	using System.Collections;

	using App.Core;

	/// <summary>
	/// Only static members are used, and the parse methods are reached through the delegate fields,
	/// so callers can register them in a handler table.
	/// </summary>
	internal class BorderParsers {
		/// <summary>
		/// Each delegate wraps one of the parse methods below and is created in the static
		/// constructor; several of them wrap private methods, which callers outside the class reach
		/// only through these fields.
		/// </summary>
		public static readonly ParserBase.ParseHandler AutoLengthHandler;
		public static readonly ParserBase.ParseHandler AutoLengthBoxHandler;
		public static readonly ParserBase.ParseHandler LengthHandler;
		public static readonly ParserBase.ParseHandler LengthBoxHandler;
		public static readonly ParserBase.ParseHandler LineWidthHandler;
		public static readonly ParserBase.ParseHandler LineWidthBoxHandler;
		public static readonly ParserBase.ParseHandler ColorHandler;
		public static readonly ParserBase.ParseHandler ColorBoxHandler;
		public static readonly ParserBase.ParseHandler BorderStyleHandler;
		public static readonly ParserBase.ParseHandler BorderStyleBoxHandler;
		public static readonly ParserBase.ParseHandler BorderShorthandHandler;

		#region Boring stuff
		/// <summary>
		/// Each keyword class pairs integer ids with a Hashtable from CssString keyword to
		/// KeywordValue. The static constructor repeats these ids as literals when it builds each
		/// KeywordValue, so a change here has to be made there too. Ids 2 to 16 do not overlap each
		/// other or the id 1 used for inherit.
		/// </summary>
		public class AutoKeywords {
			public const Int32 Auto = 2;

			/// <summary>
			/// Null until the BorderParsers static constructor runs: the nested class has no static
			/// constructor of its own, and reading this field alone does not run the outer one.
			/// </summary>
			internal static Hashtable Keywords;
		}
    /// <summary>
    /// The three width keywords, ids 3 to 5, looked up before any expression when a width is
    /// parsed.
    /// </summary>
    public class LineWidthKeywords {
			public const Int32 Thin = 3;
			public const Int32 Medium = 4;
			public const Int32 Thick = 5;

			internal static Hashtable Keywords;
		}
    /// <summary>
    /// Holds only transparent, tried before CssParser.ParseColor for every color value.
    /// </summary>
    public class TransparentKeywords {
			public const Int32 Transparent = 6;

			internal static Hashtable Keywords;
		}
    /// <summary>
    /// Ten style keywords with ids 7 to 16. The same table serves the single-side, four-side and
    /// shorthand style parsing; none of them has an expression fallback.
    /// </summary>
    public class BorderStyle {
			public const Int32 None   = 7;
			public const Int32 Hidden = 8;
			public const Int32 Dotted = 9;
			public const Int32 Dashed = 10;
			public const Int32 Solid  = 11;
			public const Int32 Double = 12;
			public const Int32 Groove = 13;
			public const Int32 Ridge  = 14;
			public const Int32 Inset  = 15;
			public const Int32 Outset = 16;

			internal static Hashtable Keywords;
		}
		#endregion

		#region Static constructor
    /// <summary>
    /// Runs once, before the first read of any BorderParsers static field, so the delegates and
    /// tables are ready before any handler can be called through them.
    /// </summary>
    static BorderParsers() {
      AutoLengthHandler = new ParserBase.ParseHandler(ParseAutoLength);
      AutoLengthBoxHandler = new ParserBase.ParseHandler(ParseAutoLengthBox);
      LengthHandler = new ParserBase.ParseHandler(ParseLength);
      LengthBoxHandler = new ParserBase.ParseHandler(ParseLengthBox);
      LineWidthHandler = new ParserBase.ParseHandler(ParseLineWidth);
      LineWidthBoxHandler = new ParserBase.ParseHandler(ParseLineWidthBox);
      ColorHandler = new ParserBase.ParseHandler(ParseColor);
      ColorBoxHandler = new ParserBase.ParseHandler(ParseColorBox);
      BorderStyleHandler = new ParserBase.ParseHandler(ParseBorderStyle);
      BorderStyleBoxHandler = new ParserBase.ParseHandler(ParseBorderStyleBox);
      BorderShorthandHandler = new ParserBase.ParseHandler(ParseBorderShorthand);

			// The capacities match the number of keywords added below: 1, 3, 1 and 10.
			AutoKeywords.Keywords = new Hashtable(1);
			LineWidthKeywords.Keywords = new Hashtable(3);
			TransparentKeywords.Keywords = new Hashtable(1);

			BorderStyle.Keywords = new Hashtable(10);

      // Each keyword is stored under its CssString form, so a later lookup succeeds only for a
      // token that equals one of these keys as CssString compares them.
      CssString keyword;

      keyword = (CssString)"auto";
      AutoKeywords.Keywords[keyword] = new KeywordValue(2, "auto");

      keyword = (CssString)"thin";
      LineWidthKeywords.Keywords[keyword] = new KeywordValue(3, "thin");
      keyword = (CssString)"thick";
      LineWidthKeywords.Keywords[keyword] = new KeywordValue(5, "thick");
      keyword = (CssString)"medium";
      LineWidthKeywords.Keywords[keyword] = new KeywordValue(4, "medium");

      keyword = (CssString)"transparent";
      TransparentKeywords.Keywords[keyword] = new KeywordValue(6, "transparent");

      // Style keywords take ids 7 to 16 in the same order as the BorderStyle constants.
      keyword = (CssString)"none";
      BorderStyle.Keywords[keyword] = new KeywordValue(7, "none");
      keyword = (CssString)"hidden";
      BorderStyle.Keywords[keyword] = new KeywordValue(8, "hidden");
      keyword = (CssString)"dotted";
      BorderStyle.Keywords[keyword] = new KeywordValue(9, "dotted");
      keyword = (CssString)"dashed";
      BorderStyle.Keywords[keyword] = new KeywordValue(10, "dashed");
      keyword = (CssString)"solid";
      BorderStyle.Keywords[keyword] = new KeywordValue(11, "solid");
      keyword = (CssString)"double";
      BorderStyle.Keywords[keyword] = new KeywordValue(12, "double");
      keyword = (CssString)"groove";
      BorderStyle.Keywords[keyword] = new KeywordValue(13, "groove");
      keyword = (CssString)"ridge";
      BorderStyle.Keywords[keyword] = new KeywordValue(14, "ridge");
      keyword = (CssString)"inset";
      BorderStyle.Keywords[keyword] = new KeywordValue(15, "inset");
      keyword = (CssString)"outset";
      BorderStyle.Keywords[keyword] = new KeywordValue(16, "outset");
		}
		#endregion

		#region Shortcuts
		/// <summary>
		/// Fills in the length of the token at position only when length is negative, the
		/// not-yet-measured marker. A length that is already known is kept, so a token measured
		/// once can be tried against several matchers in turn.
		/// </summary>
		private static void MeasureToken(CssString text, Int32 position, ref Int32 length) {
			if (length < 0) {
				length = text.GetTokenLength(position);
			}
		}

		/// <summary>
		/// Accepts the value when, after trimming, it is exactly inherit, compared with ordinal
		/// string inequality, so case matters. It then stores a KeywordValue with id 1 under key
		/// and returns true, which makes the caller stop. A null text returns false.
		/// </summary>
		private static Boolean TryParseInherit(CssString text, ElementDefinition key, StyleTarget target) {
			if (null == text ||
				text.Trim().ToString() != "inherit") {
				return false;
			}

			target.Attributes.Add(key, new KeywordValue(1, "inherit"));

			return true;
		}

		/// <summary>
		/// Looks up the length characters starting at position, so callers measure the token first
		/// with MeasureToken. On a hit, position moves past the token and length goes back to -1 so
		/// the next token gets measured. On a miss both stay unchanged, and the measured length is
		/// left for the next matcher. Example: for thin red at position 0 with length 4, thin
		/// matches, position becomes 4 and length -1.
		/// </summary>
		private static CssValue TryMatchKeyword(System.Collections.IDictionary keywords, CssString text, ref Int32 position, ref Int32 length) {
			CssValue result = keywords[text.Substring(position, length)] as CssValue;
			if (null == result) {
				return null;
			}

			position = position + length;
			length = -1;

			return result;
		}

		/// <summary>
		/// Reads one margin-like value: the auto keyword first, then any expression CssParser
		/// accepts. Position and length are shared with the caller's loop, so one call consumes one
		/// token. It returns null when neither fits.
		/// </summary>
		private static CssValue ParseAutoValue(CssString text, ref Int32 position, ref Int32 length) {
			MeasureToken(text, position, ref length);

			CssValue result;
			if (null != (result = TryMatchKeyword(BorderParsers.AutoKeywords.Keywords, text, ref position, ref length))) {
				return result;
			}

			// The next token is measured afresh after a parsed length.
			if (null != (result = CssParser.ParseExpression(text, ref position))) {
				length = -1;
			}
			return result;
		}
		#endregion

		#region Property renderers
		/// <summary>
		/// Single-value form: one value is read from the start of the text and stored under the
		/// declared name; the text after that first value is not examined here.
		/// </summary>
		public static void ParseAutoLength(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			// position starts at 0 and length at -1, so the helper measures the first token
			// itself.
			CssValue result;
			Int32 position = 0;
			Int32 length = -1;

			if (null != (result = ParseAutoValue(token.CurrentValue, ref position, ref length))) {
				target.Attributes.Add(token.CurrentName, result);
			} else {
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

    /// <summary>
    /// Takes one to four auto-or-length values and spreads them over the MarginTop, MarginRight,
    /// MarginBottom and MarginLeft entries, whatever the declared name. The raw text is also kept
    /// as a LiteralValue under that name.
    /// </summary>
    public static void ParseAutoLengthBox(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

      // value is kept whole for the LiteralValue stored at the end, while position walks through
      // it.
      CssString value = token.CurrentValue;

			Int32 position = 0;
			Int32 length = -1;

			ArrayList values = new ArrayList();

			// The loop goes on while SkipWhiteSpace(ref position) returns true. length carries
			// over between passes and is -1 after each consumed token, so each pass measures its
			// own token.
			while (value.SkipWhiteSpace(ref position)) {
				CssValue result;

        if (null != (result = ParseAutoValue(value, ref position, ref length))) {
          values.Add(result);
        } else {
				  // An unreadable token reports the error and stops the reading. The switch below
				  // then runs on the values gathered before that token.
				  AttributeParser.ReportInvalidValue(token, parser, target);
          break;
        }

			}

			// Sides follow the count. One value goes to all sides. Two give top and bottom the
			// first and left and right the second. Three give top the first, left and right the
			// second, and bottom the third. Four go top, right, bottom, left. Example: 1px auto
			// 3px sets top 1px, left and right auto, and bottom 3px.
			switch (values.Count) {
				case 1:
					target.Attributes.Add(MessageIds.MarginTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginBottom, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginLeft, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginRight, values[0] as CssValue);
					// The unsplit text is stored once under the declared name, next to the four
					// side entries.
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 2:
					target.Attributes.Add(MessageIds.MarginTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginBottom, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginLeft, values[1] as CssValue);
					target.Attributes.Add(MessageIds.MarginRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 3:
					target.Attributes.Add(MessageIds.MarginTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginBottom, values[2] as CssValue);
					target.Attributes.Add(MessageIds.MarginLeft, values[1] as CssValue);
					target.Attributes.Add(MessageIds.MarginRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 4:
					target.Attributes.Add(MessageIds.MarginTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.MarginBottom, values[2] as CssValue);
					target.Attributes.Add(MessageIds.MarginLeft, values[3] as CssValue);
					target.Attributes.Add(MessageIds.MarginRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				// Zero values, as from an empty or all-blank text, or more than four values end
				// here, and nothing is stored.
				default:
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
			}
		}

    /// <summary>
    /// Like ParseAutoLength but with no keyword table: the ParsedValue from
    /// CssParser.ParseExpression at position 0 is stored as it is, and later text is not examined.
    /// </summary>
    public static void ParseLength(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssValue result;

			Int32 position = 0;

			ParsedValue parsed = CssParser.ParseExpression(token.CurrentValue, ref position);
			if (null != (result = parsed)) {
				target.Attributes.Add(token.CurrentName, result);
			} else {
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Padding box: plain expressions only, with no keyword table. It spreads one to four
		/// values over PaddingTop, PaddingRight, PaddingBottom and PaddingLeft by the same count
		/// rule as the margin box.
		/// </summary>
		public static void ParseLengthBox(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssString value = token.CurrentValue;

			Int32 position = 0;

			ArrayList values = new ArrayList();

			// CssParser.ParseExpression moves position past each value itself, so no token length
			// is tracked in this loop.
			while (value.SkipWhiteSpace(ref position)) {
				CssValue result;

				if (null != (result = CssParser.ParseExpression(value, ref position) )) {
					values.Add(result);
				} else {
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
				}
			}

			// Same mapping as the margin box. Example: four values 1px 2px 3px 4px give top 1px,
			// right 2px, bottom 3px and left 4px.
			switch (values.Count) {
				case 1:
					target.Attributes.Add(MessageIds.PaddingTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingBottom, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingLeft, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingRight, values[0] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 2:
					target.Attributes.Add(MessageIds.PaddingTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingBottom, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingLeft, values[1] as CssValue);
					target.Attributes.Add(MessageIds.PaddingRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 3:
					target.Attributes.Add(MessageIds.PaddingTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingBottom, values[2] as CssValue);
					target.Attributes.Add(MessageIds.PaddingLeft, values[1] as CssValue);
					target.Attributes.Add(MessageIds.PaddingRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 4:
					target.Attributes.Add(MessageIds.PaddingTop, values[0] as CssValue);
					target.Attributes.Add(MessageIds.PaddingBottom, values[2] as CssValue);
					target.Attributes.Add(MessageIds.PaddingLeft, values[3] as CssValue);
					target.Attributes.Add(MessageIds.PaddingRight, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				default:
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
			}
		}

		/// <summary>
		/// Reads one border width: thin, medium or thick from the keyword table, otherwise an
		/// expression. After a keyword miss the measured length stays set, and it is reset only
		/// after a hit or a parsed expression. The shorthand relies on this when it tries a style
		/// keyword on the same token next.
		/// </summary>
		private static CssValue ParseLineWidthValue(CssString text, ref Int32 position, ref Int32 length) {
			MeasureToken(text, position, ref length);

			CssValue result;
			if (null != (result = TryMatchKeyword(BorderParsers.LineWidthKeywords.Keywords, text, ref position, ref length))) {
				return result;
			}

			// The next token is measured afresh after a parsed length.
			if (null != (result = CssParser.ParseExpression(text, ref position))) {
				length = -1;
			}
			return result;
		}

		/// <summary>
		/// Single-side width: one keyword or expression from the start of the text, stored under
		/// the declared name.
		/// </summary>
		private static void ParseLineWidth(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssValue result;
			Int32 position = 0;
			Int32 length = -1;

			if (null != (result = ParseLineWidthValue(token.CurrentValue, ref position, ref length))) {
				target.Attributes.Add(token.CurrentName, result);
			} else {
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Spreads one to four width keywords or expressions over the BorderTopWidth,
		/// BorderRightWidth, BorderBottomWidth and BorderLeftWidth entries. Example: thin thick
		/// gives top and bottom thin, and left and right thick.
		/// </summary>
		private static void ParseLineWidthBox(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssString value = token.CurrentValue;

			Int32 position = 0;
			Int32 length = -1;

			ArrayList values = new ArrayList();

			while (value.SkipWhiteSpace(ref position)) {
				CssValue result;

				// After each consumed width, length is -1, so ParseLineWidthValue measures the
				// next token itself.
				if (null != (result = ParseLineWidthValue(value, ref position, ref length) )) {
					values.Add(result);
				} else {
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
				}
			}

			switch (values.Count) {
				case 1:
					target.Attributes.Add(MessageIds.BorderTopWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightWidth, values[0] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 2:
					target.Attributes.Add(MessageIds.BorderTopWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftWidth, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightWidth, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 3:
					target.Attributes.Add(MessageIds.BorderTopWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomWidth, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftWidth, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightWidth, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 4:
					target.Attributes.Add(MessageIds.BorderTopWidth, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomWidth, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftWidth, values[3] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightWidth, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				default:
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
			}
		}

		/// <summary>
		/// Reads one color: transparent from the keyword table, otherwise CssParser.ParseColor,
		/// which moves position past what it reads. length is reset to -1 only after a parsed
		/// color.
		/// </summary>
		private static CssValue ParseColorValue(CssString text, ref Int32 position, ref Int32 length) {
			MeasureToken(text, position, ref length);

			CssValue result;
			if (null != (result = TryMatchKeyword(BorderParsers.TransparentKeywords.Keywords, text, ref position, ref length))) {
				return result;
			}

			if (null != (result = CssParser.ParseColor(text, ref position))) {
				length = -1;
			}
			return result;
		}

		/// <summary>
		/// Single-side color: one color from the start of the text, stored under the declared name.
		/// </summary>
		private static void ParseColor(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssValue result;
			Int32 position = 0;
			Int32 length = -1;

			if (null != (result = ParseColorValue(token.CurrentValue, ref position, ref length))) {
				target.Attributes.Add(token.CurrentName, result);
			} else {
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Spreads one to four colors over the BorderTopColor, BorderRightColor, BorderBottomColor
		/// and BorderLeftColor entries. A matched keyword is the shared instance from the table, so
		/// transparent alone puts that same object on all four sides and in every other declaration
		/// that uses it.
		/// </summary>
		private static void ParseColorBox(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssString value = token.CurrentValue;

			Int32 position = 0;
			Int32 length = -1;

			ArrayList values = new ArrayList();

			while (value.SkipWhiteSpace(ref position)) {
				CssValue result;

				if (null != (result = ParseColorValue(value, ref position, ref length) )) {
					values.Add(result);
				} else {
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
				}
			}

			switch (values.Count) {
				case 1:
					target.Attributes.Add(MessageIds.BorderTopColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightColor, values[0] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 2:
					target.Attributes.Add(MessageIds.BorderTopColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftColor, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightColor, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 3:
					target.Attributes.Add(MessageIds.BorderTopColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomColor, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftColor, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightColor, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 4:
					target.Attributes.Add(MessageIds.BorderTopColor, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomColor, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftColor, values[3] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightColor, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				default:
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
			}
		}

		/// <summary>
		/// Accepts only a style keyword from the BorderStyle table, measured as the first token.
		/// There is no expression fallback, and text after the token is not examined.
		/// </summary>
		private static void ParseBorderStyle(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssValue result;
			Int32 position = 0;
			Int32 length = -1;

			MeasureToken(token.CurrentValue, position, ref length);
			if (null != (result = TryMatchKeyword(BorderParsers.BorderStyle.Keywords, token.CurrentValue, ref position, ref length))) {
				target.Attributes.Add(token.CurrentName, result);
			} else {
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Every token has to be a style keyword; there is no expression fallback, so the first
		/// token that is not one ends the reading with an error.
		/// </summary>
		private static void ParseBorderStyleBox(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			CssString value = token.CurrentValue;

			Int32 position = 0;
			Int32 length = -1;

			ArrayList values = new ArrayList();

			// MeasureToken runs on each pass because TryMatchKeyword resets length to -1 after
			// every hit. The lookup reads token.CurrentValue, the text value was taken from.
			while (value.SkipWhiteSpace(ref position)) {
				MeasureToken(value, position, ref length);
				CssValue result;

				if (null != (result = TryMatchKeyword(BorderParsers.BorderStyle.Keywords, token.CurrentValue, ref position, ref length) )) {
					values.Add(result);
				} else {
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
				}
			}

			// Example: solid dashed gives top and bottom solid, and left and right dashed.
			switch (values.Count) {
				case 1:
					target.Attributes.Add(MessageIds.BorderTopStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightStyle, values[0] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 2:
					target.Attributes.Add(MessageIds.BorderTopStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftStyle, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightStyle, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 3:
					target.Attributes.Add(MessageIds.BorderTopStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomStyle, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftStyle, values[1] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightStyle, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				case 4:
					target.Attributes.Add(MessageIds.BorderTopStyle, values[0] as CssValue);
					target.Attributes.Add(MessageIds.BorderBottomStyle, values[2] as CssValue);
					target.Attributes.Add(MessageIds.BorderLeftStyle, values[3] as CssValue);
					target.Attributes.Add(MessageIds.BorderRightStyle, values[1] as CssValue);
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					break;
				default:
					AttributeParser.ReportInvalidValue(token, parser, target);
					break;
			}
		}

		/// <summary>
		/// Parses the border shorthand for all sides or for one side, whichever name the
		/// declaration carries. Tokens may come in any order: each one goes to the first
		/// still-empty slot that accepts it, tried as width, then style, then color. Empty slots
		/// get the defaults medium, none and black. The combined list is stored under the declared
		/// name, and each covered side gets the three longhands.
		/// </summary>
		private static void ParseBorderShorthand(XmlTokenReader token, AttributeParser parser, StyleTarget target) {
			if (TryParseInherit(token.CurrentValue, token.CurrentName, target)) {
				return;
			}

			Int32 position = 0;
			Int32 length = -1;

			// Trimmed so that the token at position 0 is a real token and can be measured before
			// the loop starts.
			CssString value = token.CurrentValue.Trim();

			MeasureToken(value, position, ref length);

			// Null marks a slot that is still empty, and a filled slot is never tried again, so a
			// second token of the same kind has to fit a later slot or the value is rejected.
			// Example: thin solid transparent fills width with thin, style with solid and color
			// with transparent, each by a keyword lookup.
			CssValue width = null;
			CssValue style = null;
			CssValue color = null;
			while (value.SkipWhiteSpace(ref position)) {
				if (null == width) {
					if (null != (width = ParseLineWidthValue(value, ref position, ref length))) {
						continue;
					}
				}
				if (null == style) {
					// This measures only when length is -1, as after a token consumed earlier.
					// After a width keyword miss, the length measured there is reused.
					MeasureToken(value, position, ref length);
					if (null != (style = TryMatchKeyword(BorderParsers.BorderStyle.Keywords, value, ref position, ref length))) {
						continue;
					}
				}
				if (null == color) {
					if (null != (color = ParseColorValue(value, ref position, ref length))) {
						continue;
					}
				}
				// A token that fits no slot still left makes the whole value invalid.
				AttributeParser.ReportInvalidValue(token, parser, target);
				// Returning here stores nothing at all: neither the list nor any side longhand.
				return;
			}

			// Defaults for the missing parts are width medium (id 4), style none (id 7) and color
			// black. These are new objects, unlike keyword hits, which are the table instances.
			if (null == width) {
				width = new KeywordValue(4, "medium");
			}
			if (null == style) {
				style = new KeywordValue(7, "none");
			}
			if (null == color) {
				color = new ColorValue(System.Drawing.Color.Black);
			}

			// The list order is width, style, color, the same order as indexes 0, 1 and 2 of each
			// side entry below.
			target.Attributes.Add(token.CurrentName, new ValueList(new CssValue[] { width, style, color }));
			// The longhands of the sides the shorthand covers.
			foreach (ElementDefinition[] side in MessageIds.GetBorderSides(token.CurrentName)) {
				// The same three value objects are stored for every side the name covers.
				target.Attributes.Add(side[0], width);
				target.Attributes.Add(side[1], style);
				target.Attributes.Add(side[2], color);
			}
		}
		#endregion
	}
}
