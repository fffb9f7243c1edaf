using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Rendering
{
	internal class FrameRenderer
	{
		/// <summary>
		/// Draws an inverted frame on the screen; drawing it again at the same place erases it.
		/// </summary>
		public static void DrawFrame(Rectangle screenRect, int width)
		{
			for (int i = 0; i < width; i++)
			{
				ControlPaint.DrawReversibleFrame(screenRect, Color.Black, FrameStyle.Thick);
				screenRect.Inflate(-1, -1);
			}
		}

		public static void DrawVerticalText(Graphics g, string text, Font font, Rectangle bounds, Brush brush, StringFormat format)
		{
			g.DrawString(text, font, brush, bounds, format);
		}
	}
}
