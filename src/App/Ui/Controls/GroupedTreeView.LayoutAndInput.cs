/*
 * Lays out, paints and handles mouse, keyboard, drag and label-edit input for a tree whose node
 * collections and nodes hand measuring, placing, hit-testing and drawing to their Controller
 * objects. LayoutNodes and LayoutNode walk the expanded tree depth first, stacking rows downward
 * and filling visibleNodes in display order. LayoutScrollBars then sizes the scroll bars from the
 * root Nodes bounds (or, in node units, from the row count) and clamps scrollOffset. Painting
 * clips to contentArea, shifts the graphics by the content origin and scroll offset, and walks the
 * same collections through their controllers. The methods share cached rectangles (clientArea,
 * contentArea) guarded by validity flags, plus scrollOffset, the hot, active, edit, pending and
 * drop-target nodes, and four timers. contentArea copies clientArea, so UpdateClientArea must run
 * before UpdateContentArea.
 */
using System;

using System.Drawing;
using System.Drawing.Imaging;

using System.Windows.Forms;

using Microsoft.Win32;
using System.ComponentModel;
using System.ComponentModel.Design;

using App.Ui.Win32;
using App.Ui.Rendering;

namespace App.Ui.Controls {
	internal partial class GroupedTreeView : System.Windows.Forms.Control {
		#region Layout
		/// <summary>
		/// Both controllers get the current visibleNodes once; isLayoutSuspended then makes later
		/// calls do nothing until something clears the flag.
		/// </summary>
		void PrepareLayout() {
			if(!isLayoutSuspended) {
				NodeController.OnNodeListChanged(this, visibleNodes);
				GroupController.OnNodesChanged(this, visibleNodes);
				isLayoutSuspended = true;
			}
		}

		/// <summary>
		/// Cached until clientAreaValid is cleared. Example: a 200x100 ClientRectangle, a 2x2
		/// border and 4 pixels of padding on every side give (2,2,196,96) after Inflate, then
		/// (6,6,188,88).
		/// </summary>
		void UpdateClientArea() {
			if(!clientAreaValid) {
				clientArea = ClientRectangle;
				clientArea.Inflate(-borderSize.Width, -borderSize.Height);
				clientArea.Y += contentPadding.Top;
				clientArea.X += contentPadding.Left;
				clientArea.Width -= contentPadding.Left + contentPadding.Right;
				clientArea.Height -= contentPadding.Top + contentPadding.Bottom;
				clientAreaValid = true;
			}
		}

		/// <summary>
		/// Reads the scroll bars' current Visible state, so the result matches whatever
		/// LayoutScrollBars last decided; it reserves the right edge for the vertical bar and the
		/// bottom edge for the horizontal one.
		/// </summary>
		void UpdateContentArea() {
			if(!contentAreaValid) {
				contentArea = clientArea;
				if(verticalScrollBar.Visible) {
					contentArea.Width -= verticalScrollBar.Width;
				}
				if(horizontalScrollBar.Visible) {
					contentArea.Height -= horizontalScrollBar.Height;
				}
				contentAreaValid = true;
			}
		}

		/// <summary>
		/// Returns the collection's rectangle: its width is the widest laid-out child plus the left
		/// and right indent, and its height runs from origin to the final cursor plus the bottom
		/// indent. Because each visible row adds NodeVerticalGap after itself, the height includes
		/// a trailing gap.
		/// </summary>
		Rectangle LayoutNodes(Graphics g, NodeCollection nodes, Point origin) {
			Indent indent = nodes.Controller.GetIndent(this, nodes, g);

			Point location = new Point(origin.X, origin.Y);
			location.X += indent.Left;
			location.Y += indent.Top;

			// visibleNodes already holding rows means this collection sits below a parent row, so
			// a gap separates the parent from its first child; the very first rows of an empty
			// list get no leading gap.
			if(visibleNodes.Count > 0 && nodes.VisibleCount > 0) {
				location.Y += NodeVerticalGap;
			}
			
			int maxWidth = 0;
			// Example with zero indent, a gap of 2 and an empty visibleNodes list: two visible
			// 20-pixel rows land at y=0 and y=22, the cursor ends at 44, and the bounds height is
			// 44.
			foreach(TreeNodeItem node in nodes) {
				if(node.Visible) {
					visibleNodes.Add(node);
					Size size = LayoutNode(g, node, location);
					location.Y += size.Height;
					location.Y += NodeVerticalGap;
					if(size.Width > maxWidth) {
						maxWidth = size.Width;
					}
				} else {
					// Hidden nodes get an empty size and are placed at the cursor without
					// advancing it, so their bounds and ClipBounds stay defined for later hit
					// tests and painting.
					node.Layout.Size = Size.Empty;
					node.Controller.PositionNode(this, node, location);
					node.Layout.ClipBounds = node.Layout.Bounds;
				}
			}

			Rectangle bounds = new Rectangle(origin.X, origin.Y, maxWidth + indent.Left + indent.Right, location.Y - origin.Y + indent.Bottom);
			nodes.Controller.SetBounds(this, nodes, bounds);

			return bounds;
		}

		/// <summary>
		/// Node.Layout.Size keeps only the node's own measured size. The returned size covers the
		/// whole subtree, so LayoutNodes advances the cursor past every expanded descendant.
		/// </summary>
		Size LayoutNode(Graphics g, TreeNodeItem node, Point location) {
			ITabBehavior controller = node.Controller;
			Size size = controller.MeasureNode(this, node, g);
			node.Layout.Size = size;
			Rectangle bounds = controller.PositionNode(this, node, location);

			if(node.IsExpanded) {
				// Children start at the node's left edge, directly under its row. Because they are
				// appended to visibleNodes right after the parent, the list stays in top-to-bottom
				// display order.
				Rectangle childBounds = LayoutNodes(g, node.Nodes, new Point(bounds.Left, bounds.Bottom));
				bounds.Height += childBounds.Height;
				if(bounds.Width < childBounds.Width) {
					bounds.Width = childBounds.Width;
				}
			}

			controller.SetClipBounds(this, node, bounds);

			return bounds.Size;
		}

