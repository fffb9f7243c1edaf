/*
 * Parses the font properties one by one and the font shorthand, using a keyword table for each
 * sub-property, all filled once by the static constructor. Each sub-parser has two overloads. One
 * works on a shared cursor (pos, with length as a measured-token cache) and is used by the
 * shorthand. The other is bound to the public handler fields, trims the whole token value, and
 * reports it as invalid when parsing fails or text remains. The shorthand feeds one string through
 * the cursor overloads in a fixed order and writes each part under its own property id.
 */
namespace Core.Model.Conditions
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;
	using System.Collections;
	using System.Data.SqlTypes;

	internal class CssFontParser
	{
		/// <summary>
		/// Ids for the system-font keywords. They are stored only in the top-level Keywords table,
		/// so they are accepted only as the entire first token of the shorthand.
		/// </summary>
		public const int Caption = 43;
		public const int Icon = 44;
		public const int Menu = 45;
		public const int MessageBox = 46;
		public const int SmallCaption = 47;
		public const int StatusBar = 48;
		/// <summary>
		/// Top-level table that Parse checks first: "inherit" plus the six system-font names.
		/// </summary>
		internal static Hashtable Keywords;
		public CssFontParser()
		{
		}
		/// <summary>
		/// Generic family names. ParseFamilyList stores one of these when a list item matches a
		/// key; any other item becomes a literal.
		/// </summary>
		public class FontFamily2
		{
			public const int Serif = 2;
			public const int SansSerif = 3;
			public const int Cursive = 4;
			public const int Fantasy = 5;
			public const int Monospace = 6;
			internal static Hashtable Keywords;
		}
		/// <summary>
		/// Normal here and in FontWeight, FontStretch, FontVariant and LineHeight is 7 because one
		/// shared KeywordValue for "normal" goes into all five tables.
		/// </summary>
		public class Style
		{
			public const int Normal = 7;
			public const int Italic = 8;
			public const int Oblique = 9;
			public const int Backslant = 10;
			internal static Hashtable Keywords;
		}
		public class FontWeight
		{
			public const int Normal = 7;
			public const int Bold = 11;
			public const int Bolder = 12;
			public const int Lighter = 13;
			/// <summary>
			/// The numeric weights are ordinary string keys, so "700" is found by a text lookup
			/// like any other keyword, not by reading a number.
			/// </summary>
			public const int Weight100 = 14;
			public const int Weight200 = 15;
			public const int Weight300 = 16;
			public const int Weight400 = 17;
			public const int Weight500 = 18;
			public const int Weight600 = 19;
			public const int Weight700 = 20;
			public const int Weight800 = 21;
			public const int Weight900 = 22;
			internal static Hashtable Keywords;
		}
		public class FontStretch
		{
			public const int Normal = 7;
			public const int Wider = 23;
			public const int Narrower = 24;
			public const int UltraCondensed = 25;
			public const int ExtraCondensed = 26;
			public const int Condensed = 27;
			public const int SemiCondensed = 28;
			public const int SemiExpanded = 29;
			public const int Expanded = 30;
			public const int ExtraExpanded = 31;
			public const int UltraExpanded = 32;
			internal static Hashtable Keywords;
		}
		public class FontVariant
		{
			public const int Normal = 7;
			public const int SmallCaps = 33;
			internal static Hashtable Keywords;
		}
		public class Size
		{
			public const int XxSmall = 34;
			public const int XSmall = 35;
			public const int Small = 36;
			public const int Medium = 37;
			public const int Large = 38;
			public const int XLarge = 39;
			public const int XxLarge = 40;
			public const int Larger = 41;
			public const int Smaller = 42;
			internal static Hashtable Keywords;
		}
		public class FontNoneKeyword
		{
			public const int None = 42;
			internal static Hashtable Keywords;
		}
		public class LineHeight
		{
			public const int Normal = 7;
			internal static Hashtable Keywords;
		}
		/// <summary>
		/// Each field is bound to the overload taking an XmlTokenReader, because only that overload
		/// matches the delegate; for size, line height and none that is the only overload there is.
		/// </summary>
		public static readonly ParseTypes.ParseHandler FamilyListParser = ParseFamilyList;
		public static readonly ParseTypes.ParseHandler StyleParser = ParseStyle;
		public static readonly ParseTypes.ParseHandler WeightParser = ParseWeight;
		public static readonly ParseTypes.ParseHandler StretchParser = ParseStretch;
		public static readonly ParseTypes.ParseHandler VariantParser = ParseVariant;
		public static readonly ParseTypes.ParseHandler SizeParser = ParseSize;
		public static readonly ParseTypes.ParseHandler LineHeightParser = ParseLineHeight;
		public static readonly ParseTypes.ParseHandler NoneParser = ParseNone;
		public static readonly ParseTypes.ParseHandler ShorthandParser = Parse;
		static CssFontParser()
		{
			// The constructor arguments are only starting capacities, and the tables grow if more
			// keys are added.
			Keywords = new Hashtable(7);
			FontFamily2.Keywords = new Hashtable(6);
			Style.Keywords = new Hashtable(5);
			FontWeight.Keywords = new Hashtable(14);
			FontStretch.Keywords = new Hashtable(12);
			FontVariant.Keywords = new Hashtable(3);
			Size.Keywords = new Hashtable(9);
			FontNoneKeyword.Keywords = new Hashtable(2);
			LineHeight.Keywords = new Hashtable(2);
			App.Core.CssString key;
			key = (App.Core.CssString)"inherit";
			// The chained assignment puts one KeywordValue instance into all nine tables, so
			// "inherit" is accepted by every sub-parser and by the shorthand's whole-value check.
			Keywords[key] = 
			FontFamily2.Keywords[key] = 
			Style.Keywords[key] = 
			FontWeight.Keywords[key] = 
			FontStretch.Keywords[key] = 
			FontVariant.Keywords[key] = 
			Size.Keywords[key] = 
			FontNoneKeyword.Keywords[key] = 
			LineHeight.Keywords[key] = new KeywordValue(1, "inherit");
			key = (App.Core.CssString)"serif";
			FontFamily2.Keywords[key] = new KeywordValue(2, "serif");
			key = (App.Core.CssString)"sans-serif";
			FontFamily2.Keywords[key] = new KeywordValue(3, "sans-serif");
			key = (App.Core.CssString)"cursive";
			FontFamily2.Keywords[key] = new KeywordValue(4, "cursive");
			key = (App.Core.CssString)"fantasy";
			FontFamily2.Keywords[key] = new KeywordValue(5, "fantasy");
			key = (App.Core.CssString)"monospace";
			FontFamily2.Keywords[key] = new KeywordValue(6, "monospace");
			key = (App.Core.CssString)"normal";
			// "normal" is shared by the style, weight, stretch, variant and line-height tables.
			// Size, family and the top-level table do not get it.
			Style.Keywords[key] =
			FontWeight.Keywords[key] = 
			FontStretch.Keywords[key] = 
			FontVariant.Keywords[key] = 
			LineHeight.Keywords[key] = new KeywordValue(7, "normal");
			key = (App.Core.CssString)"italic";
			Style.Keywords[key] = new KeywordValue(8, "italic");
			key = (App.Core.CssString)"oblique";
			Style.Keywords[key] = new KeywordValue(9, "oblique");
			key = (App.Core.CssString)"backslant";
			Style.Keywords[key] = new KeywordValue(10, "backslant");
			key = (App.Core.CssString)"bold";
			FontWeight.Keywords[key] = new KeywordValue(11, "bold");
			key = (App.Core.CssString)"bolder";
			FontWeight.Keywords[key] = new KeywordValue(12, "bolder");
			key = (App.Core.CssString)"lighter";
			FontWeight.Keywords[key] = new KeywordValue(13, "lighter");
			key = (App.Core.CssString)"100";
			FontWeight.Keywords[key] = new KeywordValue(14, "100");
			key = (App.Core.CssString)"200";
			FontWeight.Keywords[key] = new KeywordValue(15, "200");
			key = (App.Core.CssString)"300";
			FontWeight.Keywords[key] = new KeywordValue(16, "300");
			key = (App.Core.CssString)"400";
			FontWeight.Keywords[key] = new KeywordValue(17, "400");
			key = (App.Core.CssString)"500";
			FontWeight.Keywords[key] = new KeywordValue(18, "500");
			key = (App.Core.CssString)"600";
			FontWeight.Keywords[key] = new KeywordValue(19, "600");
			key = (App.Core.CssString)"700";
			FontWeight.Keywords[key] = new KeywordValue(20, "700");
			key = (App.Core.CssString)"800";
			FontWeight.Keywords[key] = new KeywordValue(21, "800");
			key = (App.Core.CssString)"900";
			FontWeight.Keywords[key] = new KeywordValue(22, "900");
			key = (App.Core.CssString)"wider";
			FontStretch.Keywords[key] = new KeywordValue(23, "wider");
			key = (App.Core.CssString)"narrower";
			FontStretch.Keywords[key] = new KeywordValue(24, "narrower");
			key = (App.Core.CssString)"ultra-condensed";
			FontStretch.Keywords[key] = new KeywordValue(25, "ultra-condensed");
			key = (App.Core.CssString)"extra-condensed";
			FontStretch.Keywords[key] = new KeywordValue(26, "extra-condensed");
			key = (App.Core.CssString)"condensed";
			FontStretch.Keywords[key] = new KeywordValue(27, "condensed");
			key = (App.Core.CssString)"semi-condensed";
			FontStretch.Keywords[key] = new KeywordValue(28, "semi-condensed");
			key = (App.Core.CssString)"semi-expanded";
			FontStretch.Keywords[key] = new KeywordValue(29, "semi-expanded");
			key = (App.Core.CssString)"expanded";
			FontStretch.Keywords[key] = new KeywordValue(30, "expanded");
			key = (App.Core.CssString)"extra-expanded";
			FontStretch.Keywords[key] = new KeywordValue(31, "extra-expanded");
			key = (App.Core.CssString)"ultra-expanded";
			FontStretch.Keywords[key] = new KeywordValue(32, "ultra-expanded");
			key = (App.Core.CssString)"small-caps";
			FontVariant.Keywords[key] = new KeywordValue(33, "small-caps");
			key = (App.Core.CssString)"xx-small";
			Size.Keywords[key] = new KeywordValue(34, "xx-small");
			key = (App.Core.CssString)"x-small";
			Size.Keywords[key] = new KeywordValue(35, "x-small");
			key = (App.Core.CssString)"small";
			Size.Keywords[key] = new KeywordValue(36, "small");
			key = (App.Core.CssString)"medium";
			Size.Keywords[key] = new KeywordValue(37, "medium");
			key = (App.Core.CssString)"large";
			Size.Keywords[key] = new KeywordValue(38, "large");
			key = (App.Core.CssString)"x-large";
			Size.Keywords[key] = new KeywordValue(39, "x-large");
			key = (App.Core.CssString)"xx-large";
			Size.Keywords[key] = new KeywordValue(40, "xx-large");
			key = (App.Core.CssString)"larger";
			Size.Keywords[key] = new KeywordValue(41, "larger");
			key = (App.Core.CssString)"smaller";
			Size.Keywords[key] = new KeywordValue(42, "smaller");
			key = (App.Core.CssString)"none";
			// "none" lives in its own table, which only ParseNone uses.
			FontNoneKeyword.Keywords[key] = new KeywordValue(42, "none");
			key = (App.Core.CssString)"caption";
			Keywords[key] = new KeywordValue(Caption, "caption");
			key = (App.Core.CssString)"icon";
			Keywords[key] = new KeywordValue(Icon, "icon");
			key = (App.Core.CssString)"menu";
			Keywords[key] = new KeywordValue(Menu, "menu");
			key = (App.Core.CssString)"message-box";
			Keywords[key] = new KeywordValue(MessageBox, "message-box");
			key = (App.Core.CssString)"small-caption";
			Keywords[key] = new KeywordValue(SmallCaption, "small-caption");
			key = (App.Core.CssString)"status-bar";
			Keywords[key] = new KeywordValue(StatusBar, "status-bar");
		}

		/// <summary>
		/// Looks up the count characters starting at pos. On a match, TryApplyKeyedValue writes the
		/// value under key, pos moves past those characters and length goes back to -1, its
		/// starting value. On a miss, pos and length are left alone so the shorthand can try
		/// another sub-parser at the same spot.
		/// </summary>
		private static bool ApplyKeyword(System.Collections.IDictionary dictionary, App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target, int count)
		{
			if (!CssParser.TryApplyKeyedValue(dictionary, value.Substring(pos, count), key, target))
			{
				return false;
			}
			pos += count;
			length = -1;
			return true;
		}

		/// <summary>
		/// Reads a comma-separated list. Each item is either a generic-family keyword measured by
		/// MeasureToken, or a literal whose span comes from MeasureValueToken. The list is stored
		/// under key only after every item has parsed. For "Arial, serif" the first pass needs no
		/// comma and takes Arial as a literal; SkipChar then consumes the comma, and the next pass
		/// matches "serif" in FontFamily2.Keywords.
		/// </summary>
		private static bool ParseFamilyList(App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target)
		{
			int start = pos;
			
			// Lets the first pass run without a leading comma; every later pass needs SkipChar to
			// find one.
			bool flag = true;
			System.Collections.ArrayList families = new System.Collections.ArrayList();
			while (flag || value.SkipChar(',', ref pos))
			{
				flag = false;
				CssValueHelpers.MeasureToken(value, pos, ref length);
				if (length > 0 && (CssFontParser.FontFamily2.Keywords[value.Substring(pos, length)] is CssValue family))
				{
					families.Add(family);
					pos += length;
					length = -1;
				}
				else
				{
					int count = CssValueHelpers.MeasureValueToken(value, pos, ref length);
					// The measured length belongs to the keyword attempt above; clearing it keeps
					// it from being reused for the literal just measured.
					length = -1;
					if (count == 0)
					{
						// A zero-length item makes the whole list fail. pos goes back to where the
						// list began, and nothing has been added to target.
						pos = start;
						
						return false;
					}
					families.Add(new LiteralValue(value.Substring(pos, count)));
					pos += count;
				}
			}
			target.Attributes.Add(key, new ValueList(families));
			return true;
		}

		/// <summary>
		/// Standalone font-family handler. It succeeds only when the list parses and no text
		/// follows it.
		/// </summary>
		private static void ParseFamilyList(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			if (ParseFamilyList(value, ref pos, ref length, token.CurrentName, target) && !value.SkipWhiteSpace(ref pos))
			{
				return;
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		private static bool ParseStyle(App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target)
		{
			// MeasureToken stores the token length in length, which is then passed as the count of
			// characters to look up.
			CssValueHelpers.MeasureToken(value, pos, ref length);
			return ApplyKeyword(CssFontParser.Style.Keywords, value, ref pos, ref length, key, target, length);
		}

		private static void ParseStyle(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			if (ParseStyle(value, ref pos, ref length, token.CurrentName, target) && !value.SkipWhiteSpace(ref pos))
			{
				return;
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		private static bool ParseWeight(App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target)
		{
			// The span looked up is the count from CountDigits, not a MeasureToken length.
			// ApplyKeyword matches only if that many characters form a key in the weight table.
			int count = CssValueHelpers.CountDigits(value, pos, ref length);
			return ApplyKeyword(CssFontParser.FontWeight.Keywords, value, ref pos, ref length, key, target, count);
		}

		private static void ParseWeight(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			if (ParseWeight(value, ref pos, ref length, token.CurrentName, target) && !value.SkipWhiteSpace(ref pos))
			{
				return;
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		private static bool ParseStretch(App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target)
		{
			CssValueHelpers.MeasureToken(value, pos, ref length);
			return ApplyKeyword(CssFontParser.FontStretch.Keywords, value, ref pos, ref length, key, target, length);
		}

		private static void ParseStretch(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			if (ParseStretch(value, ref pos, ref length, token.CurrentName, target) && !value.SkipWhiteSpace(ref pos))
			{
				return;
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		private static bool ParseVariant(App.Core.CssString value, ref int pos, ref int length, ElementDefinition key, StyleTarget target)
		{
			CssValueHelpers.MeasureToken(value, pos, ref length);
			return ApplyKeyword(CssFontParser.FontVariant.Keywords, value, ref pos, ref length, key, target, length);
		}

		private static void ParseVariant(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			if (ParseVariant(value, ref pos, ref length, token.CurrentName, target) && !value.SkipWhiteSpace(ref pos))
			{
				return;
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Size accepts a value or a Size keyword. As in the other single-value handlers, the value
		/// is stored before the trailing-text check, so "large x" is both stored and reported.
		/// </summary>
		private static void ParseSize(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			CssValue parsed = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, CssFontParser.Size.Keywords, false);
			if (parsed != null)
			{
				target.Attributes.Add(token.CurrentName, parsed);
				if (!value.SkipWhiteSpace(ref pos))
				{
					return;
				}
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Same shape as ParseSize, but keywords come from the line-height table ("normal",
		/// "inherit").
		/// </summary>
		private static void ParseLineHeight(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			CssValue parsed = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, CssFontParser.LineHeight.Keywords, false);
			if (parsed != null)
			{
				target.Attributes.Add(token.CurrentName, parsed);
				if (!value.SkipWhiteSpace(ref pos))
				{
					return;
				}
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Same shape again, with the "none" table.
		/// </summary>
		private static void ParseNone(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			CssValue parsed = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, CssFontParser.FontNoneKeyword.Keywords, false);
			if (parsed != null)
			{
				target.Attributes.Add(token.CurrentName, parsed);
				if (!value.SkipWhiteSpace(ref pos))
				{
					return;
				}
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Font shorthand: either one whole keyword such as "caption" or "inherit", or
		/// style/variant/weight in any order, then size, an optional "/line-height", then the
		/// family list. Sub-properties are written under their own keys, and the raw text is also
		/// kept under token.CurrentName.
		/// </summary>
		private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			// The first token is measured once and checked against the top-level table. A match
			// such as "caption" stores that keyword and returns at once, without looking at
			// anything after that token.
			CssValueHelpers.MeasureToken(value, pos, ref length);
			if (ApplyKeyword(Keywords, value, ref pos, ref length, token.CurrentName, target, length))
			{
				return;
			}
			// These flags let style, variant and weight each appear once, in any order, before the
			// size.
			bool hasWeight = false;
			bool hasStyle = false;
			bool hasVariant = false;
			CssValue size = null;
			CssValue lineHeight = null;
			while (value.SkipWhiteSpace(ref pos))
			{
				// Before a size is found, each token is tried as style, variant, weight and then
				// size. The first parser that accepts it wins, so "normal" is always taken as the
				// style the first time it appears. Trace "bold italic large serif": "bold" is
				// missing from the style and variant tables but found in the weight table.
				// "italic" is then a style, and "large" a size keyword. "serif" comes after the
				// size and is not a '/', so it goes to the family list.
				if (size == null)
				{
					if (!hasStyle)
					{
						if ((hasStyle = ParseStyle(value, ref pos, ref length, MessageIds.FontStyle, target)))
						{
							continue;
						}
					}
					if (!hasVariant)
					{
						if ((hasVariant = ParseVariant(value, ref pos, ref length, MessageIds.FontVariant, target)))
						{
							continue;
						}
					}
					if (!hasWeight)
					{
						if ((hasWeight = ParseWeight(value, ref pos, ref length, MessageIds.FontWeight, target)))
						{
							continue;
						}
					}
					// When this fails too, control falls through to the family list. So a value
					// with no size, such as "bold serif", still succeeds, with serif as the
					// family.
					if ((size = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, CssFontParser.Size.Keywords, true)) != null)
					{
						target.Attributes.Add(MessageIds.FontSize, size);
						continue;
					}
				}
				else if (lineHeight == null && value[pos] == '/')
				{
					// Steps over '/' and parses the line height. If that fails, the raw text is
					// still stored and the value reported, and the loop ends.
					pos++;
					if ((lineHeight = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, CssFontParser.LineHeight.Keywords, true)) != null)
					{
						target.Attributes.Add(MessageIds.LineHeight, lineHeight);
						continue;
					}
					else
					{
						target.Attributes.Add(token.CurrentName, new LiteralValue(value));
						AttributeParser.ReportInvalidValue(token, reporter, target);
					}
					
					return;
				}
				// The family list must be the last part. Text after it is reported, but the raw
				// text and every sub-property already written stay in target.
				if (ParseFamilyList(value, ref pos, ref length, MessageIds.FontFamily, target))
				{
					target.Attributes.Add(token.CurrentName, new LiteralValue(value));
					if (value.SkipWhiteSpace(ref pos))
					{
						AttributeParser.ReportInvalidValue(token, reporter, target);
					}
					return;
				}
				// No parser accepted the token at pos, so the loop stops and the value is reported
				// below.
				break;
			}
			// Also reached when no text follows the first token's position. Sub-properties written
			// earlier in the loop are not removed.
			target.Attributes.Add(token.CurrentName, new LiteralValue(value));
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}
	}
}
