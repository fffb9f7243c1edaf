/*
 * A panel strip that holds only DockableTool children laid out left to right, keeps them from
 * overlapping, and moves them out to floating windows when they detach. Added tools get a grip
 * anchored to the strip and are placed either under the cursor (while arriving) or after the
 * rightmost child, while any other control is removed again at once. The placement checks
 * ClampToFreeSlot and CanPlaceItem work on the children sorted by Left, with the moving tool left
 * out. Painting also does layout: it centres tools vertically, grows the strip, and completes an
 * arriving tool by moving the cursor onto its grip.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;

using App.Ui.Rendering;


namespace App.Ui.Controls
{
	internal class ControlStrip : Panel
	{
		public ControlStrip()
		{
			// Starts at 1x1 so an empty strip takes almost no room; HandleControlAdded raises the
			// height to 36 and HandleControlRemoved drops it back to 1 when the last child goes.
			this.Width = 1;
			this.Height = 1;
			colorScheme = new ColorScheme();
			Chrome = VisualStyle.Office2003;

			// Wiring these here means every child added later passes through HandleControlAdded
			// and every removal through HandleControlRemoved.
			this.ControlAdded += new ControlEventHandler(HandleControlAdded);
			this.ControlRemoved += new ControlEventHandler(HandleControlRemoved);
			this.ParentChanged += new EventHandler(HandleParentChanged);
			this.Paint += new PaintEventHandler(HandlePaint);
			this.SizeChanged += new EventHandler(HandleSizeChanged);
		}

		/// <summary>
		/// Tries to fit the tool's span into a gap and writes the new left back through the ref;
		/// right is only a local copy. The span is first pulled inside 0..Width keeping its width,
		/// then each other tool in Left order pushes it: one straddling left moves it to that
		/// tool's Right, and one starting inside moves it to end at that tool's Left, each only if
		/// the neighbouring gap is wider than the span. Example: width 50 at 80, a tool at 60..100
		/// and the next at 200 gives 100..150.
		/// </summary>
		public bool ClampToFreeSlot(DockableTool tool, ref int left, int right)
		{
			int width = right - left;
			// Shifts keep the width: a span at -10..40 becomes 0..50.
			if (left < 0)
			{
				left = 0;
				right = width;
			}
			if (right > this.Width)
			{
				right = this.Width;
				left = right - width;
			}

			ArrayList ordered = GetControlsByPosition();
			// The tool is taken out so its own current place never counts as an obstacle.
			ordered.Remove(tool);
			for (int index = 0; index < ordered.Count; index++)
			{
				Control current = (Control) ordered[index];
				if (!object.ReferenceEquals(current, tool))
				{
					Control previous = null;
					if (index - 1 >= 0)
					{
						previous = (Control) ordered[index - 1];
					}
					Control next = null;
					if (index + 1 < ordered.Count)
					{
						next = (Control) ordered[index + 1];
					}
					if (current.Right > left)
					{
						if (current.Left < left && current.Right > left)
						{
							if (next != null)
							{
								if (next.Left - current.Right > width)
								{
									left = current.Right;
									right = left + width;
								}
								else
								{
									return false;
								}
							}
							else
							{
								left = current.Right;
								right = left + width;
							}
						}
						if (current.Left > left && current.Left < right)
						{
							if (previous != null)
							{
								if (current.Left - previous.Right > width)
								{
									right = current.Left;
									left = right - width;
								}
								else
								{
									return false;
								}
							}
							else
							{
								right = current.Left;
								left = right - width;
							}
						}
					}
				}
			}
			// Checked again because a push to either side of a neighbour can carry the span past a
			// strip edge.
			return left >= 0 && !(right > this.Width);
		}
		
		/// <summary>
		/// Takes a screen rectangle and reports whether it overlaps the strip at a horizontal spot
		/// no tool holds. With no children the whole width of the area must fall inside the strip;
		/// otherwise the overlap's left and right ends, in client coordinates, must each lie
		/// outside every tool's Left..Right, edges counting as inside.
		/// </summary>
		public bool IsAreaFree(Rectangle area)
		{
			Rectangle stripBounds = new Rectangle(this.PointToScreen(this.Location), this.Size);
			stripBounds.Y = stripBounds.Y - this.Location.Y;
			Rectangle overlap = Rectangle.Intersect(stripBounds, area);
			if (overlap == Rectangle.Empty)
			{
				return false;
			}
			if (this.Controls.Count == 0)
			{
				return overlap.Width >= area.Width;
			}
			Point start = this.PointToClient(new Point(overlap.X, overlap.Y));
			Point end = new Point(start.X + overlap.Width, start.Y);
			foreach (DockableTool tool in this.Controls)
			{
				stripBounds = new Rectangle(tool.Location, tool.Size);
				if (((stripBounds.Left <= start.X) && (stripBounds.Right >= start.X)) || ((stripBounds.Left <= end.X) && (stripBounds.Right >= end.X)))
				{
					return false;
				}
			}
			return !(this.Controls.Count == 0);
		}

		/// <summary>
		/// Like ClampToFreeSlot but only pushes rightward: each other tool in Left order whose
		/// Right passes left moves the span to start at that Right, and it succeeds once the next
		/// tool starts at or past the span's right. Example: span 10..40 with tools at 0..30 and
		/// 70..90 becomes 30..60, and 70 &gt;= 60 returns true. Only left is written back.
		/// </summary>
		public bool CanPlaceItem(DockableTool tool, ref int left, int right)
		{
			// A negative left goes to 0 and right moves by the same amount, so the width is kept.
			if (left < 0)
			{
				right -= left;
				left = 0;
			}
			if (right > this.Width)
			{
				left = left - (right - this.Width);
				right = this.Width;
			}
			ArrayList ordered = GetControlsByPosition();
			ordered.Remove(tool);
			for (int index = 0; index < ordered.Count; index++)
			{
				Control current = (Control) ordered[index];
				// The list is in Left order, so once one tool starts at or past right no later
				// tool can overlap the span.
				if (current.Left >= right)
				{
					return true;
				}
				Control next = null;
				if (index + 1 < ordered.Count)
				{
					next = (Control) ordered[index + 1];
				}
				if (current.Right > left)
				{
					right += (current.Right - left);
					left = current.Right;
				}
				if (next != null && next.Left >= right)
				{
					return true;
				}
			}
			// Reached when the span passes every tool; it fits only if the shifts kept it inside
			// the strip.
			return (left >= 0 && !(right > this.Width));
		}

		/// <summary>
		/// Any tool reporting IsDragEnabled makes WndProc drop message 32.
		/// </summary>
		private bool IsAnyToolDragging()
		{
			foreach (DockableTool tool in this.Controls)
			{
				if (tool.IsDragEnabled())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when another child straddles left, straddles right, or lies wholly within
		/// left..right; a child that only touches an edge does not count.
		/// </summary>
		private bool OverlapsOther(DockableTool tool, int left, int right)
		{
			foreach (Control control in this.Controls)
			{
				if (!object.ReferenceEquals(tool, control))
				{
					if (control.Left < left && control.Right > left)
					{
						return true;
					}
					if (control.Left < right && control.Right > right)
					{
						return true;
					}
					if (control.Left >= left && control.Right <= right)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the children sorted by Left, ascending, with a selection sort that takes the
		/// largest Left each pass and then reverses. Controls at a negative Left are still picked,
		/// since each pass starts from the lowest possible Left; with an equal Left the first found
		/// is taken.
		/// </summary>
		private ArrayList GetControlsByPosition()
		{
			ArrayList ordered = new ArrayList();
			ArrayList remaining = new ArrayList();
			foreach (Control control in this.Controls)
			{
				remaining.Add(control);
			}
			int maxLeft;
			while (remaining.Count > 0)
			{
				maxLeft = int.MinValue;
				foreach (Control candidate in remaining)
				{
					if (candidate.Left > maxLeft)
					{
						maxLeft = candidate.Left;
					}
				}
				foreach (Control candidate in remaining)
				{
					if (candidate.Left == maxLeft)
					{
						// The break right after Remove means the enumeration is never continued
						// over the changed list.
						remaining.Remove(candidate);
						ordered.Add(candidate);
						break;
					}
				}
			}
			ordered.Reverse();
			return ordered;
		}

		/// <summary>
		/// A tool whose Edge is Incoming gets a synthetic grip press and then a move to the
		/// cursor's client position, so it goes on following the mouse as in a drag; other tools
		/// are put after the rightmost existing child.
		/// </summary>
		private void HandleControlAdded(object sender, ControlEventArgs e)
		{
			if (e.Control is DockableTool)
			{
				DockableTool tool = (DockableTool) e.Control;
				this.Height = 36;
				tool.GripVisible = true;
				tool.Docking += new DetachHandler(HandleToolDetach);
				tool.Grip.SetAnchorControl(this);
				if (tool.Edge == DockEdge.Incoming)
				{
					Point cursor = this.PointToClient(Cursor.Position);
					tool.HandleGripDown(this, new MouseEventArgs(MouseButtons.None, 0, 0, 0, 0));
					tool.HandleGripMove(this, new MouseEventArgs(MouseButtons.None, 0, cursor.X, cursor.Y, 0));
				}
				else
				{
					int rightMost = 0;
					foreach (Control control in this.Controls)
					{
						if (!object.ReferenceEquals(control, tool))
						{
							if (control.Right > rightMost)
							{
								rightMost = control.Right;
							}
						}
					}
					tool.Location = new Point(rightMost, tool.Location.Y);
				}
				// The tab side follows the strip's dock: Top gives Top, any other dock gives
				// Bottom.
				tool.Side = ((this.Dock == DockStyle.Top) ?  TabPlacement.Top :  TabPlacement.Bottom);
			}
			else
			{
				this.Controls.Remove(e.Control);
			}
		}
		private void HandleControlRemoved(object sender, ControlEventArgs e)
		{
			if (this.Controls.Count == 0)
			{
				this.Height = 1;
			}
			if (e.Control is DockableTool)
			{
				DockableTool tool = (DockableTool) e.Control;
				// A new delegate for the same target and method compares equal, so this removes
				// the one added in HandleControlAdded.
				tool.Docking -= new DetachHandler(HandleToolDetach);
				tool.Grip.SetAnchorControl(null);
			}
		}
		/// <summary>
		/// Acts only when the strip sits directly on a form, which becomes the owner of a new
		/// FloatWindow. A tool that already has one is put back into it at 0,0 with its grip
		/// hidden, capture is moved from the tool to the window, and HandleLoad sets it up again.
		/// Either way the window learns whether to start dragging and is shown.
		/// </summary>
		private void HandleToolDetach(DockableTool tool, bool startDragging)
		{
			if (this.Parent is Form)
			{
				this.Controls.Remove(tool);
				FloatWindow window = null;
				if (tool.FloatWindowHost == null)
				{
					window = new FloatWindow(tool, (Form) this.Parent);
				}
				else
				{
					window = tool.FloatWindowHost;
					window.Controls.Add(tool);
					tool.Location = new Point(0,0);
					tool.GripVisible = false;
					tool.Capture = false;
					window.Capture = true;
					window.ToolControl = tool;
					window.HandleLoad(this, EventArgs.Empty);
				}
				window.StartDragging = startDragging;
				window.IsClosing = false;
				window.Show();
			}
		}
		/// <summary>
		/// Each time the strip is placed on a form, HandleFormLoad is subscribed to that form's
		/// Load.
		/// </summary>
		private void HandleParentChanged(object sender, EventArgs e)
		{
			if (this.Parent is Form)
			{
				Form form = (Form) this.Parent;
				form.Load += new EventHandler(HandleFormLoad);
			}
		}

		private void HandleFormLoad(object sender, EventArgs e)
		{
			int maxHeight = 1;
			foreach (Control control in this.Controls)
			{
				if (control.Height > maxHeight)
				{
					maxHeight = control.Height;
				}
			}
		}

		/// <summary>
		/// Shorter tools are centred (strip 36, tool 24 gives Y 6); a taller tool makes the strip 2
		/// pixels taller than it. An Incoming tool has the cursor moved 4 pixels into it at
		/// mid-height, then is marked Docked with its grip press cleared, so this happens once.
		/// </summary>
		private void HandlePaint(object sender, PaintEventArgs e)
		{
			Point location, cursor;
			foreach (DockableTool tool in this.Controls)
			{
				if (tool.Height < this.Height)
				{
					location = tool.Location;
					location.Y = (this.Height - tool.Height) / 2;
					tool.Location = location;
				}
				if (tool.Height > this.Height)
				{
					this.Height = tool.Height + 2;
				}
				if (tool.Edge == DockEdge.Incoming)
				{
					cursor = this.PointToScreen(tool.Location);
					cursor.X += 4;
					cursor.Y += this.Height / 2;
					Cursor.Position = cursor;
					tool.Edge = DockEdge.Docked;
					tool.Grip.ClearPressed();
				}
			}
			// The gradient is drawn only while Chrome keeps the style the constructor sets.
			if (Chrome == VisualStyle.Office2003)
			{
				MenuPainter.DrawGradientBackground(e.Graphics, this, colorScheme.GradientStart, colorScheme.GradientMiddle, colorScheme.GradientEnd, true);
			}
		}
		/// <summary>
		/// When the strip narrows, each tool past the right edge is passed to ClampToFreeSlot and
		/// moved only if that finds a slot.
		/// </summary>
		private void HandleSizeChanged(object sender, EventArgs e)
		{
			int left;
			foreach (DockableTool tool in this.Controls)
			{
				if (tool.Right > this.Width)
				{
					left = tool.Left;
					if (ClampToFreeSlot(tool, ref left, tool.Right))
					{
						tool.Left = left;
					}
				}
			}
		}
		
		/// <summary>
		/// While a tool drags, message 32 is consumed here and never reaches the base Panel.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 32 && IsAnyToolDragging())
			{
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Supplies the three gradient colours HandlePaint uses.
		/// </summary>
		private ColorScheme colorScheme;
		internal VisualStyle Chrome;
	}
}
