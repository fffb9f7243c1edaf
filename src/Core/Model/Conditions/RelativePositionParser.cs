/*
 * Handles a value that is below, level, above, higher, lower or inherit, or anything
 * CssParser.TryApplyNamedOrExpression accepts with that table. When it returns false, the value is
 * reported invalid through AttributeParser.ReportInvalidValue.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class RelativePositionParser
	{

		public const int Inherit = 1;

		public const int Below = 2;

		public const int Level = 3;

		public const int Above = 4;

		public const int Higher = 5;

		public const int Lower = 6;

		private static readonly System.Collections.Hashtable keywords;

		/// <summary>
		/// Parser has no initializer, so it is assigned here. The static constructor runs before
		/// any read of Parser, so callers always see it set. Inherit is a table entry with code 1,
		/// not a TryParseInherit step.
		/// </summary>
		static RelativePositionParser()
		{
			Parser = Parse;
			keywords = new System.Collections.Hashtable(6);
			keywords[(CssString)"below"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Below, "below");
			keywords[(CssString)"level"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Level, "level");
			keywords[(CssString)"above"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Above, "above");
			keywords[(CssString)"higher"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Higher, "higher");
			keywords[(CssString)"lower"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Lower, "lower");
			keywords[(CssString)"inherit"] = new KeywordValue(Core.Model.Conditions.RelativePositionParser.Inherit, "inherit");
		}

		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (!CssParser.TryApplyNamedOrExpression(keywords, token, parser, target))
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		public static readonly ParseTypes.ParseHandler Parser;
	}
}
