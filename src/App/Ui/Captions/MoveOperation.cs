using System;
using System.Drawing;
using System.Windows.Forms;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// A drag of a window by its caption. An outline follows the pointer; on release the window docks
	/// to the host's side under the pointer or floats where the outline is.
	/// </summary>
	internal class MoveOperation
	{
		private const int DragDistance = 4;
		private const int FrameWidth = 3;
		private Control caption;
		private ContentWindow window;
		private Point start;
		private Rectangle frame;
		private bool framed;
		private bool moving;

		public MoveOperation(Control caption, ContentWindow window, Point start)
		{
			this.caption = caption;
			this.window = window;
			this.start = start;
		}

		public void OnMouseMove(MouseEventArgs e)
		{
			if (!moving && Math.Abs(e.X - start.X) <= DragDistance && Math.Abs(e.Y - start.Y) <= DragDistance)
				return;
			moving = true;
			Rectangle next = DropFrame(caption.PointToScreen(new Point(e.X, e.Y)));
			if (framed && next == frame)
				return;
			if (framed)
				FrameRenderer.DrawFrame(frame, FrameWidth);
			frame = next;
			FrameRenderer.DrawFrame(frame, FrameWidth);
			framed = true;
		}

		public void OnMouseUp(MouseEventArgs e)
		{
			EndMove(e);
		}

		/// <summary>
		/// Ends the move at the event's point, or cancels it when the event is null.
		/// </summary>
		public void EndMove(MouseEventArgs e)
		{
			if (framed)
				FrameRenderer.DrawFrame(frame, FrameWidth);
			framed = false;
			if (e == null || !moving)
				return;
			Point screen = caption.PointToScreen(new Point(e.X, e.Y));
			CaptionBar manager = window.Manager;
			DockingMode side = manager.SideAt(screen);
			if (side == DockingMode.Floating)
				manager.Float(window, DropFrame(screen));
			else
				manager.DockWindow(window, side);
		}

		/// <summary>
		/// The zone the window would dock to, or its floating bounds with the caption under the pointer.
		/// </summary>
		private Rectangle DropFrame(Point screen)
		{
			CaptionBar manager = window.Manager;
			DockingMode side = manager.SideAt(screen);
			if (side != DockingMode.Floating)
				return manager.SideBounds(side, window.DisplaySize);
			return new Rectangle(screen.X - start.X, screen.Y - start.Y, window.DisplaySize.Width, window.DisplaySize.Height);
		}
	}
}
