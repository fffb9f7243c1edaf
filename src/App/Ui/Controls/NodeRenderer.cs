using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Collections;

namespace App.Ui.Controls
{
	/// <summary>
	/// Default NodeRenderer for the TreeListView
	/// </summary>
	internal class NodeRenderer : ITabBehavior
	{
		#region Member Variables

		protected static StringFormat TextFormat;

		/// <summary>
		/// Flags whether the node was selected when the mouse button went down
		/// </summary>
		private bool wasSelected = false;

        private bool doubleClicked = false;

		#endregion

		static NodeRenderer()
		{
			// Shared by every renderer instance and never disposed; each DrawLabel call in every
			// subclass draws with this one StringFormat.
			TextFormat = new StringFormat();
			TextFormat.Alignment = StringAlignment.Near;
			// Centering vertically lets the label sit mid-row when MeasureNode stretches the row
			// to a taller check box, image or MinNodeHeight.
			TextFormat.LineAlignment = StringAlignment.Center;
		}

		#region Renderer Actions

		#region Lifecycle

		/// <summary>
		/// Called just after the NodeRenderer has been attached to a Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
		public virtual void OnAttached(GroupedTreeView treeView)
		{
		}

		/// <summary>
		/// Called just before the NodeRenderer is replaced by another one
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
		public virtual void OnDetached(GroupedTreeView treeView)
		{
		}

		#endregion

		#region Node Actions

		#region Selection

		/// <summary>
		/// Determines whether a Node is a top level Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool IsTopLevel(GroupedTreeView treeView, TreeNodeItem node)
		{
			return node.OwnerCollection == treeView.Nodes;
		}

		#endregion

		#region Sizing

		/// <summary>
		/// Called when the size of a node should be determined
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Graphics object to draw with</param>
        /// <returns>A Size object containing the size of the node</returns>
		public virtual Size MeasureNode(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics)
		{
			// The measured size is cached in the layout and only recomputed when the layout asks
			// for it; the clamping below still runs on every call.
			if (node.Layout.NeedsMeasure)
			{
				// We always have the one node - first determine the size of the node text
				Size size = MeasureText(treeView, node, graphics);

				// Determine Checkbox Size
				Size checkSize = GetCheckBoxSize(treeView, node);
				if (checkSize != Size.Empty)
				{
					// The width added here must match the offset DrawNode, MouseDown, HandleClick
					// and GetTextBounds subtract. If one of them changes, clicks, text bounds and
					// drawing no longer line up.
					size.Width += treeView.CheckGap + checkSize.Width + treeView.CheckImageGap;
					if (size.Height < checkSize.Height)
						size.Height = checkSize.Height;
				}

				// Determine the Image Size
				Size imageSize = GetImageSize(treeView, node);
				if (imageSize != Size.Empty)
				{
					// Same rule for the image: keep this sum equal to the image offset used in
					// DrawNode and GetTextBounds.
					size.Width += treeView.ImageGap + imageSize.Width + treeView.ImageTextGap;
					if (size.Height < imageSize.Height)
						size.Height = imageSize.Height;
				}

				// Store it
				node.Layout.Size = size;
			}

			// Set Bounds
			if (node.Layout.Size.Height > treeView.MaxNodeHeight)
			{
				// MaxNodeHeight is applied before MinNodeHeight, so if MinNodeHeight is larger
				// than MaxNodeHeight the minimum wins.
				node.Layout.Size = new Size(node.Layout.Size.Width, treeView.MaxNodeHeight);
			}
			if (node.Layout.Size.Height < treeView.MinNodeHeight)
			{
				node.Layout.Size = new Size(node.Layout.Size.Width, treeView.MinNodeHeight);
			}

			return node.Layout.Size;
		}

		/// <summary>
		/// Sets the bounds of the given Nodes
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="location">The top/left corner of the Node's bounds</param>
        /// <returns>A rectangle reprensenting the bounds of the Node</returns>
		/// <remarks>The (X|Y) coordinate's of location are absolute</remarks>
		public virtual Rectangle PositionNode(GroupedTreeView treeView, TreeNodeItem node, Point location)
		{
			// Just store the information
			node.Layout.Bounds = new Rectangle(location, node.Layout.Size);
			return node.Layout.Bounds;
		}

		/// <summary>
		/// Sets the visible bounds of the given Nodes
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="clipBounds">The Node's visible bounds</param>
		public virtual void SetClipBounds(GroupedTreeView treeView, TreeNodeItem node, Rectangle clipBounds)
		{
			// Just store the information
			node.Layout.VisibleBounds = clipBounds;
		}

		/// <summary>
		/// Determines wether a Rectangle intersects with the given Node's bounds
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
		/// <param name="rectangle">The Rectangle to compare</param>
		/// <param name="useVisibleBounds">Determines wether to use the Node's actual bounds or the visible ones</param>
		/// <remarks>The (X|Y) coordinate's of rectangle are absolute</remarks>
		public virtual bool IntersectsWith(GroupedTreeView treeView, TreeNodeItem node, Rectangle rectangle, bool useVisibleBounds)
		{
			if (useVisibleBounds)
			{
				Rectangle visibleBounds = node.Layout.VisibleBounds;
				return (visibleBounds.IntersectsWith(rectangle));
			}

            return (node.Layout.Bounds.IntersectsWith(rectangle));
		}

