/*
 * Draws and handles the nodes of a grouped tree, in which the root nodes are full-width group
 * bands. Each override first checks IsTopLevel. Nodes below the root go to the NodeRenderer base
 * unchanged. For a group, the band's size comes from MeasureNode, which reserves a strip on the
 * right for the arrow. GetTextBounds keeps the label out of that strip, and DrawNode paints the
 * arrow inside it. Hit testing, the font, click actions, selection, editing and expanding during a
 * drag all read the tree's Group* settings instead of the default ones.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Ui.Controls
{
	/// <summary>
	/// Node behaviour of the grouped look (ViewControllers = Alternate). Root nodes are groups: bands
	/// across the whole width in the Group* colours and font, opened and closed by a click, with an
	/// arrow when ShowGroupArrows is set. The nodes inside a group behave as in the default look.
	/// </summary>
	internal class AlternateNodeController : NodeRenderer
	{
		/// <summary>
		/// Half the arrow's width. The 4 * ArrowSize (16 px) strip reserved on the right holds an
		/// arrow 2 * ArrowSize wide plus margins.
		/// </summary>
		private const int ArrowSize = 4;

		public override Size MeasureNode(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics)
		{
			if (!IsTopLevel(treeView, node))
				return base.MeasureNode(treeView, node, graphics);
			// A group is measured in GroupFont. For example, GroupLeftPadding 8, text 50 x 13 and
			// GroupHeightPadding 3 give 8 + 50 + 16 = 74 by 13 + 6 = 19.
			Size text = Size.Ceiling(graphics.MeasureString(node.Text, treeView.GroupFont));
			node.Layout.Size = new Size(treeView.GroupLeftPadding + text.Width + 4 * ArrowSize, text.Height + 2 * treeView.GroupHeightPadding);
			return node.Layout.Size;
		}

		/// <summary>
		/// A press anywhere on a group's row hits the group.
		/// </summary>
		public override TreeNodeItem GetNodeAt(GroupedTreeView treeView, Point point)
		{
			// The lookup goes by row only, so a press to the right of a group's label still hits
			// the group. Rows of child nodes keep the base hit test.
			TreeNodeItem row = treeView.GetNodeAtRow(point.Y);
			return row != null && IsTopLevel(treeView, row) ? row : base.GetNodeAt(treeView, point);
		}

		public override bool IsPointInNodeArea(GroupedTreeView treeView, TreeNodeItem node, Rectangle textBounds, Point point)
		{
			if (!IsTopLevel(treeView, node))
				return base.IsPointInNodeArea(treeView, node, textBounds, point);
			// Only the vertical position is tested, so every x across the group's row is inside
			// the node.
			return point.Y >= node.Layout.Bounds.Top && point.Y < node.Layout.Bounds.Bottom;
		}

		public override void DrawNode(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, Rectangle bounds, int leftOffset, int rightOffset)
		{
			if (!IsTopLevel(treeView, node))
			{
				base.DrawNode(treeView, node, graphics, bounds, leftOffset, rightOffset);
				return;
			}
			// The band reaches the right edge of the drawing area.
			Rectangle band = node.Layout.Bounds;
			// Layout bounds are absolute, so the client right edge is converted before it is
			// compared with them. The band is only ever widened, never cut.
			Point rightEdge = treeView.ClientToAbsolute(new Point(treeView.DrawRectangle.Right, 0));
			if (rightEdge.X > band.Right)
				band.Width += rightEdge.X - band.Right;
			if (band.Width <= 0 || band.Height <= 0)
				return;
			// A group shown as the drop target of a drag is painted as if it were selected.
			bool selected = node.IsSelected || treeView.DropHighlightNode == node;
			bool hot = !selected && treeView.GroupHotTrack && treeView.HotNode == node;
			Color back = treeView.GroupBackColor;
			Color fore = treeView.GroupForeColor;
			if (selected)
			{
				// The selected colour depends on whether the tree holds the focus, so a selection
				// in an unfocused tree looks inactive.
				back = treeView.ContainsFocus ? treeView.GroupSelectedBackColor : treeView.GroupSelectedInactiveBackColor;
				fore = treeView.GroupSelectedForeColor;
			}
			else if (hot)
			{
				back = treeView.GroupHotTrackBackColor;
				fore = treeView.GroupHotTrackForeColor;
			}

			// Background, shaded from a very light tint to the colour when asked for
			if (treeView.GroupBackgroundGradient && treeView.GroupGradientDirection != TextAngle.None)
			{
				Color light = ControlPaint.LightLight(back);
				Color dark = back;
				// GetEdgeColors may replace both the light and dark ends through the ref
				// arguments, depending on GroupGradientColorMode.
				treeView.GetEdgeColors(treeView.GroupGradientColorMode, back, ref light, ref dark);
				using (LinearGradientBrush brush = new LinearGradientBrush(band, light, dark, (float)treeView.GroupGradientDirection))
					graphics.FillRectangle(brush, band);
			}
			else
			{
				using (SolidBrush brush = new SolidBrush(back))
					graphics.FillRectangle(brush, band);
			}

			using (Pen pen = new Pen(treeView.GroupLineColor))
			{
				switch (treeView.GroupBorders)
				{
					case GroupBorderStyle.Line:
						// Width and Height minus 1 keep the one-pixel pen inside the band. Any
						// GroupBorders value not listed here draws no border.
						graphics.DrawLine(pen, band.Left, band.Bottom - 1, band.Right - 1, band.Bottom - 1);
						break;
					case GroupBorderStyle.Box:
					case GroupBorderStyle.Rounded:
					case GroupBorderStyle.AllEdges:
						graphics.DrawRectangle(pen, band.Left, band.Top, band.Width - 1, band.Height - 1);
						break;
				}
			}

			// Label
			FontStyle style = treeView.GroupFont.Style;
			// Hot already excludes selected, so at most one of these two style overrides ever
			// applies.
			if (hot && treeView.UseGroupHotFontStyle)
				style = treeView.GroupHotFontStyle;
			else if (selected && treeView.UseGroupSelectedFontStyle)
				style = treeView.GroupSelectedFontStyle;
			Rectangle textBounds = GetTextBounds(treeView, node);
			// The Graphics is shared with the rest of the tree's drawing, so its hint is saved
			// here and restored after the label.
			System.Drawing.Text.TextRenderingHint hint = graphics.TextRenderingHint;
			graphics.TextRenderingHint = treeView.GroupTextRenderingHint;
			using (Font font = new Font(treeView.GroupFont, style))
			using (SolidBrush brush = new SolidBrush(fore))
				graphics.DrawString(node.Text, font, brush, textBounds, TextFormat);
			graphics.TextRenderingHint = hint;

			// Arrow: up for an open group, down for a closed one
			if (treeView.ShowGroupArrows && node.Nodes.VisibleCount > 0)
			{
				// The arrow is centred 12 px left of the band's right edge and spans 8 px. It
				// therefore lies inside the 16 px strip that GetTextBounds leaves free.
				int x = band.Right - 3 * ArrowSize;
				int y = band.Top + band.Height / 2;
				// With ArrowSize 4, dy is -2 when open: the base lies at y + 2 and the tip at y -
				// 2, pointing up. When closed the signs swap and it points down.
				int dy = node.IsExpanded ? -ArrowSize / 2 : ArrowSize / 2;
				using (SolidBrush brush = new SolidBrush(fore))
					graphics.FillPolygon(brush, new Point[] { new Point(x - ArrowSize, y - dy), new Point(x + ArrowSize, y - dy), new Point(x, y + dy) });
			}

			if (treeView.FocusedNode == node && treeView.ContainsFocus)
			{
				Rectangle focus = band;
				// The focus frame is inset 2 px so it stays clear of the band's border lines.
				focus.Inflate(-2, -2);
				DrawFocusRect(treeView, node, graphics, focus);
			}
		}

		public override Rectangle GetTextBounds(GroupedTreeView treeView, TreeNodeItem node)
		{
			if (!IsTopLevel(treeView, node))
				return base.GetTextBounds(treeView, node);
			Rectangle bounds = node.Layout.Bounds;
			bounds.X += treeView.GroupLeftPadding;
			// Removes the left padding and the 16 px arrow strip, the same amounts MeasureNode
			// added around the text.
			bounds.Width -= treeView.GroupLeftPadding + 4 * ArrowSize;
			return bounds;
		}

		public override Font GetNodeFont(GroupedTreeView treeView, TreeNodeItem node)
		{
			return IsTopLevel(treeView, node) ? treeView.GroupFont : base.GetNodeFont(treeView, node);
		}

		public override ClickAction GetMouseDownAction(GroupedTreeView treeView, TreeNodeItem node)
		{
			// A press on a group uses GroupClickExpandAction, and a full click uses
			// GroupDoubleClickExpandAction.
			return IsTopLevel(treeView, node) ? treeView.GroupClickExpandAction : base.GetMouseDownAction(treeView, node);
		}

		public override ClickAction GetMouseClickAction(GroupedTreeView treeView, TreeNodeItem node)
		{
			return IsTopLevel(treeView, node) ? treeView.GroupDoubleClickExpandAction : base.GetMouseClickAction(treeView, node);
		}

		public override bool CanSelect(GroupedTreeView treeView, TreeNodeItem node)
		{
			return IsTopLevel(treeView, node) ? treeView.AllowGroupSelection : base.CanSelect(treeView, node);
		}

		public override bool AllowsLabelEdit(GroupedTreeView treeView, TreeNodeItem node)
		{
			return IsTopLevel(treeView, node) ? treeView.GroupEditOnDelayedClick : base.AllowsLabelEdit(treeView, node);
		}

		public override void AutoExpandNode(GroupedTreeView treeView, TreeNodeItem node)
		{
			// A dragged item hovering over a closed group opens it only if the group has child
			// nodes, whether or not they are visible.
			if (!IsTopLevel(treeView, node))
				base.AutoExpandNode(treeView, node);
			else if (treeView.GroupExpandOnDragHover && !node.IsExpanded && node.Nodes.Count > 0)
				node.Expand();
		}

		/// <summary>
		/// An opened group closes the others when CollapseOthersOnGroupExpand is set.
		/// </summary>
		public override void OnNodeCollapsed(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Runs only for a group that is expanded. It collapses every other node in the same
			// owner collection before the base handling runs.
			if (IsTopLevel(treeView, node) && node.IsExpanded && treeView.CollapseOthersOnGroupExpand)
			{
				foreach (TreeNodeItem group in node.OwnerCollection)
				{
					if (group != node)
						group.Collapse();
				}
			}
			base.OnNodeCollapsed(treeView, node);
		}
	}
}
