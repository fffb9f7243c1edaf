namespace App.Ui.Captions
{
	/// <summary>
	/// Where a window is docked: against one of the host's four sides, or in a floating form.
	/// </summary>
	internal enum DockingMode
	{
		DockLeft,
		DockRight,
		DockTop,
		DockBottom,
		Floating
	}
}