		#endregion

		#region Printing

		/// <summary>
		/// Draws a node on the given Graphics context
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Grapics object to draw with</param>
        /// <param name="bounds">The rectangle containing the Node's bounds</param>
        /// <param name="leftOffset">The offset from the left edge</param>
        /// <param name="rightOffset">The ofset from the right edge</param>
        /// <remarks>The (X|Y) coordinate's of bounds are absolute</remarks>
        public virtual void DrawNode(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, Rectangle bounds, int leftOffset, int rightOffset)
		{
			// Draw the node
			Rectangle nodeBounds = node.Layout.Bounds;
			// Offsets shrink the node from both sides. Example: bounds X=10, W=100, leftOffset 4,
			// rightOffset 6 gives X=14, W=90.
			nodeBounds.X += leftOffset;
			nodeBounds.Width -= leftOffset + rightOffset;

			// Expand eventually
			if (treeView.FullRowSelect)
			{
				// With full row select the highlight stretches to the right edge of the drawing
				// area, converted to absolute coordinates so it can be compared with nodeBounds.
				// The bounds never shrink here.
				Point rightEdge = treeView.ClientToAbsolute(new Point(treeView.DrawRectangle.Right, 0));
				if (rightEdge.X > nodeBounds.Right)
					nodeBounds.Width += rightEdge.X - nodeBounds.Right;
			}

			// Draw the check box
			Size checkSize = GetCheckBoxSize(treeView, node);
			if (checkSize != Size.Empty)
			{
				Rectangle checkBounds = GetCheckBoxBounds(treeView, checkSize, nodeBounds);
				DrawCheckBox(treeView, node, graphics, checkBounds);
				int offset = treeView.CheckGap + checkSize.Width + treeView.CheckImageGap;
				nodeBounds.X += offset;
				nodeBounds.Width -= offset;
			}

			// Draw the node image
			int textStart = nodeBounds.Left;
			Size imageSize = GetImageSize(treeView, node);
			if (imageSize != Size.Empty)
			{
                int top = 0, height = imageSize.Height;
				if (imageSize.Height > nodeBounds.Height)
				{
					height = nodeBounds.Height;
				}
				else
				{
					// Centers the image vertically. Example: row height 20 and image 16 gives top
					// 2. A taller image is clipped to the row height instead.
					top = (nodeBounds.Height - imageSize.Height) / 2;
				}
				DrawImage(treeView, node, graphics, nodeBounds.X + treeView.ImageGap, nodeBounds.Y + top, imageSize.Width, height);
				int offset = treeView.ImageGap + imageSize.Width + treeView.ImageTextGap;
				nodeBounds.X += offset;
				nodeBounds.Width -= offset;
			}

			// Draw the node text
			DrawLabel(treeView, node, graphics, nodeBounds, textStart);

			// Draw the focus cue
			if (treeView.ContainsFocus && treeView.FocusedNode == node)
				DrawFocusRect(treeView, node, graphics, nodeBounds);
		}

