namespace App.Ui.Controls
{
	/// <summary>
	/// Where a toolbar stands in a drag: docked in a strip, released above or below it, floating.
	/// </summary>
	internal enum DockEdge
	{
		None,
		Docked,
		ReleasedTop,
		ReleasedBottom,
		Free,
		Incoming
	}
}
