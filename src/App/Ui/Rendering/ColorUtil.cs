using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Rendering
{
	internal class ColorUtil
	{
		/// <summary>
		/// Mixes two colours; weight 255 gives the first, 0 the second.
		/// </summary>
		public static Color BlendColors(Color first, Color second, int weight)
		{
			return Color.FromArgb(
				(first.R * weight + second.R * (255 - weight)) / 255,
				(first.G * weight + second.G * (255 - weight)) / 255,
				(first.B * weight + second.B * (255 - weight)) / 255);
		}

		/// <summary>
		/// Bits per pixel of the primary screen.
		/// </summary>
		public static int ColorDepth()
		{
			return Screen.PrimaryScreen.BitsPerPixel;
		}
	}
}