		/// <summary>
		/// Draws the Node's CheckBox
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Grapics obejct to draw with</param>
        /// <param name="checkBounds">The Node's CheckBox bounds</param>
        public virtual void DrawCheckBox(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, Rectangle checkBounds)
		{
			// Selected ?
			bool isHot = checkBounds.Contains(treeView.LastMousePoint);

			// Determine check state & style
			CheckHitArea checkStyle = GetCheckHitArea(treeView, node);
			bool isRadio = (checkStyle == CheckHitArea.RadioButton);
			// Themed drawing needs both themes enabled and Themed mode. Otherwise the boxes are
			// drawn by hand even when Themed mode is selected.
			if (treeView.ThemesEnabled && treeView.CheckDrawingMode == BoxStyle.Themed)
			{
				treeView.DrawThemedCheckBox(graphics, checkBounds, node.CheckState, checkStyle, isHot);
				return;
			}

			// Gradient appearance
			bool useGradient = (treeView.CheckDrawingMode == BoxStyle.Gradient);

			// The outline
			if (isRadio)
			{
				// The border is drawn as a filled shape, and the interior is painted over it after
				// shrinking by CheckBorderWidth, leaving a ring of that width.
				graphics.FillEllipse(treeView.GetCheckBorderBrush(), checkBounds);
			}
			else
			{
				graphics.FillRectangle(treeView.GetCheckBorderBrush(), checkBounds);
			}
			checkBounds.Inflate(-treeView.CheckBorderWidth, -treeView.CheckBorderWidth);

			// The Fill
			if (useGradient)
			{
				Rectangle gradientBounds = checkBounds;
				// The gradient brush is one pixel larger on each side than the area it fills. It
				// throws on an empty rectangle, hence the size test; if the test fails, no
				// interior is painted.
				gradientBounds.Inflate(1, 1);

				if (gradientBounds.Width > 0 && gradientBounds.Height > 0)
				{
					using (LinearGradientBrush brush = new LinearGradientBrush(gradientBounds,
						isHot ? treeView.CheckHotInteriorColor : treeView.CheckInteriorColor, treeView.BackColor, 45f))
					{
						if (isRadio)
						{
							graphics.FillEllipse(brush, checkBounds);
						}
						else
						{
							graphics.FillRectangle(brush, checkBounds);
						}
					}
				}
			}
			else
			{
				if (isRadio)
				{
					graphics.FillEllipse(isHot ? treeView.GetCheckHotInteriorBrush() : treeView.GetCheckInteriorBrush(), checkBounds);
				}
				else
				{
					graphics.FillRectangle(isHot ? treeView.GetCheckHotInteriorBrush() : treeView.GetCheckInteriorBrush(), checkBounds);
				}
			}

			// The checkmark
			switch (node.CheckState)
			{
					#region Check Mark is Undefined
				case CheckState.Indeterminate:
					if (isRadio == false)
					{
						// The indeterminate mark is a square inset 2 px inside the interior. Radio
						// buttons draw nothing in this state.
						checkBounds.Inflate(-2, -2);
						graphics.FillRectangle(isHot ? treeView.GetIndeterminateHotBrush() : treeView.GetIndeterminateBrush(), checkBounds);
					}
					break;
					#endregion
					#region Check Mark is Set
				case CheckState.Checked:
					if (isRadio)
					{
						// Radio Button
						Brush markBrush = isHot ? treeView.GetRadioHotBrush() : treeView.GetRadioBrush();
						checkBounds.Inflate(-2, -2);
						graphics.FillEllipse(markBrush, checkBounds);
					}
					else
					{
						// Checkbox
						int x1 = checkBounds.Left + (int)((double)checkBounds.Width / (double)11 * (double)2);
						int x2 = checkBounds.Left + (int)((double)checkBounds.Width / (double)11 * (double)4);
						int x3 = checkBounds.Left + (int)((double)checkBounds.Width / (double)11 * (double)8);
						int y1 = checkBounds.Top + (int)((double)checkBounds.Height / (double)11 * (double)6);
						int y2 = checkBounds.Top + (int)((double)checkBounds.Height / (double)11 * (double)8);
						int y3 = checkBounds.Top + (int)((double)checkBounds.Height / (double)11 * (double)4);

						Pen markPen = isHot ? treeView.GetCheckMarkHotPen() : treeView.GetCheckMarkPen();

						graphics.DrawLine(markPen, x1, y1, x2, y2);
						graphics.DrawLine(markPen, x2, y2, x3, y3);

						// The two-segment stroke is repeated 1 and 2 px higher to make the mark
						// three pixels thick.
						graphics.DrawLine(markPen, x1, y1 - 1, x2, y2 - 1);
						graphics.DrawLine(markPen, x2, y2 - 1, x3, y3 - 1);

						graphics.DrawLine(markPen, x1, y1 - 2, x2, y2 - 2);
						graphics.DrawLine(markPen, x2, y2 - 2, x3, y3 - 2);
					}
					break;
					#endregion
			}
		}

        /// <summary>
        /// Draws an image
        /// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Grapics object to draw with</param>
        /// <param name="x">X coordinate</param>
        /// <param name="y">Y coordinate</param>
        /// <param name="width">Width</param>
        /// <param name="height">Height</param>
        public virtual void DrawImage(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, int x, int y, int width,
									  int height)
		{
			// Draw the selected image
			bool drawn = false;
			// The selected visual is chosen in this order: icon, image, then image-list index. The
			// node's index wins over the view's default. If nothing is found, the normal image is
			// used.
			if (node.IsSelected)
			{
				if (node.SelectedIcon != null)
				{
					graphics.DrawIcon(node.SelectedIcon, new Rectangle(x, y, width, height));
					drawn = true;
				}
				else if (node.SelectedImage != null)
				{
					graphics.DrawImage(node.SelectedImage, new Rectangle(x, y, width, height));
					drawn = true;
				}
				else
				{
					int imageIndex = -1;
					if (node.SelectedImageIndex >= 0)
						imageIndex = node.SelectedImageIndex;
					else
						imageIndex = treeView.SelectedImageIndex;

					// The index is range-checked against the list. ImageList itself is read
					// without a null check once a node reaches this branch.
					if (imageIndex >= 0 && imageIndex <= treeView.ImageList.Images.Count - 1)
					{
						graphics.DrawImage(treeView.ImageList.Images[imageIndex], new Rectangle(x, y, width, height));
						drawn = true;
					}
				}
			}

			// Draw the image
			if (drawn == false)
			{
				if (node.Icon != null)
				{
					graphics.DrawIcon(node.Icon, new Rectangle(x, y, width, height));
				}
				else if (node.Image != null)
				{
					graphics.DrawImage(node.Image, new Rectangle(x, y, width, height));
				}
				else
				{
					int imageIndex = -1;
					if (node.ImageIndex >= 0)
						imageIndex = node.ImageIndex;
					else
						imageIndex = treeView.ImageIndex;

					if (imageIndex >= 0 && imageIndex <= treeView.ImageList.Images.Count - 1)
					{
						graphics.DrawImage(treeView.ImageList.Images[imageIndex], new Rectangle(x, y, width, height));
					}
				}
			}
		}

