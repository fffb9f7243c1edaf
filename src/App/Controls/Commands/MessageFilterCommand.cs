/*
 * A command that draws a dotted separator and, while registered as an application message filter,
 * turns raw mouse messages over its drawn area into internal mouse events. Draw records the
 * rectangle used for hit testing. PreFilterMessage raises MouseDown, MouseUp, MouseDoubleClick or
 * MouseMove for matching messages, and the pressed flag kept by the command's own handlers gates
 * release and move reporting. Callers install the filter with AddMessageFilter and supply the
 * anchor and host controls, and disposal removes the filter.
 */
namespace App.Controls.Commands {
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using App.Ui.Rendering;
	using App.Ui.Controls;

	internal class MessageFilterCommand : CommandBase, IMessageFilter {
		/// <summary>
		/// Both distribution flags are false, so IsAllowedIn returns false for every orientation.
		/// Subscribing to its own events keeps pressed in step with down and up, and leaves each
		/// delegate non-null when PreFilterMessage invokes it.
		/// </summary>
		public MessageFilterCommand() : base(false, false) {
			pressed = false;
			bounds = new Rectangle(1, 2, 6, 22);
			capturedHandle = (IntPtr)0;
			this.mouseDown += new MouseEventHandler(this.HandleMouseDown);
			this.mouseUp += new MouseEventHandler(this.HandleMouseUp);
			this.mouseDoubleClick += new MouseEventHandler(this.HandleMouseDoubleClick);
			this.mouseMove += new MouseEventHandler(this.HandleMouseMove);
			Disposed += new EventHandler(this.HandleDisposed);
		}
		public override void Activate() {
		}
		public override Size Measure(Graphics graphics, IChildStyle style, bool vertical) {
			switch(style.Style) {
				case VisualStyle.Flat2 :
					return new Size(4, 4);
				case VisualStyle.Office2003 :
					return new Size(6, 6);
				case VisualStyle.Standard :
					return new Size(5, 5);
				default : 
					return Size.Empty;
			}
		}
		public override void Draw(Graphics graphics, IChildStyle style, Rectangle bounds, ItemState state, bool vertical) {
			// The hit-test rectangle changes only here, so until the first draw PreFilterMessage
			// tests against the rectangle set in the constructor.
			this.bounds = bounds;
			MenuPainter.DrawDottedSeparator(graphics, style.Style, style.ButtonOrientation, bounds, style.SeparatorDarkColor, style.SeparatorLightColor);
		}
		public override object Clone() {
			MessageFilterCommand clone = new MessageFilterCommand();
			clone.Original = this;
			clone.CopyFrom(this);
			return clone;
		}
		/// <summary>
		/// Returning true stops further dispatch of the message, and false lets it pass. Point(int)
		/// takes X from the low 16 bits and Y from the high 16 bits, so an LParam of 0x0014000A
		/// gives (10, 20).
		/// </summary>
		bool IMessageFilter.PreFilterMessage(ref Message message) {
			Point downPoint;
			Point upPoint;
			Point doubleClickPoint;
			Point movePoint;
			if(message.Msg == 513) {
				IntPtr lParam = message.LParam;
				downPoint = new Point(lParam.ToInt32());
				if(bounds.Contains(downPoint)) {
					// The first press captures its window only if the cursor is also over the
					// host. After that, only presses from that same window are consumed.
					if(capturedHandle == (IntPtr)0 && IsCursorOverHost(downPoint))
						capturedHandle = message.HWnd;
					if(capturedHandle == message.HWnd) {
						mouseDown(this, new MouseEventArgs(MouseButtons.Left, 1, downPoint.X, downPoint.Y, 0));
						return true;
					}
				}
			}
			// The release is reported whenever a press is recorded, wherever it happens, but the
			// message is not consumed.
			if(message.Msg == 514 && pressed) {
				IntPtr lParam2 = message.LParam;
				upPoint = new Point(lParam2.ToInt32());
				mouseUp(this, new MouseEventArgs(MouseButtons.Left, 1, upPoint.X, upPoint.Y, 0));
			}
			if(message.Msg == 515) {
				IntPtr lParam3 = message.LParam;
				doubleClickPoint = new Point(lParam3.ToInt32());
				if(bounds.Contains(doubleClickPoint)) {
					mouseDoubleClick(this, new MouseEventArgs(MouseButtons.Left, 2, doubleClickPoint.X, doubleClickPoint.Y, 0));
					return true;
				}
			}
			// Moves are handled only while pressed and Visible. Moves over the anchor window are
			// shifted by the host's location, moves in the captured window are passed unchanged,
			// and moves elsewhere while a window is captured are reported as (0, -1).
			if(message.Msg == 512 && pressed && Visible) {
				movePoint = new Point(message.LParam.ToInt32());
				if(anchorControl != null && message.HWnd == anchorControl.Handle) {
					movePoint.X = movePoint.X - hostControl.Location.X;
					movePoint.Y = movePoint.Y - hostControl.Location.Y;
					mouseMove(this, new MouseEventArgs(MouseButtons.None, 0, movePoint.X, movePoint.Y, 0));
					return true;
				}
				else if(capturedHandle == message.HWnd) {
					mouseMove(this, new MouseEventArgs(MouseButtons.None, 0, movePoint.X, movePoint.Y, 0));
					return true;
				}
				else if(capturedHandle != (IntPtr)0) {
					mouseMove(this, new MouseEventArgs(MouseButtons.None, 0, 0, -1, 0));
					return true;
				}
			}
			return false;
		}
		private void HandleMouseDown(object sender, MouseEventArgs e) {
			pressed = true;
		}
		private void HandleMouseUp(object sender, MouseEventArgs e) {
			pressed = false;
		}
		private void HandleMouseMove(object sender, MouseEventArgs e) {
		}
		private void HandleDisposed(object sender, EventArgs e) {
			RemoveMessageFilter();
		}
		private void HandleMouseDoubleClick(object sender, MouseEventArgs e) {
		}
		public void SetPressed() {
			pressed = true;
		}
		public void ClearPressed() {
			pressed = false;
		}
		public bool InDesignMode {
			get {
				return DesignMode;
			}
		}
		public bool IsPressed {
			get {
				return pressed;
			}
		}
		public void SetAnchorControl(ControlStrip anchorControl) {
			this.anchorControl = anchorControl;
		}
		public void SetHostControl(DockableTool hostControl) {
			this.hostControl = hostControl;
		}
		internal event MouseEventHandler MouseDown {
			add {
				mouseDown = (MouseEventHandler)System.Delegate.Combine(mouseDown, value);
			}
			remove {
				mouseDown = (MouseEventHandler)System.Delegate.Remove(mouseDown, value);
			}
		}

