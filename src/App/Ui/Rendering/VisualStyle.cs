/*
 * Drawing styles to choose among; None is zero and the default.
 */
namespace App.Ui.Rendering
{
	internal enum VisualStyle
	{
		None,
		Standard,
		Office2003,
		Flat2,
		Plain,
		AllGreyScale
	}
}