		/// <summary>
		/// Draws the Node's text
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Grapics object to draw with</param>
        /// <param name="textBounds">The Node's text bounds</param>
        /// <param name="textStart">The start of the node text (incl. offset)</param>
        public virtual void DrawLabel(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, Rectangle textBounds, int textStart)
		{
			// Backcolor (selected / unselected)
			if (treeView.EditedNode != node)
			{
				bool isHighlighted = treeView.DropHighlightNode == node;
				bool isSelected = node.IsSelected;
				bool isHot = treeView.HotNode == node;
				bool hasFocus = treeView.ContainsFocus;

				if (isHot)
				{
					// Hottracked
					Rectangle hotBounds = new Rectangle(textStart, textBounds.Top,
													textBounds.Right - textStart, textBounds.Height);
					// The node counts as hot only while the mouse is over the area from the text
					// start (image included) to the right edge, not just over the node row.
					isHot = hotBounds.Contains(treeView.LastMousePoint);
				}

				if (isSelected || isHighlighted)
				{
					// Selected or focussed
					if (hasFocus || isHighlighted)
					{
						// Drop highlighting always uses the active selection colors, even without
						// focus.
						graphics.FillRectangle(treeView.GetSelectedBackBrush(), textBounds);
					}
					else
					{
						graphics.FillRectangle(treeView.GetInactiveSelectedBackBrush(), textBounds);
					}
				}
				else if (isHot && treeView.HotBackColor != Color.Empty)
				{
					graphics.FillRectangle(treeView.GetHotBackBrush(), textBounds);
				}
				else if (node.BackColor != treeView.BackColor)
				{
					// Paint own color
					using (SolidBrush brush = new SolidBrush(node.BackColor))
					{
						graphics.FillRectangle(brush, textBounds);
					}
				}

				Color textColor;
				if (isSelected || isHighlighted)
				{
					if (hasFocus || isHighlighted)
					{
						textColor = treeView.SelectedForeColor;
					}
					else
					{
						// Selected without focus keeps the node's own text color over the inactive
						// selection back color.
						textColor = node.ForeColor;
					}
				}
				else if (isHot && treeView.HotForeColor != Color.Empty)
				{
					textColor = treeView.HotForeColor;
				}
				else
				{
					textColor = node.ForeColor;
				}

				using (SolidBrush brush = new SolidBrush(textColor))
				{
					// Eventually draw in bold
					bool textDrawn = false;
					// The hot font style takes priority over the selected font style. Each
					// temporary font is disposed right after drawing.
					if (isHot && treeView.UseHotFontStyle)
					{
						using (Font font = new Font(node.NodeFont, treeView.HotFontStyle))
						{
							graphics.DrawString(node.Text, font, brush, textBounds, TextFormat);
						}
						textDrawn = true;
					}
					else if (isSelected && treeView.UseSelectedFontStyle)
					{
						using (Font font = new Font(node.NodeFont, treeView.SelectedFontStyle))
						{
							graphics.DrawString(node.Text, font, brush, textBounds, TextFormat);
						}
						textDrawn = true;
					}

					if (textDrawn == false)
					{
						graphics.DrawString(node.Text, node.NodeFont, brush, textBounds, TextFormat);
					}
				}
			}
		}

		/// <summary>
		/// Draws the Node's focus cue
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">The Grapics object to draw with</param>
        /// <param name="textBounds">The Node's text bounds</param>
        public virtual void DrawFocusRect(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics, Rectangle textBounds)
		{
			if (treeView.EditedNode != node)
			{
				ControlPaint.DrawFocusRectangle(graphics, textBounds);
			}
		}

		#endregion

		#endregion

		#region Helper Methods

		/// <summary>
		/// Returns the CheckBox-Style for the given Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns>The CheckBox-Style</returns>
		public virtual CheckHitArea GetCheckHitArea(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Inherit and unknown values fall back to the view style; any other CheckBoxKind value
			// maps to None.
			CheckHitArea style = treeView.CheckStyle;

			if (node.CheckBoxStyle == CheckBoxKind.Inherit)
				style = treeView.CheckStyle;
			else
			{
				switch (node.CheckBoxStyle)
				{
					case CheckBoxKind.CheckBox:
						style = CheckHitArea.CheckBox;
						break;
					case CheckBoxKind.ThreeState:
						style = CheckHitArea.ThreeState;
						break;
					case CheckBoxKind.RadioButton:
						style = CheckHitArea.RadioButton;
						break;
					default:
						style = CheckHitArea.None;
						break;
				}
			}

			return style;
		}

		#endregion

		#region Layout helper Methods

