namespace App.Ui.Controls
{
	/// <summary>
	/// Where a toolbar stands in a drag. None (also named Free, once a released tool has left its
	/// strip) lets the tool tear off or dock; ReleasedTop/ReleasedBottom keep a torn-off tool from
	/// docking back into the strip it still overlaps.
	/// </summary>
	internal enum DockEdge
	{
		None,
		Free = None,
		Docked,
		ReleasedTop,
		ReleasedBottom,
		Incoming
	}
}
