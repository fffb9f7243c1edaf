/*
 * Hosts a collection of docked windows in a panel and keeps each window's back-reference and
 * docking mode in step with that collection through the collection's change events. Inserting a
 * window points it at this container, while removing or clearing drops that link. When
 * DisposeWhenEmpty is set, the container disposes itself once the collection is empty. Replacing
 * the collection moves the event subscriptions to the new one and replays the add handling for
 * windows it already holds. Property changes are applied here and then forwarded to every window.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using App.Ui.Rendering;
namespace App.Ui.Captions
{
[ToolboxItem(false)]
internal class DockContainer : Panel
{
#region Instance variable
private DockingMode dockingMode;
private bool disposeWhenEmpty;
private CaptionBar manager;
private WindowCollection windows;
#endregion
public DockContainer(CaptionBar manager)
{
Initialize(manager, DockingMode.DockTop);
}
public DockContainer(CaptionBar manager, DockingMode mode)
{
Initialize(manager, mode);
}
private void Initialize(CaptionBar manager, DockingMode mode)
{
// A null manager is rejected before any field is set, since the colors below are read from it.
if (manager == null)
throw new ArgumentNullException("DockingManager");
// Remember the models we are using
dockingMode = mode;
this.manager = manager;
disposeWhenEmpty = true;
// Colors are copied once here; later back color changes arrive through SetPropertyValue.
this.BackColor = this.manager.BackColor;
this.ForeColor = this.manager.InactiveTextColor;
// Create the window collection
windows = new WindowCollection();
// Create event handlers for collection changing
windows.Cleared += new App.Ui.Rendering.CollectionResetHandler(OnWindowsCleared);
windows.Inserted += new App.Ui.Rendering.ItemChangedHandler(OnWindowAdded);
windows.Removed += new App.Ui.Rendering.ItemChangedHandler(OnWindowRemoved);
windows.RemoveComplete += new App.Ui.Rendering.ItemChangedHandler(OnWindowsEmptied);
}
#region Public Properties
public virtual DockingMode DockingModeProperty
{
get {return dockingMode;}
set {dockingMode = value;}
}
public bool DisposeWhenEmpty
{
get {return disposeWhenEmpty;}
set {disposeWhenEmpty = value;}
}
public CaptionBar Manager
{
get {return manager;}
}
public WindowCollection Windows
{
get {return windows;}
set
{
// Clearing the old collection first detaches its windows; disposal is held off while the
// collection is swapped.
bool dispose = disposeWhenEmpty;
disposeWhenEmpty = false;
windows.Clear();
disposeWhenEmpty = dispose;
// Handlers come off the old collection so that later changes to it no longer reach this container
// or its windows.
windows.Cleared -= new App.Ui.Rendering.CollectionResetHandler(OnWindowsCleared);
windows.Inserted -= new App.Ui.Rendering.ItemChangedHandler(OnWindowAdded);
windows.Removed -= new App.Ui.Rendering.ItemChangedHandler(OnWindowRemoved);
windows.RemoveComplete -= new App.Ui.Rendering.ItemChangedHandler(OnWindowsEmptied);
windows = value;
windows.Cleared += new App.Ui.Rendering.CollectionResetHandler(OnWindowsCleared);
windows.Inserted += new App.Ui.Rendering.ItemChangedHandler(OnWindowAdded);
windows.Removed += new App.Ui.Rendering.ItemChangedHandler(OnWindowRemoved);
windows.RemoveComplete += new App.Ui.Rendering.ItemChangedHandler(OnWindowsEmptied);
// Windows already in the new collection raised no Inserted event for this container, so each one
// is attached by hand.
for (int i = 0; i < windows.Count; i++)
OnWindowAdded(i, windows[i]);
}
}
#endregion
#region Public Methods
public virtual Restore GetWindowRestore(Window window,
object context,
Restore restore)
{
return null;
}
public virtual int MinimumWidth {get{return 0;}}
public virtual int MinimumHeight {get{return 0;}}
#endregion
#region Update
public virtual void SetPropertyValue(App.Ui.Rendering.PropertyKind property, object value)
{
// Only BackColor changes this panel itself, and value must then be a Color. Every property,
// including that one, is passed on to the windows.
if (property == App.Ui.Rendering.PropertyKind.BackColor)
{
this.BackColor = (Color)value;
this.Invalidate();
}
// Pass the change on to all windows
foreach(Window w in windows)
w.SetPropertyValue(property, value);
}
#endregion
#region Implementation
protected virtual void OnWindowsCleared()
{
// The collection is already empty when this runs, so the windows to detach are found among the
// child controls instead.
foreach(Control c in Controls)
{
Window w = c as Window;
if (w != null)
w.ParentContainer = null;
}
if (DisposeWhenEmpty)
{
// Handlers are removed before disposing so the collection no longer calls back into the disposed
// container.
windows.Cleared -= new App.Ui.Rendering.CollectionResetHandler(OnWindowsCleared);
windows.Inserted -= new App.Ui.Rendering.ItemChangedHandler(OnWindowAdded);
windows.Removed -= new App.Ui.Rendering.ItemChangedHandler(OnWindowRemoved);
windows.RemoveComplete -= new App.Ui.Rendering.ItemChangedHandler(OnWindowsEmptied);
Dispose();
}
}
protected virtual void OnWindowAdded(int index, object value)
{
Window w = value as Window;
w.ParentContainer = this;
// Windows take the mode that is current when they are inserted. This class's setter only stores
// the value, so windows added earlier keep their old mode.
w.DockingModeProperty = dockingMode;
}
protected virtual void OnWindowRemoved(int index, object value)
{
Window w = value as Window;
w.ParentContainer = null;
}
protected virtual void OnWindowsEmptied(int index, object value)
{
// Runs after each removal, and disposal happens only once the last window is gone, for example
// after removing the second of two windows.
if ((windows.Count == 0) && DisposeWhenEmpty)
Dispose();
}
#endregion
}
}