		/// <summary>
		/// Determines the size of a given node's text
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="graphics">>The Grapics object to draw with</param>
		/// <returns>A Size object containing the size of the node</returns>
		public virtual Size MeasureText(GroupedTreeView treeView, TreeNodeItem node, Graphics graphics)
		{
			SizeF textSize;

			// When a hot or selected style may switch to another font, the text is measured in
			// bold, assuming bold is the widest case, so the label is not clipped when the style
			// changes.
			if (treeView.UseHotFontStyle || treeView.UseSelectedFontStyle)
			{
				Font nodeFont = node.GetFont();
				Font font = nodeFont == null
								 ? treeView.GetBoldFont()
								 : new Font(nodeFont, FontStyle.Bold);
				
				textSize = graphics.MeasureString(node.Text, font);
				
				// Only a font created here is disposed; the view's shared bold font is left alone.
				if (nodeFont != null)
					font.Dispose();
			}
			else
			{
				textSize = graphics.MeasureString(node.Text, node.NodeFont);
			}

			// The extra pixel covers truncation of the fractional width. Height is 1.25 times the
			// font height. Example: 16 px font gives 20.
			return new Size((int)textSize.Width + 1, (int)((float)node.GetFontHeight() * 1.25));
		}

		/// <summary>
		/// Determines the size of a given node's Checkbox
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
		/// <returns>A Size object containing the size of the checkbox</returns>
		public virtual Size GetCheckBoxSize(GroupedTreeView treeView, TreeNodeItem node)
		{
			CheckHitArea checkStyle = GetCheckHitArea(treeView, node);
			if (checkStyle == CheckHitArea.None)
				return Size.Empty;

			return new Size(treeView.CheckSize, treeView.CheckSize);
		}

		/// <summary>
		/// Determines the size of a given node's image
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns>A Size object containing the size of the image</returns>
		public virtual Size GetImageSize(GroupedTreeView treeView, TreeNodeItem node)
		{
			if (node.IsSelected)
			{
				// The selected icon or image only affects the size while the node is selected,
				// which matches the choice in DrawImage.
				if (node.SelectedIcon != null) return node.SelectedIcon.Size;
				if (node.SelectedImage != null) return node.SelectedImage.Size;
			}
			if (node.Icon != null) return node.Icon.Size;
			if (node.Image != null) return node.Image.Size;

			// Any view with an ImageList reserves image space for every node, even nodes without
			// an image.
			if (treeView.ImageList != null)
				return treeView.ImageList.ImageSize;

			return Size.Empty;
		}

		/// <summary>
		/// Determines the CheckBox bounds
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="checkSize">The size of the CheckBox</param>
        /// <param name="nodeBounds">The Node's bounds</param>
		/// <returns>The Checkbox bounds</returns>
		public virtual Rectangle GetCheckBoxBounds(GroupedTreeView treeView, Size checkSize, Rectangle nodeBounds)
		{
			int top = 0, height = checkSize.Height;
			if (checkSize.Height > nodeBounds.Height)
				height = nodeBounds.Height;
			else
				top = (nodeBounds.Height - checkSize.Height) / 2;
			// A square check box is kept. When the row is shorter than CheckSize, both sides
			// shrink to the row height.
			int side = height < checkSize.Width ? height : checkSize.Width;

			return new Rectangle(nodeBounds.X + treeView.CheckGap, nodeBounds.Y + top, side, side);
		}

		#region Actions

		/// <summary>
		/// Determines the action on a MouseDown on the Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns>The action on a MouseDown on the Node</returns>
		public virtual ClickAction GetMouseDownAction(GroupedTreeView treeView, TreeNodeItem node)
		{
			return treeView.NodeClickExpandAction;
		}

		/// <summary>
		/// Determines wether a delayed click should start a label edit
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool AllowsLabelEdit(GroupedTreeView treeView, TreeNodeItem node)
		{
			return treeView.NodeEditOnDelayedClick;
		}

		/// <summary>
		/// Determines whether the Node can be selected
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool CanSelect(GroupedTreeView treeView, TreeNodeItem node)
		{
			return true;
		}

		/// <summary>
		/// Determines the action when the Node's text is double clicked
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns>The action when the node's text is double clicked</returns>
		public virtual ClickAction GetMouseClickAction(GroupedTreeView treeView, TreeNodeItem node)
		{
			return treeView.NodeDoubleClickExpandAction;
		}

		#endregion

		#region Mouse Actions