		/// <summary>
		/// In MeasureUnit.Node mode the vertical extents count rows (visibleNodes.Count against
		/// scrollItemCount) while widths stay in pixels; otherwise both axes use pixels.
		/// ignoreScroll is set at the end, so the whole computation runs once until that flag is
		/// cleared again.
		/// </summary>
		void LayoutScrollBars() {
			// Figure out if the scrollbars are necessary
			if(!ignoreScroll) {
				Size contentExtent = Size.Empty;
				Size viewExtent = Size.Empty;
				if(VerticalScrollUnit == MeasureUnit.Node) {
					ComputeNodeFit();
					Rectangle nodesBounds = Nodes.Layout.Bounds;
					Size nodesSize = nodesBounds.Size;
					contentExtent = new Size(nodesSize.Width, visibleNodes.Count);
					viewExtent = new Size(clientArea.Size.Width, scrollItemCount);
				} else {
					contentExtent = Nodes.Layout.Bounds.Size;
					viewExtent = clientArea.Size;
				}
				bool showVertical = false;
				bool showHorizontal = false;
				bool enableVertical = false;
				bool enableHorizontal = false;
				bool verticalAlways = (VerticalScrollBarVisibility == ScrollBarVisibility.Always);
				bool verticalNever = (VerticalScrollBarVisibility == ScrollBarVisibility.Never);
				bool horizontalAlways = (HorizontalScrollBarVisibility == ScrollBarVisibility.Always);
				bool horizontalNever = (HorizontalScrollBarVisibility == ScrollBarVisibility.Never);

				if(verticalAlways) {
					// Fixed vertical so lets take it out of the calculation
					viewExtent.Width -= SystemInformation.VerticalScrollBarWidth;
				}
				if(horizontalAlways) {
					if(VerticalScrollUnit == MeasureUnit.Node) {
						// Already set number of visible nodes
						viewExtent.Height = fullyVisibleCount;
					} else {
						// Fixed horizontal so lets take it out of the calculation
						viewExtent.Height -= SystemInformation.HorizontalScrollBarHeight;
					}
				}

				Point maxOffset = new Point(0, 0);
				// The vertical need is checked first. Its bar narrows the view, which can make a
				// horizontal bar necessary; that bar shortens the view, or in node units switches
				// to fullyVisibleCount, so the vertical need is checked a second time below.
				if(contentExtent.Height > viewExtent.Height) {
					showVertical = true;
					enableVertical = true;
					if(!verticalAlways && !verticalNever) {
						// Make way for the vertical scroll bar
						viewExtent.Width -= SystemInformation.VerticalScrollBarWidth;
					}
				}
				if(contentExtent.Width > viewExtent.Width) {
					showHorizontal = true;
					enableHorizontal = true;
					if(!horizontalAlways && !horizontalNever) {
						if(VerticalScrollUnit == MeasureUnit.Node) {
							// Already set number of visible nodes
							viewExtent.Height = fullyVisibleCount;
						} else {
							// Make way for the horizontal scroll bar
							viewExtent.Height -= SystemInformation.HorizontalScrollBarHeight;
						}
					}
					if(!showVertical && contentExtent.Height > viewExtent.Height) {
						showVertical = true;
						enableVertical = true;
						if(!verticalAlways && !verticalNever) {
							// Make way for the vertical scroll bar
							viewExtent.Width -= SystemInformation.VerticalScrollBarWidth;
						}
					}
				}

				// Scroll offsets are only clamped from above. Example: 50 rows of content and a
				// 10-row view give a maximum of 40, so an offset of 45 becomes 40; with no
				// vertical bar, the offset resets to 0.
				if(showVertical) {
					maxOffset.Y = contentExtent.Height - viewExtent.Height;
					if(scrollOffset.Y > maxOffset.Y) {
						scrollOffset.Y = maxOffset.Y;
					}
				} else {
					scrollOffset.Y = 0;
					maxOffset.Y = 0;
				}

				if(showHorizontal) {
					maxOffset.X = contentExtent.Width - viewExtent.Width;
					if(scrollOffset.X > maxOffset.X) {
						scrollOffset.X = maxOffset.X;
					}
				} else {
					scrollOffset.X = 0;
					maxOffset.X = 0;
				}

				Size verticalSize = Size.Empty;
				Size horizontalSize = Size.Empty;
				// With Maximum at extent-1 and LargeChange at the view size, a WinForms scroll
				// bar's highest reachable Value is extent-view, which equals maxOffset. An extent
				// of 1 or less cancels showing the bar.
				if(showVertical) {
					if(contentExtent.Height > 1 && viewExtent.Height > 1) {
						verticalScrollBar.Minimum = 0;
						verticalScrollBar.Maximum = contentExtent.Height - 1;
						verticalScrollBar.SmallChange = 1;
						verticalScrollBar.LargeChange = viewExtent.Height;
						verticalScrollBar.Value = scrollOffset.Y;
					} else {
						showVertical = false;
					}
				}
				if(showHorizontal) {
					if(contentExtent.Width > 1 && viewExtent.Width > 1) {
						horizontalScrollBar.Minimum = 0;
						horizontalScrollBar.Maximum = contentExtent.Width - 1;
						horizontalScrollBar.SmallChange = 1;
						horizontalScrollBar.LargeChange = viewExtent.Width;
						horizontalScrollBar.Value = scrollOffset.X;
					} else {
						showHorizontal = false;
					}
				}

				// The visibility settings are applied after sizing. An Always bar can therefore
				// show disabled, and a Never bar stays hidden while the offset is still clamped.
				switch(VerticalScrollBarVisibility) {
					case ScrollBarVisibility.Never:
						showVertical = false;
						break;
					case ScrollBarVisibility.Always:
						showVertical = true;
						break;
				}

				switch(HorizontalScrollBarVisibility) {
					case ScrollBarVisibility.Never:
						showHorizontal = false;
						break;
					case ScrollBarVisibility.Always:
						showHorizontal = true;
						break;
				}

				// The bars sit inside the border on the right and bottom. When both show, each is
				// shortened by the other's thickness, and cornerPanel fills the square between
				// them.
				if(showVertical) {
					verticalScrollBar.Location = new Point(Width - verticalScrollBar.Width - borderSize.Width, borderSize.Height);
					verticalSize = new Size(verticalScrollBar.Width, Height - borderSize.Height * 2);
				}
				if(showHorizontal) {
					horizontalScrollBar.Location = new Point(borderSize.Width, Height - horizontalScrollBar.Height - borderSize.Height);
					horizontalSize = new Size(Width - borderSize.Width * 2, horizontalScrollBar.Height);
					if(showVertical) {
						verticalSize.Height -= horizontalScrollBar.Height;
						horizontalSize.Width -= verticalScrollBar.Width;
					}
				}

				// A hidden bar keeps its previous size, because its size stays Size.Empty here.
				if(verticalSize != Size.Empty) {
					verticalScrollBar.Size = verticalSize;
				}
				if(horizontalSize != Size.Empty) {
					horizontalScrollBar.Size = horizontalSize;
				}

				// Enabled and Visible are only assigned when they change, and ResetScrollFlags
				// runs only when a bar's visibility actually flips.
				if(verticalScrollBar.Enabled != enableVertical) {
					verticalScrollBar.Enabled = enableVertical;
				}
				if(horizontalScrollBar.Enabled != enableHorizontal) {
					horizontalScrollBar.Enabled = enableHorizontal;
				}

				if(showVertical && showHorizontal) {
					cornerPanel.Size = new Size(verticalScrollBar.Width, horizontalScrollBar.Height);
					cornerPanel.Location = new Point(verticalScrollBar.Left, horizontalScrollBar.Top);
				}
				cornerPanel.Visible = showVertical && showHorizontal;
				if(verticalScrollBar.Visible != showVertical) {
					verticalScrollBar.Visible = showVertical;
					ResetScrollFlags();
				}
				if(horizontalScrollBar.Visible != showHorizontal) {
					horizontalScrollBar.Visible = showHorizontal;
					ResetScrollFlags();
				}
				ignoreScroll = true;
			}
		}

