using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Controls;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// The zone along one side of the manager. Its windows share its length; one can be maximized to
	/// fill it. Pinned to auto-hide, the zone moves into a SlidingTitleBar at its edge that shows the
	/// windows' titles and slides the zone out while the pointer is over it.
	/// </summary>
	internal class AutoHideControl : DockContainer, Pinnable
	{
		public enum State
		{
			Docked,
			Hidden
		}

		private const int DefaultExtent = 180;
		private Splitter splitter;
		private EdgeBorderControl border;
		private SlidingTitleBar slider;
		private Window maximized;
		private EventHandler stateChanged;

		public AutoHideControl(CaptionBar manager, DockingMode mode) : base(manager, mode)
		{
			DisposeWhenEmpty = false;
			Dock = EdgeStyle;
			Size = new Size(DefaultExtent, DefaultExtent);
			splitter = new Splitter();
			splitter.Dock = EdgeStyle;
			splitter.Visible = false;
			border = new EdgeBorderControl(Vertical ? BarOrientation.Vertical : BarOrientation.Horizontal, null);
			border.Dock = EdgeStyle;
			border.Visible = false;
			Visible = false;
		}

		public Splitter Splitter
		{
			get { return splitter; }
		}

		/// <summary>
		/// The edge line between the zone and the manager's free area.
		/// </summary>
		public EdgeBorderControl Border
		{
			get { return border; }
		}

		public event EventHandler StateChanged
		{
			add { stateChanged += value; }
			remove { stateChanged -= value; }
		}

		public State CurrentState
		{
			get { return (slider == null) ? State.Docked : State.Hidden; }
		}

		private bool Vertical
		{
			get { return (DockingModeProperty == DockingMode.DockLeft) || (DockingModeProperty == DockingMode.DockRight); }
		}

		private DockStyle EdgeStyle
		{
			get
			{
				switch (DockingModeProperty)
				{
					case DockingMode.DockLeft: return DockStyle.Left;
					case DockingMode.DockRight: return DockStyle.Right;
					case DockingMode.DockTop: return DockStyle.Top;
					default: return DockStyle.Bottom;
				}
			}
		}

		private Side Edge
		{
			get
			{
				switch (DockingModeProperty)
				{
					case DockingMode.DockLeft: return Side.Left;
					case DockingMode.DockRight: return Side.Right;
					case DockingMode.DockTop: return Side.Top;
					default: return Side.Bottom;
				}
			}
		}

		public void ToggleMaximized(Window window)
		{
			maximized = (maximized == window) ? null : window;
			foreach (Window w in Windows)
			{
				ContentWindow cw = w as ContentWindow;
				if (cw != null)
					cw.Caption.SetMaximized(cw == maximized);
			}
			PerformLayout();
		}

		public bool CanPin()
		{
			return Windows.Count > 0;
		}

		public bool IsPinned(Window window)
		{
			return slider != null;
		}

		/// <summary>
		/// Hides the zone to its edge.
		/// </summary>
		public void Pin(Window window)
		{
			if (slider != null)
				return;
			Control host = Parent;
			int extent = Vertical ? Width : Height;
			slider = new SlidingTitleBar();
			slider.Edge = Edge;
			slider.Text = WindowContents.GetContentNames(this).Join(", ");
			slider.Dock = EdgeStyle;
			if (Vertical)
				slider.Width = slider.Length + extent;
			else
				slider.Height = slider.Length + extent;
			host.Controls.Add(slider);
			host.Controls.SetChildIndex(slider, host.Controls.GetChildIndex(this));
			host.Controls.Remove(this);
			Dock = DockStyle.Fill;
			slider.Panel.Controls.Add(this);
			splitter.Visible = border.Visible = false;
			slider.Open = false;
			OnStateChanged();
		}

		/// <summary>
		/// Docks the hidden zone against its side again.
		/// </summary>
		public void Unpin()
		{
			if (slider == null)
				return;
			Control host = slider.Parent;
			slider.Open = true;
			slider.Panel.Controls.Remove(this);
			Dock = EdgeStyle;
			if (Vertical)
				Width = slider.Panel.Width;
			else
				Height = slider.Panel.Height;
			host.Controls.Add(this);
			host.Controls.SetChildIndex(this, host.Controls.GetChildIndex(slider));
			host.Controls.Remove(slider);
			slider.Dispose();
			slider = null;
			UpdateVisible();
			OnStateChanged();
		}

		private void OnStateChanged()
		{
			if (stateChanged != null)
				stateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The window's size and its place among the zone's windows.
		/// </summary>
		public override Restore GetWindowRestore(Window window, object context, Restore restore)
		{
			return new Restore(window.DisplaySize, Windows.IndexOf(window));
		}

		protected override void OnWindowAdded(int index, object value)
		{
			base.OnWindowAdded(index, value);
			Window w = (Window)value;
			w.Dock = DockStyle.None;
			// Mono's Dock = None takes back the bounds the window had before it floated without moving
			// it there, then skips a layout to those same bounds: an empty size in between moves it
			w.Size = Size.Empty;
			Controls.Add(w);
			UpdateVisible();
		}

		protected override void OnWindowRemoved(int index, object value)
		{
			base.OnWindowRemoved(index, value);
			Window w = (Window)value;
			Controls.Remove(w);
			if (maximized == w)
				maximized = null;
		}

		protected override void OnWindowsEmptied(int index, object value)
		{
			base.OnWindowsEmptied(index, value);
			if (Windows.Count == 0)
				Unpin();
			UpdateVisible();
		}

		private void UpdateVisible()
		{
			// The count, not Visible, which reads false while the form is not shown yet
			Visible = Windows.Count > 0;
			splitter.Visible = border.Visible = (Windows.Count > 0) && (slider == null);
			if (slider != null)
				slider.Text = WindowContents.GetContentNames(this).Join(", ");
			PerformLayout();
		}

		/// <summary>
		/// Windows share the zone's length in collection order; a maximized one takes it all.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			Rectangle area = ClientRectangle;
			int count = (maximized != null) ? 1 : Windows.Count;
			int position = 0;
			foreach (Window w in Windows)
			{
				w.Visible = (maximized == null) || (w == maximized);
				if (!w.Visible)
					continue;
				if (Vertical)
				{
					int height = area.Height / count;
					w.SetBounds(area.X, area.Y + position * height, area.Width, height);
				}
				else
				{
					int width = area.Width / count;
					w.SetBounds(area.X + position * width, area.Y, width, area.Height);
				}
				// A window that comes from a floating form lays out its caption and tabs again
				w.PerformLayout();
				position++;
			}
		}
	}
}
