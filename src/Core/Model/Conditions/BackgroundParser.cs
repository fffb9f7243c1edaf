/*
 * Parses the background properties. It has single-value handlers for color, image, repeat,
 * attachment and position, and a shorthand handler that splits one value into all five. Each
 * handler trims the value and lets CssValueHelpers.TryParseInherit take inherit. It then stores a
 * value, directly or through CssParser.TryApplyNamed, or calls AttributeParser.ReportInvalidValue.
 * The string-level readers for color, image and position move a shared position index through the
 * text and return null when nothing fits, so the single-value handlers and the shorthand loop both
 * use them. The keyword tables sit on nested classes and are filled by the outer static
 * constructor.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class BackgroundParser
	{
		/// <summary>
		/// The keyword codes 2 to 13 used across these nested classes do not overlap, and
		/// ReadPosition switches on them through the value's Type.
		/// </summary>
		public class Image
		{
			public const int None = 2;

			/// <summary>
			/// This table, like every nested keywords table here, is filled only by
			/// BackgroundParser's static constructor. Touching the nested class alone does not run
			/// that constructor, so the table is null until BackgroundParser itself has been
			/// initialized.
			/// </summary>
			internal static System.Collections.Hashtable keywords;

			/// <summary>
			/// The shorthand stores this value when no image token is found.
			/// </summary>
			public static KeywordValue Default = new KeywordValue(2, "none");
		}

		public class Color
		{
			/// <summary>
			/// The shorthand stores this transparent color when no color token is found.
			/// </summary>
			public static ColorValue Default = new ColorValue(System.Drawing.Color.Transparent);
		}

		public class BackgroundRepeat
		{
			public const int Repeat = 3;

			public const int RepeatX = 4;

			public const int RepeatY = 5;

			public const int NoRepeat = 6;

			internal static System.Collections.Hashtable keywords;

			/// <summary>
			/// The shorthand stores this value when no repeat keyword is found.
			/// </summary>
			public static KeywordValue Default = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.Repeat, "repeat");
		}

		public class BackgroundAttachment
		{
			public const int Scroll = 7;

			public const int Fixed = 8;

			internal static System.Collections.Hashtable keywords;

			/// <summary>
			/// The shorthand stores this value when no attachment keyword is found.
			/// </summary>
			public static KeywordValue Default = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundAttachment.Scroll, "scroll");
		}

		public class Position
		{
			public const int Left = 9;

			public const int Right = 10;

			public const int Center = 11;

			public const int Top = 12;

			public const int Bottom = 13;

			internal static System.Collections.Hashtable keywords;

			/// <summary>
			/// ReadPosition uses this 50% value for whichever axis is left unset. The shorthand
			/// uses its own 0% 0% pair instead.
			/// </summary>
			public static ExpressionEvaluator Default = new ExpressionEvaluator(50d, LengthUnit.Percent);
		}

		/// <summary>
		/// Each delegate field takes the three-argument overload that matches ParseHandler.
		/// ImageReader is bound to the color handler and ImageUrlReader to the image handler.
		/// </summary>
		static BackgroundParser()
		{
            ImageReader = ReadColor;
            ImageUrlReader = ReadImage;
            RepeatParserDelegate = ParseRepeat;
            AttachmentParserDelegate = ParseAttachment;
            PositionReader = ReadPosition;
            ShorthandParser = Parse;
			Image.keywords = new System.Collections.Hashtable(1);
			BackgroundRepeat.keywords = new System.Collections.Hashtable(4);
			BackgroundAttachment.keywords = new System.Collections.Hashtable(2);
			Position.keywords = new System.Collections.Hashtable(5);
			CssString keyword = (CssString)"none";
			Image.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Image.None, "none");
			keyword = (CssString)"repeat";
			BackgroundRepeat.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.Repeat, "repeat");
			keyword = (CssString)"repeat-x";
			BackgroundRepeat.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.RepeatX, "repeat-x");
			keyword = (CssString)"repeat-y";
			BackgroundRepeat.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.RepeatY, "repeat-y");
			keyword = (CssString)"no-repeat";
			BackgroundRepeat.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.NoRepeat, "no-repeat");
			keyword = (CssString)"scroll";
			BackgroundAttachment.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundAttachment.Scroll, "scroll");
			keyword = (CssString)"fixed";
			BackgroundAttachment.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.BackgroundAttachment.Fixed, "fixed");
			keyword = (CssString)"left";
			Position.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Position.Left, "left");
			keyword = (CssString)"top";
			Position.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Position.Top, "top");
			keyword = (CssString)"center";
			Position.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Position.Center, "center");
			keyword = (CssString)"right";
			Position.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Position.Right, "right");
			keyword = (CssString)"bottom";
			Position.keywords[keyword] = new KeywordValue(Core.Model.Conditions.BackgroundParser.Position.Bottom, "bottom");
		}

		/// <summary>
		/// Reads a color at position through CssParser.ParseColor. On success tokenLength drops by
		/// one, for example from the -1 the handler passes to -2. On failure it returns null and
		/// leaves tokenLength untouched.
		/// </summary>
		private static ColorValue ReadColor(CssString text, ref int position, ref int tokenLength)
		{
			ColorValue color;
			if ((color = CssParser.ParseColor(text, ref position)) == null)
			{
				return null;
			}
			tokenLength--;
			return color;
		}

		/// <summary>
		/// Reads the whole trimmed value as one color from index 0 and stores it under the
		/// attribute's own name.
		/// </summary>
		private static void ReadColor(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			ColorValue color = ReadColor(text, ref position, ref tokenLength);
			CssValue value = color;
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
		/// Reads an image at position. It tries the keyword none first, and otherwise a URL or
		/// token measured by CssValueHelpers.MeasureUrlOrToken. It passes inShorthand through,
		/// which is false from the single handler and true from the shorthand. It returns null when
		/// neither fits.
		/// </summary>
		private static CssValue ReadImage(CssString text, ref int position, ref int tokenLength, bool inShorthand)
		{
			CssValue value;
			int length = -1;
			// Updates tokenLength for the token at position before the keyword lookup below
			// receives it.
			CssValueHelpers.MeasureToken(text, position, ref tokenLength);
			// The keyword comes first, so none yields the KeywordValue with code 2 and not a
			// UriValue.
			if ((value = CssValueHelpers.TryMatchKeyword(Core.Model.Conditions.BackgroundParser.Image.keywords, text, ref position, ref tokenLength)) != null)
			{
				return value;
			}
			// Only a positive length counts. The substring becomes the UriValue and position moves
			// past it; for example, position 0 and length 12 leave position at 12.
			if ((length = CssValueHelpers.MeasureUrlOrToken(text, position, ref tokenLength, inShorthand)) > 0)
			{
				value = new UriValue(text.Substring(position, length).ToString());
				position += length;
				return value;
			}
			return null;
		}

		private static void ReadImage(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			CssValue value;
			if ((value = ReadImage(text, ref position, ref tokenLength, false)) != null)
			{
				target.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// The inherit check runs on the trimmed text, but TryApplyNamed is given the token itself,
		/// not that trimmed copy.
		/// </summary>
		private static void ParseRepeat(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			if (!CssParser.TryApplyNamed(BackgroundParser.BackgroundRepeat.keywords, token, parser, target))
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Follows the same steps as ParseRepeat, with the scroll and fixed table.
		/// </summary>
		private static void ParseAttachment(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			if (!CssParser.TryApplyNamed(BackgroundParser.BackgroundAttachment.keywords, token, parser, target))
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Reads one or two values and returns a ValuePair ordered horizontal, then vertical. Left
		/// or right fills horizontal, top or bottom fills vertical, and center fills neither. A
		/// non-keyword value goes horizontal when first and vertical when second, and an unset axis
		/// gets Position.Default. Examples: 'top left' gives left, top; 'center' gives 50%, 50%;
		/// '10px' gives 10px, 50%; 'top 10px' gives 50%, 10px.
		/// </summary>
		private static CssValue ReadPosition(CssString text, ref int position, ref int tokenLength)
		{
			CssValue first;
			CssValue second = null;
			CssValue horizontal = null;
			CssValue vertical = null;
			// The final true is passed on to ParseValueOrKeyword. A null here means nothing at the
			// start fits, and the whole read fails.
			first = CssValueHelpers.ParseValueOrKeyword(text, ref position, ref tokenLength, BackgroundParser.Position.keywords, true);
			if (first == null)
			{
				return null;
			}
			// A second value is tried only when SkipWhiteSpace reports more text. If it cannot be
			// read, second stays null and only the first value is used.
			if (text.SkipWhiteSpace(ref position))
			{
				second = CssValueHelpers.ParseValueOrKeyword(text, ref position, ref tokenLength, BackgroundParser.Position.keywords, true);
			}
			int firstType = first.Type;
			switch (firstType)
			{
			case Core.Model.Conditions.BackgroundParser.Position.Left:
			case Core.Model.Conditions.BackgroundParser.Position.Right:
				horizontal = first;
				break;
			case Core.Model.Conditions.BackgroundParser.Position.Top:
			case Core.Model.Conditions.BackgroundParser.Position.Bottom:
				vertical = first;
				break;
			case Core.Model.Conditions.BackgroundParser.Position.Center:
				break;
			default:
				horizontal = first;
				break;
			}
			if (second != null)
			{
				switch (second.Type)
				{
				case Core.Model.Conditions.BackgroundParser.Position.Center:
					break;
				case Core.Model.Conditions.BackgroundParser.Position.Right:
				case Core.Model.Conditions.BackgroundParser.Position.Left:
					// A left or right keyword is ignored when the first value already filled
					// horizontal, so 'left right' keeps left.
					if (horizontal != null)
					{
						break;
					}
					horizontal = second;
					break;
				case Core.Model.Conditions.BackgroundParser.Position.Top:
				case Core.Model.Conditions.BackgroundParser.Position.Bottom:
					if (vertical != null)
					{
						break;
					}
					vertical = second;
					break;
				default:
					// Any second value whose Type is none of the five position codes sets
					// vertical, even over a top or bottom from the first value.
					vertical = second;
					break;
				}
			}
			// Both axes can end up holding the same shared Position.Default instance.
			if (horizontal == null)
			{
				horizontal = BackgroundParser.Position.Default;
			}
			if (vertical == null)
			{
				vertical = BackgroundParser.Position.Default;
			}
			return new ValuePair(horizontal, vertical);
		}

		/// <summary>
		/// Stores the ValuePair from ReadPosition under the attribute's own name.
		/// </summary>
		private static void ReadPosition(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int tokenLength = -1;
			CssValue value;
			if ((value = ReadPosition(text, ref position, ref tokenLength)) != null)
			{
				target.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		/// <summary>
		/// Each pass skips whitespace, then tries the parts still unset in the order color, image,
		/// repeat, attachment, position; the first part that reads the token takes it, and each
		/// part is filled at most once. A token that no part takes ends the method before any Add,
		/// so an invalid value adds nothing. An empty value skips the loop and stores none,
		/// transparent, repeat, scroll and 0% 0%.
		/// </summary>
		public static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			int position = 0;
			int tokenLength = -1;
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			// tokenLength is measured before the loop and again on each pass, since the readers
			// below take it by reference.
			CssValueHelpers.MeasureToken(text, position, ref tokenLength);
			CssValue image = null;
			CssValue repeat = null;
			CssValue color = null;
			CssValue attachment = null;
			CssValue positionValue = null;
			while (text.SkipWhiteSpace(ref position))
			{
				CssValueHelpers.MeasureToken(text, position, ref tokenLength);
				if (color == null)
				{
					ColorValue parsedColor;
					if ((parsedColor = CssParser.ParseColor(text, ref position)) != null)
					{
						color = parsedColor;
						// A color match resets tokenLength to its starting -1 before the next
						// pass.
						tokenLength = -1;
						continue;
					}
				}
				if (image == null && (image = ReadImage(text, ref position, ref tokenLength, true)) != null)
				{
					continue;
				}
				if (repeat == null && (repeat = CssValueHelpers.TryMatchKeyword(Core.Model.Conditions.BackgroundParser.BackgroundRepeat.keywords, text, ref position, ref tokenLength)) != null)
				{
					continue;
				}
				if (attachment == null && (attachment = CssValueHelpers.TryMatchKeyword(Core.Model.Conditions.BackgroundParser.BackgroundAttachment.keywords, text, ref position, ref tokenLength)) != null)
				{
					continue;
				}
				// ReadPosition may read a second value after the first, so one pass can use up two
				// tokens.
				if (positionValue == null && (positionValue = ReadPosition(text, ref position, ref tokenLength)) != null)
				{
					continue;
				}
				// A token that fits no part still left makes the whole value invalid.
				AttributeParser.ReportInvalidValue(token, parser, target);
				return;
			}
			if (image == null)
			{
				image = Core.Model.Conditions.BackgroundParser.Image.Default;
			}
			if (repeat == null)
			{
				repeat = Core.Model.Conditions.BackgroundParser.BackgroundRepeat.Default;
			}
			if (color == null)
			{
				color = Core.Model.Conditions.BackgroundParser.Color.Default;
			}
			if (attachment == null)
			{
				attachment = Core.Model.Conditions.BackgroundParser.BackgroundAttachment.Default;
			}
			if (positionValue == null)
			{
				// Without a position token the shorthand stores 0% 0%, not the 50% of
				// Position.Default.
				positionValue = new ValuePair(new ExpressionEvaluator(0d, LengthUnit.Percent), new ExpressionEvaluator(0d, LengthUnit.Percent));
			}
			// The longhands are keyed by fixed MessageIds, and the trimmed original text is kept
			// under MessageIds.Background.
			target.Attributes.Add(MessageIds.BackgroundImage, image);
			target.Attributes.Add(MessageIds.BackgroundColor, color);
			target.Attributes.Add(MessageIds.BackgroundRepeat, repeat);
			target.Attributes.Add(MessageIds.BackgroundAttachment, attachment);
			target.Attributes.Add(MessageIds.BackgroundPosition, positionValue);
			target.Attributes.Add(MessageIds.Background, new LiteralValue(text));
		}

		/// <summary>
		/// These handler delegates are assigned in the static constructor, and each takes (token,
		/// parser, target).
		/// </summary>
		public static readonly ParseTypes.ParseHandler ImageReader;

		public static readonly ParseTypes.ParseHandler ImageUrlReader;

		public static readonly ParseTypes.ParseHandler RepeatParserDelegate;

		public static readonly ParseTypes.ParseHandler AttachmentParserDelegate;

		public static readonly ParseTypes.ParseHandler PositionReader;

		public static readonly ParseTypes.ParseHandler ShorthandParser;
	}
}
