/*
 * Item states; Normal has value zero, so it is the default.
 */
namespace App.Ui.Rendering
{
	internal enum ItemState
	{
		Normal,
		HotTrack,
		Pressed,
		Open
	}
}