		/// <summary>
		/// Determines the action on a Node MouseDown event
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="button">The pressed mouse button</param>
        /// <param name="point">The clicked Point</param>
        /// <returns><c>true</c> if the MouseDown had been processed, <c>false</c> otherwise</returns>
		public virtual bool MouseDown(GroupedTreeView treeView, TreeNodeItem node, MouseButtons button, Point point)
		{
			Rectangle bounds = node.Layout.Bounds;

			// CheckBox
			Size checkSize = GetCheckBoxSize(treeView, node);
			if (checkSize != Size.Empty)
			{
				Rectangle checkBounds = GetCheckBoxBounds(treeView, checkSize, bounds);
				// A left click on the box only changes check state and returns; it does not select
				// or expand the node.
				if (button == MouseButtons.Left && checkBounds.Contains(point))
				{
					// Toggle Check
					CheckHitArea checkStyle = GetCheckHitArea(treeView, node);
					if (checkStyle == CheckHitArea.RadioButton)
					{
						// A radio button cannot be unchecked by clicking. Unchecking siblings is
						// handled in UncheckSiblings.
						if (node.CheckState != CheckState.Checked)
							node.CheckState = CheckState.Checked;
					}
					else
					{
						switch (node.CheckState)
						{
							case CheckState.Checked:
								// Cycle order: Checked goes to Indeterminate (three-state only) or
								// Unchecked, then Unchecked goes back to Checked.
								if (checkStyle != CheckHitArea.ThreeState)
									node.CheckState = CheckState.Unchecked;
								else
									node.CheckState = CheckState.Indeterminate;
								break;
							case CheckState.Indeterminate:
								node.CheckState = CheckState.Unchecked;
								break;
							case CheckState.Unchecked:
								node.CheckState = CheckState.Checked;
								break;
						}
					}
					return (true);
				}
				else
				{
					int offset = treeView.CheckGap + checkSize.Width + treeView.CheckImageGap;
					bounds.X += offset;
					bounds.Width -= offset;
				}
			}

			// Normalize Node bounds to text start
			if (IsPointInNodeArea(treeView, node, bounds, point))
			{
				// Expand / Collapse
				if (button == MouseButtons.Left)
				{
					ClickAction action = GetMouseDownAction(treeView, node);
					switch (action)
					{
						case ClickAction.Expand:
							if (CanExpand(treeView, node, false, true))
								node.Expand();
							break;
						case ClickAction.Toggle:
							if (node.IsExpanded)
							{
								if (CanCollapse(treeView, node, false, true))
									node.Collapse();
							}
							else if (CanExpand(treeView, node, false, true))
								node.Expand();
							break;
					}
				}

				// Select
				wasSelected = node.IsSelected;
				if (treeView.SelectionMode != NodeSelectionMode.None)
				{
					if (node.IsSelected == false)
						treeView.SelectNode(node);
					else
						treeView.HandleNodeSelection(node);
				}
				else
					treeView.HandleNodeSelection(node);

				return true; // handled
			}
			else
				return (false);
		}

		/// <summary>
		/// Determines the action on a Node MouseUp event
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="button">The pressed mouse button</param>
        /// <param name="point">The clicked Point</param>
        /// <returns><c>true</c> if the MouseUp had been processed, <c>false</c> otherwise</returns>
		public virtual bool MouseUp(GroupedTreeView treeView, TreeNodeItem node, MouseButtons button, Point point)
		{
			Rectangle bounds = node.Layout.Bounds;

			if (IsPointInNodeArea(treeView, node, bounds, point))
			{
				// Drag
				if (button == MouseButtons.Left && treeView.SelectionMode != NodeSelectionMode.None)
				{
                    bool drag = false;
					// A node whose selection changed during a drag keeps its selection state;
					// SelectNode is not called again.
					if (node.IsSelected != wasSelected 
                        && App.Ui.Rendering.DragState.IsDragging == true)
					{
						drag = true;
					}

					if (node.IsSelected && drag == false)
						treeView.SelectNode(node);

					// Handle delayed click
					if (node.IsSelected && wasSelected && AllowsLabelEdit(treeView, node))
					{
						if (treeView.SelectedNodeCount == 1)
						{
							// doubleClicked stops the second click of a double click from opening
							// the editor.
							if (GetTextBounds(treeView, node).Contains(point) && !doubleClicked)
								treeView.BeginLabelEdit(node);
						}
					}
				}

				// Context Menu
				if (button == MouseButtons.Right && treeView.ShouldShowContextMenu(node))
				{
					ContextMenu contextMenu = treeView.NodeContextMenu;
					if (contextMenu != null)
					{
						contextMenu.Show(treeView, treeView.AbsoluteToClient(point));
					}
				}

				// Reset on every MouseUp so the suppression covers only the click that follows
				// HandleClick.
				doubleClicked = false;
				return (true);
			}
			else
			{
				doubleClicked = false;
				return (false);
			}
		}

		/// <summary>
		/// Determines the action on a Node MouseDoubleClick event
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="point">The clicked Point</param>
        /// <returns><c>true</c> if the MouseDoubleClick had been processed, <c>false</c> otherwise</returns>
		public virtual bool HandleClick(GroupedTreeView treeView, TreeNodeItem node, Point point)
		{
			// Set before hit testing, so even a double click outside the node suppresses the next
			// delayed-click edit.
			doubleClicked = true;

			Rectangle bounds = node.Layout.Bounds;

			// Normalize Node bounds to text start
			Size checkSize = GetCheckBoxSize(treeView, node);
			if (checkSize != Size.Empty)
			{
				int offset = treeView.CheckGap + checkSize.Width + treeView.CheckImageGap;
				bounds.X += offset;
				bounds.Width -= offset;
			}
			if (IsPointInNodeArea(treeView, node, bounds, point))
			{
				// Expand / Collapse
				ClickAction action = GetMouseClickAction(treeView, node);
				switch (action)
				{
					case ClickAction.Expand:
						if (CanExpand(treeView, node, false, true))
							node.Expand();
						break;
					case ClickAction.Toggle:
						if (node.IsExpanded)
						{
							if (CanCollapse(treeView, node, false, true))
								node.Collapse();
						}
						else if (CanExpand(treeView, node, false, true))
							node.Expand();
						break;
				}

				// Notify
				treeView.RaiseNodeDoubleClick();
				return (true);
			}
			else
				return (false);
		}

