/*
 * Frames a single StatusPanel. The host keeps the panel inset two pixels on every side and places
 * it again on each resize. In that margin it draws the frame that the panel's Border asks for.
 * Changing the panel's Border repaints the host through the BorderChanged handler, which is hooked
 * when the panel is assigned.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// Holds one StatusPanel of a StatusBarControl inside the frame its Border asks for.
	/// </summary>
	internal class StatusPanelHost : Control
	{
		private const int FrameWidth = 2;

		private StatusBarControl statusBar;
		private StatusPanel panel;

		public event PaintEventHandler BackgroundPainted;

		public StatusPanelHost(StatusBarControl statusBar)
		{
			this.statusBar = statusBar;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public StatusPanel Panel
		{
			get { return panel; }
			set
			{
				// The old panel is unhooked and removed first, so its border changes no longer
				// repaint this host.
				if (panel != null)
				{
					panel.BorderChanged -= new EventHandler(OnBorderChanged);
					Controls.Remove(panel);
				}
				panel = value;
				if (panel != null)
				{
					panel.BorderChanged += new EventHandler(OnBorderChanged);
					Controls.Add(panel);
					PlacePanel();
				}
			}
		}

		private void OnBorderChanged(object sender, EventArgs e)
		{
			Invalidate();
		}

		private void PlacePanel()
		{
			// Max(0, …) keeps the size non-negative. For example, a host 3 pixels wide gives 3 - 4
			// = -1, which is clamped to 0.
			panel.SetBounds(FrameWidth, FrameWidth, Math.Max(0, Width - FrameWidth * 2), Math.Max(0, Height - FrameWidth * 2));
		}

		protected override void OnResize(EventArgs e)
		{
			if (panel != null)
				PlacePanel();
			base.OnResize(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Subscribers run after the base fill, so whatever they draw lies over the background.
			base.OnPaintBackground(e);
			if (BackgroundPainted != null)
				BackgroundPainted(this, e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Rectangle r = ClientRectangle;
			r.Inflate(-1, -1);
			// With no panel, and for any style not listed, nothing is drawn.
			switch ((panel == null) ? FrameStyle.None : panel.Border)
			{
				case FrameStyle.Solid:
					// DrawRectangle covers Width + 1 pixels, hence the - 1 that keeps the line
					// inside r.
					e.Graphics.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
					break;
				case FrameStyle.Etched:
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.Etched);
					break;
				case FrameStyle.Sunken:
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.SunkenOuter);
					break;
				case FrameStyle.Raised:
					ControlPaint.DrawBorder3D(e.Graphics, r, Border3DStyle.RaisedInner);
					break;
				case FrameStyle.Dotted:
				case FrameStyle.Dashed:
					ControlPaint.DrawFocusRectangle(e.Graphics, r);
					break;
			}
			base.OnPaint(e);
		}
	}
}
