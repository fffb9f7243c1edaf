/*
 * Four sides of a rectangle; Top is zero, so it is the default.
 */
namespace App.Ui.Rendering
{
	internal enum Side
	{
		Top,
		Left,
		Bottom,
		Right
	}
}
