/*
 * Measure and Arrange share one pass. It sets Visible on every button from its command, measures
 * the visible ones and returns the bar's size. Only Arrange, and only when the style has a
 * CommandControl owner, writes Bounds. Sizes are held as along/across pairs so one code path
 * serves both orientations.
 */
using System.Drawing;
using App.Ui.Rendering;

namespace App.Controls.Commands
{
	/// <summary>
	/// Lines the buttons up along the bar: Near commands from the start, Far commands from the end.
	/// Each button gets the bar's thickness, and with EqualWidth/EqualHeight the widest/tallest
	/// button's length.
	/// </summary>
	internal class DefaultLayoutEngine : ILayoutCalculator
	{
		public Rectangle Measure(ButtonCollection buttons, IChildStyle style)
		{
			return Layout(buttons, style, false);
		}

		public Rectangle Arrange(ButtonCollection buttons, IChildStyle style)
		{
			return Layout(buttons, style, true);
		}

		private Rectangle Layout(ButtonCollection buttons, IChildStyle style, bool place)
		{
			bool vertical = style.ButtonOrientation == BarOrientation.Vertical;
			CommandControl owner = style.Owner as CommandControl;
			Size[] sizes = new Size[buttons.Count];
			int length = 0;
			int thickness = 0;
			int largest = 0;
			// A 1x1 bitmap only supplies a Graphics for measuring; it is disposed once measuring
			// ends.
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				for (int i = 0; i < buttons.Count; i++)
				{
					CommandButton button = buttons[i];
					button.Visible = button.Command.IsVisibleFor(style.ButtonOrientation);
					if (!button.Visible)
						continue;
					// On a vertical bar, width and height are swapped. Width is then always the
					// length along the bar, and Height the thickness across it.
					Size size = button.Command.Measure(g, style, vertical);
					// Along and across the bar
					sizes[i] = vertical ? new Size(size.Height, size.Width) : size;
					if (sizes[i].Height > thickness)
						thickness = sizes[i].Height;
					if (sizes[i].Width > largest)
						largest = sizes[i].Width;
				}
			}
			// Without an owner, EqualWidth and EqualHeight cannot be read, so each button's
			// natural length is used.
			bool equal = (owner != null) && (vertical ? owner.EqualHeight : owner.EqualWidth);
			// Hidden buttons keep an empty size and add nothing to the length.
			for (int i = 0; i < sizes.Length; i++)
			{
				if (buttons[i].Visible)
					length += equal ? largest : sizes[i].Width;
			}
			if (place && owner != null)
			{
				CommandBorder border = owner.BorderSize;
				int near = vertical ? border.Top : border.Left;
				// Far buttons fill inward from the far edge in collection order. With a width of
				// 100, a right border of 2 and far buttons 20 and 30 long, the first takes 78 to
				// 98 and the second 48 to 78.
				int far = (vertical ? owner.Height - border.Bottom : owner.Width - border.Right);
				int across = vertical ? border.Left : border.Top;
				for (int i = 0; i < sizes.Length; i++)
				{
					CommandButton button = buttons[i];
					if (!button.Visible)
						continue;
					int along = equal ? largest : sizes[i].Width;
					int start;
					if (button.Command.Position == Position.Far)
					{
						far -= along;
						start = far;
					}
					else
					{
						start = near;
						near += along;
					}
					button.Bounds = vertical ? new Rectangle(across, start, thickness, along) : new Rectangle(start, across, along, thickness);
				}
			}
			// The size returned covers only the buttons, not the border.
			return vertical ? new Rectangle(0, 0, thickness, length) : new Rectangle(0, 0, length, thickness);
		}
	}
}
