using System.Globalization;
using Reader.Drawing;
using Reader.Drawing.Colors;

namespace App.Rendering
{
	/// <summary>
	/// An sRGB colour as SVG writes it: #rgb, #rrggbb, rgb(r, g, b) with numbers or percentages,
	/// or a colour keyword.
	/// </summary>
	internal class SvgColor
	{
		private double red, green, blue;

		public SvgColor(double red, double green, double blue)
		{
			this.red = red;
			this.green = green;
			this.blue = blue;
		}

		/// <summary>
		/// The colour with the given opacity as its alpha.
		/// </summary>
		public IColor ToColor(XpsDrawingContext resources, double opacity)
		{
			return new RgbColor(red, green, blue, opacity);
		}

		/// <summary>
		/// Null when the text is no colour.
		/// </summary>
		public static SvgColor Parse(string text)
		{
			if (text == null)
				return null;
			text = text.Trim();
			if (text.StartsWith("#"))
			{
				int value;
				string hex = text.Substring(1);
				if (!int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
					return null;
				if (hex.Length == 3)
					return new SvgColor(((value >> 8) & 15) / 15.0, ((value >> 4) & 15) / 15.0, (value & 15) / 15.0);
				if (hex.Length == 6)
					return new SvgColor(((value >> 16) & 255) / 255.0, ((value >> 8) & 255) / 255.0, (value & 255) / 255.0);
				return null;
			}
			if (text.StartsWith("rgb(") && text.EndsWith(")"))
			{
				string[] parts = text.Substring(4, text.Length - 5).Split(',');
				if (parts.Length != 3)
					return null;
				double[] channels = new double[3];
				for (int i = 0; i < 3; i++)
				{
					string part = parts[i].Trim();
					bool percent = part.EndsWith("%");
					if (!SvgNode.TryParseNumber(percent ? part.Substring(0, part.Length - 1) : part, out channels[i]))
						return null;
					channels[i] = System.Math.Max(0, System.Math.Min(1, percent ? channels[i] / 100 : channels[i] / 255));
				}
				return new SvgColor(channels[0], channels[1], channels[2]);
			}
			System.Drawing.Color named = System.Drawing.Color.FromName(text.Replace("grey", "gray"));
			if (!named.IsKnownColor || named.IsSystemColor)
				return null;
			return new SvgColor(named.R / 255.0, named.G / 255.0, named.B / 255.0);
		}
	}
}