		internal event MouseEventHandler MouseUp {
			add {
				mouseUp = (MouseEventHandler)System.Delegate.Combine(mouseUp, value);
			}
			remove {
				mouseUp = (MouseEventHandler)System.Delegate.Remove(mouseUp, value);
			}
		}

		internal event MouseEventHandler MouseMove {
			add {
				mouseMove = (MouseEventHandler)System.Delegate.Combine(mouseMove, value);
			}
			remove {
				mouseMove = (MouseEventHandler)System.Delegate.Remove(mouseMove, value);
			}
		}

		internal event MouseEventHandler MouseDoubleClick {
			add {
				mouseDoubleClick = (MouseEventHandler)System.Delegate.Combine(mouseDoubleClick, value);
			}
			remove {
				mouseDoubleClick = (MouseEventHandler)System.Delegate.Remove(mouseDoubleClick, value);
			}
		}


		/// <summary>
		/// The filterInstalled flag keeps repeated calls from registering or unregistering the
		/// filter more than once.
		/// </summary>
		public void AddMessageFilter() {
			if(!filterInstalled) {
				Application.AddMessageFilter(this);
				filterInstalled = true;
			}
		}
		public void RemoveMessageFilter() {
			if(filterInstalled) {
				Application.RemoveMessageFilter(this);
				filterInstalled = false;
			}
		}
		/// <summary>
		/// Builds a host-sized rectangle starting at the point converted to screen coordinates,
		/// then tests the cursor against it. For example, point (3, 4) on a host whose client
		/// origin is at screen (100, 200) gives a rectangle starting at (103, 204).
		/// </summary>
		private bool IsCursorOverHost(Point point) {
			Rectangle hostBounds = new Rectangle(hostControl.PointToScreen(point), hostControl.Size);
			return hostBounds.Contains(Cursor.Position);
		}

		private bool pressed;
		private Rectangle bounds;
		private ControlStrip anchorControl;
		private DockableTool hostControl;
		private IntPtr capturedHandle;
		private bool filterInstalled;

		private MouseEventHandler mouseDown;
		private MouseEventHandler mouseUp;
		private MouseEventHandler mouseMove;
		private MouseEventHandler mouseDoubleClick;
	}
}
