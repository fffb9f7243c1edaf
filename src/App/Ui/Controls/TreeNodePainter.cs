/*
 * Draws and hit-tests the connector column of one tree level (a NodeCollection) in a
 * GroupedTreeView: the vertical line, horizontal stubs, expand boxes and per-node tick images. The
 * tree supplies sizes, pens and modes; the painter decides per level whether each part shows
 * (lines from LineDisplayMode, boxes from BoxDisplayMode, the indicator column from
 * IndicatorDisplay). DrawConnectors and GetGlyphBounds derive box positions by the same steps,
 * after passing the level bounds through AdjustBounds, so clicks match drawing. GetIndent reserves
 * the matching width, and the empty virtual members are hooks a subclass can override.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using App.Ui.Rendering;

namespace App.Ui.Controls
{
	internal class TreeNodePainter : ITabPainter
	{
		/// <summary>
		/// Empty in the base painter: nothing is done before or after a frame.
		/// </summary>
		public virtual void PrepareFrame(GroupedTreeView tree) {}
        public virtual void FinishFrame(GroupedTreeView tree) { }

        /// <summary>
        /// Root means the very same collection object as tree.Nodes, not one with equal contents.
        /// </summary>
        public virtual bool IsRootLevel(GroupedTreeView tree, NodeCollection nodes)
		{
            //Test if tree level is the 'Nodes' collection
		    return object.ReferenceEquals(tree.Nodes, nodes);
		}

		/// <summary>
		/// Starts at LinesColumnWidth; the root drops that to 0 when neither lines nor boxes show
		/// and adds the indicator width for any non-zero IndicatorDisplay, while deeper levels add
		/// it only for AllLevels. Example: column 19, indicator 16, root with connectors gives 35.
		/// </summary>
		public virtual Indent GetIndent(GroupedTreeView tree, NodeCollection nodes, Graphics g)
		{
			int indent = tree.LinesColumnWidth;
            
            //If it is the 'Nodes' collection....
            if (IsRootLevel(tree, nodes))
            {
				if (!ShowsLeftConnector(tree, nodes) && !ShowsRightConnector(tree, nodes))
				{
					indent = 0;
				}
				if (tree.IndicatorDisplay != 0)
				{
					indent += tree.IndicatorSize.Width;
				}
			}
			else if (tree.IndicatorDisplay == IndentStyle.AllLevels)
			{
				indent += tree.IndicatorSize.Width;
			}
            return new Indent(indent, 0, 0, 0);
		}
		
		public virtual void SetBounds(GroupedTreeView tree, NodeCollection nodes, Rectangle bounds)
		{
			nodes.Layout.Bounds = bounds;
		}

		public virtual bool IntersectsWith(GroupedTreeView tree, NodeCollection nodes, Rectangle area)
		{
			return nodes.Layout.Bounds.IntersectsWith(area);
		}

        /// <summary>
        /// Draws the level's vertical line, then each row from the one at the clip top. Dot2X is
        /// the column centre, moved right past the indicator when shown; Dot1XMin reaches half a
        /// line width left of it for end rows, Dot2XMax starts one pixel right of it for inner
        /// rows, Dot1XMax is the column's right edge. Example: Left 0, indicator 16, column 19,
        /// line width 2 gives 24, 23, 25, 35.
        /// </summary>
        public virtual void DrawConnectors(GroupedTreeView tree, NodeCollection nodes, Graphics g, Rectangle clip, bool drawLines)
		{
            Rectangle rTest;

            // A visible count above zero is needed before indexing nodes at FirstVisibleIndex and
            // LastVisibleIndex below.
            if (drawLines && nodes.VisibleCount > 0)
			{
                bool tfCheckbox = ShowsLeftConnector(tree, nodes);
                bool tfPlusMinus = ShowsRightConnector(tree, nodes);
                bool tfLine = ((IsRootLevel(tree, nodes) && tree.IndicatorDisplay != 0) || (!IsRootLevel(tree, nodes) && tree.IndicatorDisplay == IndentStyle.AllLevels));

                if (tfCheckbox || tfPlusMinus || tfLine)
				{
					Pen linePen = tree.GetLinePen();

					Rectangle bounds = nodes.Layout.Bounds;
					Size indicator = ((tfLine)) ?  tree.IndicatorSize :  Size.Empty;
					AdjustBounds(tree, nodes, ref bounds);

					Int32 Dot2X = bounds.Left + indicator.Width + (tree.LinesColumnWidth >> 1) - 1;
                    Int32 Dot1XMax = bounds.Left + indicator.Width + tree.LinesColumnWidth;
                    Int32 Dot1XMin = Dot2X - (tree.LineWidth >> 1);
                    Int32 Dot2XMax = Dot2X + 1;
                    Int32 ichildrenVisible = nodes.FirstVisibleIndex;
                    Int32 iexpandedChildren = nodes.LastVisibleIndex;

                    rTest = nodes[ichildrenVisible].Layout.Bounds;

                    // The line spans the centres of the first and last visible nodes; the lower
                    // end is cut at the clip bottom.
                    Int32 lastChildVisibleBottom = rTest.Top + nodes[ichildrenVisible].Layout.Bounds.Height/2;

                    Int32 lastExpandedChildBottom;
                    Int32 i;

                    Rectangle r2 = nodes[iexpandedChildren].Layout.Bounds;
                    lastExpandedChildBottom = r2.Top + nodes[iexpandedChildren].Layout.Bounds.Height/2;
					if (lastExpandedChildBottom > clip.Bottom)
					{
						lastExpandedChildBottom = clip.Bottom;
					}
					if (tfCheckbox)
					{
						if (IsRootLevel(tree, nodes))
						{
							// At root the top is clamped to the clip and rounded down to a
							// multiple of the dot period (2 line widths) or dash period (4), so
							// the pattern starts at the same phase whatever the clip top. Example:
							// Dot, width 1, clip top 37 gives 36.
							if (lastChildVisibleBottom < clip.Top)
							{
								lastChildVisibleBottom = clip.Top;

								switch (tree.LineStyle)
								{
									case LineStyle.Dot:
										lastChildVisibleBottom -= lastChildVisibleBottom % (2 * tree.LineWidth);
										break;
										
									case LineStyle.Dash:
										lastChildVisibleBottom -= lastChildVisibleBottom % (4 * tree.LineWidth);
										break;
								}
							}
							g.DrawLine(linePen, Dot2X, lastChildVisibleBottom, Dot2X, lastExpandedChildBottom);
						}
						else
						{
							// Below the root the line starts at the level's top rather than at the
							// first node's centre.
							g.DrawLine(linePen, Dot2X, bounds.Top, Dot2X, lastExpandedChildBottom);
						}
					}
					// Line, box and indicator flags arrive as drawLine, drawBox and drawImage; the
					// first and last index get the longer stub from Dot1XMin. The loop ends when a
					// row lies below the clip.
					for (i = nodes.IndexFromY(clip.Top); i < nodes.Count; i++)
					{
						if (DrawNodeRow(tree, nodes[i], g, clip, tfCheckbox, tfPlusMinus, tfLine, ((i == 0 || i == (nodes.Count - 1)) ?  true :  false), linePen, Dot1XMin, Dot2XMax, Dot2X, Dot1XMax, bounds.Left))
						{
							break;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Draws one row at its vertical centre: the stub, the box at centerX and, when drawImage
		/// is set, the tick image at imageX. For Grouped indicators an expanded node's visible
		/// children get only their tick images, at the same X, recursing the same way. Returns true
		/// only when the row starts below the clip; an invisible node returns false without
		/// drawing.
		/// </summary>
		public virtual bool DrawNodeRow(GroupedTreeView tree, TreeNodeItem node, Graphics g, Rectangle clip, bool drawLine, bool drawBox, bool drawImage, bool isEdge, Pen linePen, Int32 edgeLineStart, Int32 lineStart, Int32 centerX, Int32 lineEnd, Int32 imageX)
		{
			if (node.Visible)
			{
				Rectangle bounds = node.Layout.Bounds;
				if (bounds.Top > clip.Bottom)
				{
					return true;
				}
				Int32 midY = bounds.Top + (bounds.Height >> 1);
				if (drawLine)
				{
					if (isEdge)
					{
						g.DrawLine(linePen, edgeLineStart, midY, lineEnd, midY);
					}
					else
					{
						g.DrawLine(linePen, lineStart, midY, lineEnd, midY);
					}
				}
				if (drawBox)
				{
					DrawExpandGlyph(tree, node, g, centerX, midY);
				}
				if (drawImage)
				{
					if (node.TickMark != TickMark.None)
					{
						DrawNodeImage(tree, node, g, imageX, midY);
					}
					if (tree.IndicatorDisplay == IndentStyle.Grouped && node.Expanded)
					{
						for (Int32 i = 0; i < node.Nodes.Count; i++)
						{
							TreeNodeItem child = node.Nodes[i];
							if (child.Visible)
							{
								if (DrawNodeRow(tree, child, g, clip, false, false, drawImage, ((i == 0 || i == (node.Nodes.Count - 1)) ?  true :  false), linePen, edgeLineStart, lineStart, centerX, lineEnd, imageX))
								{
									break;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// x is the image's left edge; y is its vertical centre, offset by half the indicator
		/// height.
		/// </summary>
		public virtual void DrawNodeImage(GroupedTreeView tree, TreeNodeItem node, Graphics g, Int32 x, Int32 y)
		{
			g.DrawImage(tree.GetTickImage(node.TickMark), x, y - (tree.IndicatorSize.Height >> 1));
		}

		/// <summary>
		/// Nothing is drawn for a node without visible children unless ShowBoxWithoutChildren is
		/// set, and themed mode draws only for nodes with children. Otherwise a box BoxLength-1
		/// square centred on (x, y) is filled with a 225-degree gradient and darker bottom/right,
		/// lighter top/left edges, or with the tree's brush and pen, then gets a minus, plus a
		/// vertical bar when not expanded. Example: BoxLength 9 gives half 4, box from x-4 of size
		/// 8, arms 2.
		/// </summary>
		public virtual void DrawExpandGlyph(GroupedTreeView tree, TreeNodeItem node, Graphics g, Int32 x, Int32 y)
		{
			Boolean hasChildren = node.Nodes.VisibleCount > 0;
			if (tree.ShowBoxWithoutChildren || hasChildren)
			{
				Rectangle box = new Rectangle(x, y, 0, 0);
				Int32 halfHeight, halfWidth;
				Boolean gradient;
				Int32 half;
				Rectangle fillArea;
				if (tree.ThemesActive && tree.BoxDrawingMode == BoxStyle.Themed)
				{
					if (hasChildren)
					{
						Size glyphSize = tree.ThemedGlyphSize;
						halfHeight = glyphSize.Height >> 1;
						halfWidth = tree.ThemedGlyphSize.Width >> 1;
						box.Y -= halfHeight;
						box.X -= halfWidth;
						box.Size = tree.ThemedGlyphSize;
						tree.DrawThemedGlyph(g, box, node.GlyphExpanded);
					}
				}
				else
				{
					gradient = tree.BoxDrawingMode == BoxStyle.Gradient;
					half = tree.BoxLength >> 1;
					box.X -= half;
					box.Y -= half;
					box.Width = tree.BoxLength - 1;
					box.Height = tree.BoxLength - 1;
					if (gradient)
					{
						fillArea = box;
						fillArea.Inflate(1, 1);
						using (Brush fill = new LinearGradientBrush(fillArea, tree.BoxFillColor, tree.BackColor, 225))
						{
							g.FillRectangle(fill, box);
						}
						using (Pen darkPen = new Pen(tree.BoxBorderColor, 1))
						{
							using (Pen lightPen = new Pen(ControlPaint.Light(tree.BoxBorderColor, 1f)))
							{
								g.DrawLine(darkPen, box.Left + 1, box.Bottom, box.Right - 1, box.Bottom);
								g.DrawLine(darkPen, box.Right, box.Top + 1, box.Right, box.Bottom - 1);
								g.DrawLine(lightPen, box.Left + 1, box.Top, box.Right - 1, box.Top);
								g.DrawLine(lightPen, box.Left, box.Top + 1, box.Left, box.Bottom - 1);
							}
						}
					}
					else
					{
						g.FillRectangle(tree.GetBoxBrush(), box);
						g.DrawRectangle(tree.GetBoxPen(), box);
					}
					if (hasChildren)
					{
						// Boxes under 7 pixels get no sign at all.
						if (tree.BoxLength >= 7)
						{
							Pen glyphPen = tree.GetGlyphPen();
							Int32 arm = (tree.BoxLength / 3) - 1;
							g.DrawLine(glyphPen, box.X + half, box.Y + half, box.X + half - arm, box.Y + half);
							g.DrawLine(glyphPen, box.X + half, box.Y + half, box.X + half + arm, box.Y + half);
							if (!node.GlyphExpanded)
							{
								g.DrawLine(glyphPen, box.X + half, box.Y + half, box.X + half, box.Y + half - arm);
								g.DrawLine(glyphPen, box.X + half, box.Y + half, box.X + half, box.Y + half + arm);
							}
						}
					}
					else
					{
                        // A childless box only gets a line one tenth of a pixel long at its
                        // centre.
                        g.DrawLine(tree.GetGlyphPen(), new PointF(box.X + half, box.Y + half), new PointF(box.X + half + (float) 0.1, box.Y + half));
					}
				}
			}
		}
		
		/// <summary>
		/// DrawConnectors and GetGlyphBounds both pass the level bounds through here before
		/// computing X, so an override moves drawing and hit-testing together.
		/// </summary>
		public virtual void AdjustBounds(GroupedTreeView tree, NodeCollection nodes, ref Rectangle bounds)
		{
		}
		
		/// <summary>
		/// A zero LinesColumnWidth hides the line in every mode; a mode outside the four named ones
		/// counts as shown.
		/// </summary>
		public virtual Boolean ShowsLeftConnector(GroupedTreeView tree, NodeCollection nodes)
		{
			if (tree.LinesColumnWidth == 0)
			{
				return false;
			}
			switch (tree.LineDisplayMode)
			{
				case ConnectorMode.Never:
					return false;

				case ConnectorMode.RootOnly:
					return IsRootLevel(tree, nodes);
					
				case ConnectorMode.ChildrenOnly:
					return !IsRootLevel(tree, nodes);
					
				case ConnectorMode.Everywhere:
					return true;
			}
			return true;
		}

		/// <summary>
		/// Same rule as ShowsLeftConnector but read from BoxDisplayMode; it decides whether boxes
		/// are drawn and clickable.
		/// </summary>
		public virtual Boolean ShowsRightConnector(GroupedTreeView tree, NodeCollection nodes)
		{
            if (tree.LinesColumnWidth == 0)
			{
				return false;
			}
			switch (tree.BoxDisplayMode)
			{
				case ConnectorMode.Never:
					return false;
					
				case ConnectorMode.RootOnly:
                    return IsRootLevel(tree, nodes);
					
				case ConnectorMode.ChildrenOnly:
                    return !IsRootLevel(tree, nodes);
					
				case ConnectorMode.Everywhere:
					return true;
			}
			return true;
		}

		/// <summary>
		/// Needs a left click, visible children and boxes shown for this level, and accepts points
		/// up to 2 pixels outside the box. The node toggles only if its ExpandHandler allows it,
		/// yet the click is reported handled whenever it lands on the box, even when refused.
		/// </summary>
		public virtual Boolean MouseDown(GroupedTreeView tree, NodeCollection nodes, TreeNodeItem node, MouseButtons button, Point point)
		{
			if (button == MouseButtons.Left && node != null && node.Nodes.VisibleCount > 0 && ShowsRightConnector(tree, nodes))
			{
				Rectangle glyph = GetGlyphBounds(tree, nodes, node);
				glyph.Inflate(2, 2);
				if (glyph.Contains(point))
				{
					if (node.Expanded)
					{
                        //Collapse the node if it is open
						if (node.ExpandHandler.CanCollapse(tree, node, false, true))
						{
							node.Collapse();
						}
					}
					else if (node.ExpandHandler.CanExpand(tree, node, false, true))
					{
                        //Expand the node if it closed
						node.Expand();
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The base painter never ignores a click.
		/// </summary>
		public virtual Boolean ShouldIgnoreClick(GroupedTreeView tree, NodeCollection nodes, TreeNodeItem node, Point point)
		{
			return false;
		}
		
		/// <summary>
		/// Repeats the X, Y and size steps of DrawConnectors and DrawExpandGlyph; changing one
		/// without the other would make clicks miss the drawn box.
		/// </summary>
		public virtual Rectangle GetGlyphBounds(GroupedTreeView tree, NodeCollection nodes, TreeNodeItem node)
		{
			Rectangle levelBounds = nodes.Layout.Bounds;
			Rectangle nodeBounds = node.Layout.Bounds;
			AdjustBounds(tree, nodes, ref levelBounds);

			Boolean showIndicator = ((IsRootLevel(tree, nodes) && tree.IndicatorDisplay != 0) || (!IsRootLevel(tree, nodes) && tree.IndicatorDisplay == IndentStyle.AllLevels));
			Size indicator = ((showIndicator)) ?  tree.IndicatorSize :  Size.Empty;
			
			Int32 centerX = levelBounds.Left + indicator.Width + (tree.LinesColumnWidth >> 1) - 1;
			Int32 centerY = nodeBounds.Top + (nodeBounds.Height >> 1);
			Rectangle glyph = new Rectangle(centerX, centerY, 0, 0);

			Int32 halfHeight, halfWidth, half;
			if (tree.ThemesActive && tree.BoxDrawingMode == BoxStyle.Themed)
			{
				Size glyphSize = tree.ThemedGlyphSize;
				halfHeight = glyphSize.Height >> 1;
				halfWidth = tree.ThemedGlyphSize.Width >> 1;
				glyph.Y -= halfHeight;
				glyph.X -= halfWidth;
				glyph.Size = tree.ThemedGlyphSize;
			}
			else
			{
				half = tree.BoxLength >> 1;
				glyph.X -= half;
				glyph.Y -= half;
				glyph.Width = tree.BoxLength - 1;
				glyph.Height = tree.BoxLength - 1;
			}
			return glyph;
		}
		
		/// <summary>
		/// Collapses each node through the tree, then refreshes the layout once.
		/// </summary>
		public virtual void CollapseLevel(GroupedTreeView tree, NodeCollection nodes)
		{
			foreach (TreeNodeItem node in nodes)
			{
				tree.CollapseNode(node, true);
			}
			tree.RefreshLayout(false);
		}
		
		public virtual void SizeChanged(GroupedTreeView tree)
		{
		}

		public virtual void PaintAfterNodes(GroupedTreeView tree, Graphics g, ArrayList nodes)
		{
		}
		
		public virtual void OnNodesChanged(GroupedTreeView tree, ArrayList nodes)
		{
		}
	}
}