		/// <summary>
		/// Determines wether the given point is located on a given Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="textBounds">The Node's text bounds</param>
        /// <param name="point">The clicked Point</param>
        /// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool IsPointInNodeArea(GroupedTreeView treeView, TreeNodeItem node, Rectangle textBounds, Point point)
		{
			if (treeView.FullRowSelect)
			{
				// Full row select accepts any point to the right of the text start on the row. The
				// Bottom edge is inclusive here, unlike Contains.
				return (point.X >= textBounds.Left
						&& point.Y >= textBounds.Top
						&& point.Y <= textBounds.Bottom);
			}

			return (textBounds.Contains(point));
		}

		#endregion

		#region Expand / Collapse / visible / Select

		/// <summary>
		/// Handles a change of the given Node's expanded state
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
		public virtual void OnNodeCollapsed(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Despite the name, this also runs for expansion: an expanded node collapses its
			// siblings when CollapseOthersOnNodeExpand is set.
			if (node.IsExpanded && treeView.CollapseOthersOnNodeExpand)
			{
				// Collapse all other nodes
				foreach (TreeNodeItem sibling in node.OwnerCollection)
				{
					if (sibling != node)
						sibling.Collapse();
				}
			}
			if (node.IsExpanded == false && treeView.SelectedNodeCount > 0)
			{
				foreach (TreeNodeItem child in node.Nodes)
				{
					if (child.Visible)
						treeView.SetSelected(child, false);
				}
			}

			treeView.OnNodeCollapsed(node);
		}

		/// <summary>
		/// Ensures that the given Node is visible
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void OnNodeHidden(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Ensure visible
			if (node.Visible == false)
			{
				// Captured before SetSelected changes the selection count.
				bool singleSelected = (treeView.SelectedNodeCount == 1 && node.IsSelected);
				if (treeView.SelectedNodeCount > 0)
					treeView.SetSelected(node, false);
				treeView.EnsureNodeVisible(node, singleSelected);
			}
		}

		/// <summary>
		/// Ensures that the Node's selected state is valid
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void OnNodeSelectableChanged(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Unselect if needed
			if (node.Selectable == false)
				treeView.SetSelected(node, false);
		}

