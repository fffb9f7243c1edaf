/*
 * Picks which end of a TitleBar an image or arrow sits at; Near is left or top.
 */
namespace App.Ui.Controls
{
	internal enum Proximity
	{
		Near,
		Far
	}
}
