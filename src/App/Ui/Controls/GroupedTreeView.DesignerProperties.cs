using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Diagnostics;
using App.Ui.Controls;

namespace App.Ui.Controls
{
	internal partial class GroupedTreeView : System.Windows.Forms.Control
	{
		#region Designer properties

		/// <summary>
		/// Decide when the vertical scrollbar is available to the user.
		/// </summary>
		[Description("Decide when the vertical scrollbar is shown.")]
		[DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded")]
		[Category("Scrolling")]
		public ScrollBarVisibility VerticalScrollBarVisibility
		{
			get { return verticalScrollBarVisibility; }

			set
			{
				if (verticalScrollBarVisibility != value)
				{
					verticalScrollBarVisibility = value;

					// Update actual display to reflect new setting
					OnVerticalScrollBarVisibilityChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the VerticalScrollBarVisibility property to its default value.
		/// </summary>
		public void ResetVerticalScrollBarVisibility()
		{
			VerticalScrollBarVisibility = ScrollBarVisibility.WhenNeeded;
		}

		/// <summary>
		/// Decide when the horizontal scrollbar is available to the user.
		/// </summary>
		[DefaultValue(typeof(ScrollBarVisibility), "WhenNeeded")]
		[Category("Scrolling")]
		[Description("Decide when the horizontal scrollbar is shown.")]
		public ScrollBarVisibility HorizontalScrollBarVisibility
		{
			get { return horizontalScrollBarVisibility; }

			set
			{
				if (horizontalScrollBarVisibility != value)
				{
					horizontalScrollBarVisibility = value;

					// Update actual display to reflect new setting
					OnHorizontalScrollBarVisibilityChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the HorizontalScrollBarVisibility property to its default value.
		/// </summary>
		public void ResetHorizontalScrollBarVisibility()
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.WhenNeeded;
		}

		/// <summary>
		/// Mouse wheel scrolling enabled/disabled
		/// </summary>
		[Category("Scrolling")]
		[DefaultValue(true)]
		[Description("Should mouse wheel be used to scroll vertically.")]
		public bool MouseWheelScrolling
		{
			get { return mouseWheel; }

			set
			{
				if (mouseWheel != value)
				{
					mouseWheel = value;

					// Update actual display to reflect new setting
					OnMouseWheelScrollingChanged();
				}
			}
		}

		/// <summary>
		/// Resets the MouseWheelScrolling property to its default value.
		/// </summary>
		public void ResetMouseWheelScrolling()
		{
			MouseWheelScrolling = true;
		}

		/// <summary>
		/// Gets and sets the ability for group nodes to be selected.
		/// </summary>
		[DefaultValue(true)]
		[Category("Group")]
		[Description("Can group level nodes be selected.")]
		public bool AllowGroupSelection
		{
			get { return groupSelect; }

			set
			{
				if (groupSelect != value)
				{
					groupSelect = value;

					// Update actual display to reflect new setting
					OnAllowGroupSelectionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the AllowGroupSelection property to true.
		/// </summary>
		public void ResetAllowGroupSelection()
		{
			AllowGroupSelection = true;
		}

		/// <summary>
		/// Gets and sets the TextRenderingHint property.
		/// </summary>
		[DefaultValue(typeof(TextRenderingHint), "AntiAlias")]
		[Category("Group")]
		[Description("Control how group text is rendered.")]
		public TextRenderingHint GroupTextRenderingHint
		{
			get { return groupTextRenderingHint; }

			set
			{
				if (groupTextRenderingHint != value)
				{
					groupTextRenderingHint = value;

					// Update actual display to reflect new setting
					OnGroupTextRenderingHintChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}
		/// <summary>
		/// Resets the GroupTextRenderingHint property to its default value.
		/// </summary>
		public void ResetGroupTextRenderingHint()
		{
			GroupTextRenderingHint = TextRenderingHint.AntiAlias;
		}

		/// <summary>
		/// Gets and sets the Font property.
		/// </summary>
		[Category("Group")]
		[Description("Defines the font for drawing group text.")]
		public Font GroupFont
		{
			get { return groupFont; }

			set
			{
				if (groupFont != value)
				{
					groupFont = value;

					// Update actual display to reflect new setting
					OnGroupFontChanged();

					// Setting this value can change the node and control sizes
					UpdateGroupHotFont();
					// The hot and selected fonts are updated before the size is invalidated, so
					// that measuring sees fonts based on the new group font.
					UpdateGroupSelectedFont();
					// A different font changes the text extents, so the cached node sizes have to
					// be recalculated.
					InvalidateNodeSize();
				}
			}
		}

		private bool ShouldSerializeGroupFont()
		{
			// The default font comes from the system menu font, so a constant DefaultValue
			// attribute cannot be used. The font is serialized only when it differs from
			// SystemInformation.MenuFont.
			return !(GroupFont == SystemInformation.MenuFont);
		}

		/// <summary>
		/// Resets the GroupFont property to its default value.
		/// </summary>
		public void ResetGroupFont()
		{
			GroupFont = SystemInformation.MenuFont;
		}

		/// <summary>
		/// Gets and sets the boolean indicating if group node is triggering an edit on delayed click.
		/// </summary>
		[Category("Group")]
		[Description("Do group nodes enter editing after a delayed second click.")]
		[DefaultValue(false)]
		public bool GroupEditOnDelayedClick
		{
			get { return groupDelayedEditing; }

			set
			{
				if (groupDelayedEditing != value)
				{
					groupDelayedEditing = value;

					// Update actual display to reflect new setting
					OnGroupEditOnDelayedClickChanged();
				}
			}
		}
		/// <summary>
		/// Resets the delayed editing property to false.
		/// </summary>
		public void ResetGroupEditOnDelayedClick()
		{
			GroupEditOnDelayedClick = false;
		}

		/// <summary>
		/// Gets and sets if arrows are shown on group nodes.
		/// </summary>
		[Category("Group")]
		[DefaultValue(false)]
		[Description("Should arrows be shown on the group nodes.")]
		public bool ShowGroupArrows
		{
			get { return groupExpandable; }

			set
			{
				if (groupExpandable != value)
				{
					groupExpandable = value;

					// Update actual display to reflect new setting
					OnShowGroupArrowsChanged();

					// Update control layout
					InvalidateNodeSize();
				}
			}
		}
		/// <summary>
		/// Resets the ShowGroupArrows property to its default value.
		/// </summary>
		public void ResetShowGroupArrows()
		{
			ShowGroupArrows = false;
		}

		/// <summary>
		/// Gets and sets the extra indent space for children of nodes.
		/// </summary>
		[DefaultValue(2)]
		[Category("Group")]
		[Description("Defines extra space on left of group children.")]
		public int GroupChildLeftPadding
		{
			get { return groupExtraChildIndent; }

			set
			{
				if (groupExtraChildIndent != value)
				{
					groupExtraChildIndent = value;

					// Update actual display to reflect new setting
					OnGroupChildLeftPaddingChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}
		/// <summary>
		/// Resets the GroupChildLeftPadding property to default value.
		/// </summary>
		public void ResetGroupChildLeftPadding()
		{
			GroupChildLeftPadding = 2;
		}

		/// <summary>
		/// Gets and sets the extra space at the top of the child node.
		/// </summary>
		[Category("Group")]
		[DefaultValue(5)]
		[Description("Defines extra space at top of group children.")]
		public int GroupChildTopPadding
		{
			get { return groupExtraChildTop; }

			set
			{
				if (groupExtraChildTop != value)
				{
					groupExtraChildTop = value;

					// Update actual display to reflect new setting
					OnGroupChildTopPaddingChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the GroupChildTopPadding property to default value.
		/// </summary>
		public void ResetGroupChildTopPadding()
		{
			GroupChildTopPadding = 5;
		}

		/// <summary>
		/// Gets and sets the extra space at the bottom of the child node.
		/// </summary>
		[DefaultValue(5)]
		[Category("Group")]
		[Description("Defines extra space at bottom of group children.")]
		public int GroupChildBottomPadding
		{
			get { return groupExtraChildBottom; }

			set
			{
				if (groupExtraChildBottom != value)
				{
					groupExtraChildBottom = value;

					// Update actual display to reflect new setting
					OnGroupChildBottomPaddingChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}
		/// <summary>
		/// Resets the GroupChildBottomPadding property to default value.
		/// </summary>
		public void ResetGroupChildBottomPadding()
		{
			GroupChildBottomPadding = 5;
		}

		/// <summary>
		/// Defines how the groups are colored.
		/// </summary>
		[Description("Defines how the groups are colored.")]
		[Category("Group")]
		[DefaultValue(typeof(GroupColorStyle), "ControlProperties")]
		public GroupColorStyle GroupColors
		{
			get { return groupColorMode; }

			set
			{
				if (groupColorMode != value)
				{
					groupColorMode = value;

					// Update actual display to reflect new setting
					OnGroupColorsChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupColors property to its default value.
		/// </summary>
		public void ResetGroupColors()
		{
			this.GroupColors = GroupColorStyle.ControlProperties;
		}

		/// <summary>
		/// Gets and sets the background color used for displaying text.
		/// </summary>
		[Category("Group")]
		[Description("Defines the group background color.")]
		[DefaultValue(typeof(Color), "ControlDark")]
		public Color GroupBackColor
		{
			get { return groupBackColor; }

			set
			{
				if (groupBackColor != value)
				{
					groupBackColor = value;

					// Update actual display to reflect new setting
					OnGroupBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupBackColor property to its default value.
		/// </summary>
		public void ResetGroupBackColor()
		{
			GroupBackColor = SystemColors.ControlDark;
		}

		/// <summary>
		/// Gets and sets the color used for group text.
		/// </summary>
		[Description("Defines the group foreground color.")]
		[Category("Group")]
		[DefaultValue(typeof(Color), "ControlText")]
		public Color GroupForeColor
		{
			get { return groupForeColor; }

			set
			{
				if (groupForeColor != value)
				{
					groupForeColor = value;

					// Update actual display to reflect new setting
					OnGroupForeColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupForeColor property to its default value.
		/// </summary>
		public void ResetGroupForeColor()
		{
			GroupForeColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the color used for group border.
		/// </summary>
		[Description("Defines the group line color.")]
		[Category("Group")]
		[DefaultValue(typeof(Color), "ControlText")]
		public Color GroupLineColor
		{
			get { return groupLineColor; }

			set
			{
				if (groupLineColor != value)
				{
					groupLineColor = value;

					// Update actual display to reflect new setting
					ClearDrawingCache();
					// The drawing cache is cleared before the change notification and the repaint,
					// so the repaint does not draw with objects built from the old colour.
					OnGroupLineColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupLineColor property to its default value.
		/// </summary>
		public void ResetGroupLineColor()
		{
			GroupLineColor = SystemColors.ControlText;
		}

		/// <summary>
		/// Gets and sets the color used for group background when hot tracking.
		/// </summary>
		[Category("Group")]
		[Description("Defines the group background color when hot tracking.")]
		[DefaultValue(typeof(Color), "HotTrack")]
		public Color GroupHotTrackBackColor
		{
			get { return groupTrackBack; }

			set
			{
				if (groupTrackBack != value)
				{
					groupTrackBack = value;

					// Update actual display to reflect new setting
					OnGroupHotTrackBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupHotTrackBackColor property to its default value.
		/// </summary>
		public void ResetGroupHotTrackBackColor()
		{
			GroupHotTrackBackColor = SystemColors.HotTrack;
		}

		/// <summary>
		/// Gets and sets the color used for group background when selected.
		/// </summary>
		[DefaultValue(typeof(Color), "Highlight")]
		[Category("Group")]
		[Description("Defines the group background color when selected.")]
		public Color GroupSelectedBackColor
		{
			get { return groupSelectBack; }

			set
			{
				if (groupSelectBack != value)
				{
					groupSelectBack = value;

					// Update actual display to reflect new setting
					OnGroupSelectedBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupSelectedBackColor property to its default value.
		/// </summary>
		public void ResetGroupSelectedBackColor()
		{
			GroupSelectedBackColor = SystemColors.Highlight;
		}

		/// <summary>
		/// Gets and sets the color used for group background when selected but without focus.
		/// </summary>
		[Description("Defines the group background color when selected but without focus.")]
		[Category("Group")]
		[DefaultValue(typeof(Color), "Highlight")]
		public Color GroupSelectedInactiveBackColor
		{
			get { return groupSelectBackNoFocus; }

			set
			{
				if (groupSelectBackNoFocus != value)
				{
					groupSelectBackNoFocus = value;

					// Update actual display to reflect new setting
					OnGroupSelectedInactiveBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupSelectedInactiveBackColor property to its default value.
		/// </summary>
		public void ResetGroupSelectedInactiveBackColor()
		{
			GroupSelectedInactiveBackColor = SystemColors.Highlight;
		}

		/// <summary>
		/// Gets and sets the color used for group text when hot tracking.
		/// </summary>
		[Category("Group")]
		[Description("Defines the group foreground color when hot tracking.")]
		[DefaultValue(typeof(Color), "HighlightText")]
		public Color GroupHotTrackForeColor
		{
			get { return groupTrackFore; }

			set
			{
				if (groupTrackFore != value)
				{
					groupTrackFore = value;

					// Update actual display to reflect new setting
					OnGroupHotTrackForeColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupHotTrackForeColor property to its default value.
		/// </summary>
		public void ResetGroupHotTrackForeColor()
		{
			GroupHotTrackForeColor = SystemColors.HighlightText;
		}

		/// <summary>
		/// Gets and sets the color used for group text when selected.
		/// </summary>
		[Description("Defines the group foreground color when selected.")]
		[Category("Group")]
		[DefaultValue(typeof(Color), "HighlightText")]
		public Color GroupSelectedForeColor
		{
			get { return groupSelectFore; }

			set
			{
				if (groupSelectFore != value)
				{
					groupSelectFore = value;

					// Update actual display to reflect new setting
					OnGroupSelectedForeColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupSelectedForeColor property to its default value.
		/// </summary>
		public void ResetGroupSelectedForeColor()
		{
			GroupSelectedForeColor = SystemColors.HighlightText;
		}

		/// <summary>
		/// Gets and sets if group nodes expand during drag operations.
		/// </summary>
		[Category("Nodes")]
		[Description("Should group nodes expand when dragging hovers over them.")]
		[DefaultValue(true)]
		public bool GroupExpandOnDragHover
		{
			get { return groupExpandOnDragHover; }

			set
			{
				if (groupExpandOnDragHover != value)
				{
					groupExpandOnDragHover = value;
					OnGroupExpandOnDragHoverChanged();
				}
			}
		}

		/// <summary>
		/// Resets the GroupExpandOnDragHover property to true.
		/// </summary>
		public void ResetGroupExpandOnDragHover()
		{
			GroupExpandOnDragHover = true;
		}

		/// <summary>
		/// Gets and sets the color used for image box line.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Defines the image box line color.")]
		[DefaultValue(typeof(Color), "InfoText")]
		public Color ImageBoxLineColor
		{
			get { return groupImageLineColor; }

			set
			{
				if (groupImageLineColor != value)
				{
					groupImageLineColor = value;

					// Update actual display to reflect new setting
					ClearDrawingCache();
					// The drawing cache is cleared before the repaint, so the new line colour is
					// used in place of cached drawing objects.
					OnImageBoxLineColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxLineColor property to its default value.
		/// </summary>
		public void ResetImageBoxLineColor()
		{
			ImageBoxLineColor = SystemColors.InfoText;
		}

		/// <summary>
		/// Gets and sets the color used for image box background.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Defines the image box background color.")]
		[DefaultValue(typeof(Color), "Info")]
		public Color ImageBoxBackColor
		{
			get { return groupImageBackColor; }

			set
			{
				if (groupImageBackColor != value)
				{
					groupImageBackColor = value;

					// Update actual display to reflect new setting
					ClearDrawingCache();
					// The drawing cache is cleared before the repaint, so the new background
					// colour is used in place of cached drawing objects.
					OnImageBoxBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxBackColor property to its default value.
		/// </summary>
		public void ResetImageBoxBackColor()
		{
			ImageBoxBackColor = SystemColors.Info;
		}

		/// <summary>
		/// Gets and sets the color used for background of a selected image box.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Defines the image box background color when selected.")]
		[DefaultValue(typeof(Color), "Info")]
		public Color ImageBoxSelectedBackColor
		{
			get { return groupImageSelectBack; }

			set
			{
				if (groupImageSelectBack != value)
				{
					groupImageSelectBack = value;

					// Update actual display to reflect new setting
					ClearDrawingCache();
					// The drawing cache is cleared before the repaint, so the selected background
					// is drawn with the new colour.
					OnImageBoxSelectedBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxSelectedBackColor property to its default value.
		/// </summary>
		public void ResetImageBoxSelectedBackColor()
		{
			ImageBoxSelectedBackColor = SystemColors.Info;
		}

		/// <summary>
		/// Gets and sets the color used for image box column.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Defines the image box column background color.")]
		[DefaultValue(typeof(Color), "Control")]
		public Color ImageBoxColumnBackColor
		{
			get { return groupImageColumnBack; }

			set
			{
				if (groupImageColumnBack != value)
				{
					groupImageColumnBack = value;

					// Update actual display to reflect new setting
					ClearDrawingCache();
					// The drawing cache is cleared before the repaint, so the column is drawn with
					// the new colour.
					OnImageBoxColumnBackColorChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxColumnBackColor property to its default value.
		/// </summary>
		public void ResetImageBoxColumnBackColor()
		{
			ImageBoxColumnBackColor = SystemColors.Control;
		}

		/// <summary>
		/// Gets and sets if the image box background should be drawn with gradient.
		/// </summary>
		[Description("Should group image box background be drawn with gradient.")]
		[Category("Group - ImageBox")]
		[DefaultValue(false)]
		public bool GroupBackgroundGradientImageBox
		{
			get { return groupImageBackGradient; }

			set
			{
				if (groupImageBackGradient != value)
				{
					groupImageBackGradient = value;

					// Update actual display to reflect new setting
					OnGroupBackgroundGradientImageBoxChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupBackgroundGradientImageBox property to default value.
		/// </summary>
		public void ResetGroupBackgroundGradientImageBox()
		{
			GroupBackgroundGradientImageBox = false;
		}

		/// <summary>
		/// Gets and sets the direction color gradient is drawn for image box.
		/// </summary>
		[Description("Direction of image box gradient when drawing group in gradient effect.")]
		[Category("Group - ImageBox")]
		[DefaultValue(typeof(TextAngle), "TopToBottom")]
		public TextAngle ImageBoxGradientDirection
		{
			get { return groupImageBackDirection; }

			set
			{
				if (groupImageBackDirection != value)
				{
					groupImageBackDirection = value;

					// Update actual display to reflect new setting
					OnImageBoxGradientDirectionChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxGradientDirection property to default value.
		/// </summary>
		public void ResetImageBoxGradientDirection()
		{
			ImageBoxGradientDirection = TextAngle.TopToBottom;
		}

		/// <summary>
		/// Gets and sets the method of calculating the gradient for image box.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Define how the image box gradient colour is calculated.")]
		[DefaultValue(typeof(GradientColorMode), "VeryLightToColor")]
		public GradientColorMode ImageBoxGradientColorMode
		{
			get { return groupImageBackColorMode; }

			set
			{
				if (groupImageBackColorMode != value)
				{
					groupImageBackColorMode = value;

					// Update actual display to reflect new setting
					OnImageBoxGradientColorModeChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxGradientColorMode property to default value.
		/// </summary>
		public void ResetImageBoxGradientColorMode()
		{
			ImageBoxGradientColorMode = GradientColorMode.VeryLightToColor;
		}

		/// <summary>
		/// Gets and sets how group borders are drawn.
		/// </summary>
		[Description("Defines how group borders are drawn.")]
		[Category("Group")]
		[DefaultValue(typeof(GroupBorderStyle), "AllEdges")]
		public GroupBorderStyle GroupBorders
		{
			get { return groupBorderStyle; }

			set
			{
				if (groupBorderStyle != value)
				{
					groupBorderStyle = value;

					// Update actual display to reflect new setting
					OnGroupBordersChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupBorders property to its default value.
		/// </summary>
		public void ResetGroupBorders()
		{
			this.GroupBorders = GroupBorderStyle.AllEdges;
		}

		/// <summary>
		/// Gets and sets the style for the group font when hot tracking.
		/// </summary>
		[Description("Group font style to apply when hot tracking.")]
		[Category("Group")]
		[DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle GroupHotFontStyle
		{
			get { return groupHotFontStyle; }

			set
			{
				if (groupHotFontStyle != value)
				{
					groupHotFontStyle = value;

					// Update actual display to reflect new setting
					OnGroupHotFontStyleChanged();
					// A different font style can change the text width and height, so node sizes
					// are invalidated as well as the view being repainted.
					InvalidateNodeSize();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupHotFontStyle property to its default value.
		/// </summary>
		public void ResetGroupHotFontStyle()
		{
			GroupHotFontStyle = FontStyle.Regular;
		}

		/// <summary>
		/// Gets and sets the use of the group hot font style.
		/// </summary>
		[Description("Should the GroupHotFontStyle be used.")]
		[Category("Group")]
		[DefaultValue(false)]
		public bool UseGroupHotFontStyle
		{
			get { return groupHotFontUse; }

			set
			{
				if (groupHotFontUse != value)
				{
					groupHotFontUse = value;

					// Update actual display to reflect new setting
					OnUseGroupHotFontStyleChanged();
					// Switching the hot style on or off changes which font is measured, so node
					// sizes are recalculated.
					InvalidateNodeSize();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the UseGroupHotFontStyle property to its default value.
		/// </summary>
		public void ResetUseGroupHotFontStyle()
		{
			UseGroupHotFontStyle = false;
		}

		/// <summary>
		/// Gets and sets the style for the group font when selected.
		/// </summary>
		[Description("Group font style to apply when selected.")]
		[Category("Group")]
		[DefaultValue(typeof(FontStyle), "Regular")]
		public FontStyle GroupSelectedFontStyle
		{
			get { return groupSelectFontStyle; }

			set
			{
				if (groupSelectFontStyle != value)
				{
					groupSelectFontStyle = value;

					// Update actual display to reflect new setting
					OnGroupSelectedFontStyleChanged();
					// A different selected font style can change text extents, so node sizes are
					// recalculated.
					InvalidateNodeSize();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupSelectedFontStyle property to its default value.
		/// </summary>
		public void ResetGroupSelectedFontStyle()
		{
			GroupSelectedFontStyle = FontStyle.Regular;
		}

		/// <summary>
		/// Gets and sets the use of the group select font style.
		/// </summary>
		[Description("Should the GroupSelectedFontStyle be used.")]
		[Category("Group")]
		[DefaultValue(false)]
		public bool UseGroupSelectedFontStyle
		{
			get { return groupSelectFontUse; }

			set
			{
				if (groupSelectFontUse != value)
				{
					groupSelectFontUse = value;

					// Update actual display to reflect new setting
					OnUseGroupSelectedFontStyleChanged();
					// Switching the selected style on or off changes which font is measured, so
					// node sizes are recalculated.
					InvalidateNodeSize();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the UseGroupSelectedFontStyle property to its default value.
		/// </summary>
		public void ResetUseGroupSelectedFontStyle()
		{
			UseGroupSelectedFontStyle = false;
		}

		/// <summary>
		/// Gets and sets the direction color gradient is drawn.
		/// </summary>
		[Category("Group")]
		[Description("Direction of gradient when drawing group in gradient effect.")]
		[DefaultValue(typeof(TextAngle), "TopToBottom")]
		public TextAngle GroupGradientDirection
		{
			get { return groupBackDirection; }

			set
			{
				if (groupBackDirection != value)
				{
					groupBackDirection = value;

					// Update actual display to reflect new setting
					OnGroupGradientDirectionChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupGradientDirection property to default value.
		/// </summary>
		public void ResetGroupGradientDirection()
		{
			GroupGradientDirection = TextAngle.TopToBottom;
		}

		/// <summary>
		/// Gets and sets the method of calculating the gradient.
		/// </summary>
		[Category("Group")]
		[Description("Define how the gradient colour is calculated.")]
		[DefaultValue(typeof(GradientColorMode), "VeryLightToColor")]
		public GradientColorMode GroupGradientColorMode
		{
			get { return groupBackColorMode; }

			set
			{
				if (groupBackColorMode != value)
				{
					groupBackColorMode = value;

					// Update actual display to reflect new setting
					OnGroupGradientColorModeChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupGradientColorMode property to default value.
		/// </summary>
		public void ResetGroupGradientColorMode()
		{
			GroupGradientColorMode = GradientColorMode.VeryLightToColor;
		}

		/// <summary>
		/// Gets and sets if the background should be drawn with gradient.
		/// </summary>
		[Category("Group")]
		[Description("Should group background be drawn with gradient.")]
		[DefaultValue(true)]
		public bool GroupBackgroundGradient
		{
			get { return groupBackGradient; }

			set
			{
				if (groupBackGradient != value)
				{
					groupBackGradient = value;

					// Update actual display to reflect new setting
					OnGroupBackgroundGradientChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupBackgroundGradient property to default value.
		/// </summary>
		public void ResetGroupBackgroundGradient()
		{
			GroupBackgroundGradient = true;
		}

		/// <summary>
		/// Gets and sets the extra space at the left of the text.
		/// </summary>
		[Description("Extra padding on left of group.")]
		[Category("Group")]
		[DefaultValue(3)]
		public int GroupLeftPadding
		{
			get { return groupExtraLeft; }

			set
			{
				if (groupExtraLeft != value)
				{
					// A negative padding is clamped to 0 after the change test. Setting -5 when
					// the value is already 0 still runs the notifications and the size and layout
					// invalidation.
					if (value < 0) value = 0;
					groupExtraLeft = value;

					// Update actual display to reflect new setting
					OnGroupLeftPaddingChanged();
					// Padding changes each group's size and, in turn, the positions of the nodes,
					// so both sizes and layout are invalidated.
					InvalidateNodeSize();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the GroupLeftPadding property to default value.
		/// </summary>
		public void ResetGroupLeftPadding()
		{
			GroupLeftPadding = 3;
		}
		/// <summary>
		/// Gets and sets the extra space at the bottom of the group text.
		/// </summary>
		[Description("Extra padding added to height of group.")]
		[Category("Group")]
		[DefaultValue(5)]
		public int GroupHeightPadding
		{
			get { return groupExtraHeight; }

			set
			{
				if (groupExtraHeight != value)
				{
					// A negative padding is clamped to 0 after the change test, so setting a
					// negative value while the value is already 0 still raises the change
					// notification and recomputes size and layout.
					if (value < 0) value = 0;
					groupExtraHeight = value;

					// Update actual display to reflect new setting
					OnGroupHeightPaddingChanged();
					// Height padding changes each group's height and the positions of the nodes
					// below it, so both sizes and layout are invalidated.
					InvalidateNodeSize();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the GroupHeightPadding property to default value.
		/// </summary>
		public void ResetGroupHeightPadding()
		{
			GroupHeightPadding = 5;
		}

		/// <summary>
		/// Determine if group node is tracked when mouse moves over it.
		/// </summary>
		[Category("Group")]
		[Description("Determine if group should be hot tracked.")]
		[DefaultValue(true)]
		public bool GroupHotTrack
		{
			get { return groupHotTrack; }

			set
			{
				if (groupHotTrack != value)
				{
					groupHotTrack = value;

					// Update actual display to reflect new setting
					OnGroupHotTrackChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the GroupHotTrack property to default value.
		/// </summary>
		public void ResetGroupHotTrack()
		{
			GroupHotTrack = true;
		}

		/// <summary>
		/// Defines the expansion action when clicking on a group node.
		/// </summary>
		[Description("Expand action to perform when clicking a group node.")]
		[Category("Group")]
		[DefaultValue(typeof(ClickAction), "Toggle")]
		public ClickAction GroupClickExpandAction
		{
			get { return groupExpand1; }

			set
			{
				if (groupExpand1 != value)
				{
					groupExpand1 = value;
					// No repaint or layout is needed here because the setting only affects how
					// clicks are handled.
					OnGroupClickExpandActionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the GroupClickExpandAction property to its default value.
		/// </summary>
		public void ResetGroupClickExpandAction()
		{
			GroupClickExpandAction = ClickAction.Toggle;
		}

		/// <summary>
		/// Defines the expansion action when double clicking on a group node.
		/// </summary>
		[Description("Expand action to perform when double clicking a group node.")]
		[Category("Group")]
		[DefaultValue(typeof(ClickAction), "Expand")]
		public ClickAction GroupDoubleClickExpandAction
		{
			get { return groupExpand2; }

			set
			{
				if (groupExpand2 != value)
				{
					groupExpand2 = value;
					// No repaint or layout is needed here because the setting only affects how
					// double clicks are handled.
					OnGroupDoubleClickExpandActionChanged();
				}
			}
		}

		/// <summary>
		/// Resets the GroupDoubleClickExpandAction property to its default value.
		/// </summary>
		public void ResetGroupDoubleClickExpandAction()
		{
			GroupDoubleClickExpandAction = ClickAction.Expand;
		}

		/// <summary>
		/// Determine if other nodes at same level should collapse when this group node is expanded.
		/// </summary>
		[Category("Group")]
		[Description("Should other nodes at same level collapse when group node is expanded.")]
		[DefaultValue(false)]
		public bool CollapseOthersOnGroupExpand
		{
			get { return groupMutualExclusive; }

			set
			{
				if (groupMutualExclusive != value)
				{
					groupMutualExclusive = value;

					// The auto-expand runs only when the option is turned on. Turning it off
					// leaves the current expansion state as it is.
					if (groupMutualExclusive)
					{
						// If no visible node is expanded then expand the
						// first visible node that has children
						int ncc = 0;
						// Enabling mutual exclusion keeps at least one group open: if no visible
						// top-level node is already expanded, the first visible node with visible
						// children is expanded. Hidden nodes are ignored both when looking for an
						// expanded node and when picking one to open.
						TreeNodeItem first = null;

						// Do any nodes apear to be expanded?
						for (ncc = 0; ncc < Nodes.Count; ncc++)
						{
							TreeNodeItem node = Nodes[ncc];

							// Found an expanded visible node?
							if (node.Visible)
							{
								// Breaking here leaves ncc below Nodes.Count, which is how the
								// check after the loop knows an expanded node was found and
								// nothing should be expanded.
								if (node.IsExpanded) break;

								// Remember first visible node with children
								if ((node.Nodes.VisibleCount > 0) && (first == null)) first = node;
							}	
						}

						// If all nodes are collapsed find the first potential expandable node
						if ((ncc == Nodes.Count) && (first != null))
							first.Expand();
					}

					// Update actual display to reflect new setting
					OnCollapseOthersOnGroupExpandChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the CollapseOthersOnGroupExpand property to default value.
		/// </summary>
		public void ResetCollapseOthersOnGroupExpand()
		{
			CollapseOthersOnGroupExpand = false;
		}

		/// <summary>
		/// Determine if last group node is automatically expanded to fill avaliable space.
		/// </summary>
		[Category("Group")]
		[Description("Allocate any spare space between last node and end of control to expanded group.")]
		[DefaultValue(false)]
		public bool FillSpareSpace
		{
			get { return groupAutoFill; }

			set
			{
				if (groupAutoFill != value)
				{
					groupAutoFill = value;

					// Update actual display to reflect new setting
					OnFillSpareSpaceChanged();

					// Need to update layout of nodes
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the FillSpareSpace property to default value.
		/// </summary>
		public void ResetFillSpareSpace()
		{
			FillSpareSpace = false;
		}

		/// <summary>
		/// Should images be shown at start of group nodes.
		/// </summary>
		[Description("Show an image box at start of group nodes.")]
		[Category("Group - ImageBox")]
		[DefaultValue(false)]
		public bool ShowGroupImageBox
		{
			get { return groupImageVisible; }

			set
			{
				if (groupImageVisible != value)
				{
					groupImageVisible = value;

					// Update actual display to reflect new setting
					OnShowGroupImageBoxChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the ShowGroupImageBox property to default value.
		/// </summary>
		public void ResetShowGroupImageBox()
		{
			ShowGroupImageBox = false;
		}

		/// <summary>
		/// Is the solid background drawn for image box area.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Should the image box column be drawn.")]
		[DefaultValue(true)]
		public bool ShowImageBoxColumn
		{
			get { return groupImageColumn; }

			set
			{
				if (groupImageColumn != value)
				{
					groupImageColumn = value;

					// Update actual display to reflect new setting
					OnShowImageBoxColumnChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the ShowImageBoxColumn property to default value.
		/// </summary>
		public void ResetShowImageBoxColumn()
		{
			ShowImageBoxColumn = true;
		}

		/// <summary>
		/// Should the image box border be drawn.
		/// </summary>
		[Description("Should the image box border be drawn.")]
		[Category("Group - ImageBox")]
		[DefaultValue(true)]
		public bool ShowImageBoxBorder
		{
			get { return groupImageBorder; }

			set
			{
				if (groupImageBorder != value)
				{
					groupImageBorder = value;

					// Update actual display to reflect new setting
					OnShowImageBoxBorderChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ShowImageBoxBorder property to default value.
		/// </summary>
		public void ResetShowImageBoxBorder()
		{
			ShowImageBoxBorder = true;
		}

		/// <summary>
		/// Gets and sets the image box width.
		/// </summary>
		[Category("Group - ImageBox")]
		[Description("Width of image box area.")]
		[DefaultValue(20)]
		public int ImageBoxWidth
		{
			get { return groupImageWidth; }

			set
			{
				// The width is clamped to at least 1 before comparing, so setting 0 or a negative
				// number when the width is already 1 does nothing. This keeps the image box width
				// from ever being zero or negative.
				if (value < 1) value = 1;

				// This compares against the clamped value, so different out-of-range inputs that
				// clamp to the same width are all treated as no change.
				if (groupImageWidth != value)
				{
					// Setting a new width value
					groupImageWidth = value;

					// Update actual display to reflect new setting
					OnImageBoxWidthChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxWidth property to default value.
		/// </summary>
		public void ResetImageBoxWidth()
		{
			ImageBoxWidth = 20;
		}
		/// <summary>
		/// Gets and sets the spacing between the image box and text.
		/// </summary>
		[Description("Spacing gap between the image box and group text.")]
		[Category("Group - ImageBox")]
		[DefaultValue(6)]
		public int ImageBoxGap
		{
			get { return groupImageGap; }

			set
			{
				// The gap is clamped to at least 1 before comparing, so the gap can never be zero.
				// For example, setting 0 stores 1.
				if (value < 1) value = 1;

				// This compares against the clamped value, so only a real change to the gap
				// triggers a repaint.
				if (groupImageGap != value)
				{
					// Setting a new gap value
					groupImageGap = value;

					// Update actual display to reflect new setting
					OnImageBoxGapChanged();

					// Cause a repaint so the new setting has effect
					RepaintView();
				}
			}
		}

		/// <summary>
		/// Resets the ImageBoxGap property to its default value.
		/// </summary>
		public void ResetImageBoxGap()
		{
			ImageBoxGap = 6;
		}

		/// <summary>
		/// Gets and sets the expand action to take on single click.
		/// </summary>
		[Description("Expand action to take when node is clicked.")]
		[Category("Nodes")]
		[DefaultValue(typeof(ClickAction), "None")]
		public ClickAction NodeClickExpandAction
		{
			get { return nodeExpand1; }

			set
			{
				if (nodeExpand1 != value)
				{
					nodeExpand1 = value;
					// Only the stored action and the notification change; nothing is redrawn.
					OnNodeClickExpandActionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the NodeClickExpandAction property to its default value.
		/// </summary>
		public void ResetNodeClickExpandAction()
		{
			NodeClickExpandAction = ClickAction.None;
		}

		/// <summary>
		/// Gets and sets the expand action to take on double click.
		/// </summary>
		[Category("Nodes")]
		[Description("Expand action to take when node is double clicked.")]
		[DefaultValue(typeof(ClickAction), "Toggle")]
		public ClickAction NodeDoubleClickExpandAction
		{
			get { return nodeExpand2; }

			set
			{
				if (nodeExpand2 != value)
				{
					nodeExpand2 = value;
					// Only the stored action and the notification change; nothing is redrawn.
					OnNodeDoubleClickExpandActionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the NodeDoubleClickExpandAction property to its default value.
		/// </summary>
		public void ResetNodeDoubleClickExpandAction()
		{
			NodeDoubleClickExpandAction = ClickAction.Toggle;
		}

		/// <summary>
		/// Determine if other nodes at same level should collapse when this node is expanded.
		/// </summary>
		[Description("Should other nodes at same level collapse when node is expanded.")]
		[Category("Nodes")]
		[DefaultValue(false)]
		public bool CollapseOthersOnNodeExpand
		{
			get { return nodeMutualExclusive; }

			set
			{
				if (nodeMutualExclusive != value)
				{
					nodeMutualExclusive = value;

					// Process any change needed to remove mutual exclusiveness
					EnforceCollapseOthersOnNodeExpand();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the CollapseOthersOnNodeExpand property to default value.
		/// </summary>
		public void ResetCollapseOthersOnNodeExpand()
		{
			CollapseOthersOnNodeExpand = false;
		}

		/// <summary>
		/// Gets and sets the node to full width option.
		/// </summary>
		[Description("Should a node be selectable and drawn to right extent.")]
		[Category("Nodes")]
		[DefaultValue(false)]
		public bool FullRowSelect
		{
			get { return nodeFullWidth; }

			set
			{
				if (nodeFullWidth != value)
				{
					nodeFullWidth = value;
					// Full-row selection changes node extents, so the layout is recomputed after
					// the change notification.
					OnFullRowSelectChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}
		/// <summary>
		/// Resets the FullRowSelect property to its default value.
		/// </summary>
		public void ResetFullRowSelect()
		{
			FullRowSelect = false;
		}

		/// <summary>
		/// Gets and sets if each change is shown immediately.
		/// </summary>
		[Category("Nodes")]
		[Description("Should each change be shown immediately.")]
		[DefaultValue(false)]
		public bool UpdateImmediately
		{
			// The getter and setter use the field ignoreSizeStringChanges. The property name and
			// the field name are the only guide to what it does, because the field is only read
			// and written here.
			get { return ignoreSizeStringChanges; }

			set
			{
				if (ignoreSizeStringChanges != value)
				{
					ignoreSizeStringChanges = value;
					OnUpdateImmediatelyChanged();
				}
			}
		}

		/// <summary>
		/// Resets the UpdateImmediately property to false.
		/// </summary>
		public void ResetUpdateImmediately()
		{
			UpdateImmediately = false;
		}

		/// <summary>
		/// Gets and sets the ability to show tool tips.
		/// </summary>
		[Category("Nodes")]
		[Description("Should tooltips be shown when node cannot be fully seen.")]
		[DefaultValue(true)]
		public bool ShowNodeTooltips
		{
			get { return nodeToolTips; }

			set
			{
				if (nodeToolTips != value)
				{
					nodeToolTips = value;
					OnShowNodeTooltipsChanged();
				}
			}
		}
		/// <summary>
		/// Resets the ShowNodeTooltips property to true.
		/// </summary>
		public void ResetShowNodeTooltips()
		{
			ShowNodeTooltips = true;
		}

		/// <summary>
		/// Gets and sets if node tooltips are used if defined.
		/// </summary>
		[Description("Should node specific tooltips be used if defined for the individual node.")]
		[Category("Nodes")]
		[DefaultValue(true)]
		public bool UseNodeSpecificTooltips
		{
			get { return nodeToolTipsUse; }

			set
			{
				if (nodeToolTipsUse != value)
				{
					nodeToolTipsUse = value;
					OnUseNodeSpecificTooltipsChanged();
				}
			}
		}
		/// <summary>
		/// Resets the UseNodeSpecificTooltips property to true.
		/// </summary>
		public void ResetUseNodeSpecificTooltips()
		{
			UseNodeSpecificTooltips = true;
		}

		/// <summary>
		/// Gets and sets the ability for nodes to be selected.
		/// </summary>
		[Category("Nodes")]
		[Description("Can nodes be selected.")]
		[DefaultValue(true)]
		public bool AllowNodeSelection
		{
			get { return nodeSelect; }

			set
			{
				if (nodeSelect != value)
				{
					nodeSelect = value;
					OnAllowNodeSelectionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the AllowNodeSelection property to true.
		/// </summary>
		public void ResetAllowNodeSelection()
		{
			AllowNodeSelection = true;
		}

		/// <summary>
		/// Gets and sets the boolean indicating if nodes enter editing after a delayed second click.
		/// </summary>
		[Description("Do nodes enter editing after a delayed second click.")]
		[Category("Nodes")]
		[DefaultValue(true)]
		public bool NodeEditOnDelayedClick
		{
			get { return nodeDelayedEditing; }

			set
			{
				if (nodeDelayedEditing != value)
				{
					nodeDelayedEditing = value;
					OnNodeEditOnDelayedClickChanged();
				}
			}
		}
		/// <summary>
		/// Resets the delayed editing property to true.
		/// </summary>
		public void ResetNodeEditOnDelayedClick()
		{
			NodeEditOnDelayedClick = true;
		}

		/// <summary>
		/// Gets and sets the ability for node labels to be edited.
		/// </summary>
		[Category("Nodes")]
		[Description("Can nodes labels be edited.")]
		[DefaultValue(true)]
		public bool AllowNodeLabelEdit
		{
			get { return nodeEditable; }

			set
			{
				if (nodeEditable != value)
				{
					nodeEditable = value;
					OnAllowNodeLabelEditChanged();
				}
			}
		}
		/// <summary>
		/// Resets the AllowNodeLabelEdit property to true.
		/// </summary>
		public void ResetAllowNodeLabelEdit()
		{
			AllowNodeLabelEdit = true;
		}

		/// <summary>
		/// Gets and sets if user is allowed to expand or collapse nodes.
		/// </summary>
		[Category("Nodes")]
		[Description("Can user expand or collapse nodes.")]
		[DefaultValue(true)]
		public bool AllowNodeExpansion
		{
			// AllowNodeExpansion is stored in nodeLabelEdit, and AllowNodeLabelEdit is stored in
			// nodeEditable. Keep these pairings as they are when renaming, because other code may
			// read the fields directly.
			get { return nodeLabelEdit; }

			set
			{
				if (nodeLabelEdit != value)
				{
					nodeLabelEdit = value;
					OnAllowNodeExpansionChanged();
				}
			}
		}
		/// <summary>
		/// Resets the AllowNodeExpansion property to true.
		/// </summary>
		public void ResetAllowNodeExpansion()
		{
			AllowNodeExpansion = true;
		}

		/// <summary>
		/// Gets and sets if nodes are expanded during drag operations.
		/// </summary>
		[Category("Nodes")]
		[Description("Should nodes expand when dragging hovers over them.")]
		[DefaultValue(true)]
		public bool NodeExpandOnDragHover
		{
			get { return nodeExpandOnDragHover; }

			set
			{
				if (nodeExpandOnDragHover != value)
				{
					nodeExpandOnDragHover = value;
					OnNodeExpandOnDragHoverChanged();
				}
			}
		}

		/// <summary>
		/// Resets the NodeExpandOnDragHover property to true.
		/// </summary>
		public void ResetNodeExpandOnDragHover()
		{
			NodeExpandOnDragHover = true;
		}


		/// <summary>
		/// Gets and sets how indicator should be shown.
		/// </summary>
		[Category("Nodes")]
		[Description("How should indicators be shown.")]
		[DefaultValue(typeof(IndentStyle), "None")]
		public IndentStyle IndicatorDisplay
		{
			get
			{
				return indicatorStyle;
			}

			set
			{
				if (indicatorStyle != value)
				{
					// Cache new value
					indicatorStyle = value;

					// Update actual display to reflect new setting
					OnIndicatorDisplayChanged();

					// Process change to properly layout view
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the IndicatorDisplay property to its default value.
		/// </summary>
		public void ResetIndicatorDisplay()
		{
			this.IndicatorDisplay = IndentStyle.None;
		}

		/// <summary>
		/// Gets and sets the extra height space between nodes.
		/// </summary>
		[DefaultValue(0)]
		[Description("Defines the vertical pixel gap between nodes.")]
		[Category("Nodes")]
		public int NodeVerticalGap
		{
			get { return nodeSpacing; }

			set
			{
				if (nodeSpacing != value)
				{
					nodeSpacing = value;

					OnNodeVerticalGapChanged();
					// The gap changes where each node is placed but not how large it is, so only
					// the layout is invalidated.
					InvalidateNodeLayout();
				}
			}
		}
		/// <summary>
		/// Resets the NodeVerticalGap property to default value.
		/// </summary>
		public void ResetNodeVerticalGap()
		{
			NodeVerticalGap = 0;
		}

		/// <summary>
		/// Gets and sets the minimum height for a node.
		/// </summary>
		[Category("Nodes")]
		[Description("Defines the minimum height for a node.")]
		public int MinNodeHeight
		{
			get { return nodeHeight; }

			set
			{
				if (nodeHeight != value)
				{
					nodeHeight = value;
					OnMinNodeHeightChanged();

					// Setting this value can change the node and control sizes
					InvalidateNodeSize();
					// A different minimum height can change each node's height, so sizes are
					// recalculated before the layout is redone.
					InvalidateNodeLayout();
				}
			}
		}

		private bool ShouldSerializeMinNodeHeight()
		{
			// The default height follows the control's Font, so a constant DefaultValue attribute
			// cannot be used. The value is serialized only when it differs from Font.Height at
			// design time.
			return !MinNodeHeight.Equals(Font.Height);
		}

		/// <summary>
		/// Resets the MinNodeHeight property to default value.
		/// </summary>
		public void ResetMinNodeHeight()
		{
			// The reset uses the current Font.Height, so the value it restores changes whenever
			// the control's font changes.
			MinNodeHeight = Font.Height;
		}

		/// <summary>
		/// Gets and sets the maximum height for a node.
		/// </summary>
		[Category("Nodes")]
		[Description("Defines the maximum height for a node.")]
		[DefaultValue(9999)]
		public int MaxNodeHeight
		{
			get { return nodeMaxHeight; }

			set
			{
				if (nodeMaxHeight != value)
				{
					nodeMaxHeight = value;
					OnMaxNodeHeightChanged();

					// Setting this value can change the node and control sizes
					InvalidateNodeSize();
					// A different maximum height can cap each node's height, so sizes are
					// recalculated before the layout is redone.
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the MaxNodeHeight property to default value.
		/// </summary>
		public void ResetMaxNodeHeight()
		{
			MaxNodeHeight = 9999;
		}

		/// <summary>
		/// Gets and sets the ImageList value.
		/// </summary>
		[DefaultValue(null)]
		[Description("The image list from which node images are taken.")]
		[Category("Images")]
		public ImageList ImageList
		{
			get { return imageList; }

			set
			{
				if (imageList != value)
				{
					imageList = value;

					// Update actual display to reflect new setting
					OnImageListChanged();

					// Setting this value can change the node and control sizes
					InvalidateNodeSize();
					// The images can change node dimensions, so sizes are recalculated before the
					// layout is redone.
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the ImageList property to its default value.
		/// </summary>
		public void ResetImageList()
		{
			ImageList = null;
		}

		/// <summary>
		/// Gets and sets the ImageIndex.
		/// </summary>
		[Category("Images")]
		[Description("The default image index for nodes.")]
		[DefaultValue(-1)]
		public int ImageIndex
		{
			get { return imageIndex; }

			set
			{
				if (imageIndex != value)
				{
					// Cache new value
					imageIndex = value;

					// Coerce acceptable range
					if (imageIndex < -1) imageIndex = -1;

					// Update actual display to reflect new setting
					OnImageIndexChanged();

					// Setting this value can change the node and control sizes
					InvalidateNodeSize();
					// A different default image can change the node dimensions, so sizes are
					// recalculated before the layout is redone.
					InvalidateNodeLayout();
				}
			}
		}

		/// <summary>
		/// Resets the ImageIndex property to its default value.
		/// </summary>
		public void ResetImageIndex()
		{
			ImageIndex = -1;
		}

		#endregion
		#region Node colours and fonts
		[Category("Nodes")]
		[DefaultValue(typeof(TextRenderingHint), "SystemDefault")]
		public TextRenderingHint TextRenderingHint
		{
			get { return textRenderingHint; }
			set
			{
				if (textRenderingHint != value)
				{
					textRenderingHint = value;
					InvalidateNodeSize();
					OnTextRenderingHintChanged();
				}
			}
		}

		public void ResetTextRenderingHint()
		{
			TextRenderingHint = TextRenderingHint.SystemDefault;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "WindowText")]
		public Color NodeForeColor
		{
			get { return nodeForeColor; }
			set
			{
				if (nodeForeColor != value)
				{
					nodeForeColor = value;
					RefreshDrawing();
					OnNodeForeColorChanged();
				}
			}
		}

		public void ResetNodeForeColor()
		{
			NodeForeColor = SystemColors.WindowText;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "Window")]
		public Color NodeBackColor
		{
			get { return nodeBackColor; }
			set
			{
				if (nodeBackColor != value)
				{
					nodeBackColor = value;
					RefreshDrawing();
					OnNodeBackColorChanged();
				}
			}
		}

		public void ResetNodeBackColor()
		{
			NodeBackColor = SystemColors.Window;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "")]
		public Color HotTrackColor
		{
			get { return nodeHoverBackColor; }
			set
			{
				if (nodeHoverBackColor != value)
				{
					nodeHoverBackColor = value;
					ClearDrawingCache();
					OnHotTrackColorChanged();
				}
			}
		}

		public void ResetHotTrackColor()
		{
			HotTrackColor = Color.Empty;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "HotTrack")]
		public Color HotTrackForeColor
		{
			get { return nodeHoverForeColor; }
			set
			{
				if (nodeHoverForeColor != value)
				{
					nodeHoverForeColor = value;
					RefreshDrawing();
					OnHotTrackForeColorChanged();
				}
			}
		}

		public void ResetHotTrackForeColor()
		{
			HotTrackForeColor = SystemColors.HotTrack;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "Highlight")]
		public Color SelectedColor
		{
			get { return nodeSelectedBackColor; }
			set
			{
				if (nodeSelectedBackColor != value)
				{
					nodeSelectedBackColor = value;
					ClearDrawingCache();
					OnSelectedColorChanged();
				}
			}
		}

		public void ResetSelectedColor()
		{
			SelectedColor = SystemColors.Highlight;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "Control")]
		public Color SelectedInactiveColor
		{
			get { return selectedInactiveColor; }
			set
			{
				if (selectedInactiveColor != value)
				{
					selectedInactiveColor = value;
					ClearDrawingCache();
					OnSelectedInactiveColorChanged();
				}
			}
		}

		public void ResetSelectedInactiveColor()
		{
			SelectedInactiveColor = SystemColors.Control;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "HighlightText")]
		public Color SelectedForeColor
		{
			get { return nodeSelectedForeColor; }
			set
			{
				if (nodeSelectedForeColor != value)
				{
					nodeSelectedForeColor = value;
					RefreshDrawing();
					OnSelectedForeColorChanged();
				}
			}
		}

		public void ResetSelectedForeColor()
		{
			SelectedForeColor = SystemColors.HighlightText;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(Color), "ControlText")]
		public Color SelectedInactiveForeColor
		{
			get { return selectedInactiveForeColor; }
			set
			{
				if (selectedInactiveForeColor != value)
				{
					selectedInactiveForeColor = value;
					RefreshDrawing();
					OnSelectedInactiveForeColorChanged();
				}
			}
		}

		public void ResetSelectedInactiveForeColor()
		{
			SelectedInactiveForeColor = SystemColors.ControlText;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(FontStyle), "Underline")]
		public FontStyle NodeHotFontStyle
		{
			get { return nodeHoverFontStyle; }
			set
			{
				if (nodeHoverFontStyle != value)
				{
					nodeHoverFontStyle = value;
					RefreshDrawing();
					OnNodeHotFontStyleChanged();
				}
			}
		}

		public void ResetNodeHotFontStyle()
		{
			NodeHotFontStyle = FontStyle.Underline;
		}

		[Category("Nodes")]
		[DefaultValue(typeof(FontStyle), "Bold")]
		public FontStyle NodeSelectedFontStyle
		{
			get { return nodeSelectedFontStyle; }
			set
			{
				if (nodeSelectedFontStyle != value)
				{
					nodeSelectedFontStyle = value;
					RefreshDrawing();
					OnNodeSelectedFontStyleChanged();
				}
			}
		}

		public void ResetNodeSelectedFontStyle()
		{
			NodeSelectedFontStyle = FontStyle.Bold;
		}

		[Category("Nodes")]
		[DefaultValue(false)]
		public bool UseHotFontStyle
		{
			get { return useHotFontStyle; }
			set
			{
				if (useHotFontStyle != value)
				{
					useHotFontStyle = value;
					RefreshDrawing();
					OnUseHotFontStyleChanged();
				}
			}
		}

		public void ResetUseHotFontStyle()
		{
			UseHotFontStyle = false;
		}

		[Category("Nodes")]
		[DefaultValue(false)]
		public bool UseSelectedFontStyle
		{
			get { return useSelectedFontStyle; }
			set
			{
				if (useSelectedFontStyle != value)
				{
					useSelectedFontStyle = value;
					RefreshDrawing();
					OnUseSelectedFontStyleChanged();
				}
			}
		}

		public void ResetUseSelectedFontStyle()
		{
			UseSelectedFontStyle = false;
		}

		[Category("Nodes")]
		[DefaultValue(1)]
		public int SmallScrollChange
		{
			get { return smallScrollChange; }
			set
			{
				if (smallScrollChange != value)
				{
					smallScrollChange = value;
					UpdateScrollbars();
					OnSmallScrollChangeChanged();
				}
			}
		}

		public void ResetSmallScrollChange()
		{
			SmallScrollChange = 1;
		}

		[Category("Nodes")]
		[DefaultValue(10)]
		public int LargeScrollChange
		{
			get { return largeScrollChange; }
			set
			{
				if (largeScrollChange != value)
				{
					largeScrollChange = value;
					UpdateScrollbars();
					OnLargeScrollChangeChanged();
				}
			}
		}

		public void ResetLargeScrollChange()
		{
			LargeScrollChange = 10;
		}

		#endregion
	}
}
