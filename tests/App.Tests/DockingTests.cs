/*
 * Drives the docking manager (CaptionBar) and the application's MainForm through WinForms,
 * covering docking, hiding, tab merging and splitting, pinning to a sliding title bar, floating by
 * drag or double click, and maximizing in a zone. Most tests build a shown form through Manager
 * and dispose it through manager.FindForm() at the end. Private caption handlers and
 * Control.OnDoubleClick are reached by reflection to simulate button clicks.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using App.Designers.Layout;
using App.RecentFiles;
using App.Ui.Captions;
using App.Ui.Controls;
using App.Ui.Rendering;
using Xunit;

namespace App.Tests
{
	public class DockingTests
	{
		/// <summary>A form with a docking manager holding two contents, each shown in a bottom window.</summary>
		static CaptionBar Manager(out Content first, out Content second)
		{
			Form form = new Form();
			form.ClientSize = new Size(600, 400);
			CaptionBar manager = new CaptionBar(VisualStyle.Office2003);
			form.Controls.Add(manager);
			first = manager.Add(new TreeView(), "First");
			second = manager.Add(new ListView(), "Second");
			manager.ShowContent(first);
			manager.ShowContent(second);
			form.Show();
			// DoEvents lets the shown form process its pending messages before the tests measure
			// and move windows.
			Application.DoEvents();
			return manager;
		}

		[Fact]
		public void MainFormDocksThePanesAndTheViewMenuShowsAClosedOneAgain()
		{
			MainForm form = new MainForm();
			try {
				form.Show();
				// MainForm docks its log pane at the bottom, and the View menu's logItem check
				// mark follows the pane's visibility.
				Content log = form.logContent;
				ContentWindow window = log.ParentWindow;
				Assert.NotNull(window);
				Assert.Equal(DockingMode.DockBottom, window.DockingModeProperty);
				Assert.Equal("Log", window.Caption.Text);
				Assert.True(form.messages.DocumentContent.Visible);
				Assert.True(form.logItem.Checked);

				// The caption's close button hides the pane, the View menu item brings it back
				typeof(CaptionButtonBase).GetMethod("CloseButtonClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(window.Caption, new object[] { null, EventArgs.Empty });
				Assert.False(log.Visible);
				Assert.False(form.logItem.Checked);
				// A mouse click on the menu item shows the pane again in the same bottom dock.
				form.logItem.OnClick(new MenuClickEventArgs(MenuClickEventArgs.ClickSource.Mouse));
				Assert.True(log.Visible);
				Assert.True(form.logItem.Checked);
				Assert.Equal(DockingMode.DockBottom, log.ParentWindow.DockingModeProperty);

				// A second main window's toolbar sits in a strip of its own
				using (MainForm other = new MainForm())
					Assert.Same(other, other.toolbar.Parent.Parent);
			} finally {
				form.Dispose();
			}
		}

		[Fact]
		public void HiddenContentComesBackWhereItsWindowWas()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			// The window is docked left before hiding. After hiding, the left zone holds no
			// window, yet ShowContent still returns the content to the left.
			manager.DockWindow(first.ParentWindow, DockingMode.DockLeft);
			manager.HideContent(first);
			Assert.Equal(0, manager.Zone(DockingMode.DockLeft).Windows.Count);
			manager.ShowContent(first);
			Assert.Equal(DockingMode.DockLeft, first.ParentWindow.DockingModeProperty);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void DraggingATabOntoAnotherPanesTabsMergesThem()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			ContentWindow source = second.ParentWindow, target = first.ParentWindow;
			App.Ui.Controls.TabControl tabs = (App.Ui.Controls.TabControl)target.ContentControl;
			Rectangle header = tabs.RectangleToScreen(tabs.HeaderRectangle);

			TabDragController drag = new TabDragController(manager, source, (App.Ui.Controls.TabControl)source.ContentControl);
			// The pointer is placed 5 pixels inside the right end of the target's tab header, at
			// half its height. Exit then ends the drag there.
			drag.MouseMove(new Point(header.Right - 5, header.Top + header.Height / 2));
			drag.Exit();

			// The emptied source window is disposed, second joins first's window, and the caption
			// shows the newly added page's title. The bottom zone is left with one window.
			Assert.True(source.IsDisposed);
			Assert.Same(target, second.ParentWindow);
			Assert.Equal(2, target.Contents.Count);
			Assert.Equal("Second", target.Caption.Text);
			Assert.Equal(1, manager.Zone(DockingMode.DockBottom).Windows.Count);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void TabDropsBesideAndAtTheEdgesMakeNewWindows()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			ContentWindow window = first.ParentWindow;
			// Merge puts both contents into one window before it is split again.
			manager.Merge(second.ParentWindow, window);

			// The selected page leaves for a window before the one it came from; the other stays
			window.InsertHorizontal(window, true);
			WindowCollection bottom = manager.Zone(DockingMode.DockBottom).Windows;
			Assert.Equal(2, bottom.Count);
			Assert.Same(second.ParentWindow, bottom[0]);
			Assert.Same(window, bottom[1]);

			// Docking first's window at the outer edge moves it to the top. The old window is left
			// empty and is disposed, so the bottom zone keeps only second's window.
			first.ParentWindow.DockOuterVertical(true);
			Assert.True(window.IsDisposed);
			Assert.Equal(DockingMode.DockTop, first.ParentWindow.DockingModeProperty);
			Assert.Equal(1, bottom.Count);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void PinningHidesTheZoneToASlidingTitleBarAndBack()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			AutoHideControl zone = manager.Zone(DockingMode.DockBottom);
			ContentWindow window = first.ParentWindow;
			Assert.Same(zone, window.Caption.Target);
			Assert.True(zone.CanPin());
			Assert.False(zone.IsPinned(window));
			Assert.True(zone.Border.Visible);

			// Pinning hides the zone. It moves the zone under a SlidingTitleBar, three parents up,
			// which replaces it among the manager's controls. The bar is titled with the contents'
			// titles joined by ", " and starts closed.
			zone.Pin(window);
			Assert.True(zone.IsPinned(window));
			Assert.Equal(AutoHideControl.State.Hidden, zone.CurrentState);
			SlidingTitleBar slider = (SlidingTitleBar)zone.Parent.Parent.Parent;
			Assert.Same(manager, slider.Parent);
			Assert.False(manager.Controls.Contains(zone));
			Assert.Equal("First, Second", slider.Text);
			Assert.False(slider.Open);
			Assert.False(zone.Border.Visible);

			// Unpinning disposes the bar and puts the zone back into the manager, docked at the
			// bottom with its border shown again.
			zone.Unpin();
			Assert.True(slider.IsDisposed);
			Assert.True(manager.Controls.Contains(zone));
			Assert.Equal(DockStyle.Bottom, zone.Dock);
			Assert.True(zone.Border.Visible);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void ClosingTheLastWindowOfAHiddenZoneDocksItBack()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			AutoHideControl zone = manager.Zone(DockingMode.DockBottom);
			zone.Pin(first.ParentWindow);
			// Hiding one of the pinned contents drops its title from the bar.
			manager.HideContent(first);
			SlidingTitleBar slider = (SlidingTitleBar)zone.Parent.Parent.Parent;
			Assert.Equal("Second", slider.Text);
			// Hiding the last content disposes the bar and returns the zone to the manager,
			// hidden.
			manager.HideContent(second);
			Assert.True(slider.IsDisposed);
			Assert.Same(manager, zone.Parent);
			Assert.False(zone.Visible);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void ACaptionDraggedOffTheEdgesFloatsAndToAnEdgeDocks()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			ContentWindow window = first.ParentWindow;
			Rectangle area = manager.RectangleToScreen(manager.ClientRectangle);
			// SideAt gives a dock side for a point 2 pixels inside the manager's right edge and
			// Floating for a point 200 pixels in.
			Assert.Equal(DockingMode.DockRight, manager.SideAt(new Point(area.Right - 2, area.Top + 100)));
			Assert.Equal(DockingMode.Floating, manager.SideAt(new Point(area.Left + 200, area.Top + 100)));

			Control caption = window.Caption;
			Point start = new Point(20, 5);
			Point middle = caption.PointToClient(new Point(area.Left + 200, area.Top + 100));
			// The move starts from point (20, 5) in the caption. Screen targets are converted to
			// caption client points because the mouse events use client coordinates.
			MoveOperation move = new MoveOperation(caption, window, start);
			move.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, middle.X, middle.Y, 0));
			move.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, middle.X, middle.Y, 0));
			Assert.Equal(DockingMode.Floating, window.DockingModeProperty);
			Assert.IsAssignableFrom<Form>(window.Parent);
			// A floating window is hosted in a Form of its own and belongs to no zone.
			Assert.Null(window.ParentContainer);

			// Escape cancels a move: the window stays where it is
			Point edge = caption.PointToClient(new Point(area.Left + 2, area.Top + 100));
			move = new MoveOperation(caption, window, start);
			move.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, edge.X, edge.Y, 0));
			move.EndMove(null);
			Assert.Equal(DockingMode.Floating, window.DockingModeProperty);

			move = new MoveOperation(caption, window, start);
			move.OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, edge.X, edge.Y, 0));
			move.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, edge.X, edge.Y, 0));
			Assert.Equal(DockingMode.DockLeft, window.DockingModeProperty);
			Assert.Same(manager.Zone(DockingMode.DockLeft), window.ParentContainer);

			// A double click on the caption floats its window and docks it back to its last side
			MethodInfo doubleClick = typeof(Control).GetMethod("OnDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic);
			// The active window is set to second's, so the double click is shown to act on the
			// caption's own window rather than on the active one.
			manager.ActiveContent = second.ParentWindow;
			doubleClick.Invoke(caption, new object[] { EventArgs.Empty });
			Assert.Equal(DockingMode.Floating, window.DockingModeProperty);
			Assert.Equal(DockingMode.DockBottom, second.ParentWindow.DockingModeProperty);
			// A second double click docks the window back to the left, the side it was on before
			// floating.
			doubleClick.Invoke(caption, new object[] { EventArgs.Empty });
			Assert.Equal(DockingMode.DockLeft, window.DockingModeProperty);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void AFloatedWindowDocksBackToItsPlaceInTheZone()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			ContentWindow window = first.ParentWindow;
			manager.ActiveContent = window;
			// ToggleFloating acts on ActiveContent. Floating and docking back returns the window
			// to index 0 of the bottom zone, the place it had.
			manager.ToggleFloating();
			Assert.Equal(DockingMode.Floating, window.DockingModeProperty);
			manager.ToggleFloating();
			Assert.Same(window, manager.Zone(DockingMode.DockBottom).Windows[0]);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void RestoreButtonMaximizesAWindowInItsZone()
		{
			Content first, second;
			CaptionBar manager = Manager(out first, out second);
			AutoHideControl zone = manager.Zone(DockingMode.DockBottom);
			ContentWindow a = first.ParentWindow, b = second.ParentWindow;
			// Two windows in the bottom zone split its width evenly.
			Assert.Equal(zone.ClientSize.Width / 2, a.Width);
			MethodInfo restore = typeof(CaptionButtonBase).GetMethod("RestoreButtonClick", BindingFlags.Instance | BindingFlags.NonPublic);
			// The restore button on b hides a and gives b the whole zone width. A second click
			// shows a again with equal widths.
			restore.Invoke(b.Caption, new object[] { null, EventArgs.Empty });
			Assert.False(a.Visible);
			Assert.Equal(zone.ClientSize.Width, b.Width);
			restore.Invoke(b.Caption, new object[] { null, EventArgs.Empty });
			Assert.True(a.Visible);
			Assert.Equal(b.Width, a.Width);
			manager.FindForm().Dispose();
		}

		[Fact]
		public void EveryVisualStyleHasACaption()
		{
			// Each style is tried on a manager that is not placed on a form. The manager is
			// disposed at the end of every pass.
			foreach (VisualStyle style in new VisualStyle[] { VisualStyle.Office2003, VisualStyle.Plain, VisualStyle.Standard }) {
				CaptionBar manager = new CaptionBar(style);
				Content content = manager.Add(new Panel(), "Pane");
				manager.ShowContent(content);
				CaptionButtonBase caption = content.ParentWindow.Caption;
				Assert.Equal("Pane", caption.Text);
				Assert.Equal(DockStyle.Top, caption.Dock);
				manager.Dispose();
			}
		}
	}
}
