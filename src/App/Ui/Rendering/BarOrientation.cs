/*
 * Axis of a bar; TitleBar lays out along it and StyledControl sets its thickness across it.
 */
namespace App.Ui.Rendering
{
	internal enum BarOrientation
	{
		Horizontal,
		Vertical
	}
}