		/// <summary>
		/// Walks visibleNodes from the last row upward, measuring from each row's top to the bottom
		/// of the root bounds. Rows within the height left over after a horizontal bar count as
		/// fully visible. Rows within the full height count toward scrollItemCount. The walk stops
		/// at the first row taller than the full height, and both counts are kept at 1 or more.
		/// </summary>
		void ComputeNodeFit() {
			if(VerticalScrollUnit == MeasureUnit.Node) {
				int fullHeight = clientArea.Size.Height;
				int reducedHeight = fullHeight-SystemInformation.HorizontalScrollBarHeight;

				scrollItemCount = 0;
				fullyVisibleCount = 0;

				if(visibleNodes.Count > 0) {
					Rectangle nodesBounds = Nodes.Layout.Bounds;
					int bottom = nodesBounds.Bottom;
					// Example: full height 100, a 17-pixel horizontal bar (reduced height 83),
					// distances 20, 40, 60, 80, 100, 120. The first four fit in 83, so
					// fullyVisibleCount is 4. The distance of 100 is not greater than 100, so
					// scrollItemCount becomes 5. The distance of 120 breaks the loop.
					for(int i = visibleNodes.Count - 1; i >= 0; i--) {
						int height = bottom - (visibleNodes[i] as TreeNodeItem).Layout.Bounds.Top;
						if(reducedHeight >= height) {
							fullyVisibleCount++;
							scrollItemCount++;
						} else {
							if(fullHeight < height) {
								break;
							}
							scrollItemCount++;
						}
					}
				}

				if(scrollItemCount == 0) {
					scrollItemCount = 1;
				}
				if(fullyVisibleCount == 0) {
					fullyVisibleCount = 1;
				}
			}
		}

		/// <summary>
		/// Maps BorderStyle2 either to a 3D style or to a line style, and takes the thickness from
		/// SystemInformation to match. A value the switch does not list keeps the previous
		/// use3DBorder and still uses the system size.
		/// </summary>
		void UpdateBorderMetrics(Graphics g) {
			if(BorderStyle == BorderStyle2.None) {
				borderSize = Size.Empty;
			} else {
				bool useSystemSize = true;
				switch(BorderStyle) {
					case BorderStyle2.Adjust:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Adjust;
						break;
					case BorderStyle2.Bump:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Bump;
						break;
					case BorderStyle2.Etched:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Etched;
						break;
					case BorderStyle2.Flat:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Flat;
						break;
					case BorderStyle2.Raised:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Raised;
						break;
					case BorderStyle2.RaisedInner3D:
						use3DBorder = true;
						border3DStyle = Border3DStyle.RaisedInner;
						break;
					case BorderStyle2.RaisedOuter:
						use3DBorder = true;
						border3DStyle = Border3DStyle.RaisedOuter;
						break;
					case BorderStyle2.Sunken:
						use3DBorder = true;
						border3DStyle = Border3DStyle.Sunken;
						break;
					case BorderStyle2.SunkenInner:
						use3DBorder = true;
						border3DStyle = Border3DStyle.SunkenInner;
						break;
					case BorderStyle2.SunkenOuter:
						use3DBorder = true;
						border3DStyle = Border3DStyle.SunkenOuter;
						break;

                    case BorderStyle2.Dashed:
						use3DBorder = false;
						buttonBorderStyle = ButtonBorderStyle.Dashed;
						break;
					case BorderStyle2.Dotted:
						use3DBorder = false;
						buttonBorderStyle = ButtonBorderStyle.Dotted;
						break;
					case BorderStyle2.Solid:
						use3DBorder = false;
						buttonBorderStyle = ButtonBorderStyle.Solid;
						break;

					case BorderStyle2.Theme:
						if(IsThemed) {
							Size partSize = buttonTheme.GetThemePartSize(g, 1, 1, Result.Actual);
							// The themed border is half the theme part size plus one on each axis;
							// for example, a 10x10 part gives a 6x6 border.
							borderSize = new Size(partSize.Width / 2 + 1, partSize.Height / 2 + 1);
							useSystemSize = false;
						} else {
							use3DBorder = true;
							border3DStyle = Border3DStyle.Sunken;
						}
						break;
				}
				if(useSystemSize) {
					if(use3DBorder) {
						borderSize = SystemInformation.Border3DSize;
					} else {
						borderSize = SystemInformation.BorderSize;
					}
				}
			}
		}
		#endregion

