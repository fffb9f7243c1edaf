/*
 * Seven frame styles. None is 0, so a default value means no frame.
 */
namespace App.Ui.Controls
{
	internal enum FrameStyle
	{
		None,
		Sunken,
		Raised,
		Dotted,
		Dashed,
		Solid,
		Etched
	}
}
