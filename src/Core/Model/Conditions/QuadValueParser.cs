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
		/// Applies one expression to token.Key. There is no check for trailing text, so input after
		/// the first expression is ignored here.
		/// </summary>
		private static void ParseSingle(XmlTokenReader token, ErrorReporter reporter, StyleTarget target)
		{
			App.Core.CssString value = token.Value.Trim();
			if(CssValueHelpers.TryParseInherit(value, token.Key, target))
			{
				return;
			}
			CssValue result;
			int pos = 0;
			ParsedValue parsed = CssParser.ParseExpression(value, ref pos);
			result = parsed;
			if(parsed != null)
			{
				target.Attributes.Add(token.Key, result);
			}
			else
			{
				ErrorReporter.ReportInvalid(token, reporter, target);
			}
		}


		/// <summary>
		/// Padding shorthand with one to four expressions, spread the same way as the margin list.
		/// </summary>
		private static void ParseFour(XmlTokenReader token, ErrorReporter reporter, StyleTarget target)
		{
			App.Core.CssString value = token.Value.Trim();
			if(CssValueHelpers.TryParseInherit(value, token.Key, target))
			{
				return;
			}
			int pos = 0;
			CssValue[] values = new CssValue[4];
			int count = 0;
			while(value.HasMore(ref pos))
			{
				if(count < 4)
				{
					ParsedValue item;
					// An item that isn't optional stops the loop, and the whole value is reported.
					if((item = CssParser.ParseOptionalExpression(value, ref pos)) != null)
					{
						values[count++] = item;
						continue;
					}
				}
				ErrorReporter.ReportInvalid(token, reporter, target);
				break;
			}
			if(CssValueHelpers.TryAddFourSides(target,  values, count, MessageIds.PaddingTop, MessageIds.PaddingRight, MessageIds.PaddingBottom, MessageIds.PaddingLeft))
			{
				target.Attributes.Add(token.Key, new LiteralValue(value));
			}
			else
			{
				ErrorReporter.ReportInvalid(token, reporter, target);
			}
		}
	
		public QuadValueParser()
		{
		}

		
		public static readonly ParseTypes.ParseHandler SingleValueParser = ParseSingle;
		public static readonly ParseTypes.ParseHandler FourValueParser = ParseFour;
	}
}
