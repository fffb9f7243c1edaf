/*
 * Parses padding-style values. One handler stores one expression under the property's own name.
 * The other reads up to four optional expressions and spreads them over the padding sides through
 * CssValueHelpers.TryAddFourSides. Both accept "inherit" first through TryParseInherit and report
 * anything they cannot use through AttributeParser.ReportInvalidValue.
 */
namespace Core.Model.Conditions
{
	using System;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;
	using System.Data.SqlTypes;

	internal class QuadValueParser
	{
		/// <summary>
		/// Applies one expression to token.CurrentName. There is no check for trailing text, so input after
		/// the first expression is ignored here.
		/// </summary>
		private static void ParseSingle(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			App.Core.CssString value = token.CurrentValue.Trim();
			if(CssValueHelpers.TryParseInherit(value, token.CurrentName, target))
			{
				return;
			}
			CssValue result;
			int pos = 0;
			// ParseExpression moves pos, but pos is not read again after this call.
			ParsedValue parsed = CssParser.ParseExpression(value, ref pos);
			result = parsed;
			if(parsed != null)
			{
				target.Attributes.Add(token.CurrentName, result);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}


		/// <summary>
		/// Collects up to four items from the trimmed value, then maps them onto the padding sides.
		/// The raw text is kept under the shorthand's own name only when TryAddFourSides succeeds.
		/// </summary>
		private static void ParseFour(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			App.Core.CssString value = token.CurrentValue.Trim();
			if(CssValueHelpers.TryParseInherit(value, token.CurrentName, target))
			{
				return;
			}
			int pos = 0;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while(value.SkipWhiteSpace(ref pos))
			{
				if(count < 4)
				{
					ParsedValue item;
					// An item that isn't optional is reported, and no side is set.
					if((item = CssParser.ParseOptionalExpression(value, ref pos)) != null)
					{
						// For example, two items leave count at 2, and TryAddFourSides receives
						// that count along with the array.
						values[count++] = item;
						continue;
					}
				}
				AttributeParser.ReportInvalidValue(token, reporter, target);
				return;
			}
			if(CssValueHelpers.TryAddFourSides(target,  values, count, MessageIds.PaddingTop, MessageIds.PaddingRight, MessageIds.PaddingBottom, MessageIds.PaddingLeft))
			{
				target.Attributes.Add(token.CurrentName, new LiteralValue(value));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}
	
		public QuadValueParser()
		{
		}

		
		public static readonly ParseTypes.ParseHandler SingleValueParser = ParseSingle;
		public static readonly ParseTypes.ParseHandler FourValueParser = ParseFour;
	}
}
