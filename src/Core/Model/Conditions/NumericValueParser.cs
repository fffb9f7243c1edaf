/*
 * Handles an expression value. After the trim and inherit check, CssParser.ParseExpression reads
 * from index 0; a non-null result is stored under the attribute's name, and null reports the value
 * invalid.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class NumericValueParser
	{
		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			CssValue value = CssParser.ParseExpression(text, ref position);
			if (value != null)
			{
				target.Attributes.Add(token.CurrentName, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		public static readonly ParseTypes.ParseHandler Parser = Parse;
	}
}
