/*
 * Draws a docking caption strip that runs either across the top of its window or down its left
 * side, with close, restore and pin buttons whose glyphs come from one embedded bitmap strip.
 * Font_Changed sets the shared static _captionSize from the font height. That one value then
 * drives the control's size, the button positions in LayoutButtons and how much ShrinkWindow and
 * GrowWindow take from or give back to a window. SetDockingMode picks the orientation and reruns
 * layout, while OnPaint picks the focused or unfocused look from ParentWindow.ContainsFocus on
 * every paint. Button backgrounds and glyph tints come from two remap tables built in
 * InitializeColorMaps, which UpdateColors switches between.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using App.Ui.Controls;
using App.Ui.Rendering;

namespace App.Ui.Captions
{
	/// <summary>
	/// The button fields, ButtonImages, the two ImageAttributes and CaptionTheme are not declared
	/// here. This class fills them in, positions the buttons and paints the caption around them.
	/// </summary>
	internal class CaptionBar2 : CaptionButtonBase
	{
		#region Private Class CaptionImageIndex
		/// <summary>
		/// Each value, cast to int, indexes ButtonImages.Images, so the order must match the order
		/// of glyphs in the loaded strip. Close is used by the close button, Hovered and
		/// HoveredPinned by the restore button, and Pinned and ActivePinned by the pin button.
		/// </summary>
		private enum ImageIndex
		{
			Close,
			Pinned,
			ActivePinned,
			Hovered,
			HoveredPinned
		}
		#endregion

		#region Private Constants

		/// <summary>
		/// Both are 3-pixel text paddings in OnPaint: horizontal captions shift the text right by
		/// _imageWidth, and vertical captions push the text down by _imageHeight.
		/// </summary>
		private const int _imageWidth = 3;
		private const int _imageHeight = 3;		
		/// <summary>
		/// _idealSize serves twice: it is the width of each glyph cut from the strip, and it is the
		/// padding added to the font height in Font_Changed. Changing it changes both. _defaultSize
		/// is the glyph height.
		/// </summary>
		private const int _idealSize = 12;
		private const int _defaultSize = 11;

		/// <summary>
		/// Each button box is 14 wide by 13 tall. LayoutButtons steps by the width when placing
		/// buttons horizontally and by the height when placing them vertically.
		/// </summary>
		private const int _buttonSize = 14;
		private const int _buttonHeight = 13;

		/// <summary>
		/// Gap between the control edge and the drawn border in OnPaint. It is also the offset of
		/// the first button and part of the centring sums in LayoutButtons.
		/// </summary>
		private const int borderInset = 3;

        #endregion

        #region Static Variables

        /// <summary>
        /// Static, so it is shared by every instance: a font change in any caption changes the
        /// value that every other caption uses for layout, ShrinkWindow and GrowWindow. It is 0
        /// until the first Font_Changed, and that is the size the first constructor passes to the
        /// base.
        /// </summary>
        static private int _captionSize;

        #endregion

        #region Instance Variables

        /// <summary>
        /// True only after SetDockingMode docks to Left or Right with VerticalCaptions set. It also
        /// picks the minimum size in Font_Changed (27 vertical, 26 horizontal).
        /// </summary>
        private bool _captionVertical;

        #endregion

        #region Constructor

		/// <summary>
		/// The base receives a square built from whatever _captionSize currently holds.
		/// Font_Changed then recomputes it from vsColors.TextFont, resizes the control and lays out
		/// the buttons.
		/// </summary>
		public CaptionBar2(CaptionBar vsColors, EventHandler onClose, EventHandler onAutoHide, EventHandler onActivate, ContextMenuHandler msgFilter) 
			: base(vsColors, new Size(_captionSize, _captionSize), onClose, onAutoHide, onActivate, msgFilter)
		{
            // Create and initialize the image containers
            ButtonImages = CursorLoader.LoadBitmapStrip(typeof(CaptionBar2), 
                                                      "Crownwood.DotNetMagic.Resources.ImagesCaptionIDE.bmp", 
                                                      new System.Drawing.Size(_idealSize, _defaultSize),
                                                      new System.Drawing.Point(0,0));
            
            _captionVertical = false;

            Font_Changed(vsColors.TextFont);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only a font change or a caption text color change gets extra handling; every other
        /// attribute gets only the base treatment. The font case sizes from the passed value
        /// itself. The color cases rebuild the remap tables because the glyph tints are taken from
        /// those theme colors.
        /// </summary>
        public override void SetPropertyValue(PropertyKind attribute, object value)
		{
			// Let base class process first
			base.SetPropertyValue(attribute, value);

			switch((ThemeAttribute)attribute)
			{
				case ThemeAttribute.TextFont:
					Font_Changed((Font)value);
					break;
				case ThemeAttribute.CaptionTextActive:
				case ThemeAttribute.CaptionTextInactive:
					InitializeColorMaps();
					Invalidate();
					break;
			}            
		}

        /// <summary>
        /// OnActivate and OnDeactivate do the same work. UpdateColors reads
        /// ParentWindow.ContainsFocus, so the outcome depends on the actual focus, not on which of
        /// the two was called.
        /// </summary>
        public override void OnActivate()
        {
            UpdateColors();
            Invalidate();
        }

        public override void OnDeactivate()
        {
            UpdateColors();
            Invalidate();
        }
        
        public override void SetTitle(string text)
        {
            Text = text;
            Invalidate();
        }

		/// <summary>
		/// Left and Right docking gives a vertical caption only when the theme's VerticalCaptions
		/// is set. Floating, Top and Bottom always give a horizontal caption. Any other mode leaves
		/// _captionVertical and Dock unchanged.
		/// </summary>
		public override void SetDockingMode(DockingMode pos)
		{
            if ((pos == DockingMode.DockLeft) || (pos == DockingMode.DockRight))
			{
				if (CaptionTheme.VerticalCaptions)
				{
					_captionVertical = true;
					Dock = DockStyle.Left;
				}
				else
				{
					_captionVertical = false;
					Dock = DockStyle.Top;
				}
				
			}
			else if ((pos == DockingMode.Floating) || (pos == DockingMode.DockTop) || (pos == DockingMode.DockBottom))
			{
				_captionVertical = false;
				Dock = DockStyle.Top;
			}

            // Work out other button state
            IsStateLocked = (ParentWindow.DockingModeProperty == DockingMode.Floating);

			// IsStateLocked must be set before this call, because LayoutButtons reads it to hide
			// the restore button while the window floats.
			LayoutButtons();
			Invalidate();
		}

		/// <summary>
		/// A left-docked caption uses width, so the window loses width; any other docked caption
		/// loses height. Example: _captionSize 26, docked Top, DisplaySize 200x300 becomes 200x274.
		/// A null window or Dock None leaves the size as it is.
		/// </summary>
		public override void ShrinkWindow(Window window)
		{
			if (window != null)
			{
				if (Dock != DockStyle.None)
				{
					Size sizeOriginal = window.DisplaySize;
					if (Dock == DockStyle.Left)
						sizeOriginal.Width -= _captionSize;
					else
						sizeOriginal.Height -= _captionSize;
					window.DisplaySize = sizeOriginal;
				}
			}
		}

        #endregion

        #region Implementation
        
        /// <summary>
        /// Only pure black pixels in the glyph bitmaps are remapped. The enabled table turns them
        /// into the active text color and the disabled table into the inactive text color.
        /// ColorAdjustType.Bitmap limits the remap to bitmap drawing.
        /// </summary>
        protected override void InitializeColorMaps()
        {
            // Create two colormaps for recolouring the glyphs for active and inactive states
            ColorMap mapActive = new ColorMap();
            ColorMap mapInactive = new ColorMap();

            mapActive.OldColor = Color.Black;
            mapActive.NewColor = CaptionTheme.CaptionTextActive;

            mapInactive.OldColor = Color.Black;
            mapInactive.NewColor = CaptionTheme.CaptionTextInactive;

            // Update the normal glyphs table that uses the active color
            EnabledImageAttributes.SetRemapTable(new ColorMap[]{mapActive}, ColorAdjustType.Bitmap);

            // Update the dimmed glyphs table that uses the inactive color
            DisabledImageAttributes.SetRemapTable(new ColorMap[]{mapInactive}, ColorAdjustType.Bitmap);
        }

        /// <summary>
        /// Reverses ShrinkWindow by adding _captionSize back to width (Left) or height. It restores
        /// the exact size only if _captionSize and Dock have not changed between the two calls.
        /// </summary>
        public override void GrowWindow(Window window)
        {
            if ((window != null) && (Dock != DockStyle.None))
            {
                Size sizeOriginal = window.DisplaySize;
                if (Dock == DockStyle.Left)
                    sizeOriginal.Width += _captionSize;
                else
                    sizeOriginal.Height += _captionSize;

                window.DisplaySize = sizeOriginal;
            }
        }
        
        /// <summary>
        /// The pin starts with the control's BackColor and the disabled tint. UpdateColors then
        /// switches it to the active look only if the window has focus. When unfocused, its
        /// BackColor already matches, so UpdateColors leaves it alone.
        /// </summary>
        protected override void LayoutPinButton()
		{
			if (PinButton != null)
			{
				PinButton.Size = new Size(_buttonSize, _buttonHeight);
				PinButton.Style = VisualStyle.Flat2;
				PinButton.BackColor = BackColor;
				PinButton.ImageAttributes = DisabledImageAttributes;
				UpdateColors();
			}
		}

		/// <summary>
		/// Picks HoveredPinned while maximized and Hovered otherwise. LayoutButtons calls it each
		/// time the restore button is shown.
		/// </summary>
		protected override void RefreshRestoreImage()
		{
			if (IsMaximized)
				RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.HoveredPinned];
			else
				RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.Hovered];
		}

		/// <summary>
		/// Pin visibility is decided here, not in LayoutButtons. The pin is hidden when the content
		/// cannot pin. Otherwise it is shown with ActivePinned or Pinned according to
		/// IsPinned(ParentWindow). Nothing happens without both a pin button and PinnedContent.
		/// OnPaint calls this on every paint, so visibility follows CanPin at the next repaint.
		/// </summary>
		protected override void RefreshButtonImages()
		{
			if ((PinButton != null) && (PinnedContent != null))
            {
                if (!PinnedContent.CanPin())
                {
                    if (PinButton.Visible)
                        PinButton.Hide();
                }
                else
                {
                    bool pinned = PinnedContent.IsPinned(ParentWindow);

                    if (!PinButton.Visible)
                        PinButton.Show();

                    if (pinned)
                        PinButton.Image = ButtonImages.Images[(int)ImageIndex.ActivePinned];
                    else
                        PinButton.Image = ButtonImages.Images[(int)ImageIndex.Pinned];
                }
            }
		}

		/// <summary>
		/// Each button changes only when its BackColor differs from the target, so the per-paint
		/// calls from OnPaint do not keep invalidating buttons. ImageAttributes is swapped only
		/// together with a BackColor change, so the two must be kept paired as CreateButtons and
		/// LayoutPinButton do. CloseButton has no null check, unlike the other two. With no
		/// ParentWindow, nothing changes.
		/// </summary>
		protected void UpdateColors()
		{
            // Work out the colors to use for the buttons
			if (ParentWindow != null)
            {
                // Focused windows get the CaptionActive background with the active tint. Unfocused
                // windows get the control's own BackColor with the inactive tint.
                if (ParentWindow.ContainsFocus)
                {
                    if (CloseButton.BackColor != CaptionTheme.CaptionActive)
                    {
                        CloseButton.BackColor = CaptionTheme.CaptionActive;
                        CloseButton.ImageAttributes = EnabledImageAttributes;
                        CloseButton.Invalidate();
                    }

                    if ((RestoreButton != null) && (RestoreButton.BackColor != CaptionTheme.CaptionActive))
                    {
                        RestoreButton.BackColor = CaptionTheme.CaptionActive;
                        RestoreButton.ImageAttributes = EnabledImageAttributes;
                        RestoreButton.Invalidate();
                    }

                    if ((PinButton != null) && (PinButton.BackColor != CaptionTheme.CaptionActive))
                    {
                        PinButton.BackColor = CaptionTheme.CaptionActive;
                        PinButton.ImageAttributes = EnabledImageAttributes;
                        PinButton.Invalidate();
                    }
                }
                else
                {
                    if (CloseButton.BackColor != BackColor)
                    {
                        CloseButton.BackColor = BackColor;
                        CloseButton.ImageAttributes = DisabledImageAttributes;
                        CloseButton.Invalidate();
                    }

                    if ((RestoreButton != null) && (RestoreButton.BackColor != BackColor))
                    {
                        RestoreButton.BackColor = BackColor;
                        RestoreButton.ImageAttributes = DisabledImageAttributes;
                        RestoreButton.Invalidate();
                    }

                    if ((PinButton != null) && (PinButton.BackColor != BackColor))
                    {
                        PinButton.BackColor = BackColor;
                        PinButton.ImageAttributes = DisabledImageAttributes;
                        PinButton.Invalidate();
                    }
                }
            }
		}

        /// <summary>
        /// Vertical captions stack buttons top-down in a column centred across the strip.
        /// Horizontal captions place them right to left from the right edge, centred in height. A
        /// hidden close or restore button takes no slot, so the next button moves up into it. The
        /// pin is positioned here, but it is shown or hidden in RefreshButtonImages.
        /// </summary>
        protected override void LayoutButtons()
		{
			// Example with _captionSize 27: x = (27 - 6 - 14) / 2 + 3 = 6. Close sits at y 3,
			// restore at 16 and pin at 29, or the pin at 16 when restore is hidden.
			if (_captionVertical)
			{
				// Calculate left to right starting point
                int x = (_captionSize - borderInset * 2 - _buttonSize) / 2 + borderInset;
                
                // Top to bottom starting point
				int y = borderInset;

				if (CloseEnabled)
				{
					CloseButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					CloseButton.Anchor = AnchorStyles.Top;
					CloseButton.Show();
					y += _buttonHeight;
				}
				else
				{
					CloseButton.Hide();
				}
																				
				// The restore button needs RestoreEnabled and an unlocked state, so a floating
				// window never shows it.
				if (RestoreEnabled && !IsStateLocked)
				{
					RestoreButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					RestoreButton.Anchor = AnchorStyles.Top;
					RestoreButton.Show();
					y += _buttonHeight;
					RefreshRestoreImage();
				}
				else
				{
					RestoreButton.Hide();
				}
				
				if (PinButton != null)
				{
					PinButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					PinButton.Anchor = AnchorStyles.Top;
					y += _buttonHeight;
					RefreshButtonImages();
				}
			}
			else
			{
				// Example with Width 200 and _captionSize 26: close at x 183, restore at 169, pin
				// at 155, and y = (26 - 6 - 13) / 2 + 3 = 6. Anchor Right keeps them against the
				// right edge when the width changes.
				int x = Width - _buttonSize - borderInset;
				int y = (_captionSize - borderInset * 2 - _buttonHeight) / 2 + borderInset;
				
				if (CloseEnabled)
				{
					CloseButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					CloseButton.Anchor = AnchorStyles.Right;
					CloseButton.Show();
					x -= _buttonSize;
				}
				else
				{
					CloseButton.Hide();
				}
				
				if (RestoreEnabled && !IsStateLocked)
				{
					RestoreButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					RestoreButton.Anchor = AnchorStyles.Right;
					RestoreButton.Show();
					x -= _buttonSize;
					RefreshRestoreImage();
				}
				else
				{
					RestoreButton.Hide();
				}
				
				if (PinButton != null)
				{
					PinButton.SetBounds(x, y, _buttonSize, _buttonHeight);
					PinButton.Anchor = AnchorStyles.Right;
					x -= _buttonSize;
					RefreshButtonImages();
				}
			}
		}

		/// <summary>
		/// LoadImages must run first because both glyphs are taken from ButtonImages.
		/// </summary>
		protected override void CreateButtons()
		{
			LoadImages();

			// Create the close and restore buttons
			CloseButton = new ImageButton();
			CloseButton.Image = ButtonImages.Images[(int)ImageIndex.Close];
			CloseButton.Style = VisualStyle.Flat2;

			RestoreButton = new ImageButton();
			RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.Hovered];
			RestoreButton.Style = VisualStyle.Flat2;

			CloseButton.Size = new Size(_buttonSize, _buttonHeight);
			RestoreButton.Size = new Size(_buttonSize, _buttonHeight);

			CloseButton.Anchor = AnchorStyles.Right;
			RestoreButton.Anchor = AnchorStyles.Right;

			// These starting locations treat _captionSize as the width. LayoutButtons replaces
			// them once the real width and orientation are known.
			CloseButton.Location = new Point(_captionSize - _buttonSize - borderInset, 
			                                 (_captionSize - borderInset * 2 - _buttonHeight) / 2 + borderInset);
			RestoreButton.Location = new Point(_captionSize - 22, 
			                                   (_captionSize - borderInset * 2 - _buttonHeight) / 2 + borderInset);

			// Both buttons start with the unfocused pair of BackColor and the disabled tint, which
			// is the pairing UpdateColors checks against.
			CloseButton.BackColor = BackColor;
			CloseButton.ImageAttributes = DisabledImageAttributes;
			RestoreButton.BackColor = BackColor;
			RestoreButton.ImageAttributes = DisabledImageAttributes;

			Controls.Add(CloseButton);
			Controls.Add(RestoreButton);

			base.CreateButtons();
		}

		/// <summary>
		/// Replaces ButtonImages with a fresh load of the strip, cut into glyphs _idealSize wide
		/// and _defaultSize tall. The constructor performs the same load.
		/// </summary>
		protected override void LoadImages() 
        {
            // Create and initialize the image containers
			ButtonImages = CursorLoader.LoadBitmapStrip(typeof(CaptionBar2), 
														"Crownwood.DotNetMagic.Resources.ImagesCaptionIDE.bmp", 
                                                      new System.Drawing.Size(_idealSize, _defaultSize),
                                                      new System.Drawing.Point(0,0));
        }

		/// <summary>
		/// Example: a font height of 13.8 truncates to 13, plus 12 gives 25, which is raised to 26
		/// horizontal or 27 vertical. A height of 20 gives 32. The size is set square because Dock
		/// Top keeps the height and Dock Left keeps the width, so the dimension that survives
		/// docking is _captionSize either way.
		/// </summary>
		protected void Font_Changed(Font font)
		{
            // Calculate how much space we require based on the chosen font
			_captionSize = (int)font.GetHeight() + _idealSize;

            // Ensure there is a min size so that it fits inside the caption
            int minSize = (_captionVertical ? 27 : 26);
            // Also writes the static value, so every other caption's layout and window resizing
            // pick up the new size.
            if (_captionSize < minSize)
                _captionSize = minSize;

            // Set ourself to be the correct overall size
			Size = new Size(_captionSize, _captionSize);
            
            // Position the buttons inside the new size
			LayoutButtons();
			Invalidate();
		}

		/// <summary>
		/// Every branch of OnPaint fills pe.ClipRectangle with BackColor itself, so skipping the
		/// fill here loses nothing.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			// Do not draw the background, this should be automatically
			// provided as we are at the bottom of the Z-Order and the 
			// parent control should be in front creating the correct
			// backgrond.
		}

		/// <summary>
		/// Refreshes the pin glyph and button colors before drawing, so the buttons match the
		/// current pin state and focus. With no ParentWindow, focused stays false and the unfocused
		/// look is drawn.
		/// </summary>
		protected override void OnPaint(PaintEventArgs pe)
		{
            bool focused = false;

			if (ParentWindow != null)
                focused = ParentWindow.ContainsFocus;

            // Ensure the correct pin glyph is used
            RefreshButtonImages();

            // Ensure the correct button colors are used
            UpdateColors();

            // Get our client size
			Size clientSize = ClientSize;
            
            // Draw caption
			if (_captionVertical)
			{
				// Example: client 27 wide and 200 high gives width 21 and rect (3, 0, 19, 200),
				// spanning x 3 to 21, between the side lines drawn at x 3 and 21 when unfocused.
				int height = clientSize.Height;
				int width = clientSize.Width - (borderInset * 2);
				
				// Define a display rectangle that ignores the 3d border around the edges
				Rectangle rect = new Rectangle(borderInset, 
                                               0, 
                                               width - borderInset + 1, 
                                               height);

                // All four brushes are created for both branches and disposed together. Each
                // branch uses backBrush plus either the inner and caption brushes or the outer
                // brush.
                using (SolidBrush backBrush = new SolidBrush(BackColor),
                                  innerBrush = new SolidBrush(CaptionTheme.CaptionActive), 
					              captionBrush = new SolidBrush(CaptionTheme.CaptionTextActive),
					              outerBrush = new SolidBrush(CaptionTheme.CaptionTextInactive))
                {
                    if (focused)
                    {
                        pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
                        pe.Graphics.FillRectangle(innerBrush, rect);
					
                        // With the 200-high example, the text rect ends at Y 17 (14 + 3) and
                        // height 180 (200 - 3 - 17), leaving the close slot clear at the top. A
                        // visible pin moves it to Y 30, height 167.
                        rect.Height -= _imageHeight;
                        rect.X += 1;
                        rect.Width -= 2;
                        rect.Y += CloseButton.Width + _imageHeight;
                        rect.Height -= CloseButton.Width + _imageHeight;

                        // Reduce space if we are showing the pin button
                        if ((PinButton != null) && PinButton.Visible)
                        {
                            rect.Y += CloseButton.Height;
                            rect.Height -= CloseButton.Height;
                        }

                        StringFormat textFormat = new StringFormat();
                        textFormat.Alignment = StringAlignment.Near;
                        textFormat.LineAlignment = StringAlignment.Center;
                        textFormat.Trimming = StringTrimming.EllipsisCharacter;
                        textFormat.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;
                        FrameRenderer.DrawVerticalText(pe.Graphics, Text, CaptionTheme.TextFont, rect, captionBrush, textFormat);
                    }
                    else
                    {
                        // Unfocused captions are not filled with the caption color. Instead they
                        // get a one-pixel frame in a lightened inactive text color.
                        pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
					
                        // Draw 3d right and left borders
                        using(Pen darkPen = new Pen(ControlPaint.LightLight(CaptionTheme.CaptionTextInactive)))
                        {
                            // Draw left and right borders the full height
                            pe.Graphics.DrawLine(darkPen, borderInset, 1, borderInset, height-2);
                            // The side lines run from 1 to height-2 and the top and bottom lines
                            // from borderInset+1 to width-1, so the four corner pixels stay
                            // unpainted.
                            pe.Graphics.DrawLine(darkPen, width, 1, width, height-2);

                            // Draw top and bottom borders the sans the corners, so we do not overdraw
                            pe.Graphics.DrawLine(darkPen, borderInset+1, 0, width-1, 0);
                            pe.Graphics.DrawLine(darkPen, borderInset+1, height-1, width-1, height-1);
					
                            rect.Height -= _imageHeight;
                            rect.X += 1;
                            rect.Width -= 2;
                            rect.Y += CloseButton.Height + _imageHeight;
                            rect.Height -= CloseButton.Height + _imageHeight;
						
                            // Reduce space if we are showing the pin button
                            if ((PinButton != null) && PinButton.Visible)
                            {
                                rect.Y += PinButton.Height;
                                rect.Height -= PinButton.Height;
                            }

                            StringFormat textFormat = new StringFormat();
                            textFormat.Alignment = StringAlignment.Near;
                            textFormat.LineAlignment = StringAlignment.Center;
                            textFormat.Trimming = StringTrimming.EllipsisCharacter;
                            textFormat.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;
                            FrameRenderer.DrawVerticalText(pe.Graphics, Text, CaptionTheme.TextFont, rect, outerBrush, textFormat);
                        }
                    }
                }
            }
			else
			{
				// Example: client 200x26 gives height 20 and rect (0, 3, 200, 18), covering y 3 to
				// 20, which matches the frame lines drawn at y 3 and y 20.
				int width = clientSize.Width;
				int height = clientSize.Height - (borderInset * 2);

				// Define a display rectangle that ignores the 3d border around the edges
				Rectangle rect = new Rectangle(0, 
                                               borderInset, 
                                               width, 
                                               height - borderInset + 1);

                using (SolidBrush backBrush = new SolidBrush(BackColor),
                                  innerBrush = new SolidBrush(CaptionTheme.CaptionActive), 
					              captionBrush = new SolidBrush(CaptionTheme.CaptionTextActive),
					              outerBrush = new SolidBrush(CaptionTheme.CaptionTextInactive))
                {
                    if (focused)
                    {
                        pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);
                        pe.Graphics.FillRectangle(innerBrush, rect);
					
                        // With that example the text rect becomes X 3, Y 4, height 16 and width
                        // 183 (200 - 14 - 3), or 169 when the pin is visible. It is drawn without
                        // a StringFormat, so default top-left layout with wrapping applies.
                        rect.X += _imageWidth;
                        rect.Y += 1;
                        rect.Height -= 2;

                        // Calculate bounds without inclusion of borders and caption areas
                        rect.Width -= CloseButton.Width + _imageWidth;

                        // Reduce space if we are showing the pin button
                        if ((PinButton != null) && PinButton.Visible)
                            rect.Width -= CloseButton.Width;
                        
                        // Draw the text using standard logic for .Net
                        pe.Graphics.DrawString(Text, CaptionTheme.TextFont, captionBrush, rect);
                    }
                    else
                    {
                        // Draws the same frame as the vertical case with the axes swapped: the
                        // long lines span 1 to width-2 and the short ones stop short of the
                        // corners.
                        pe.Graphics.FillRectangle(backBrush, pe.ClipRectangle);

                        // Draw 3d top and bottom borders
                        using(Pen darkPen = new Pen(ControlPaint.LightLight(CaptionTheme.CaptionTextInactive)))
                        {
                            // Draw top and bottom borders the full width
                            pe.Graphics.DrawLine(darkPen, 1, borderInset,  width-2, borderInset);
                            pe.Graphics.DrawLine(darkPen, 1, height, width-2, height);
					
                            // Draw left and right borders the sans the corners, so we do not overdraw
                            pe.Graphics.DrawLine(darkPen, 0, borderInset+1, 0, height-1);
                            pe.Graphics.DrawLine(darkPen, width-1, borderInset+1, width-1, height-1);
					
                            rect.X += _imageWidth;
                            rect.Y += 1;
                            rect.Height -= 2;
                            rect.Width -= CloseButton.Width + _imageWidth;
						
                            // Reduce space if we are showing the pin button
                            if ((PinButton != null) && PinButton.Visible)
                                rect.Width -= PinButton.Width;
                            
                            // Draw the text using standard logic for .Net
                            StringFormat format = new StringFormat();
                            // Unfocused text is centred in height, kept to one line and trimmed
                            // with an ellipsis when it does not fit beside the buttons.
                            format.Alignment = StringAlignment.Near;
                            format.LineAlignment = StringAlignment.Center;
                            format.Trimming = StringTrimming.EllipsisCharacter;
                            format.FormatFlags = StringFormatFlags.NoWrap;
                            pe.Graphics.DrawString(Text, CaptionTheme.TextFont, outerBrush, rect, format);
                        }
                    }
                }
            }
			
			// Let base class paints its stuff
            base.OnPaint(pe);

            // Ensure images get update on screen correctly
            CloseButton.Refresh();
        }
        #endregion
    }
}