		#region OnPaint
		/// <summary>
		/// Relies on use3DBorder, border3DStyle and buttonBorderStyle, which UpdateBorderMetrics
		/// sets, so that method must run before the first paint.
		/// </summary>
		void PaintBorder(
			PaintEventArgs e
		) {
			if(BorderStyle != BorderStyle2.None) {
				if(BorderStyle == BorderStyle2.Theme && IsThemed) {
					ThemeState state = this.Enabled ? ThemeState.Normal : ThemeState.Disabled;
					buttonTheme.DrawThemeBackground(e.Graphics, ClientRectangle, contentArea, 1, (int)state);
				} else {
					if(use3DBorder) {
						ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, border3DStyle);
					} else {
						ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderLineColor, buttonBorderStyle);
					}
				}
			}			
		}

		void PaintNodes(
			PaintEventArgs e
		) {
			PaintNodeCollection(e.Graphics, Nodes);
		}

		/// <summary>
		/// Connectors are drawn in two passes: once before the child rows (true) and once after
		/// them (false). The loop starts at the first node at clipArea.Top and stops at the first
		/// node whose ClipBounds begin below the clip. This relies on LayoutNodes having placed
		/// nodes in ascending Y order.
		/// </summary>
		void PaintNodeCollection(
			Graphics g,
			NodeCollection nodes
		) {
			ITabPainter painter = nodes.Controller;
			if(painter.IntersectsWith(this, nodes, clipArea)) {
				// Parent node draws connections for all child nodes
				painter.DrawConnectors(this, nodes, g, clipArea, true);
				for(int i = nodes.IndexAt(clipArea.Top); i < nodes.Count; i++) {
					if(nodes[i].Layout.ClipBounds.Top > clipArea.Bottom) {
						break;
					}
					if(nodes[i].Visible) {
						PaintNode(g, nodes[i]);
					}
				}
				painter.DrawConnectors(this, nodes, g, clipArea, false);
			}
		}

		/// <summary>
		/// The node's own drawing and the recursion into its children are gated by separate
		/// IntersectsWith calls, with false and true respectively. Children are painted only when
		/// the node is expanded.
		/// </summary>
		void PaintNode(
			Graphics g,
			TreeNodeItem node
		) {
			if(node.Visible) {
				ITabBehavior controller = node.Controller;
				if(controller.IntersectsWith(this, node, clipArea, false)) {
					controller.DrawNode(this, node, g, clipArea, 0, 0);
				}
				if(controller.IntersectsWith(this, node, clipArea, true) && node.IsExpanded) {
					PaintNodeCollection(g, node.Nodes);
				}
			}
		}

		#endregion

		#region Misc
		void OnBorderPaddingChanged(object sender, System.EventArgs e) {
			ResetLayoutState();
		}

		void OnStyleChanged(object sender, System.EventArgs e) {
			ResetLayoutState();
		}

		/// <summary>
		/// Clearing the theme cache makes the next paint pick up changed system themes or colors.
		/// </summary>
		void OnUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e) {
			themeCache.Reset();
			InvalidateOnce();
		}

		/// <summary>
		/// OnPaint clears invalidatePending. Any number of calls between two paints therefore
		/// issues a single Invalidate.
		/// </summary>
		void InvalidateOnce() {
			if(!invalidatePending) {
				invalidatePending = true;
				Invalidate();
			}
		}

		/// <summary>
		/// Needs a window handle for CreateGraphics, which is why OnHandleCreated calls it. Cached
		/// pens and brushes are disposed here so they are rebuilt for the new metrics.
		/// </summary>
		void OnLayoutInitialized(object sender, System.EventArgs e) {
			using(Graphics g = CreateGraphics()) {
				UpdateBorderMetrics(g);
				if(IsThemed) {
					contentSize = buttonTheme.GetThemePartSize(g, 2, 1, Result.Actual);
				}
			}
			DisposeBasePens();
			DisposeStatePens();
			DisposeLinePens();
			DisposeSelectionBrushes();
			ResetLayoutState();
			RefreshView();
		}

		/// <summary>
		/// A node the controller refuses to select is treated as null. HideTooltip also clears
		/// activeNode when a popup existed, which is why activeNode is assigned afterwards.
		/// </summary>
		void SetActiveNode(TreeNodeItem node) {
			// Node parameter might be null to just reset the mouse hover stuff
			if(node != activeNode) {
				if(activeNode != null) {
					HideTooltip();
				}
				if(node != null && node.Controller != null && !node.Controller.CanSelect(this, node)) {
					node = null;
				}
				activeNode = node;
				if(activeNode != null) {
					ShowTooltipIfTruncated();
				}
			}
		}

		/// <summary>
		/// When the hot node changes, both the old and the new node are repainted. When it stays
		/// the same, only its state is refreshed.
		/// </summary>
		void SetHotNode(TreeNodeItem node) {
			if(node != hotNode) {
				if(hotNode != null) { 
					InvalidateNode(hotNode, false);
				}
				hotNode = node;
				if(hotNode != null) {
					InvalidateNode(hotNode, false);
				}
				UpdateHotTracking();
			} else {
				if(hotNode != null) {
					UpdateNodeState(hotNode, false);
				}
			}
		}

		/// <summary>
		/// activeNode is cleared only when a popup was actually shown.
		/// </summary>
		void HideTooltip() {
			if(tooltipTimer.Enabled) {
				tooltipTimer.Stop();
			}
			if(tooltipPopup != null) {
				tooltipPopup.Hide();
				tooltipPopup.Dispose();
				tooltipPopup = null;
				activeNode = null;
			}
		}

		/// <summary>
		/// Works only when the form is missing or holds focus, and uses SelectedNode2 rather than
		/// the hovered node. Node-specific text is delayed through tooltipTimer. Otherwise a popup
		/// appears only when the node's bounds stick out past the left or right of contentArea. It
		/// sits over the node's text in screen coordinates, 3 pixels to the left, at the text's
		/// height.
		/// </summary>
		void ShowTooltipIfTruncated() {
			if(ShowNodeTooltips || UseNodeSpecificTooltips) {
				Form form = FindForm();
				if(form == null || form != null && form.ContainsFocus) {
					TreeNodeItem node = SelectedNode2;
					if(node != null) {
						if(UseNodeSpecificTooltips && node.TooltipText != null && node.TooltipText.Length > 0) {
							tooltipTimer.Start();
						} else if(ShowNodeTooltips && node.Layout != null && node.Controller != null) {
							Rectangle bounds = ToContentRect(node.Layout.Bounds);
							// The next condition is true if we need the tooltip
							if(bounds.Left < contentArea.Left || bounds.Right > contentArea.Right) {
								tooltipPopup = new TooltipPopup(VisualStyle.Flat2, node.GetFont());
								Rectangle textBounds = node.Controller.GetTextBounds(this, node);
								textBounds = ToContentRect(textBounds);
								textBounds = RectangleToScreen(textBounds);
								tooltipPopup.FixedHeight = textBounds.Height;
								tooltipPopup.Text = node.Text;
								tooltipPopup.ShowAt(new Point(textBounds.X - 3, textBounds.Y));
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// This is a one-shot timer: the node a drag rests on auto-expands once.
		/// </summary>
		void OnPendingActionTick(object sender, EventArgs e) {
			pendingActionTimer.Stop();
			if(pendingNode != null) {
				pendingNode.Controller.AutoExpandNode(this, pendingNode);
			}
		}

		/// <summary>
		/// Each tick moves one scroll unit, which is a row in node units and otherwise a pixel.
		/// Scrolling stops at 0, or at Maximum-LargeChange+1, which is the largest offset
		/// LayoutScrollBars allows.
		/// </summary>
		void OnScrollTick(object sender, System.EventArgs e) {
			if(scrollingUp) {
				if(scrollOffset.Y == 0) {
					scrollTimer.Stop();
					return;
				}
				--scrollOffset.Y;
				RefreshView();
			} else {
				// Scrolling down stops at the bottom.
				if(!verticalScrollBar.Visible || scrollOffset.Y >= verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1) {
					scrollTimer.Stop();
					return;
				}
				++scrollOffset.Y;
				RefreshView();
			}
		}

		/// <summary>
		/// The editor opens only if editNode is still the single selected node, so selecting
		/// elsewhere before the tick cancels it. editNode is cleared either way.
		/// </summary>
		void OnEditTick(object sender, EventArgs e) {
			editTimer.Stop();
			if(editNode != null) {
				if(SelectionCount == 1 && editNode.IsSelected) {
					editNode.BeginEdit();
				}
				editNode = null;
			}
		}

		/// <summary>
		/// Shows SelectedNode2's own tooltip text 24 pixels below the pointer.
		/// </summary>
		void OnTooltipTick(object sender, EventArgs e) {
			#region Tick max 1 time. Stop it now
			tooltipTimer.Stop();
			#endregion

			#region Display node text
			tooltipPopup = new TooltipPopup(VisualStyle.Standard);
			tooltipPopup.Text = SelectedNode2.TooltipText;
			tooltipPopup.ShowAt(new Point(MousePosition.X, MousePosition.Y + 24));
			#endregion
		}

		void OnEditorLeave(object sender, EventArgs e) {
			EndEdit(false);
		}

		/// <summary>
		/// Escape discards the edit, and Return commits it.
		/// </summary>
		void OnEditorKeyDown(object sender, KeyEventArgs e) {
			if(e.KeyCode == Keys.Escape)
				EndEdit(true);
			if(e.KeyCode == Keys.Return)
				EndEdit(false);
		}

		/// <summary>
		/// The editor's width follows its text plus one extra "W" of room, is never narrower than
		/// the sample "01234", and adds the two border widths. It is then cut back so its right
		/// edge stays within clientArea; its position and height are kept.
		/// </summary>
		void ResizeEditor(object sender, EventArgs e) {
			using(Graphics g = nodeEditor.CreateGraphics()) {
				SizeF textSize = g.MeasureString(nodeEditor.Text + "W", nodeEditor.Font); 
				SizeF minSize = g.MeasureString("01234", nodeEditor.Font);
				if(minSize.Width > textSize.Width) {
					textSize.Width = minSize.Width;
				}
				Rectangle bounds = new Rectangle(nodeEditor.Location, nodeEditor.Size);
				bounds.Width = (int)textSize.Width + SystemInformation.BorderSize.Width * 2;
				if(bounds.Right > clientArea.Right) {
					bounds.Width -= (bounds.Right - clientArea.Right);
				}
				nodeEditor.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			}
		}

		/// <summary>
		/// The bar's value becomes the offset directly, any open edit is committed, and Refresh
		/// repaints at once. The scroll handlers work the same way.
		/// </summary>
		void OnVerticalScroll(object sender, EventArgs e) {
			scrollOffset.Y = verticalScrollBar.Value;
			if(FocusedNode != null) {
				EndEdit(false);
			}
			Refresh();
		}

		void OnHorizontalScroll(object sender, EventArgs e) {
			scrollOffset.X = horizontalScrollBar.Value;
			if(FocusedNode != null) {
				EndEdit(false);
			}
			Refresh();
		}
		#endregion
			#region Control overrides
		protected override void OnHandleCreated(EventArgs e) {
			base.OnHandleCreated(e);
			OnLayoutInitialized(this, e);
		}

		/// <summary>
		/// SystemEvents is static and holds a reference to the handler, so it is detached here
		/// before the timers, the popup and the drawing cache are released.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if(disposing) {
				SystemEvents.UserPreferenceChanged -= OnUserPreferenceChanged;
				tooltipTimer.Dispose();
				pendingActionTimer.Dispose();
				scrollTimer.Dispose();
				editTimer.Dispose();
				HideTooltip();
				ClearDrawingCache();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays the tree out when needed, then draws the border and the nodes. Nodes draw in layout
		/// coordinates, so the graphics is moved by the content origin and the scroll offset.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			// Cleared first, so any InvalidateOnce call made after this point schedules a new
			// paint.
			invalidatePending = false;
			PaintTree(e.Graphics);
			PaintBorder(e);
			// The border is drawn on the untouched graphics, while nodes are limited to the clip
			// intersected with contentArea. clipArea is stored in the controllers' coordinate
			// space so node bounds can be compared to it. The saved state keeps the clip and the
			// translation from leaking into base.OnPaint.
			Rectangle clip = Rectangle.Intersect(e.ClipRectangle, contentArea);
			if(!clip.IsEmpty) {
				System.Drawing.Drawing2D.GraphicsState state = e.Graphics.Save();
				e.Graphics.SetClip(clip);
				Point origin = ToContentPoint(Point.Empty);
				e.Graphics.TranslateTransform(origin.X, origin.Y);
				e.Graphics.TextRenderingHint = TextRenderingHint;
				clipArea = ToClientRect(clip);
				PaintNodes(e);
				GroupController.PaintAfterNodes(this, e.Graphics, visibleNodes);
				NodeController.DrawOverlay(this, e.Graphics, visibleNodes);
				e.Graphics.Restore(state);
			}
			base.OnPaint(e);
		}

		protected override void OnSizeChanged(EventArgs e) {
			InvalidateLayout();
			// The base constructor sizes the control before the controllers exist.
			if(NodeController != null) {
				NodeController.SizeChanged(this);
				GroupController.SizeChanged(this);
			}
			base.OnSizeChanged(e);
		}

		protected override void OnGotFocus(EventArgs e) {
			Invalidate();
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e) {
			Invalidate();
			base.OnLostFocus(e);
		}

		/// <summary>
		/// A press on a +/- box goes to the level's controller; other presses go to the node's
		/// controller, which checks, expands and selects.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e) {
			// Focus moves here first, any edit is committed, the tooltip is closed and a pending
			// auto-expand is dropped. Presses outside contentArea (border or scroll-bar area) are
			// ignored. The row's owner collection gets the press first; only if it declines is the
			// node at the exact point asked. A node that accepts becomes the drag anchor for
			// OnMouseMove.
			Focus();
			EndEdit(false);
			HideTooltip();
			pendingNode = null;
			if(contentArea.Contains(e.Location)) {
				Point point = ToClientPoint(e.Location);
				TreeNodeItem row = GetNodeAtY(e.Y);
				if(row == null || !row.OwnerCollection.Controller.MouseDown(this, row.OwnerCollection, row, e.Button, point)) {
					TreeNodeItem node = NodeController.GetNodeAt(this, e.Location);
					if(node != null && node.Controller.MouseDown(this, node, e.Button, point)) {
						anchorDragNode = node;
						dragStartPoint = e.Location;
					} else if(e.Button == MouseButtons.Right && BackgroundContextMenu != null) {
						BackgroundContextMenu.Show(this, e.Location);
					}
				}
			}
			base.OnMouseDown(e);
		}

		/// <summary>
		/// Clearing the anchor means a later move without a new press cannot start a drag.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e) {
			anchorDragNode = null;
			TreeNodeItem node = NodeController.GetNodeAt(this, e.Location);
			if(node != null) {
				node.Controller.MouseUp(this, node, e.Button, ToClientPoint(e.Location));
			}
			base.OnMouseUp(e);
		}

		protected override void OnMouseDoubleClick(MouseEventArgs e) {
			TreeNodeItem node = NodeController.GetNodeAt(this, e.Location);
			if(node != null) {
				node.Controller.HandleClick(this, node, ToClientPoint(e.Location));
			}
			base.OnMouseDoubleClick(e);
		}

		/// <summary>
		/// Moving a pressed node further than the system drag size starts dragging it; otherwise
		/// the node under the pointer becomes the hot node and shows its tooltip.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			// The anchor is cleared before DoDragDrop, so one press starts at most one drag.
			// DoDragDrop blocks until the drop ends, and the finally block resets
			// DragState.IsDragging even if it throws.
			if(anchorDragNode != null && e.Button == MouseButtons.Left) {
				Size drag = SystemInformation.DragSize;
				if(Math.Abs(e.X - dragStartPoint.X) > drag.Width || Math.Abs(e.Y - dragStartPoint.Y) > drag.Height) {
					TreeNodeItem node = anchorDragNode;
					anchorDragNode = null;
					if(node.Controller.CanStartDrag(this, node)) {
						DragState.IsDragging = true;
						try {
							DoDragDrop(node, DragDropEffects.Move | DragDropEffects.Copy);
						} finally {
							DragState.IsDragging = false;
						}
					}
				}
			} else {
				// A pointer outside contentArea counts as no node, which clears hot tracking and
				// the tooltip.
				TreeNodeItem node = contentArea.Contains(e.Location) ? NodeController.GetNodeAt(this, e.Location) : null;
				SetHotNode(node);
				SetActiveNode(node);
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseLeave(EventArgs e) {
			SetHotNode(null);
			SetActiveNode(null);
			base.OnMouseLeave(e);
		}

		/// <summary>
		/// The step is measured in rows in node units, and otherwise in SmallScrollChange font
		/// heights, times the system's wheel lines. A positive delta scrolls up. Example: in node
		/// units with a step of 1, 3 lines and a value of 10, a positive delta gives 7. The result
		/// is clamped to Minimum..Maximum-LargeChange+1.
		/// </summary>
		protected override void OnMouseWheel(MouseEventArgs e) {
			if(MouseWheelScrolling && verticalScrollBar.Visible) {
				int step = VerticalScrollUnit == MeasureUnit.Node ? SmallScrollChange : SmallScrollChange * Font.Height;
				int value = verticalScrollBar.Value - Math.Sign(e.Delta) * step * SystemInformation.MouseWheelScrollLines;
				int max = verticalScrollBar.Maximum - verticalScrollBar.LargeChange + 1;
				verticalScrollBar.Value = Math.Max(verticalScrollBar.Minimum, Math.Min(max, value));
			}
			base.OnMouseWheel(e);
		}

		/// <summary>
		/// Modifiers are masked off, so Shift or Ctrl with these keys still reaches OnKeyDown
		/// instead of moving focus between controls.
		/// </summary>
		protected override bool IsInputKey(Keys keyData) {
			switch(keyData & Keys.KeyCode) {
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		/// <summary>
		/// Each navigation helper reports whether it acted, and that result becomes e.Handled.
		/// Keys.Add and Keys.Subtract are the numeric keypad plus and minus keys.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e) {
			bool shift = e.Shift;
			bool control = e.Control;
			HideTooltip();
			switch(e.KeyCode) {
				case Keys.Up: e.Handled = SelectPreviousSibling(shift, control); break;
				case Keys.Down: e.Handled = SelectNextSibling(shift, control); break;
				case Keys.Left: e.Handled = CollapseOrSelectParent(shift, control); break;
				case Keys.Right: e.Handled = ExpandOrSelectChild(shift, control); break;
				case Keys.Home: e.Handled = SelectFirstNode(shift, control); break;
				case Keys.End: e.Handled = SelectLastNode(shift, control); break;
				case Keys.PageUp: e.Handled = SelectPageUp(shift, control); break;
				case Keys.PageDown: e.Handled = SelectPageDown(shift, control); break;
				case Keys.Add: e.Handled = ExpandCurrent(); break;
				case Keys.Subtract: e.Handled = CollapseCurrent(); break;
				case Keys.Space:
					if(focusedNode != null) {
						SelectNode(focusedNode, shift, control);
						e.Handled = true;
					}
					break;
				case Keys.F2:
					if(focusedNode != null) {
						focusedNode.BeginEdit();
						e.Handled = true;
					}
					break;
			}
			base.OnKeyDown(e);
		}
		#endregion

		#region Drag and drop
		/// <summary>
		/// DragEventArgs coordinates are in screen space, so they are converted before the
		/// contentArea test and the hit test.
		/// </summary>
		TreeNodeItem GetDragNode(DragEventArgs e) {
			Point point = PointToClient(new Point(e.X, e.Y));
			return contentArea.Contains(point) ? NodeController.GetNodeAt(this, point) : null;
		}

		protected override void OnDragOver(DragEventArgs e) {
			TreeNodeItem node = GetDragNode(e);
			// dropTargetNode is set only by OnNodeDragEnter and cleared by OnNodeDragLeave. The
			// old target gets DragLeave, a new one gets DragEnter, and the current one gets
			// DragOver on every move.
			if(node != dropTargetNode && dropTargetNode != null) {
				dropTargetNode.Controller.DragLeave(this, dropTargetNode);
			}
			if(node != null) {
				if(node != dropTargetNode) {
					node.Controller.DragEnter(this, node, e);
				}
				node.Controller.DragOver(this, node, e);
			} else {
				e.Effect = DragDropEffects.None;
			}
			// A node the pointer rests on expands after a while.
			if(node != pendingNode) {
				pendingNode = node;
				pendingActionTimer.Stop();
				if(node != null) {
					pendingActionTimer.Start();
				}
			}
			// Near the top or bottom edge the view scrolls.
			Point point = PointToClient(new Point(e.X, e.Y));
			// The auto-scroll band is one font height deep at the top and at the bottom of
			// contentArea; which edge is nearer sets the direction used by OnScrollTick.
			int edge = Font.Height;
			if(point.Y < contentArea.Top + edge || point.Y > contentArea.Bottom - edge) {
				scrollingUp = point.Y < contentArea.Top + edge;
				if(!scrollTimer.Enabled) {
					scrollTimer.Start();
				}
			} else {
				scrollTimer.Stop();
			}
			base.OnDragOver(e);
		}

		protected override void OnDragLeave(EventArgs e) {
			StopDragTracking();
			base.OnDragLeave(e);
		}

		protected override void OnDragDrop(DragEventArgs e) {
			TreeNodeItem node = GetDragNode(e);
			if(node != null) {
				node.Controller.DragDrop(this, node, e);
			}
			StopDragTracking();
			base.OnDragDrop(e);
		}

		/// <summary>
		/// Stops every piece of drag feedback: it notifies the current target, drops the pending
		/// expand and stops auto-scrolling.
		/// </summary>
		void StopDragTracking() {
			if(dropTargetNode != null) {
				dropTargetNode.Controller.DragLeave(this, dropTargetNode);
			}
			pendingNode = null;
			pendingActionTimer.Stop();
			scrollTimer.Stop();
		}

		internal void OnNodeDragEnter(TreeNodeItem node, DragEventArgs e) {
			dropTargetNode = node;
			InvalidateNode(node);
			if(NodeDragEnter != null) {
				NodeDragEnter(this, e);
			}
		}

		/// <summary>
		/// DropHighlightNode is the node under the pointer while the NodeDragOver and NodeDragDrop
		/// handlers run.
		/// </summary>
		internal void OnNodeDragOver(TreeNodeItem node, DragEventArgs e) {
			if(NodeDragOver != null) {
				NodeDragOver(this, e);
			}
		}

		/// <summary>
		/// Clears the target only if it is this node, but repaints the node in any case.
		/// </summary>
		internal void OnNodeDragLeave(TreeNodeItem node) {
			if(dropTargetNode == node) {
				dropTargetNode = null;
			}
			InvalidateNode(node);
		}

		internal void OnNodeDragDrop(TreeNodeItem node, DragEventArgs e) {
			if(NodeDragDrop != null) {
				NodeDragDrop(this, e);
			}
			// A drop can change the tree, so the layout is rebuilt afterwards.
			InvalidateLayout();
		}
		#endregion

		#region Label edit
		/// <summary>
		/// A second click on the selected node starts the editor once editTimer runs out, unless a
		/// double click comes first.
		/// </summary>
		internal void BeginLabelEdit(TreeNodeItem node) {
			// Stop followed by Start restarts the full interval, so repeated clicks push the edit
			// back.
			editNode = node;
			editTimer.Stop();
			editTimer.Start();
		}

		internal bool CanEditNode(TreeNodeItem node) {
			return node.Controller.AllowsLabelEdit(this, node);
		}

		/// <summary>
		/// Refuses while an editor is already visible, so only one node is edited at a time.
		/// </summary>
		internal bool CanShowEditor(TreeNodeItem node) {
			return node.Visible && IsNodeShowing(node) && (nodeEditor == null || !nodeEditor.Visible);
		}

		/// <summary>
		/// The TextBox is created once and reused. Its Tag records which node it edits, and EndEdit
		/// reads the node back from there.
		/// </summary>
		internal void ShowLabelEditor(TreeNodeItem node, Rectangle bounds) {
			if(nodeEditor == null) {
				nodeEditor = new TextBox();
				nodeEditor.Visible = false;
				nodeEditor.Leave += OnEditorLeave;
				nodeEditor.KeyDown += OnEditorKeyDown;
				nodeEditor.TextChanged += ResizeEditor;
				Controls.Add(nodeEditor);
			}
			isEditing = true;
			nodeEditor.Tag = node;
			nodeEditor.Font = node.NodeFont;
			nodeEditor.Text = node.Text;
			bounds = ToContentRect(bounds);
			nodeEditor.SetBounds(bounds.X, bounds.Y, bounds.Width, bounds.Height);
			nodeEditor.Show();
			nodeEditor.Focus();
			nodeEditor.SelectAll();
			InvalidateNode(node);
		}

		/// <summary>
		/// Closes the editor; unless cancelled, the NodeEdited handlers may change or refuse the
		/// label before the node takes it.
		/// </summary>
		void EndEdit(bool cancel) {
			// The early return makes repeated calls harmless; mouse down, scrolling and the
			// editor's own events all call it. Clearing isEditing before Hide means a re-entrant
			// call returns at once.
			if(!isEditing) {
				return;
			}
			isEditing = false;
			TreeNodeItem node = nodeEditor.Tag as TreeNodeItem;
			nodeEditor.Tag = null;
			nodeEditor.Hide();
			if(!cancel && node != null) {
				// Handlers may change args.Label or set Cancel. Only an uncancelled label is
				// written to the node.
				LabelEditEventArgs args = new LabelEditEventArgs(node, nodeEditor.Text);
				if(NodeEdited != null) {
					NodeEdited(this, args);
				}
				if(!args.Cancel) {
					node.Text = args.Label;
				}
			}
			Focus();
			InvalidateLayout();
		}

		internal TreeNodeItem EditedNode {
			get { return isEditing ? nodeEditor.Tag as TreeNodeItem : null; }
		}

		/// <summary>
		/// Returns false when there is no menu; otherwise any NodeContextOpening handler can veto
		/// it by setting Cancel.
		/// </summary>
		internal bool ShouldShowContextMenu(TreeNodeItem node) {
			if(NodeContextMenu == null) {
				return false;
			}
			CancelEventArgs args = new CancelEventArgs();
			if(NodeContextOpening != null) {
				NodeContextOpening(this, args);
			}
			return !args.Cancel;
		}
		#endregion

		#region Scrolling
		/// <summary>
		/// Scrolls so that node's row lies inside the content area.
		/// </summary>
		void ScrollIntoView(TreeNodeItem node) {
			// Nodes missing from visibleNodes, such as hidden ones or those under a collapsed
			// parent, are ignored. In node units the offset is a row index. Example: with
			// fullyVisibleCount 5, offset 10 and index 17, the offset becomes 13, so rows 13 to 17
			// show. In pixel units the node's top or bottom edge is aligned with contentArea.
			int index = visibleNodes.IndexOf(node);
			if(index < 0) {
				return;
			}
			if(VerticalScrollUnit == MeasureUnit.Node) {
				if(index < scrollOffset.Y) {
					scrollOffset.Y = index;
				} else if(index >= scrollOffset.Y + fullyVisibleCount) {
					scrollOffset.Y = index - fullyVisibleCount + 1;
				}
			} else {
				Rectangle bounds = node.Layout.Bounds;
				if(bounds.Top < scrollOffset.Y) {
					scrollOffset.Y = bounds.Top;
				} else if(bounds.Bottom > scrollOffset.Y + contentArea.Height) {
					scrollOffset.Y = bounds.Bottom - contentArea.Height;
				}
			}
			RefreshView();
		}
		#endregion
	}
}
