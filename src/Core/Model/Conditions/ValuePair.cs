/*
 * Holds two CSS values as an X/Y pair and writes them as "X,Y". Both parts are set once in the
 * constructor and cannot change afterwards.
 */
namespace Core.Model.Conditions
{
	using System;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Drawing.Printing;
	using System.Runtime.Serialization.Formatters.Soap;
	using System.Text;
	using System.Windows.Forms;
	using System.Data.SqlTypes;

	internal class ValuePair : CssValue
	{
		public readonly CssValue X;
		public readonly CssValue Y;
		public ValuePair(CssValue x, CssValue y)
		{
			X = x;
			Y = y;
		}
		public override string ToString()
		{
			// The comma is written with no space, so parts that print as "1px" and "2px" give
			// "1px,2px".
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			builder.Append(X.ToString());
			builder.Append(',');
			builder.Append(Y.ToString());
			return builder.ToString();
		}
		public int Type
		{
			get
			{
				return -9;
			}
		}
	}
}
