/*
 * Parses an attribute value that is a single length-or-"auto" value, or a list of up to four such
 * values spread over the margin sides. Both handlers trim token.CurrentValue, parse it against the
 * one-entry Keywords table built by the static constructor, and write results into
 * target.Attributes. When a handler can't parse all of the value it calls
 * AttributeParser.ReportInvalidValue. The single-value handler may already have written a value by
 * that point.
 */
namespace Core.Model.Conditions
{
	using System;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;
	using System.Collections;
	using System.Data.SqlTypes;

	internal class AutoLengthParser
	{
		/// <summary>
		/// Same id that the static constructor gives the "auto" keyword.
		/// </summary>
		public const int Auto = 2;
		internal static Hashtable Keywords;
		static AutoLengthParser()
		{
			Keywords = new Hashtable(1);
			App.Core.CssString key;
			key = (App.Core.CssString)"auto";
			// The table holds only "auto", so ParseAutoList handles "inherit" separately through
			// TryParseInherit before it reads any items.
			Keywords[key] = new KeywordValue(2, "auto");
		}
		private static void ParseAuto(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			// pos is the read cursor and length starts at -1; both are passed by ref so the helper
			// can move them.
			int pos = 0;
			int length = -1;
			App.Core.CssString value = token.CurrentValue.Trim();
			CssValue parsed = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, Keywords, false);
			if (parsed != null)
			{
				// The value is stored before the trailing-text check, so input like "auto x" is
				// both stored and reported.
				target.Attributes.Add(token.CurrentName, parsed);
				if (!value.SkipWhiteSpace(ref pos))
				{
					return;
				}
			}
			AttributeParser.ReportInvalidValue(token, reporter, target);
		}

		/// <summary>
		/// Reads items one by one until no text remains, then hands the array and its count to
		/// TryAddFourSides with the margin side ids. The raw text is kept under the property's own
		/// name only when that succeeds.
		/// </summary>
		public static void ParseAutoList(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			App.Core.CssString value = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(value, token.CurrentName, target))
			{
				return;
			}
			int pos = 0;
			int length = -1;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while (value.SkipWhiteSpace(ref pos))
			{
				// A fifth value, or one that won't parse, is reported, and no side is set.
				if (count < 4)
				{
					CssValue item;
					if ((item = CssValueHelpers.ParseValueOrKeyword(value, ref pos, ref length, Keywords, true)) != null)
					{
						// For example, "0 auto" fills values[0] and values[1] and leaves count at
						// 2.
						values[count++] = item;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, reporter, target);
				return;
			}
			if (CssValueHelpers.TryAddFourSides(target, values, count, MessageIds.MarginTop, MessageIds.MarginRight, MessageIds.MarginBottom, MessageIds.MarginLeft))
			{
				target.Attributes.Add(token.CurrentName, new LiteralValue(value));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
			
		}

		public static readonly ParseTypes.ParseHandler AutoParser = ParseAuto;
		public static readonly ParseTypes.ParseHandler AutoListParser = ParseAutoList;
	}
}
