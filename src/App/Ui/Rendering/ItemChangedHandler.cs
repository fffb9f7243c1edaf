/*
 * Callback signature taking the position and value of one changed collection entry.
 */
namespace App.Ui.Rendering
{
	internal delegate void ItemChangedHandler(int index, object value);
}
