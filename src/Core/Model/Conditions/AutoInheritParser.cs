/*
 * Handles a style value that is auto, inherit, or anything CssParser.TryApplyNamedOrExpression
 * accepts with that two-keyword table; a value it rejects is reported invalid.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class AutoInheritParser 
	{
		public const int Inherit = 1;

		public const int Auto = 2;

		private static readonly System.Collections.Hashtable keywords;

		static AutoInheritParser()
		{
			// Parser has no initializer, so it is bound here, when the class is first used.
			Parser = Parse;
			keywords = new System.Collections.Hashtable(2);
			keywords[(CssString)"auto"] = new KeywordValue(Core.Model.Conditions.AutoInheritParser.Auto, "auto");
			keywords[(CssString)"inherit"] = new KeywordValue(Core.Model.Conditions.AutoInheritParser.Inherit, "inherit");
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