		/// <summary>
		/// Ensures that the other's check state is valid
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void UncheckSiblings(GroupedTreeView treeView, TreeNodeItem node)
		{
			if (node.CheckState == CheckState.Checked)
			{
				if (GetCheckHitArea(treeView, node) == CheckHitArea.RadioButton)
				{
					// Add Radio behaviour
					foreach (TreeNodeItem sibling in node.OwnerCollection)
					{
						if (sibling != node)
						{
							// Siblings are unchecked only if they are themselves radio buttons, by
							// their own style or inherited from the view. Check boxes in the same
							// collection keep their state.
							if (sibling.CheckBoxStyle == CheckBoxKind.RadioButton
								||
								(sibling.CheckBoxStyle == CheckBoxKind.Inherit
								 && treeView.CheckStyle == CheckHitArea.RadioButton))
							{
								sibling.CheckState = CheckState.Unchecked;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ensures the Node's visible state
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void OnNodeChanged(GroupedTreeView treeView, TreeNodeItem node)
		{
			bool singleSelected = (treeView.SelectedNodeCount == 1 && node.IsSelected);
			treeView.SetSelected(node, true);

			if (treeView.FocusedNode == node)
				treeView.RefreshFocusedNode(singleSelected);
		}

		/// <summary>
		/// Determines whether a drag may start from the Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool CanStartDrag(GroupedTreeView treeView, TreeNodeItem node)
		{
			return treeView.AllowNodeSelection && node.Selectable;
		}

		/// <summary>
		/// Determines wether a Node collapsation is valid
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="userTriggered">Indicates wether the operation is triggered by a user click</param>
        /// <param name="checkExpanded">Indicates wether to check the Node's expanded flag</param>
		/// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool CanCollapse(GroupedTreeView treeView, TreeNodeItem node, bool userTriggered, bool checkExpanded)
		{
			return (treeView.AllowNodeExpansion);
		}

		/// <summary>
		/// Determines wether a Node expanding is valid
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="userTriggered">Indicates wether the operation is triggered by a user click</param>
        /// <param name="checkExpanded">Indicates wether to check the Node's expanded flag</param>
		/// <returns><c>true</c> or <c>false</c></returns>
		public virtual bool CanExpand(GroupedTreeView treeView, TreeNodeItem node, bool userTriggered, bool checkExpanded)
		{
			return (treeView.AllowNodeExpansion);
		}

		#endregion

		#region Label edit

		/// <summary>
		/// Determines the label editor bounds and hands them to the TreeListView
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
		public virtual void ResizeLabelEditor(GroupedTreeView treeView, TreeNodeItem node)
		{
			if (treeView.AllowNodeLabelEdit && treeView.CanEditNode(node) && treeView.CanShowEditor(node))
			{
				// Determine the size
				Rectangle editBounds = GetTextBounds(treeView, node);

				Font textFont = GetNodeFont(treeView, node);

				using (Graphics graphics = treeView.CreateGraphics())
				{
					// The extra "W" leaves room for the next typed character. The width of "01234"
					// is the minimum editor width for short labels.
					SizeF textSize = graphics.MeasureString(node.Text + "W", textFont);
					SizeF minSize = graphics.MeasureString("01234", textFont);

					if (minSize.Width > textSize.Width)
						textSize.Width = minSize.Width;

					if (minSize.Height < editBounds.Height)
					{
						// Shrinks the editor to the text height and centers it in the row, with
						// one extra pixel down. Example: row 20, text 14 gives height 14 and Y +
						// 4.
						int difference = editBounds.Height - (int)minSize.Height;
						editBounds.Height -= difference;
						editBounds.Y += 1 + difference/2;
					}

					// The width includes both system borders of the edit box.
					editBounds.Width = (int)textSize.Width +
								  SystemInformation.BorderSize.Width*2;

					// Let the TreeListView handle it
					treeView.ShowLabelEditor(node, editBounds);
				}
			}
		}

		/// <summary>
		/// Determines the bounds of the text of a given Node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
		/// <returns>A rectangle representing the bounds of the node text</returns>
		public virtual Rectangle GetTextBounds(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Uses the same offsets as MeasureNode and DrawNode, so the result matches the drawn
			// text area without the full-row extension.
			Rectangle bounds = node.Layout.Bounds;

			Size checkSize = GetCheckBoxSize(treeView, node);
			if (checkSize != Size.Empty)
			{
				int offset = treeView.CheckGap + checkSize.Width + treeView.CheckImageGap;
				bounds.X += offset;
				bounds.Width -= offset;
			}

			Size imageSize = GetImageSize(treeView, node);
			if (imageSize != Size.Empty)
			{
				int imageOffset = treeView.ImageGap + imageSize.Width + treeView.ImageTextGap;
				bounds.X += imageOffset;
				bounds.Width -= imageOffset;
			}

			return bounds;
		}

		#endregion

		#region Drag and Drop

		/// <summary>
		/// Called when the size has been changed
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        public virtual void SizeChanged(GroupedTreeView treeView)
		{
		}

		/// <summary>
		/// Gets the Node at the given hittest location, if any
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="point">The clicked Point</param>
        /// <returns>The Node at the given hittest location, otherwise null</returns>
		public virtual TreeNodeItem GetNodeAt(GroupedTreeView treeView, Point point)
		{
			if (treeView.FullRowSelect)
			{
				// Full row select hit-tests by row only, consistent with IsPointInNodeArea.
				return treeView.GetNodeAtRow(point.Y);
			}
			else
			{
				return treeView.GetNodeAtPoint(point);
			}
		}

		/// <summary>
		/// Determines if a DropTarget is valid to drag over
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="e">The DragEventArgs</param>
		public virtual void DragEnter(GroupedTreeView treeView, TreeNodeItem node, DragEventArgs e)
		{
			treeView.OnNodeDragEnter(node, e);
		}

		/// <summary>
		/// Determines if a DropTarget is valid to drag over
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="e">The DragEventArgs</param>
		public virtual void DragOver(GroupedTreeView treeView, TreeNodeItem node, DragEventArgs e)
		{
			treeView.OnNodeDragOver(node, e);
		}

		/// <summary>
		/// Called when the cursor left the node's bounds
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void DragLeave(GroupedTreeView treeView, TreeNodeItem node)
		{
			treeView.OnNodeDragLeave(node);
		}

		/// <summary>
		/// Called when data is dropped on the node
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <param name="e">The DragEventArgs</param>
		public virtual void DragDrop(GroupedTreeView treeView, TreeNodeItem node, DragEventArgs e)
		{
			treeView.OnNodeDragDrop(node, e);
		}

		#endregion

		#region Misc

		/// <summary>
		/// Handles the Auto Toggle feature
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        public virtual void AutoExpandNode(GroupedTreeView treeView, TreeNodeItem node)
		{
			// Only expands collapsed nodes that have children; it never collapses.
			if (treeView.NodeExpandOnDragHover && node.IsExpanded == false && node.Nodes.NodeCount > 0)
				node.Expand();
		}

		/// <summary>
		/// Draws the toplevel nodes additionally if required
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="graphics">The Grpahics object to draw with</param>
        /// <param name="topLevelNodes">List of toplevel nodes to be drawn</param>
        public virtual void DrawOverlay(GroupedTreeView treeView, Graphics graphics, ArrayList topLevelNodes)
		{
		}

		/// <summary>
		/// Removes toplevel nodes from the given list which are drawn with additionally
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="topLevelNodes">List of toplevel nodes to be drawn</param>
		public virtual void OnNodeListChanged(GroupedTreeView treeView, ArrayList topLevelNodes)
		{
		}

		/// <summary>
		/// Override this to customize the font of the given NOde
		/// </summary>
        /// <param name="treeView">The TreeListView</param>
        /// <param name="node">The Node</param>
        /// <returns>The Font the Node will be drawn with</returns>
        public virtual Font GetNodeFont(GroupedTreeView treeView, TreeNodeItem node)
        {
            return node.NodeFont;
        }

		#endregion

		#endregion

		#endregion
	}
}
