/*
 * Screen-point callback handed to captions; ContentWindow supplies none, passing null.
 */
namespace App.Ui.Captions
{
	internal delegate void ContextMenuHandler(System.Drawing.Point screenPoint);
}
