/*
 * Parses two kinds of page-break value, each against its own keyword table. BreakParser accepts
 * auto, always, avoid, left, right and inherit. InsideParser accepts only auto, avoid and inherit.
 * Both tables are filled once by the static constructor and matched through
 * CssParser.TryApplyNamed; a false result is reported as invalid.
 */
namespace Core.Model.Conditions
{
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Windows.Forms;
	using System.Collections;
	using System.Data.SqlTypes;



	internal class PageBreakParser
	{
		
		public const int Inherit = 1;
		public const int Auto = 2;
		public const int Always = 3;
		public const int Avoid = 4;
		public const int Left = 5;
		public const int Right = 6;

		private static readonly Hashtable breakKeywords;
		private static readonly Hashtable insideKeywords;
		static PageBreakParser()
		{
			// Each shared keyword is built once, and the chained assignments below put that same
			// instance into both tables.
			KeywordValue auto = new KeywordValue(2, "auto");
			KeywordValue avoid = new KeywordValue(4, "avoid");
			KeywordValue inherit = new KeywordValue(1, "inherit");
			breakKeywords = new Hashtable(6);
			// Left, right and always go only into breakKeywords, so the inside handler reports
			// them as invalid.
			insideKeywords = new Hashtable(3);
			insideKeywords[(App.Core.CssString)"auto"] = 
			breakKeywords[(App.Core.CssString)"auto"] = auto;
			insideKeywords[(App.Core.CssString)"avoid"] = 
			breakKeywords[(App.Core.CssString)"avoid"] = avoid;
			breakKeywords[(App.Core.CssString)"left"] = new KeywordValue(5, "left");
			breakKeywords[(App.Core.CssString)"right"] = new KeywordValue(6, "right");
			breakKeywords[(App.Core.CssString)"always"] = new KeywordValue(3, "always");
			insideKeywords[(App.Core.CssString)"inherit"] =
			breakKeywords[(App.Core.CssString)"inherit"] = inherit;
		}
		private static void ParseBreak(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			if(!CssParser.TryApplyNamed(breakKeywords, token, reporter, target))
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}

		private static void ParseInside(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			if(!CssParser.TryApplyNamed(insideKeywords, token, reporter, target))
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}
		
		
		public static readonly ParseTypes.ParseHandler BreakParser = ParseBreak;
		public static readonly ParseTypes.ParseHandler InsideParser = ParseInside;
	}
}
