namespace App.Ui.Controls
{
	/// <summary>
	/// The glyph of a title bar's button: an arrow, or a pin that is pressed in or out.
	/// </summary>
	internal enum ArrowStyle
	{
		None,
		UpArrow,
		DownArrow,
		LeftArrow,
		RightArrow,
		Pinned,
		Unpinned
	}
}
