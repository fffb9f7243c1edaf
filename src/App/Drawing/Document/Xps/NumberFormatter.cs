using System;
using System.Globalization;
using System.Text;
using App.Core;

namespace App.Drawing.Document.Xps
{
	/// <summary>
	/// Numbers of the XPS markup: rounded to a number of fraction digits, with a dot and no
	/// exponent, "-0" written as "0".
	/// </summary>
	internal sealed class NumberFormatter
	{
		private NumberFormatter()
		{
		}

		public static void Write(double value, StringBuilder builder, int digits)
		{
			string text = Math.Round(value, digits).ToString("0.##########", CultureInfo.InvariantCulture);
			builder.Append(text == "-0" ? "0" : text);
		}

		public static void Write(double[] values, StringBuilder builder, int digits, string separator)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i > 0)
					builder.Append(separator);
				Write(values[i], builder, digits);
			}
		}

		public static string ToString(double value, int digits)
		{
			StringBuilder builder = new StringBuilder();
			Write(value, builder, digits);
			return builder.ToString();
		}

		public static string ToString(double[] values, int digits, string separator)
		{
			StringBuilder builder = new StringBuilder();
			Write(values, builder, digits, separator);
			return builder.ToString();
		}

		/// <summary>
		/// A box as XPS writes a rectangle: "x,y,width,height".
		/// </summary>
		public static string ToString(BoundingBox box, int digits)
		{
			return ToString(new double[] {box.Left, box.Bottom, box.Width, box.Height}, digits, ",");
		}

		/// <summary>
		/// The outline of the four corners as path data.
		/// </summary>
		public static string FormatPath(BoundsTransform area, int digits)
		{
			StringBuilder builder = new StringBuilder("M ");
			Write(new double[] {area.X1, area.Y1}, builder, digits, ",");
			builder.Append(" L ");
			Write(new double[] {area.X2, area.Y2}, builder, digits, ",");
			builder.Append(' ');
			Write(new double[] {area.X3, area.Y3}, builder, digits, ",");
			builder.Append(' ');
			Write(new double[] {area.X4, area.Y4}, builder, digits, ",");
			builder.Append(" Z");
			return builder.ToString();
		}

		public static string FormatPath(BoundingBox box, int digits)
		{
			return FormatPath(new BoundsTransform(box), digits);
		}
	}
}
