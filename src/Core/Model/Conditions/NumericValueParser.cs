using App.Core;

namespace Core.Model.Conditions
{
	internal class NumericValueParser
	{
		/// <summary>
		/// Stores any expression the general parser accepts. Text after the expression is not
		/// checked here.
		/// </summary>
		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			CssString text = token.Value.Trim();
			if (CssValueHelpers.TryParseInherit(text, token.Name, target))
			{
				return;
			}
			int position = 0;
			CssValue value = CssParser.ParseExpression(text, ref position);
			if (value != null)
			{
				target.Attributes.Add(token.Name, value);
			}
			else
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		public static readonly ParseTypes.ParseHandler Parser = Parse;
	}
}
