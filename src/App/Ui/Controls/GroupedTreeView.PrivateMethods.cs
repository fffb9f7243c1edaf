/*
 * Private machinery of a grouped tree control: lazily created pens and brushes, the layout pass
 * run at paint time, keyboard navigation, coordinate mapping and multi-node selection. PaintTree
 * rebuilds visibleNodes, the flat list of shown rows in display order. The page, hit-test and
 * coordinate helpers index into that list, so they read whatever the last layout produced.
 * Navigation and selection share focusedNode, anchorNode and the selectedNodes table. Each
 * selection change ends in FocusNode, which can expand ancestors, lay the tree out again and
 * scroll. Colour and font setters dispose every cached drawing object, so the next draw rebuilds
 * them from current property values.
 */
using System;
using System.Drawing;
using System.Collections;

using System.Windows.Forms;
using System.ComponentModel;

namespace App.Ui.Controls
{
	/// <summary>
	/// TreeView
	/// </summary>
	internal partial class GroupedTreeView : System.Windows.Forms.Control
	{
		#region Private methods
		#region GDI resources 

		/// <summary>
		/// Disposes the four base drawing objects and sets each field to null, so a second call
		/// finds nothing left to dispose.
		/// </summary>
		private void DisposeBasePens()
		{
			if (lightPen != null) { lightPen.Dispose(); lightPen = null; }
			if (darkPen != null) { darkPen.Dispose(); darkPen = null; }
			if (darkDarkPen != null) { darkDarkPen.Dispose(); darkDarkPen = null; }
			if (lightBrush != null) { lightBrush.Dispose(); lightBrush = null; }
		}

		/// <summary>
		/// Same dispose-and-null pattern for the pens and brushes tied to node states, boxes and
		/// arrows.
		/// </summary>
		private void DisposeStatePens()
		{
			if (focusPen != null) { focusPen.Dispose(); focusPen = null; }
			if (hoverBrush != null) { hoverBrush.Dispose(); hoverBrush = null; }
			if (selectionPen != null) { selectionPen.Dispose(); selectionPen = null; }
			if (selectedBrush != null) { selectedBrush.Dispose(); selectedBrush = null; }
			if (disabledBrush != null) { disabledBrush.Dispose(); disabledBrush = null; }
			if (lineBrush != null) { lineBrush.Dispose(); lineBrush = null; }
			if (arrowBrush != null) { arrowBrush.Dispose(); arrowBrush = null; }
			if (plusBrush != null) { plusBrush.Dispose(); plusBrush = null; }
			if (minusBrush != null) { minusBrush.Dispose(); minusBrush = null; }
		}

		/// <summary>
		/// Creates both scroll bars and the corner panel, routes each bar's ValueChanged to its
		/// scroll handler, and adds all three as child controls. Windows Forms then draws and
		/// disposes them along with this control. Each call creates a fresh set.
		/// </summary>
		void InitializeScrollBars()
		{
			verticalScrollBar = new VScrollBar();
			horizontalScrollBar = new HScrollBar();

			verticalScrollBar.ValueChanged += OnVerticalScroll;
			horizontalScrollBar.ValueChanged += OnHorizontalScroll;

			cornerPanel = new System.Windows.Forms.Panel();
			cornerPanel.BackColor = SystemColors.Control;

			verticalScrollBar.Visible = false;
			horizontalScrollBar.Visible = false;
			cornerPanel.Visible = false;

			Controls.AddRange(new Control[]
				{
				    verticalScrollBar,
					horizontalScrollBar,
					cornerPanel
				});
		}
		/// <summary>
		/// Marks the client area as stale and clears ignoreScroll. ResetScrollFlags then marks the
		/// content area as stale and asks for a repaint.
		/// </summary>
		void ResetLayoutState()
		{
			clientAreaValid = false;
			ignoreScroll = false;
			ResetScrollFlags();
		}

		void ResetScrollFlags()
		{
			contentAreaValid = false;
			InvalidateOnce();
		}

		/// <summary>
		/// linePen and textBrush are created lazily by GetLinePen and GetTextBrush. Setting them to
		/// null here makes those getters build new objects from the current colours on their next
		/// call.
		/// </summary>
		void DisposeLinePens()
		{
			if (gridPen != null)
			{
				gridPen.Dispose();
				gridPen = null;
			}
			if (linePen != null)
			{
				linePen.Dispose();
				linePen = null;
			}
			if (textBrush != null)
			{
				textBrush.Dispose();
				textBrush = null;
			}
		}

		/// <summary>
		/// The three brushes cleared here back GetBorderBrush, GetSelectedBrush and GetHoverBrush,
		/// which recreate them on their next call.
		/// </summary>
		void DisposeSelectionBrushes()
		{
			if (borderBrush != null)
			{
				borderBrush.Dispose();
				borderBrush = null;
			}
			if (selectedBrushValue != null)
			{
				selectedBrushValue.Dispose();
				selectedBrushValue = null;
			}
			if (hoverBrushValue != null)
			{
				hoverBrushValue.Dispose();
				hoverBrushValue = null;
			}
		}
		#endregion

		#region Methods 

		/// <summary>
		/// Runs the full layout pass in a fixed order: the visible-node list first, then the client
		/// area, scroll bars and content area, and finally PrepareLayout. RevealNode calls this
		/// with a temporary Graphics so the layout is current before it scrolls.
		/// </summary>
		private void PaintTree(Graphics graphics)
		{
			RebuildVisibleNodes(graphics);
			UpdateClientArea();
			LayoutScrollBars();
			UpdateContentArea();
			PrepareLayout();
		}

		/// <summary>
		/// While layout is suspended, visibleNodes keeps its previous contents. Otherwise the list
		/// is cleared and refilled by LayoutNodes from the origin. When needsRebuild is set, every
		/// node's cached layout info is dropped first and the flag is cleared.
		/// </summary>
		private void RebuildVisibleNodes(Graphics graphics)
		{
			if (!isLayoutSuspended)
			{
				visibleNodes.Clear();

				if (needsRebuild) { ResetNodeBounds(Nodes); needsRebuild = false; }

				LayoutNodes(graphics, Nodes, Point.Empty);
			}
		}

