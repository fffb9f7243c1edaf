/*
 * Names a single edge of a rectangle, or None.
 */
namespace App.Ui.Rendering
{
	internal enum Borders
	{
		None,
		Top,
		Bottom,
		Left,
		Right
	}
}
