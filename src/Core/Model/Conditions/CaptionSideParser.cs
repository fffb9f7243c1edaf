/*
 * Handles caption-side values. CssParser.TryApplyNamed is given the token and a table of top,
 * bottom and inherit, and a value it rejects is reported invalid.
 */
using App.Core;

namespace Core.Model.Conditions
{
	internal class CaptionSideParser
	{
		public const int Inherit = 1;

		public const int Top = 2;

		public const int Bottom = 3;

		private static readonly System.Collections.Hashtable keywords;

		/// <summary>
		/// Inherit is an ordinary table entry with code 1, since no TryParseInherit step runs
		/// before the lookup.
		/// </summary>
		static CaptionSideParser()
		{
			Parser = Parse;
			keywords = new System.Collections.Hashtable(3);
			keywords[(CssString)"top"] = new KeywordValue(Core.Model.Conditions.CaptionSideParser.Top, "top");
			keywords[(CssString)"bottom"] = new KeywordValue(Core.Model.Conditions.CaptionSideParser.Bottom, "bottom");
			keywords[(CssString)"inherit"] = new KeywordValue(Core.Model.Conditions.CaptionSideParser.Inherit, "inherit");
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
