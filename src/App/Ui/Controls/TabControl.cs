using System.Drawing;

namespace App.Ui.Controls
{
	/// <summary>
	/// The tab control of a docked pane; HeaderRectangle is the strip that holds the tabs.
	/// </summary>
	internal class TabControl : System.Windows.Forms.TabControl
	{
		public Rectangle HeaderRectangle
		{
			get
			{
				if (TabCount == 0)
					return Rectangle.Empty;
				Rectangle tab = GetTabRect(0);
				return new Rectangle(0, tab.Y, Width, tab.Height);
			}
		}
	}
}