		/// <summary>
		/// Depth-first over the whole tree, collapsed branches included, so no node keeps stale
		/// layout info.
		/// </summary>
		private void ResetNodeBounds(NodeCollection nodes)
		{
			foreach (TreeNodeItem node in nodes)
			{
				node.LayoutInfo.Invalidate();
				ResetNodeBounds(node.Nodes);
			}		
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Puts every property back at its default by calling each Reset method in turn, starting
		/// with the controllers.
		/// </summary>
		private void InitializeResources()
		{
			ResetNodeController();
			ResetGroupController();
			ResetViewControllers();
			ResetBackColor();
			ResetBorderStyle();
			ResetBorderLineColor();
			ResetBorderPadding();
			ResetLineColor();
			ResetLineWidth();
			ResetLineStyle();
			ResetBoxLength();
			ResetBoxDrawingMode();
			ResetBoxSignColor();
			ResetBoxBorderColor();
			ResetBoxFillColor();
			ResetBoxDisplayMode();
			ResetShowBoxWithoutChildren();
			ResetLineDisplayMode();
			ResetLinesColumnWidth();
			ResetCheckStyle();
			ResetCheckSize();
			ResetCheckGap();
			ResetCheckImageGap();
			ResetCheckBorderWidth();
			ResetCheckDrawingMode();
			ResetCheckBorderColor();
			ResetCheckInteriorColor();
			ResetCheckHotInteriorColor();
			ResetCheckTickColor();
			ResetCheckHotTickColor();
			ResetCheckMixedColor();
			ResetCheckHotMixedColor();
			ResetVerticalScrollBarVisibility();
			ResetHorizontalScrollBarVisibility();
			ResetVerticalScrollUnit();
			ResetMouseWheelScrolling();
			ResetSmallScrollChange();
			ResetLargeScrollChange();
			ResetGroupFont();
			ResetShowGroupArrows();
			ResetGroupChildLeftPadding();
			ResetGroupChildTopPadding();
			ResetGroupChildBottomPadding();
			ResetGroupBackColor();
			ResetGroupForeColor();
			ResetGroupLineColor();
			ResetGroupColors();
			ResetGroupHotTrackBackColor();
			ResetGroupHotTrackForeColor();
			ResetGroupHotFontStyle();
			ResetUseGroupHotFontStyle();
			ResetGroupSelectedBackColor();
			ResetGroupSelectedInactiveBackColor();
			ResetGroupSelectedForeColor();
			ResetGroupSelectedFontStyle();
			ResetUseGroupSelectedFontStyle();
			ResetGroupGradientColorMode();
			ResetGroupGradientDirection();
			ResetGroupBackgroundGradient();
			ResetGroupLeftPadding();
			ResetGroupHeightPadding();
			ResetGroupHotTrack();
			ResetGroupBorders();
			ResetGroupClickExpandAction();
			ResetGroupDoubleClickExpandAction();
			ResetCollapseOthersOnGroupExpand();
			ResetFillSpareSpace();
			ResetShowGroupImageBox();
			ResetShowImageBoxColumn();
			ResetImageBoxWidth();
			ResetImageBoxGap();
			ResetShowImageBoxBorder();
			ResetImageBoxLineColor();
			ResetImageBoxBackColor();
			ResetImageBoxSelectedBackColor();
			ResetImageBoxColumnBackColor();
			ResetGroupBackgroundGradientImageBox();
			ResetImageBoxGradientDirection();
			ResetImageBoxGradientColorMode();
			ResetGroupTextRenderingHint();
			ResetAllowGroupSelection();
			ResetGroupExpandOnDragHover();
			ResetIndicatorDisplay();
			ResetNodeVerticalGap();
			ResetMinNodeHeight();
			ResetMaxNodeHeight();
			ResetTextRenderingHint();
			ResetNodeForeColor();
			ResetNodeBackColor();
			ResetHotTrackForeColor();
			ResetSelectedForeColor();
			ResetSelectedInactiveForeColor();
			ResetSelectedColor();
			ResetSelectedInactiveColor();
			ResetHotTrackColor();
			ResetNodeHotFontStyle();
			ResetNodeSelectedFontStyle();
			ResetNodeClickExpandAction();
			ResetNodeDoubleClickExpandAction();
			ResetCollapseOthersOnNodeExpand();
			ResetFullRowSelect();
			ResetAllowNodeSelection();
			ResetAllowNodeExpansion();
			ResetNodeExpandOnDragHover();
			ResetAllowNodeLabelEdit();
		}

		/// <summary>
		/// Moves focus to a shown node along the focused node's root-first index path. It descends
		/// while each node is visible, unfiltered and expanded, and stops at the deepest such node.
		/// If the focused node itself is still shown, the target equals it and nothing happens.
		/// Example: with path [2,0,3], where root 2 is shown and expanded and child 0 is shown but
		/// collapsed, the target is child 0.
		/// </summary>
		private void SelectPreviousVisibleNode(bool select)
		{
			if (focusedNode != null)
			{
				// An empty tree leaves nothing to focus, so the focus is cleared.
				if (Nodes.Count != 0)
				{
					int[] path = GetNodePath(focusedNode);
					bool found;
					TreeNodeItem target = null;
					NodeCollection nodes = Nodes;
					TreeNodeItem node;
					for (int i = 0; i < path.Length; i++)
					{
						// Callers of GetNodePath stop at any -1 entry. Here the focus is dropped
						// and the fallback below picks the first node.
						if (path[i] == -1) { focusedNode = null; target = null; break; }
						else
						{
							node = nodes[path[i]];
							if (node.Visible && !node.IsFiltered) { target = node; if (!target.IsExpanded) { break; } else { nodes = target.Nodes; } }
							else
							{
								found = false;
								for (int j = path[i]; j < nodes.Count; j++)
								{
									if (nodes[j].Visible && !nodes[j].IsFiltered)
									{
										target = nodes[j];
										found = true;
										break;
									}
								}
								if (found) { break; }
								else
								{
									for (int j = path[i] - 1; j >= 0; j--)
									{
										if (nodes[j].Visible && !nodes[j].IsFiltered)
										{
											target = nodes[j];
											break;
										}
									}
									// After choosing a sibling, the loop stops without descending
									// into it.
									break;
								}
							}
						}
					}
					if (target != null)
					{
						if (target != focusedNode)
						{
							if (select) { SelectNode(target); }
							FocusNode(target);
						}
					}
					else
					{
						TreeNodeItem firstNode = Nodes.GetFirstNode();
						if (firstNode != null && firstNode.IsFiltered)
						{
							firstNode = firstNode.NextVisibleNode;
						}
						if (firstNode != null)
						{
							if (select) { SelectNode(firstNode); }
							FocusNode(firstNode);
						}
					}
				}
				else { focusedNode = null; }
			}
		}

		/// <summary>
		/// Finds the deepest visible node on the focused node's path that is reached through
		/// expanded ancestors, and focuses it if it differs from the current focus. Unlike the
		/// selection walkers, this checks only Visible and not IsFiltered, never selects, and falls
		/// back to the first root node without a filter check.
		/// </summary>
		private void EnsureSelectionVisible()
		{
			if (focusedNode != null)
			{
				int[] path = GetNodePath(focusedNode);
				TreeNodeItem target = null;
				NodeCollection nodes = Nodes;
				TreeNodeItem node;
				for (int i = 0; i < path.Length; i++)
				{
					if (path[i] == -1) { break; }
					else
					{
						node = nodes[path[i]];
						if (!node.Visible) { break; }
						else
						{
							target = node;
							if (!target.IsExpanded) { break; }
							else { nodes = target.Nodes; }
						}
					}
				}
				if (target != null)
				{
					if (target != focusedNode)
					{
						FocusNode(target);
					}
				}
				else
				{
					TreeNodeItem firstNode = Nodes.GetFirstNode();
					if (firstNode != null) { FocusNode(firstNode); }
				}
			}
		}

		/// <summary>
		/// Same walk as SelectPreviousVisibleNode, with one difference: the forward sibling scan
		/// starts after the hidden node rather than at it.
		/// </summary>
		private void SelectNextVisibleNode(bool select)
		{
			if (focusedNode != null)
			{
				if (Nodes.Count != 0)
				{
					int[] path = GetNodePath(focusedNode);
					TreeNodeItem target = null;
					NodeCollection nodes = Nodes;
					for (int i = 0; i < path.Length; i++)
					{
						if (path[i] == -1) { focusedNode = null; target = null; break; }
						TreeNodeItem node = nodes[path[i]];
						if (node.Visible && !node.IsFiltered) { target = node; if (!target.IsExpanded) { break; } else { nodes = target.Nodes; } }
						else
						{
							bool found = false;
							for (int j = path[i] + 1; j < nodes.Count; j++)
							{
								if (nodes[j].Visible && !nodes[j].IsFiltered)
								{
									target = nodes[j];
									found = true;
									break;
								}
							}
							if (found) { break; }
							else
							{
								for (int j = path[i] - 1; j >= 0; j--)
								{
									if (nodes[j].Visible && !nodes[j].IsFiltered)
									{
										target = nodes[j];
										break;
									}
								}
								break;
							}
						}
					}
					if (target != null)
					{
						if (target != focusedNode)
						{
							if (select) { SelectNode(target); }
							FocusNode(target);
						}
					}
					else
					{
						TreeNodeItem firstNode = Nodes.GetFirstNode();
						if (firstNode != null && firstNode.IsFiltered)
						{
							firstNode = firstNode.NextVisibleNode;
						}
						if (firstNode != null)
						{
							if (select) { SelectNode(firstNode); }
							FocusNode(firstNode);
						}
					}
				}
				else { focusedNode = null; }
			}
		}

		/// <summary>
		/// Walks from node up to the root. With makeVisible, hidden nodes become visible; with
		/// expand, collapsed ancestors are expanded (node itself never is). If a needed change is
		/// not allowed, it returns false at once. Changes already made stay in place and the
		/// relayout below is skipped. It returns true when both flags are false.
		/// </summary>
		private bool RevealNode(TreeNodeItem node, bool expand, bool makeVisible)
		{
			if (expand || makeVisible)
			{
				TreeNodeItem current = node;
				bool changed = false;
				while (true)
				{
					if (!current.Visible)
					{
						if (makeVisible)
						{
							current.Visible = true;
							changed = true;
						}
						else { return false; }
					}
					// Only ancestors must be expanded for node to be shown; node's own expanded
					// state is left as it is.
					if (!current.IsExpanded && current != node)
					{
						if (expand)
						{
							current.Expand();
							changed = true;
						}
						else { return false; }
					}
					if (current.Parent != null) { current = current.Parent; }
					else { break; }
				}
				// Lays the tree out immediately with a temporary Graphics. This keeps visibleNodes
				// and the content area current for callers such as SetFocusedNode, which scrolls
				// right after.
				if (changed)
				{
					isLayoutSuspended = false;
					using (Graphics graphics = CreateGraphics())
					{
						PaintTree(graphics);
					}
					InvalidateOnce();
				}
			}
			return true;
		}
		#endregion
		#endregion

		#region Updated

		/// <summary>
		/// Returns the index of the first fully shown row. In Node units scrollOffset.Y already is
		/// that index. In Pixel units the row holding the top edge is found; if it starts above the
		/// edge, the next row is used. Example: scrollOffset.Y=45 and row 2 spans 40..60, so row 2
		/// is cut off and 3 is returned. Returns -1 when the top lies above the first row.
		/// </summary>
		private int GetPageUpIndex(Rectangle bounds)
		{
			if (VerticalScrollUnit == MeasureUnit.Node)
			{
				return scrollOffset.Y;
			}
			else
			{
				int index = FindNodeIndexAt(scrollOffset.Y);
				if (index >= 0)
				{
					TreeNodeItem node = (visibleNodes[index] as TreeNodeItem);
					if (node.LayoutInfo.Bounds.Top < scrollOffset.Y)
					{
						if (index < visibleNodes.Count - 1)
						{
							return index + 1;
						}
						else { return index; }
					}
					else { return index; }
				}
				else { return -1; }
			}
		}

		/// <summary>
		/// Returns the index of the last fully shown row. In Node units the pixel top of the top
		/// row plus the view height gives the bottom edge. The row at that edge, or ending exactly
		/// on it, is stepped back by one. Example: height 100, scroll 0, bottoms 30,60,90,120: the
		/// edge 100 falls in row 3, so 2 is returned. Past the last row, the last index is
		/// returned.
		/// </summary>
		private int GetPageDownIndex(Rectangle bounds)
		{
			if (VerticalScrollUnit == MeasureUnit.Node)
			{
				TreeNodeItem topNode = (visibleNodes[scrollOffset.Y] as TreeNodeItem);
				int bottom = bounds.Height + topNode.LayoutInfo.Bounds.Top;
				int index = FindNodeIndexAt(bottom);
				if (index >= 0)
				{
					TreeNodeItem bottomNode = (visibleNodes[index] as TreeNodeItem);
					Rectangle nodeBounds = bottomNode.LayoutInfo.Bounds;
					if (nodeBounds.Bottom >= bottom)
					{
						if (index > 0)
						{
							return index - 1;
						}
						else { return index; }
					}
					else { return index; }
				}
				else
				{
					return visibleNodes.Count - 1;
				}
			}
			else
			{
				int bottom = bounds.Height + scrollOffset.Y;
				int index = FindNodeIndexAt(bottom);
				if (index >= 0)
				{
					TreeNodeItem node = (visibleNodes[index] as TreeNodeItem);
					if (node.LayoutInfo.Bounds.Bottom >= bottom)
					{
						if (index > 0)
						{
							return index - 1;
						}
						else { return index; }
					}
					else { return index; }
				}
				else { return visibleNodes.Count - 1; }
			}
		}

		/// <summary>
		/// Walks back from index, subtracting row heights from the view height, and stops at the
		/// earliest row for which the total still leaves room. Example: height 100, rows of 30,
		/// index 5: 70, then 40 (index 4), 10 (index 3), then -20 stops, so 3 is returned (rows
		/// 3..5, 90 pixels).
		/// </summary>
		private int GetPageStartIndex(int index, Rectangle bounds)
		{
			int t = bounds.Height;
			TreeNodeItem node = (visibleNodes[index] as TreeNodeItem);
			t = t - node.LayoutInfo.Bounds.Height;
			while (t > 0 && index > 0)
			{
				node = (visibleNodes[index - 1] as TreeNodeItem);
				t = t - node.LayoutInfo.Bounds.Height;
				if (t > 0)
				{
					index--;
				}
			}
			return index;
		}

		/// <summary>
		/// Like GetPageStartIndex, but the start row's own height is not subtracted. Example:
		/// height 100, rows of 30, start at 5: remaining 70, 40, 10, then -20, giving index 2.
		/// Returns null when startNode is not in visibleNodes.
		/// </summary>
		private TreeNodeItem GetNodePageUp(TreeNodeItem startNode, Rectangle bounds)
		{
			int index = visibleNodes.IndexOf(startNode);
			if (index == -1) { return null; }
			else
			{
				int t = bounds.Height;
				TreeNodeItem node;
				while (t > 0 && index > 0)
				{
					node = (visibleNodes[index - 1] as TreeNodeItem);
					t = t - node.LayoutInfo.Bounds.Height;
					if (t > 0)
					{
						index--;
					}
				}
				return visibleNodes[index] as TreeNodeItem;
			}
		}

		/// <summary>
		/// Mirror of GetNodePageUp moving down. It stops before the row that would use up the
		/// height, or at the last row.
		/// </summary>
		private TreeNodeItem GetNodePageDown(TreeNodeItem startNode, Rectangle bounds)
		{
			int index = visibleNodes.IndexOf(startNode);
			if (index == -1) { return null; }
			else
			{
				int t = bounds.Height;
				TreeNodeItem node;
				while (t > 0 && index < visibleNodes.Count - 1)
				{
					node = (visibleNodes[index + 1] as TreeNodeItem);
					t = t - node.LayoutInfo.Bounds.Height;
					if (t > 0)
					{
						index++;
					}
				}
				return visibleNodes[index] as TreeNodeItem;
			}
		}

		/// <summary>
		/// Moves to the previous row in display order (PrevVisibleNode), or to the first root node
		/// when nothing has focus. Control moves only the focus; otherwise SelectNode applies Shift
		/// as a range extension. Returns true in every case.
		/// </summary>
		private bool SelectPreviousSibling(bool shift, bool control)
		{
			TreeNodeItem target = null;
			if (focusedNode != null)
			{
				target = focusedNode.PrevVisibleNode;
			}
			else { target = Nodes.GetFirstNode(); }
			if (target != null)
			{
				if (control) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		/// <summary>
		/// Mirror of SelectPreviousSibling using NextVisibleNode.
		/// </summary>
		private bool SelectNextSibling(bool shift, bool control)
		{
			TreeNodeItem target = null;
			if (focusedNode != null)
			{
				target = focusedNode.NextVisibleNode;
			}
			else { target = Nodes.GetFirstNode(); }
			if (target != null)
			{
				if (control) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		/// <summary>
		/// Acts only without modifier keys. An expanded focused node collapses if its controller
		/// allows it. A collapsed one passes focus to its parent: focus alone in FocusOnly mode,
		/// otherwise the parent becomes the only selection. A root node with no parent does
		/// nothing.
		/// </summary>
		private bool CollapseOrSelectParent( bool shift, bool control)
		{
			if (!shift && !control && focusedNode != null)
			{
				if (focusedNode.IsExpanded)
				{
					if (focusedNode.Controller.CanCollapse(this, focusedNode, true, false))
					{
						focusedNode.Collapse();
					}
				}
				else
				{
					TreeNodeItem target = focusedNode.Parent;
					if (target != null)
					{
						if (activationMode == ActivationMode.FocusOnly)
						{
							FocusNode(target);
						}
						else
						{
							SelectNodeOnly(target);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Mirror of CollapseOrSelectParent: a collapsed focused node expands if its controller
		/// allows it. An expanded one moves to its first child.
		/// </summary>
		private bool ExpandOrSelectChild(bool shift, bool control)
		{
			if (!shift && !control && focusedNode != null)
			{
				if (!focusedNode.IsExpanded)
				{
					if (focusedNode.Controller.CanExpand(this, focusedNode, true, false))
					{
						focusedNode.Expand();
					}
				}
				else
				{
					TreeNodeItem target = focusedNode.Nodes.GetFirstNode();
					if (target != null)
					{
						if (activationMode == ActivationMode.FocusOnly)
						{
							FocusNode(target);
						}
						else
						{
							SelectNodeOnly(target);
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Control or FocusOnly mode moves only the focus; otherwise the first root node is
		/// selected with the given modifiers.
		/// </summary>
		private bool SelectFirstNode( bool shift, bool control)
		{
			TreeNodeItem target = Nodes.GetFirstNode();
			if (target != null)
			{
				if (control || activationMode == ActivationMode.FocusOnly) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		private bool SelectLastNode( bool shift, bool control)
		{
			TreeNodeItem target = Nodes.GetLastNode();
			if (target != null)
			{
				if (control || activationMode == ActivationMode.FocusOnly) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		/// <summary>
		/// If the focused row is below the first fully shown row, it jumps to that row. If it is
		/// already at or above it, the target is one page up from the focused row via
		/// GetNodePageUp. With no focus, it goes to the first root node.
		/// </summary>
		private bool SelectPageUp( bool shift, bool control)
		{
			TreeNodeItem target = null;
			if (focusedNode != null)
			{
				int pageIndex = GetPageUpIndex(contentArea);
				if (pageIndex >= 0)
				{
					if (visibleNodes.IndexOf(focusedNode) > pageIndex)
					{
						target = visibleNodes[pageIndex] as TreeNodeItem;
					}
					else
					{
						target = GetNodePageUp(focusedNode, contentArea);
					}
				}
			}
			else { target = Nodes.GetFirstNode(); }
			if (target != null)
			{
				if (control || activationMode == ActivationMode.FocusOnly) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		/// <summary>
		/// If the focused row is above the last fully shown row, it jumps there. Otherwise it moves
		/// one page down via GetNodePageDown. With no focus, it goes to the last root node.
		/// </summary>
		private bool SelectPageDown( bool shift, bool control)
		{
			TreeNodeItem target = null;
			if (focusedNode != null)
			{
				int pageIndex = GetPageDownIndex(contentArea);
				if (pageIndex >= 0)
				{
					if (visibleNodes.IndexOf(focusedNode) < pageIndex)
					{
						target = visibleNodes[pageIndex] as TreeNodeItem;
					}
					else
					{
						target = GetNodePageDown(focusedNode, contentArea);
					}
				}
			}
			else { target = Nodes.GetLastNode(); }
			if (target != null)
			{
				if (control || activationMode == ActivationMode.FocusOnly) { FocusNode(target); }
				else
				{
					SelectNode(target, shift, control);
				}
			}
			return true;
		}

		/// <summary>
		/// Expands the focused node only when it is collapsed and its controller permits it;
		/// returns true in every case.
		/// </summary>
		private bool ExpandCurrent()
		{
			if (focusedNode != null && !focusedNode.IsExpanded && focusedNode.Controller.CanExpand(this, focusedNode, true, false))
			{
				focusedNode.Expand();
			}
			return true;
		}

		/// <summary>
		/// Collapses the focused node only when it is expanded and its controller permits it;
		/// returns true in every case.
		/// </summary>
		private bool CollapseCurrent()
		{
			if (focusedNode != null && focusedNode.IsExpanded && focusedNode.Controller.CanCollapse(this, focusedNode, true, false))
			{
				focusedNode.Collapse();
			}
			return true;
		}
		#endregion        

		#region Updated 2
        /// <summary>
        /// True only when both the button theme and the check theme report themed drawing.
        /// </summary>
        internal bool IsThemed
        {
            get
            {
                return buttonTheme.IsThemed && checkTheme.IsThemed;
            }
        }
        internal App.Ui.Rendering.ColorScheme ThemeManager
        {
            get
            {
                return themeCache;
            }
        }
        internal Size ContentSize
        {
            get
            {
                return contentSize;
            }
        }
        /// <summary>
        /// Draws the expand/collapse glyph with the button theme, first moving bounds from layout
        /// coordinates to control coordinates. When themes are off it draws nothing.
        /// </summary>
        internal void DrawToggleButton(Graphics graphics, Rectangle bounds, bool expanded)
        {
            if (IsThemed)
            {
                bounds = ToContentRect(bounds);
                App.Ui.Win32.ToggleState state;
                if (expanded)
                {
                    state = App.Ui.Win32.ToggleState.Open;
                }
                else
                {
                    state = App.Ui.Win32.ToggleState.Closed;
                }
                buttonTheme.DrawThemeBackground(graphics, bounds, 2, (int)state);
            }
        }
        /// <summary>
        /// Maps the check state and the enabled flag to one of six theme states. Any CheckState
        /// value other than Checked or Indeterminate falls through to the unchecked states.
        /// </summary>
        internal void DrawCheckBox(Graphics graphics, Rectangle bounds, CheckState checkState, CheckHitArea style, bool enabled)
        {
            if (IsThemed)
            {
                bounds = ToContentRect(bounds);
                App.Ui.Win32.CheckButtonState state;
                App.Ui.Win32.CheckPart part;
                // Only CheckHitArea.RadioButton draws a radio button. Every other style draws a check
                // box.
                if (style != CheckHitArea.RadioButton)
                {
                    part = App.Ui.Win32.CheckPart.Checkbox;
                }
                else
                {
                    part = App.Ui.Win32.CheckPart.Radio;
                }
                switch (checkState)
                {
                    case CheckState.Checked:
                        if (enabled)
                        {
                            state = App.Ui.Win32.CheckButtonState.CheckedEnabled;
                        }
                        else
                        {
                            state = App.Ui.Win32.CheckButtonState.CheckedDisabled;
                        }
                        break;
                    case CheckState.Indeterminate:
                        if (enabled)
                        {
                            state = App.Ui.Win32.CheckButtonState.MixedEnabled;
                        }
                        else
                        {
                            state = App.Ui.Win32.CheckButtonState.MixedDisabled;
                        }
                        break;
                    case CheckState.Unchecked:
                    default:
                        if (enabled)
                        {
                            state = App.Ui.Win32.CheckButtonState.UncheckedEnabled;
                        }
                        else
                        {
                            state = App.Ui.Win32.CheckButtonState.UncheckedDisabled;
                        }
                        break;
                }
                checkTheme.DrawThemeBackground(graphics, bounds, (int)part, (int)state);
            }
        }

        /// <summary>
        /// Created on first use from ImageBoxLineColor. Every caller gets the same instance until
        /// DisposeLinePens disposes it.
        /// </summary>
        internal Pen GetLinePen()
		{
			if (linePen == null)
			{
				linePen = new Pen(ImageBoxLineColor);
			}
			return linePen;
		}
		/// <summary>
		/// Lazily built from ImageBoxColumnBackColor and shared until DisposeLinePens clears it.
		/// </summary>
		internal Brush GetTextBrush()
		{
			if (textBrush == null)
			{
				textBrush = new SolidBrush(ImageBoxColumnBackColor);
			}
			return textBrush;
		}
		/// <summary>
		/// Shared brush in BorderColor (BorderLineColor), cleared by DisposeSelectionBrushes.
		/// </summary>
		internal Brush GetBorderBrush()
		{
			if (borderBrush == null)
			{
				borderBrush = new SolidBrush(BorderColor);
			}
			return borderBrush;
		}
		/// <summary>
		/// Shared brush in SelectedColor, cleared by DisposeSelectionBrushes.
		/// </summary>
		internal Brush GetSelectedBrush()
		{
			if (selectedBrushValue == null)
			{
 				selectedBrushValue = new SolidBrush(SelectedColor);
			}
			return selectedBrushValue;
		}
		/// <summary>
		/// Shared brush in HoverColor, which is HotTrackColor, cleared by DisposeSelectionBrushes.
		/// </summary>
		internal Brush GetHoverBrush()
		{
			if (hoverBrushValue == null)
			{
				hoverBrushValue = new SolidBrush(HoverColor);
			}
			return hoverBrushValue;
		}

		/// <summary>
		/// Fills the light and dark edge colours for five gradient modes; for example, Raised2
		/// gives Light(base) and Dark(base). Any other mode leaves both ref arguments as the caller
		/// passed them, so callers must set them beforehand.
		/// </summary>
		internal void GetEdgeColors(GradientColorMode mode, Color baseColor, ref Color lightColor, ref Color darkColor)
		{
			switch (mode)
			{
				case GradientColorMode.Flat2:
					lightColor = ControlPaint.Light(baseColor);
					darkColor = baseColor;
					break;
				case GradientColorMode.Raised2:
					lightColor = ControlPaint.Light(baseColor);
					darkColor = ControlPaint.Dark(baseColor);
					break;
				case GradientColorMode.Sunken2:
					lightColor = ControlPaint.Light(baseColor);
					darkColor = ControlPaint.DarkDark(baseColor);
					break;
				case GradientColorMode.LightFlat:
					lightColor = ControlPaint.LightLight(baseColor);
					darkColor = baseColor;
					break;
				case GradientColorMode.Etched2:
					lightColor = ControlPaint.LightLight(baseColor);
					darkColor = ControlPaint.DarkDark(baseColor);
					break;
			}
		}

		/// <summary>
		/// Maps a layout point to control coordinates: adds the content area origin, then removes
		/// the scroll offset. In Pixel units the offset is in pixels. In Node units scrollOffset.Y
		/// is a row index, so the shift is that row's top. Example: origin (2,2), pixel scroll
		/// (0,50), point (10,70) gives (12,22). With no rows in Node units, only the origin is
		/// added.
		/// </summary>
		internal Point ToContentPoint(Point point)
		{
			point.Offset(contentArea.X, contentArea.Y);
			if (VerticalScrollUnit == MeasureUnit.Pixel)
			{
				point.Offset(-scrollOffset.X, -scrollOffset.Y);
			}
			else
			{
				if (visibleNodes.Count > 0)
				{
					TreeNodeItem topNode = visibleNodes[scrollOffset.Y] as TreeNodeItem;
					point.Offset(-scrollOffset.X, -topNode.LayoutInfo.Bounds.Top);
				}
			}
			return point;
		}
		/// <summary>
		/// Inverse of ToContentPoint: adds the scroll offset back and removes the content origin.
		/// Example: origin (2,2), pixel scroll (0,50), (12,22) gives (10,70).
		/// </summary>
		internal Point ToClientPoint(Point point)
		{
			if (VerticalScrollUnit == MeasureUnit.Pixel)
			{
				point.Offset(scrollOffset.X, scrollOffset.Y);
			}
			else
			{
				if (visibleNodes.Count > 0)
				{
					TreeNodeItem topNode = visibleNodes[scrollOffset.Y] as TreeNodeItem;
					point.Offset(scrollOffset.X, topNode.LayoutInfo.Bounds.Top);
				}
			}
			point.Offset(-contentArea.X, -contentArea.Y);
			return point;
		}
		/// <summary>
		/// Rectangle form of ToContentPoint; only the position moves, the size is kept.
		/// </summary>
		internal Rectangle ToContentRect(Rectangle bounds)
		{
			bounds.Offset(contentArea.X, contentArea.Y);
			if (VerticalScrollUnit == MeasureUnit.Pixel)
			{
				bounds.Offset(-scrollOffset.X, -scrollOffset.Y);
			}
			else
			{
				if (visibleNodes.Count > 0)
				{
					TreeNodeItem topNode = (visibleNodes[scrollOffset.Y] as TreeNodeItem);
					bounds.Offset(-scrollOffset.X, -topNode.LayoutInfo.Bounds.Top);
				}
			}
			return bounds;
		}
		/// <summary>
		/// Rectangle form of ToClientPoint.
		/// </summary>
		internal Rectangle ToClientRect(Rectangle bounds)
		{
			if (VerticalScrollUnit == MeasureUnit.Pixel)
			{
				bounds.Offset(scrollOffset.X, scrollOffset.Y);
			}
			else
			{
				if (visibleNodes.Count > 0)
				{
					TreeNodeItem topNode = (visibleNodes[scrollOffset.Y] as TreeNodeItem);
					bounds.Offset(scrollOffset.X, topNode.LayoutInfo.Bounds.Top);
				}
			}
			bounds.Offset(-contentArea.X, -contentArea.Y);
			return bounds;
		}

		/// <summary>
		/// Takes a point in control coordinates. The row is found first, then the point's layout X
		/// must lie within the node's bounds (both ends inclusive), so clicks beside a narrow node
		/// return null.
		/// </summary>
		internal TreeNodeItem GetNodeAt(Point point)
		{
			TreeNodeItem node = GetNodeAtY(point.Y);
			if (node != null)
			{
				Point clientPoint = ToClientPoint(point);
				if (clientPoint.X < node.LayoutInfo.Bounds.Left || clientPoint.X > node.LayoutInfo.Bounds.Right)
				{
					node = null;
				}
			}
			return node;
		}

		/// <summary>
		/// Binary search over visibleNodes for the first row whose bottom is at or below y.
		/// Example: bottoms 20,40,60 and y=35: middle 1 (40) sets high to 1, middle 0 (20) sets low
		/// to 1, so 1 is returned. Returns -1 when y is above the first row or below the last, and
		/// 0 when the list is empty.
		/// </summary>
		internal int FindNodeIndexAt(int y)
		{
			if (visibleNodes.Count == 0)
			{
				return 0;
			}
			else if (y < (visibleNodes[0] as TreeNodeItem).LayoutInfo.Bounds.Top)
			{
				return -1;
			}
			else
			{
				int low = 0;
				int high = visibleNodes.Count - 1;
				int middle;
				int bottom;
				while (true)
				{
					middle = low + (high - low) / 2;
					bottom = (visibleNodes[middle] as TreeNodeItem).LayoutInfo.Bounds.Bottom;
					if (low == high)
					{
						if (bottom < y)
						{
							return -1;
						}
						else
						{
							return high;
						}
					}
					else
					{
						if (bottom < y)
						{
							low = middle + 1;
						}
						else
						{
							high = middle;
						}
					}
				}
			}
		}

		internal int IndexOfNode(TreeNodeItem node)
		{
			return visibleNodes.IndexOf(node);
		}

		/// <summary>
		/// Takes a control-coordinate y. It returns null outside the client area and maps y into
		/// layout coordinates. The row found must contain y between its top and bottom inclusive,
		/// so a y in a gap between rows also returns null.
		/// </summary>
		internal TreeNodeItem GetNodeAtY(int Y)
		{
			if (Y < clientArea.Top || Y > clientArea.Bottom)
			{
				return null;
			}
			else
			{
				Point point = ToClientPoint(new Point(0, Y));
				int index = FindNodeIndexAt(point.Y);
				if (index < 0 || index >= visibleNodes.Count)
				{
					return null;
				}
				else
				{
					TreeNodeItem node = visibleNodes[index] as TreeNodeItem;
					if (point.Y >= node.LayoutInfo.Bounds.Top)
					{
						if (point.Y <= node.LayoutInfo.Bounds.Bottom)
						{
							return node;
						}
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Makes the next RebuildVisibleNodes drop every node's cached layout before laying out
		/// again.
		/// </summary>
		internal void MarkForRebuild()
		{
			needsRebuild = true;
			RefreshView();
		}

		private void RefreshFocusedNode() {
			if (focusedNode!=null) {
			    InvalidateNode(focusedNode);
			}
		}
		#endregion
		#region Updated 3

        /// <summary>
        /// Compares against the first shown row in visibleNodes, not the first node in collection
        /// order; false when nothing is laid out.
        /// </summary>
        internal bool IsFirstNode(TreeNodeItem node) {
			if (visibleNodes.Count==0){
				return false;
			} else {
				return visibleNodes[0] as TreeNodeItem==node;
			}
		}

		/// <summary>
		/// Same as IsFirstNode for the last shown row.
		/// </summary>
		internal bool IsLastNode(TreeNodeItem node) {
			if (visibleNodes.Count==0){
				return false;
			} else {
				return visibleNodes[visibleNodes.Count-1] as TreeNodeItem==node;
			}
		}

        /// <summary>
        /// Checks only the ancestors: each must be visible and expanded. The node's own Visible and
        /// IsFiltered are not checked. Root nodes always count as showing; null does not.
        /// </summary>
        internal bool IsNodeShowing(TreeNodeItem node) {
            if (node == null) {
                return false;
            }
            else {
                TreeNodeItem parent = node.Parent;
                while (parent != null) {
                    if (!parent.Visible || !parent.IsExpanded) {
                        return false;
                    }
                    else {
                        parent = parent.Parent;
                    }
                }
            }
            return true;
        }
		#endregion
        #region Updated 4
        /// <summary>
        /// Adds node to the selection or removes it, if its controller allows selection. Adding
        /// also goes through RaiseBeforeSelect. The anchor moves to node only in that case, but
        /// focus moves either way. The after events fire once focus has moved. The table uses the
        /// node as both key and value.
        /// </summary>
        private void ToggleNodeSelection(TreeNodeItem node) {
            bool added = false;
            bool removed = false;
            if (node.Controller.CanSelect(this, node)) {
                if (!selectedNodes.ContainsKey(node)) {
                    if (RaiseBeforeSelect(node)) {
                        selectedNodes.Add(node, node); added = true;
                    }
                }
                else {
                    selectedNodes.Remove(node); removed = true;
                }
                anchorNode = node;
                InvalidateNode(node);
            }
            FocusNode(node);
            if (added) { RaiseAfterSelect(node); }
            if (removed) { RaiseAfterDeselect(node); }
        }

        /// <summary>
        /// Replaces the selection with the display-order range between the anchor and node. Both
        /// paths are compared to find which comes first, and the walk follows NextVisibleNode from
        /// the earlier to the later. Example: anchor [0,1] and node [2] walks from the anchor down
        /// to node. Rows already selected skip NodeSelecting. If the end is never reached, the walk
        /// runs to the last row.
        /// </summary>
        private void ExtendSelectionTo(TreeNodeItem node) {
            if (anchorNode != null) {
                if (IsNodeShowing(anchorNode)) {
                    if (anchorNode == node) {
                        SelectNodeOnly(node);
                        FocusNode(node);
                    }
                    else {
                        Hashtable previousSelection = selectedNodes.Clone() as Hashtable;
                        ClearSelection();
                        int[] anchorPath = GetNodePath(anchorNode);
                        int[] targetPath = GetNodePath(node);
                        TreeNodeItem current;
                        TreeNodeItem last;
                        if (IsPathBefore(anchorPath, targetPath)) {
                            current = anchorNode;
                            last = node;
                        }
                        else {
                            current = node;
                            last = anchorNode;
                        }
                        bool reachedLast = false;
                        ArrayList newlySelected = new ArrayList();
                        // reachedLast is set when current becomes the end node; the next pass
                        // processes that node and then breaks, so both ends are included.
                        do {
                            bool wasSelected = previousSelection.ContainsKey(current);
                            if (current.Controller.CanSelect(this, current)) {
                                if (wasSelected || RaiseBeforeSelect(current)) {
                                    selectedNodes.Add(current, current);
                                    InvalidateNode(current);
                                    if (!wasSelected) { newlySelected.Add(current); }
                                }
                            }
                            if (reachedLast) { break; }
                            current = current.NextVisibleNode;
                            if (current == last) { reachedLast = true; }
                        } while (current != null);
                        FocusNode(node);
                        // Events fire only after the whole range is built and focus has moved:
                        // deselect for old rows left out, select for rows newly added.
                        foreach (TreeNodeItem oldNode in previousSelection.Keys) {
                            if (!selectedNodes.Contains(oldNode)) {
                                RaiseAfterDeselect(oldNode);
                            }
                        }
                        foreach (TreeNodeItem newNode in newlySelected) {
                            RaiseAfterSelect(newNode);
                        }
                    }
                }
                else {
                    // An anchor hidden by a collapse no longer counts; the code below then falls
                    // back to toggling node.
                    anchorNode = null;
                }
            }
            if (anchorNode == null) { ToggleNodeSelection(node); }
        }

        /// <summary>
        /// Makes node the only selection. The old table is copied before clearing so the dropped
        /// nodes can be reported afterwards. changed is true when node was not selected before, or
        /// was selected but not focused. When neither holds, focus is not touched and NodeSelected
        /// is not raised. The anchor moves only if node is actually selected.
        /// </summary>
        private void SelectNodeOnly(TreeNodeItem node) {
            bool changed = false;
            bool wasSelected = selectedNodes.ContainsKey(node);
            Hashtable previousSelection = selectedNodes.Clone() as Hashtable;
            ClearSelection();
            if (node.Controller.CanSelect(this, node)) {
                if (wasSelected || RaiseBeforeSelect(node)) {
                    selectedNodes.Add(node, node);
                    anchorNode = node;
                    InvalidateNode(node);
                    if (!wasSelected) { changed = true; }
                    else if (focusedNode != node) { changed = true; }
                }
            }
            if (changed) { FocusNode(node); }
            foreach (TreeNodeItem selected in selectedNodes.Keys) {
                previousSelection.Remove(selected);
            }
            if (previousSelection.Count > 0) {
                foreach (TreeNodeItem deselected in previousSelection.Keys) {
                    RaiseAfterDeselect(deselected);
                }
            }
            if (changed) { RaiseAfterSelect(node); }
        }

        /// <summary>
        /// Builds the root-first list of indices leading to node. Example: the third child of the
        /// second root gives [1,2].
        /// </summary>
        private int[] GetNodePath(TreeNodeItem node) {
            ArrayList indices = new ArrayList();
            while (node != null) {
                indices.Insert(0, node.Index);
                node = node.Parent;
            }
            int[] path = new int[indices.Count];
            for (int i = 0; i < indices.Count; i++) {
                path[i] = (int)indices[i];
            }
            return path;
        }

        /// <summary>
        /// Lexicographic comparison of two paths, where an ancestor comes before its descendants.
        /// Example: [1,2] is before [1,2,0], and [1,3] is not before [1,2,5]. Equal paths return
        /// false.
        /// </summary>
        private bool IsPathBefore(int[] first, int[] second) {
            int length = first.Length < second.Length ? first.Length : second.Length;
            for (int i = 0; i < length; i++) {
                if (first[i] < second[i]) { return true; }
                else if (first[i] > second[i]) { return false; }
            }
            if (first.Length < second.Length) { return true; }
            else { return false; }
        }
        #endregion        

    		#region Defaults
		/// <summary>
		/// Border-related defaults, in the same order InitializeResources uses.
		/// </summary>
		private void ResetBorderDefaults()
		{
			ResetBackColor();
			ResetBorderStyle();
			ResetBorderLineColor();
			ResetBorderPadding();
		}

		/// <summary>
		/// Connecting-line defaults.
		/// </summary>
		private void ResetLineDefaults()
		{
			ResetLineColor();
			ResetLineWidth();
			ResetLineStyle();
			ResetLineDisplayMode();
			ResetLinesColumnWidth();
		}

		/// <summary>
		/// Expand-box defaults.
		/// </summary>
		private void ResetBoxDefaults()
		{
			ResetBoxLength();
			ResetBoxDrawingMode();
			ResetBoxSignColor();
			ResetBoxBorderColor();
			ResetBoxFillColor();
			ResetBoxDisplayMode();
			ResetShowBoxWithoutChildren();
		}

		/// <summary>
		/// Check box defaults.
		/// </summary>
		private void ResetCheckDefaults()
		{
			ResetCheckStyle();
			ResetCheckSize();
			ResetCheckGap();
			ResetCheckImageGap();
			ResetCheckBorderWidth();
			ResetCheckDrawingMode();
			ResetCheckBorderColor();
			ResetCheckInteriorColor();
			ResetCheckHotInteriorColor();
			ResetCheckTickColor();
			ResetCheckHotTickColor();
			ResetCheckMixedColor();
			ResetCheckHotMixedColor();
		}

		/// <summary>
		/// Calls InitializeScrollBars first, which creates and adds a new pair of scroll bars and a
		/// corner panel each time this runs, then resets the scrolling properties.
		/// </summary>
		private void ResetScrollDefaults()
		{
			InitializeScrollBars();
			ResetVerticalScrollBarVisibility();
			ResetHorizontalScrollBarVisibility();
			ResetVerticalScrollUnit();
			ResetMouseWheelScrolling();
			ResetSmallScrollChange();
			ResetLargeScrollChange();
		}

		/// <summary>
		/// The group and image box properties, in the order InitializeResources resets them.
		/// </summary>
		private void ResetGroupDefaults()
		{
			ResetGroupFont();
			ResetShowGroupArrows();
			ResetGroupChildLeftPadding();
			ResetGroupChildTopPadding();
			ResetGroupChildBottomPadding();
			ResetGroupBackColor();
			ResetGroupForeColor();
			ResetGroupLineColor();
			ResetGroupHotTrackBackColor();
			ResetGroupHotTrackForeColor();
			ResetGroupHotFontStyle();
			ResetUseGroupHotFontStyle();
			ResetGroupSelectedBackColor();
			ResetGroupSelectedInactiveBackColor();
			ResetGroupSelectedForeColor();
			ResetGroupSelectedFontStyle();
			ResetUseGroupSelectedFontStyle();
			ResetGroupGradientColorMode();
			ResetGroupGradientDirection();
			ResetGroupBackgroundGradient();
			ResetGroupLeftPadding();
			ResetGroupHeightPadding();
			ResetGroupHotTrack();
			ResetGroupBorders();
			ResetGroupClickExpandAction();
			ResetGroupDoubleClickExpandAction();
			ResetCollapseOthersOnGroupExpand();
			ResetFillSpareSpace();
			ResetShowGroupImageBox();
			ResetShowImageBoxColumn();
			ResetImageBoxWidth();
			ResetImageBoxGap();
			ResetShowImageBoxBorder();
			ResetImageBoxLineColor();
			ResetImageBoxBackColor();
			ResetImageBoxSelectedBackColor();
			ResetImageBoxColumnBackColor();
			ResetGroupBackgroundGradientImageBox();
			ResetImageBoxGradientDirection();
			ResetImageBoxGradientColorMode();
			ResetGroupTextRenderingHint();
			ResetAllowGroupSelection();
			ResetGroupExpandOnDragHover();
		}

		/// <summary>
		/// The controllers and node properties, in the order InitializeResources resets them.
		/// </summary>
		private void ResetNodeDefaults()
		{
			ResetViewControllers();
			ResetSelectionMode();
			ResetIndicatorDisplay();
			ResetNodeVerticalGap();
			ResetMinNodeHeight();
			ResetMaxNodeHeight();
			ResetTextRenderingHint();
			ResetNodeForeColor();
			ResetNodeBackColor();
			ResetHotTrackForeColor();
			ResetSelectedForeColor();
			ResetSelectedInactiveForeColor();
			ResetSelectedColor();
			ResetSelectedInactiveColor();
			ResetHotTrackColor();
			ResetNodeHotFontStyle();
			ResetNodeSelectedFontStyle();
			ResetNodeClickExpandAction();
			ResetNodeDoubleClickExpandAction();
			ResetCollapseOthersOnNodeExpand();
			ResetFullRowSelect();
			ResetAllowNodeSelection();
			ResetAllowNodeExpansion();
			ResetNodeExpandOnDragHover();
			ResetAllowNodeLabelEdit();
		}
		#endregion

		#region Selection and focus
		/// <summary>
		/// Gets and sets how many nodes can be selected at once.
		/// </summary>
		[Category("Nodes")]
		[DefaultValue(typeof(NodeSelectionMode), "Multiple")]
		public NodeSelectionMode SelectionMode
		{
			// Setting the same value does nothing. A real change drops the whole selection without
			// deselect events and repaints.
			get { return selectionMode; }
			set
			{
				if (selectionMode != value)
				{
					selectionMode = value;
					ClearSelection();
					OnSelectionChanged();
				}
			}
		}

		public void ResetSelectionMode()
		{
			// Matches the DefaultValue attribute on SelectionMode.
			SelectionMode = NodeSelectionMode.Multiple;
		}

		[Browsable(false)]
		public int SelectedNodeCount
		{
			get { return selectedNodes.Count; }
		}

		[Browsable(false)]
		public int SelectionCount
		{
			get { return SelectedNodeCount; }
		}

		internal bool IsNodeSelected(TreeNodeItem node)
		{
			return selectedNodes.ContainsKey(node);
		}

		/// <summary>
		/// Selects node as a click with the current modifier keys does.
		/// </summary>
		public void SelectNode(TreeNodeItem node)
		{
			// Reads Control.ModifierKeys at the moment of the call, so the result depends on which
			// keys are held while it runs.
			SelectNode(node, (ModifierKeys & Keys.Shift) != 0, (ModifierKeys & Keys.Control) != 0);
		}

		/// <summary>
		/// With Multiple selection, Control toggles the node and Shift extends the selection from
		/// the anchor; otherwise the node becomes the only selection.
		/// </summary>
		public void SelectNode(TreeNodeItem node, bool shift, bool control)
		{
			// None only moves focus. Control is tested before Shift, so Control+Shift toggles
			// rather than extends. Any other combination selects node alone.
			if (SelectionMode == NodeSelectionMode.None)
				FocusNode(node);
			else if (SelectionMode == NodeSelectionMode.Multiple && control)
				ToggleNodeSelection(node);
			else if (SelectionMode == NodeSelectionMode.Multiple && shift)
				ExtendSelectionTo(node);
			else
				SelectNodeOnly(node);
			OnSelectionChanged();
		}

		/// <summary>
		/// A press on a node that is already selected: Control takes it out of the selection,
		/// otherwise only the focus moves to it.
		/// </summary>
		internal void HandleNodeSelection(TreeNodeItem node)
		{
			// Ctrl+press in Multiple mode toggles the node; in all other cases only the focus
			// moves and the selection is kept.
			if (SelectionMode == NodeSelectionMode.Multiple && (ModifierKeys & Keys.Control) != 0)
			{
				ToggleNodeSelection(node);
				OnSelectionChanged();
			}
			else
				FocusNode(node);
		}

		/// <summary>
		/// Changes the table directly, with no events and no anchor change. Adding requires the
		/// controller's permission; removing does not. The row is repainted either way.
		/// </summary>
		internal void SetSelected(TreeNodeItem node, bool selected)
		{
			if (selected && !selectedNodes.ContainsKey(node) && node.Controller.CanSelect(this, node))
				selectedNodes.Add(node, node);
			else if (!selected)
				selectedNodes.Remove(node);
			InvalidateNode(node);
		}

		/// <summary>
		/// Repaints each selected row before emptying the table and raises no events.
		/// SelectNodeOnly and ExtendSelectionTo copy the table first to report the dropped nodes.
		/// </summary>
		private void ClearSelection()
		{
			foreach (TreeNodeItem node in selectedNodes.Keys)
				InvalidateNode(node);
			selectedNodes.Clear();
		}

		private void FocusNode(TreeNodeItem node)
		{
			SetFocusedNode(node);
		}

		/// <summary>
		/// Moves the focus to node and scrolls it into view.
		/// </summary>
		private void SetFocusedNode(TreeNodeItem node)
		{
			if (focusedNode != null)
				InvalidateNode(focusedNode);
			focusedNode = node;
			if (node != null)
			{
				RevealNode(node, true, true);
				ScrollIntoView(node);
				InvalidateNode(node);
			}
		}

		/// <summary>
		/// The argument is ignored; only the focused row is repainted.
		/// </summary>
		internal void RefreshFocusedNode(bool singleSelected)
		{
			RefreshFocusedNode();
		}

		/// <summary>
		/// Takes node out of its collection; the selection is left as it is.
		/// </summary>
		private void DetachNode(TreeNodeItem node)
		{
			if (node.OwnerCollection != null)
				node.OwnerCollection.Remove(node);
		}

		private void OnSelectionChanged()
		{
			InvalidateOnce();
		}

		/// <summary>
		/// Raises NodeSelecting and returns true regardless of what handlers do, so every selection
		/// attempt that reaches here proceeds.
		/// </summary>
		private bool RaiseBeforeSelect(TreeNodeItem node)
		{
			if (NodeSelecting != null)
				NodeSelecting(this, new NodeEventArgs(node));
			return true;
		}

		/// <summary>
		/// Raised only after the selection table and focus already hold the new state.
		/// </summary>
		private void RaiseAfterSelect(TreeNodeItem node)
		{
			if (NodeSelected != null)
				NodeSelected(this, node, null);
		}

		/// <summary>
		/// Only repaints the row; no deselect event is raised.
		/// </summary>
		private void RaiseAfterDeselect(TreeNodeItem node)
		{
			InvalidateNode(node);
		}

		/// <summary>
		/// Needs both a handler and a focused node; the event always carries the focused node.
		/// </summary>
		internal void RaiseNodeDoubleClick()
		{
			if (NodeActivated != null && focusedNode != null)
				NodeActivated(this, new NodeEventArgs(focusedNode));
		}
		#endregion

		#region Expansion
		/// <summary>
		/// Called after a node expanded or collapsed: lays the tree out again, keeps the focus on a
		/// shown node and raises NodeExpanded or NodeCollapsed.
		/// </summary>
		internal void OnNodeCollapsed(TreeNodeItem node)
		{
			// The layout is marked stale first, so the focus check below runs on the node's new
			// expanded state.
			InvalidateLayout();
			if (node.IsExpanded)
			{
				if (NodeExpanded != null)
					NodeExpanded(this, node, null);
			}
			else
			{
				// A collapse can hide the focused node inside the closed branch.
				// EnsureSelectionVisible then moves the focus up to the nearest shown ancestor.
				if (focusedNode != null && !IsNodeShowing(focusedNode))
					EnsureSelectionVisible();
				if (NodeCollapsed != null)
					NodeCollapsed(this, new NodeEventArgs(node));
			}
		}

		/// <summary>
		/// Collapses node, and with all set, every descendant depth-first, so branches stay closed
		/// when reopened later.
		/// </summary>
		internal void CollapseNode(TreeNodeItem node, bool all)
		{
			node.Collapse();
			if (all)
				foreach (TreeNodeItem child in node.Nodes)
					CollapseNode(child, true);
		}

		/// <summary>
		/// After node was hidden, moves the focus onto a node still shown.
		/// </summary>
		internal void EnsureNodeVisible(TreeNodeItem node, bool select)
		{
			if (focusedNode != null && (focusedNode == node || !IsNodeShowing(focusedNode)))
				SelectNextVisibleNode(select);
		}

		/// <summary>
		/// Keeps at most one expanded node in each collection.
		/// </summary>
		private void EnforceCollapseOthersOnNodeExpand()
		{
			EnforceCollapseOthers(Nodes);
		}

		/// <summary>
		/// In each collection, the first expanded node in collection order stays open and every
		/// later one collapses. Example: children A, B and C all expanded leaves only A open.
		/// Children of collapsed nodes are processed too.
		/// </summary>
		private void EnforceCollapseOthers(NodeCollection nodes)
		{
			bool found = false;
			foreach (TreeNodeItem node in nodes)
			{
				if (node.IsExpanded)
				{
					if (found)
						node.Collapse();
					found = true;
				}
				EnforceCollapseOthers(node.Nodes);
			}
		}
		#endregion

		#region Invalidation
		/// <summary>
		/// Lifts any layout suspension and marks the client and content areas stale, so the next
		/// paint runs the full layout pass.
		/// </summary>
		public void InvalidateLayout()
		{
			isLayoutSuspended = false;
			ResetLayoutState();
		}

		/// <summary>
		/// Also makes the next layout drop every node's cached layout info.
		/// </summary>
		private void InvalidateNodeLayout()
		{
			needsRebuild = true;
			InvalidateLayout();
		}

		private void InvalidateNodeSize()
		{
			InvalidateNodeLayout();
		}

		private void RefreshView()
		{
			InvalidateLayout();
		}

		/// <summary>
		/// With immediate set, Control.Update paints the pending invalid region before returning.
		/// </summary>
		internal void RefreshLayout(bool immediate)
		{
			InvalidateLayout();
			if (immediate)
				Update();
		}

		private void RepaintView()
		{
			Invalidate();
		}

		private void RefreshDrawing()
		{
			Invalidate();
		}

		/// <summary>
		/// Drops all cached drawing objects and then forces a full node relayout.
		/// </summary>
		private void UpdateAll()
		{
			ClearDrawingCache();
			InvalidateNodeLayout();
		}

		private void UpdateScrollbars()
		{
			ResetLayoutState();
		}

		private void UpdateBorders()
		{
			ResetLayoutState();
		}

		/// <summary>
		/// Drops every cached pen, brush and font, so they are made again in the new colours.
		/// </summary>
		private void ClearDrawingCache()
		{
			DisposeBasePens();
			DisposeStatePens();
			DisposeLinePens();
			DisposeSelectionBrushes();
			// Every value in drawingCache is a font, pen or brush made by GetBoldFont, CachedBrush
			// or CachedPen, so each is disposed before the cache is emptied.
			foreach (IDisposable item in drawingCache.Values)
				item.Dispose();
			drawingCache.Clear();
			Invalidate();
		}

		/// <summary>
		/// Each of these colour or font changes rebuilds every cached drawing object, not just the
		/// ones it affects.
		/// </summary>
		private void UpdateLinesCache() { ClearDrawingCache(); }
		private void UpdateCheckColorCache() { ClearDrawingCache(); }
		private void UpdateBorderColors() { ClearDrawingCache(); }
		private void UpdateCachedLookAndFeel() { ClearDrawingCache(); }
		private void UpdateGroupHotFont() { ClearDrawingCache(); }
		private void UpdateGroupSelectedFont() { ClearDrawingCache(); }

		private void InvalidateNode(TreeNodeItem node)
		{
			InvalidateNode(node, false);
		}

		/// <summary>
		/// Repaints the row of node; with layout, lays the tree out again first.
		/// </summary>
		private void InvalidateNode(TreeNodeItem node, bool layout)
		{
			// Whenever layout is not suspended, or a relayout is asked for, the whole layout is
			// marked stale. Only a suspended layout gets a single-row repaint.
			if (layout || !isLayoutSuspended)
				InvalidateLayout();
			else
			{
				// The row is repainted across the full content width from the node's top in
				// control coordinates. One extra pixel covers the bottom line, which the hit tests
				// treat as part of the row.
				Rectangle bounds = ToContentRect(node.Layout.Bounds);
				Invalidate(new Rectangle(contentArea.Left, bounds.Top, contentArea.Width, bounds.Height + 1));
			}
		}

		private void UpdateNodeState(TreeNodeItem node, bool layout)
		{
			InvalidateNode(node, layout);
		}

		private void UpdateHotTracking()
		{
			Update();
		}
		#endregion

		#region Drawing helpers
		internal bool ThemesEnabled { get { return IsThemed; } }
		internal bool ThemesActive { get { return IsThemed; } }
		internal Size ThemedGlyphSize { get { return ContentSize; } }
		internal Rectangle DrawRectangle { get { return contentArea; } }
		internal TreeNodeItem HotNode { get { return hotNode; } }
		internal TreeNodeItem DropHighlightNode { get { return dropTargetNode; } }
		internal TreeNodeItem SelectedNode2 { get { return activeNode; } }
		/// <summary>
		/// Current cursor position taken from screen to control coordinates, then into layout
		/// coordinates.
		/// </summary>
		internal Point LastMousePoint { get { return ToClientPoint(PointToClient(MousePosition)); } }
		internal Color HotBackColor { get { return HotTrackColor; } }
		internal Color HoverColor { get { return HotTrackColor; } }
		internal Color HotForeColor { get { return HotTrackForeColor; } }
		internal FontStyle HotFontStyle { get { return NodeHotFontStyle; } }
		internal FontStyle SelectedFontStyle { get { return NodeSelectedFontStyle; } }
		internal Color BorderColor { get { return BorderLineColor; } }
		internal int SelectedImageIndex { get { return ImageIndex; } }
		internal Size IndicatorSize { get { return defaultImages.ImageSize; } }
		internal int ImageGap { get { return 1; } }
		internal int ImageTextGap { get { return 3; } }

		internal Point ClientToAbsolute(Point point) { return ToClientPoint(point); }
		internal Point AbsoluteToClient(Point point) { return ToContentPoint(point); }
		internal TreeNodeItem GetNodeAtRow(int y) { return GetNodeAtY(y); }
		internal TreeNodeItem GetNodeAtPoint(Point point) { return GetNodeAt(point); }

		internal void DrawThemedGlyph(Graphics g, Rectangle bounds, bool expanded)
		{
			DrawToggleButton(g, bounds, expanded);
		}

		internal void DrawThemedCheckBox(Graphics g, Rectangle bounds, CheckState state, CheckHitArea style, bool isHot)
		{
			DrawCheckBox(g, bounds, state, style, Enabled);
		}

		/// <summary>
		/// The enum value is used directly as an index into the default image list, so the two must
		/// stay in the same order.
		/// </summary>
		internal Image GetTickImage(TickMark mark)
		{
			return defaultImages.Images[(int)mark];
		}

		internal Brush GetSelectedBackBrush() { return GetSelectedBrush(); }
		internal Brush GetHotBackBrush() { return GetHoverBrush(); }
		internal Brush GetInactiveSelectedBackBrush() { return CachedBrush("inactive", SelectedInactiveColor); }
		internal Brush GetBoxBrush() { return CachedBrush("box", BoxFillColor); }
		internal Pen GetBoxPen() { return CachedPen("box", BoxBorderColor); }
		internal Pen GetGlyphPen() { return CachedPen("glyph", BoxSignColor); }
		internal Brush GetCheckBorderBrush() { return CachedBrush("checkBorder", CheckBorderColor); }
		internal Brush GetCheckInteriorBrush() { return CachedBrush("check", CheckInteriorColor); }
		internal Brush GetCheckHotInteriorBrush() { return CachedBrush("checkHot", CheckHotInteriorColor); }
		internal Brush GetIndeterminateBrush() { return CachedBrush("mixed", CheckMixedColor); }
		internal Brush GetIndeterminateHotBrush() { return CachedBrush("mixedHot", CheckHotMixedColor); }
		internal Brush GetRadioBrush() { return CachedBrush("radio", CheckTickColor); }
		internal Brush GetRadioHotBrush() { return CachedBrush("radioHot", CheckHotTickColor); }
		internal Pen GetCheckMarkPen() { return CachedPen("tick", CheckTickColor); }
		internal Pen GetCheckMarkHotPen() { return CachedPen("tickHot", CheckHotTickColor); }

		/// <summary>
		/// Made from the control's current Font and kept under "bold" until ClearDrawingCache
		/// disposes it.
		/// </summary>
		internal Font GetBoldFont()
		{
			Font font = drawingCache["bold"] as Font;
			if (font == null)
				drawingCache["bold"] = font = new Font(Font, FontStyle.Bold);
			return font;
		}

		/// <summary>
		/// The cache is keyed by name only: after the first call, the colour argument is ignored. A
		/// colour change shows only after ClearDrawingCache empties the cache.
		/// </summary>
		private Brush CachedBrush(string key, Color color)
		{
			Brush brush = drawingCache[key] as Brush;
			if (brush == null)
				drawingCache[key] = brush = new SolidBrush(color);
			return brush;
		}

		/// <summary>
		/// Same name-keyed caching as CachedBrush, for pens.
		/// </summary>
		private Pen CachedPen(string key, Color color)
		{
			Pen pen = drawingCache[key] as Pen;
			if (pen == null)
				drawingCache[key] = pen = new Pen(color);
			return pen;
		}
		#endregion

    }

}
