/*
 * Handles an integer value. After the trim and inherit check, text.ParseInteger reads from index
 * 0, and the number is stored as an IntegerValue or the value is reported invalid.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class IntegerParser
	{
		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.CurrentValue.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.CurrentName, target))
			{
				return;
			}
			int position = 0;
			int number;
			if (text.ParseInteger(ref position, out number))
			{
				target.Attributes.Add(token.CurrentName, new IntegerValue(number));
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		public static readonly ParseTypes.ParseHandler Parser = Parse;
	}
}
