using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// A pane of tab pages. Dragging a tab hands the drag to a TabDragController, whose drop merges
	/// the page into another pane or docks it anew through the host.
	/// </summary>
	internal class DockContent : Panel
	{
		private const int DragDistance = 4;
		private DockHost host;
		private TabControl tabs;
		private TabDragController drag;
		private Point pressPoint;
		private bool pressed;

		public DockContent(DockHost host)
		{
			this.host = host;
			AllowDrop = true;
			tabs = new TabControl();
			tabs.Dock = DockStyle.Fill;
			tabs.Alignment = TabAlignment.Bottom;
			tabs.MouseDown += new MouseEventHandler(OnTabsMouseDown);
			tabs.MouseMove += new MouseEventHandler(OnTabsMouseMove);
			tabs.MouseUp += new MouseEventHandler(OnTabsMouseUp);
			tabs.SelectedIndexChanged += new EventHandler(OnTabsChanged);
			tabs.ControlAdded += new ControlEventHandler(OnTabsChanged);
			tabs.ControlRemoved += new ControlEventHandler(OnTabsChanged);
			Controls.Add(tabs);
		}

		public Control ContentControl
		{
			get { return tabs; }
		}

		public System.Windows.Forms.TabControl.TabPageCollection TabPages
		{
			get { return tabs.TabPages; }
		}

		public System.Windows.Forms.TabPage SelectedPage
		{
			// Mono keeps a stale selected index while a page is removed
			get { return (tabs.SelectedIndex >= 0) && (tabs.SelectedIndex < tabs.TabCount) ? tabs.TabPages[tabs.SelectedIndex] : null; }
			set { tabs.SelectedTab = value; }
		}

		public void MergeInto(DockContent target)
		{
			host.Merge(this, target);
		}

		public void InsertHorizontal(DockContent source, bool before)
		{
			host.Insert(source, this, true, before);
		}

		public void InsertVertical(DockContent source, bool before)
		{
			host.Insert(source, this, false, before);
		}

		public void DockOuterHorizontal(bool before)
		{
			host.DockOuter(this, true, before);
		}

		public void DockOuterVertical(bool before)
		{
			host.DockOuter(this, false, before);
		}

		public void EnsureSelection()
		{
			if (IsDisposed)
				return;
			if (tabs.TabCount > 0)
			{
				// Selected again, as Mono leaves hidden the page that moves into a removed page's place
				int index = (SelectedPage == null) ? 0 : tabs.SelectedIndex;
				tabs.SelectedIndex = -1;
				tabs.SelectedIndex = index;
			}
			OnPagesChanged();
		}

		/// <summary>
		/// Called when the pages or the selected page change.
		/// </summary>
		protected virtual void OnPagesChanged()
		{
		}

		private void OnTabsChanged(object sender, EventArgs e)
		{
			OnPagesChanged();
		}

		private void OnTabsMouseDown(object sender, MouseEventArgs e)
		{
			pressed = (e.Button == MouseButtons.Left) && tabs.HeaderRectangle.Contains(e.X, e.Y);
			pressPoint = new Point(e.X, e.Y);
		}

		private void OnTabsMouseMove(object sender, MouseEventArgs e)
		{
			if (pressed && (drag == null) && (host != null) &&
				(Math.Abs(e.X - pressPoint.X) > DragDistance || Math.Abs(e.Y - pressPoint.Y) > DragDistance))
			{
				host.ActiveContent = this;
				drag = new TabDragController(host, this, tabs);
			}
			if (drag != null)
				drag.MouseMove(tabs.PointToScreen(new Point(e.X, e.Y)));
		}

		private void OnTabsMouseUp(object sender, MouseEventArgs e)
		{
			pressed = false;
			if (drag != null)
			{
				TabDragController ending = drag;
				drag = null;
				tabs.Cursor = Cursors.Default;
				ending.Exit();
			}
		}
	}
}
