/*
 * A callback signature taking a dockable tool and its detached flag.
 */
namespace App.Ui.Controls
{
	internal delegate void DetachHandler(DockableTool tool, bool detached);
}
