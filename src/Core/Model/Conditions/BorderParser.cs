/*
 * Parses the border properties: width, color and style for one side or for all four, a one-side
 * shorthand of width, style and color, border-collapse, and a value read by
 * CssParser.ParseLengthPair. Most handlers trim the value and let CssValueHelpers.TryParseInherit
 * take inherit. They then store the parsed value under the attribute's name or call
 * AttributeParser.ReportInvalidValue. The four-side handlers collect up to four values and pass
 * them, with the top, right, bottom and left ids, to CssValueHelpers.TryAddFourSides. On success
 * they also keep the trimmed text under the shorthand's own name.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class BorderParser
	{
		public class Width
		{
			public const int Thin = 3;

			public const int Thick = 5;

			public const int Medium = 4;

			/// <summary>
			/// Like every nested keywords table here, this is filled only in BorderParser's static
			/// constructor and is null until that runs.
			/// </summary>
			internal static System.Collections.Hashtable keywords;

			public static KeywordValue Default = new KeywordValue(Medium, "medium");
		}

		public class Color
		{
			/// <summary>
			/// This class assigns no value to this field. ParseSide stores whatever it holds when
			/// no color token is found.
			/// </summary>
			public static KeywordValue Default;
		}

		public class Style
		{
			public const int None = 7;

			public const int Hidden = 8;

			public const int Dotted = 9;

			public const int Dashed = 10;

			public const int Solid = 11;

			public const int Double = 12;

			public const int Groove = 13;

			public const int Ridge = 14;

			public const int Inset = 15;

			public const int Outset = 16;

			internal static System.Collections.Hashtable keywords;

			/// <summary>
			/// ParseSide uses this value when no style keyword is found.
			/// </summary>
			public static KeywordValue Default = new KeywordValue(None, "none");
		}

		public class BorderCollapse
		{
			public const int Collapse = 17;

			public const int Separate = 18;

			internal static System.Collections.Hashtable keywords;

			public static KeywordValue Default = new KeywordValue(Separate, "separate");
		}

		static BorderParser()
		{
			WidthParser = ParseWidth;
			WidthsParser = ParseWidths;
			ColorParser = ParseColor;
			ColorsParser = ParseColors;
			StyleParser = ParseStyle;
			StylesParser = ParseStyles;
			SideParser = ParseSide;
			CollapseParser = ParseCollapse;
			LengthParser = ParseLength;
			Width.keywords = new System.Collections.Hashtable(3);
			Style.keywords = new System.Collections.Hashtable(10);
			BorderCollapse.keywords = new System.Collections.Hashtable(3);
			CssString keyword = (CssString)"thin";
			Width.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Width.Thin, "thin");
			keyword = (CssString)"thick";
			Width.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Width.Thick, "thick");
			keyword = (CssString)"medium";
			Width.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Width.Medium, "medium");
			keyword = (CssString)"none";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.None, "none");
			keyword = (CssString)"hidden";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Hidden, "hidden");
			keyword = (CssString)"dotted";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Dotted, "dotted");
			keyword = (CssString)"dashed";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Dashed, "dashed");
			keyword = (CssString)"solid";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Solid, "solid");
			keyword = (CssString)"double";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Double, "double");
			keyword = (CssString)"groove";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Groove, "groove");
			keyword = (CssString)"ridge";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Ridge, "ridge");
			keyword = (CssString)"inset";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Inset, "inset");
			keyword = (CssString)"outset";
			Style.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.Style.Outset, "outset");
			keyword = (CssString)"collapse";
			BorderCollapse.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.BorderCollapse.Collapse, "collapse");
			keyword = (CssString)"separate";
			BorderCollapse.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BorderParser.BorderCollapse.Separate, "separate");
			// The collapse table also maps inherit, to code 1, because ParseCollapse goes straight
			// to TryApplyNamed without a TryParseInherit step.
			keyword = (CssString)"inherit";
			BorderCollapse.keywords[keyword] = new KeywordValue(1, "inherit");
		}

		/// <summary>
		/// Reads one width, either a keyword from Width.keywords or a value. It passes false as
		/// ParseValueOrKeyword's last argument, where the multi-value readers pass true.
		/// </summary>
		private static void ParseWidth(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			CssValue value;
			if ((value = CssValueHelpers.ParseValueOrKeyword(text, ref position, ref tokenLength, BorderParser.Width.keywords, false)) != null)
			{
				// The value is added before the trailing check. With text left over, for example
				// 'thin 2px', thin is added and the value is then reported invalid.
				target.Attributes.Add(token.CurrentName, value);
				if (!text.SkipWhiteSpace(ref position))
				{
					return;
				}
			}
			AttributeParser.ReportInvalidValue(token, parser, target);
		}

		/// <summary>
		/// Takes one to four widths for the four sides. A fifth value, or a value that cannot be
		/// read, is reported as invalid, and no side is set.
		/// </summary>
		private static void ParseWidths(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while (text.SkipWhiteSpace(ref position))
			{
				// A fifth value fails the count check and goes straight to the report without
				// being read.
				if (count < 4)
				{
					CssValue value;
					if ((value = CssValueHelpers.ParseValueOrKeyword(text, ref position, ref tokenLength, BorderParser.Width.keywords, true)) != null)
					{
						values[count++] = value;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, parser, target);
				return;
			}
			// An empty value leaves count at 0, and TryAddFourSides alone decides whether that is
			// accepted.
			if (CssValueHelpers.TryAddFourSides(target, values, count, MessageIds.BorderTopWidth, MessageIds.BorderRightWidth, MessageIds.BorderBottomWidth, MessageIds.BorderLeftWidth))
			{
				target.Attributes.Add(token.CurrentName, new LiteralValue(text));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Works on the untrimmed value, both for the inherit check and for the color read from
		/// index 0.
		/// </summary>
		private static void ParseColor(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (CssValueHelpers.TryParseInherit(token.CurrentValue, token.CurrentName, target))
			{
				return;
			}
			CssValue value;
			int position = 0;
			ColorValue color = CssParser.ParseColor(token.CurrentValue, ref position);
			value = color;
			if (color != null)
			{
				target.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Follows the same collect-then-apply steps as ParseWidths, reading up to four colors with
		/// CssParser.ParseColor and passing the four color longhands.
		/// </summary>
		private static void ParseColors(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while (text.SkipWhiteSpace(ref position))
			{
				if (count < 4)
				{
					ColorValue color = CssParser.ParseColor(text, ref position);
					CssValue value = color;
					if (color != null)
					{
						values[count++] = value;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, parser, target);
				return;
			}
			if (CssValueHelpers.TryAddFourSides(target, values, count, MessageIds.BorderTopColor, MessageIds.BorderRightColor, MessageIds.BorderBottomColor, MessageIds.BorderLeftColor))
			{
				target.Attributes.Add(token.CurrentName, new LiteralValue(text));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Matches one style keyword against the untrimmed value, measuring the token at index 0
		/// first.
		/// </summary>
		private static void ParseStyle(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (CssValueHelpers.TryParseInherit(token.CurrentValue, token.CurrentName, target))
			{
				return;
			}
			CssValue value;
			int position = 0;
			int tokenLength = -1;
			CssValueHelpers.MeasureToken(token.CurrentValue, position, ref tokenLength);
			if ((value = CssValueHelpers.TryMatchKeyword(BorderParser.Style.keywords, token.CurrentValue, ref position, ref tokenLength)) != null)
			{
				target.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Collects up to four style keywords, then calls TryAddFourSides with the style longhands.
		/// A token that is not a style keyword, or a fifth one, reports the value invalid.
		/// </summary>
		private static void ParseStyles(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while (text.SkipWhiteSpace(ref position))
			{
				if (count < 4)
				{
					CssValue value;
					if ((value = CssValueHelpers.TryMatchKeyword(BorderParser.Style.keywords, text, ref position, ref tokenLength)) != null)
					{
						values[count++] = value;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, parser, target);
				return;
			}
			if (CssValueHelpers.TryAddFourSides(target, values, count, MessageIds.BorderTopStyle, MessageIds.BorderRightStyle, MessageIds.BorderBottomStyle, MessageIds.BorderLeftStyle))
			{
				target.Attributes.Add(token.CurrentName, new LiteralValue(text));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Reads a one-side border from up to three tokens in any order. Each pass tries the parts
		/// still unset in the order width, style, color. A token none of them takes reports the
		/// value invalid before anything is added. Missing parts take Width.Default, Style.Default
		/// and Color.Default. For example, 'solid red' gives [medium, solid, red], provided neither
		/// token reads as a width and red reads as a color.
		/// </summary>
		private static void ParseSide(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			int position = 0;
			int tokenLength = -1;
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			CssValueHelpers.MeasureToken(text, position, ref tokenLength);
			CssValue width = null;
			CssValue style = null;
			CssValue color = null;
			while (text.SkipWhiteSpace(ref position))
			{
				CssValueHelpers.MeasureToken(text, position, ref tokenLength);
				if (width == null)
				{
					if ((width = CssValueHelpers.ParseValueOrKeyword(text, ref position, ref tokenLength, BorderParser.Width.keywords, true)) != null)
					{
						continue;
					}
				}
				if (style == null)
				{
					if ((style = CssValueHelpers.TryMatchKeyword(BorderParser.Style.keywords, text, ref position, ref tokenLength)) != null)
					{
						continue;
					}
				}
				if (color == null)
				{
					// As in the other branches, a color that is read moves on to the next token.
					ColorValue parsedColor = CssParser.ParseColor(text, ref position);
					// color takes the result even when it is null, so a failed read leaves the
					// slot open for a later token.
					color = parsedColor;
					if (parsedColor != null)
					{
						tokenLength = -1;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, parser, target);
				return;
			}
			if (width == null)
			{
				width = BorderParser.Width.Default;
			}
			if (style == null)
			{
				style = BorderParser.Style.Default;
			}
			if (color == null)
			{
				color = BorderParser.Color.Default;
			}
			// Only the combined list is stored, in width, style, color order. The three longhands
			// are not set here.
			AttributeCollection2 attributes = target.Attributes;
			ElementDefinition key = token.CurrentName;
			CssValue[] values = new CssValue[3];
			values[0] = width;
			values[1] = style;
			values[2] = color;
			attributes.Add(key, new ValueList(values));
		}

		/// <summary>
		/// Passes the token to TryApplyNamed with no trim or inherit step; inherit is found through
		/// the table.
		/// </summary>
		private static void ParseCollapse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (!CssParser.TryApplyNamed(BorderParser.BorderCollapse.keywords, token, parser, target))
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Reads the trimmed value with CssParser.ParseLengthPair from index 0 and stores a
		/// non-null result under the attribute's own name.
		/// </summary>
		private static void ParseLength(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			int position = 0;
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			CssValue value = CssParser.ParseLengthPair(text, ref position);
			if (value == null)
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
			else
			{
				target.Attributes.Add(token.CurrentName, value);
			}
		}

		/// <summary>
		/// These handler delegates are assigned in the static constructor, and each takes (token,
		/// parser, target).
		/// </summary>
		public static readonly ParseTypes.ParseHandler WidthParser;

		public static readonly ParseTypes.ParseHandler WidthsParser;

		public static readonly ParseTypes.ParseHandler ColorParser;

		public static readonly ParseTypes.ParseHandler ColorsParser;

		public static readonly ParseTypes.ParseHandler StyleParser;

		public static readonly ParseTypes.ParseHandler StylesParser;

		public static readonly ParseTypes.ParseHandler SideParser;

		public static readonly ParseTypes.ParseHandler CollapseParser;

		public static readonly ParseTypes.ParseHandler LengthParser;
	}
}
