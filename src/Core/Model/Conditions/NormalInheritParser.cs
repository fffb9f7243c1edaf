/*
 * Parses a value against a two-entry table holding "normal" and "inherit" by passing it to
 * CssParser.TryApplyNamedOrExpression. When that helper returns false, the token is reported as
 * invalid.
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


	internal class NormalInheritParser
	{
		/// <summary>
		/// These ids match the numbers the static constructor gives "inherit" and "normal".
		/// </summary>
		public const int Inherit = 1;
		public const int Normal = 2;
		private static readonly Hashtable Keywords;
		static NormalInheritParser()
		{
			Keywords = new Hashtable(2);
			Keywords[(App.Core.CssString)"normal"] = new KeywordValue(2, "normal");
			Keywords[(App.Core.CssString)"inherit"] = new KeywordValue(1, "inherit");
		}
		private static void Parse(XmlTokenReader token, AttributeParser reporter, StyleTarget target)
		{
			if(!CssParser.TryApplyNamedOrExpression(Keywords, token, reporter, target))
			{
				AttributeParser.ReportInvalidValue(token, reporter, target);
			}
		}
		public static readonly ParseTypes.ParseHandler Parser = Parse;
	}

}
