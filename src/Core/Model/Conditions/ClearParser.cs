/*
 * Handles clear values by looking the token up through CssParser.TryApplyNamed in a table of none,
 * left, right, both and inherit. When the lookup fails, AttributeParser.ReportInvalidValue is
 * called.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class ClearParser
	{
		public const int Inherit = 1;

		public const int None = 2;

		public const int Left = 3;

		public const int Right = 4;

		public const int Both = 5;

		private static readonly System.Collections.Hashtable keywords;

		/// <summary>
		/// Parser is bound here rather than by an initializer. Inherit is matched as a table entry
		/// with code 1, since Parse does no separate inherit check.
		/// </summary>
		static ClearParser()
		{
			Parser = Parse;
			keywords = new System.Collections.Hashtable(5);
			keywords[(CssString)"none"] = new KeywordValue(Core.Model.Conditions.ClearParser.None, "none");
			keywords[(CssString)"left"] = new KeywordValue(Core.Model.Conditions.ClearParser.Left, "left");
			keywords[(CssString)"right"] = new KeywordValue(Core.Model.Conditions.ClearParser.Right, "right");
			keywords[(CssString)"both"] = new KeywordValue(Core.Model.Conditions.ClearParser.Both, "both");
			keywords[(CssString)"inherit"] = new KeywordValue(Core.Model.Conditions.ClearParser.Inherit, "inherit");
		}

		private static void Parse(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			if (!CssParser.TryApplyNamed(keywords, token, parser, target))
			{
				AttributeParser.ReportInvalidValue(token, parser, target);
			}
		}

		public static readonly ParseTypes.ParseHandler Parser;
	}
}
