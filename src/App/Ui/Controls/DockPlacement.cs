using System.Drawing;

namespace App.Ui.Controls
{
	/// <summary>
	/// Where a dockable tool stands: its side (strip, floating or none) and its location there.
	/// </summary>
	internal struct DockPlacement
	{
		private TabPlacement side;
		private Point location;

		public DockPlacement(TabPlacement side, Point location)
		{
			this.side = side;
			this.location = location;
		}

		public TabPlacement Side
		{
			get { return side; }
		}

		public Point Location
		{
			get { return location; }
		}
	}
}
