/*
 * Parses an overflow-style value that must be one of five keywords: visible, hidden, scroll, auto
 * or inherit. The keywords are looked up in a table filled once by the static constructor.
 * CssParser.TryApplyNamed does the matching, and the token is reported as invalid when it returns
 * false.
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

	internal class OverflowParser
	{
		/// <summary>
		/// The constants repeat the ids given to the keywords below, with inherit at 1 as in the
		/// other keyword tables here.
		/// </summary>
		public const int Inherit = 1;
		public const int Visible = 2;
		public const int Hidden = 3;
		public const int Scroll = 4;
		public const int Auto = 5;
		private static readonly Hashtable Keywords;
		static OverflowParser()
		{
			Keywords = new Hashtable(5);
			Keywords[(App.Core.CssString)"visible"] = new KeywordValue(2, "visible");
			Keywords[(App.Core.CssString)"hidden"] = new KeywordValue(3, "hidden");
			Keywords[(App.Core.CssString)"scroll"] = new KeywordValue(4, "scroll");
			Keywords[(App.Core.CssString)"auto"] = new KeywordValue(5, "auto");
			Keywords[(App.Core.CssString)"inherit"] = new KeywordValue(1, "inherit");
		}
		private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			if(!CssParser.TryApplyNamed(Keywords, token, reporter, target))
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}
		public static readonly ParseTypes.ParseHandler Parser = Parse;
	}

}
