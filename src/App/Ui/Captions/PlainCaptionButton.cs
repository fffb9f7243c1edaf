/*
 * Draws a plain caption strip holding close, restore and an optional pin button, either along the
 * top edge or down the left edge, with two etched grip grooves filling the space beside the
 * buttons. The base constructor calls InitializeColorMaps and then CreateButtons, which loads the
 * image strip and builds the close and restore buttons; setting Target later attaches or detaches
 * the pin button, which grows or shrinks buttonExtent. SetDockingMode picks the orientation, then
 * LayoutButtons re-docks the strip, positions the buttons and refreshes their image attributes.
 * OnPaint reads buttonExtent so the grooves stop short of the buttons.
 */
namespace App.Ui.Captions {
    [System.ComponentModel.ToolboxItem(false)]
    internal class PlainCaptionButton : CaptionButtonBase {
        /// <summary>
        /// The numeric value of each entry is its index into ButtonImages.Images, so the order must
        /// match the order of images in the strip loaded by LoadImages.
        /// </summary>
        private enum ImageIndex {
            Close,

            Pin,

            PinActive,

            AutoHide,

            AutoHideActive,

            Restore,

            Maximized
        }

        // Define constants
        private const int ButtonInset = 3;

        /// <summary>
        /// Offset of the first grip groove from the strip's edge; the second groove is drawn 4
        /// pixels further in.
        /// </summary>
        private const int LineOffset = 5;

        /// <summary>
        /// Step between button positions, and also the thickness the strip takes from the parent
        /// window's DisplaySize in ShrinkWindow and GrowWindow.
        /// </summary>
        private const int ButtonSpacing = 14;

        private const int VerticalGripLength = 10;

        private const int HorizontalGripLength = 10;

        private const int ButtonWidth = 12;

        private const int ButtonHeight = 12;

        /// <summary>
        /// Cross-axis offset of each button: its X in vertical layout, its Y in horizontal layout.
        /// </summary>
        private const int ButtonTop = 2;

        // Instance variables
        private bool verticalLayout;

        /// <summary>
        /// Length along the strip reserved for buttons: 3 + 14 + 12 = 29 with close and restore, 43
        /// once LayoutPinButton adds a pin button.
        /// </summary>
        private int buttonExtent;

        public PlainCaptionButton(CaptionBar captionBar, System.EventHandler onClose, System.EventHandler onRestore, System.EventHandler onMaximize, ContextMenuHandler onContextMenu) : base(captionBar, new System.Drawing.Size(14, 14), onClose, onRestore, onMaximize, onContextMenu) {
            verticalLayout = false;
            // Assigned only after the base constructor has already run CreateButtons, which does
            // not read this field.
            buttonExtent = ButtonInset + ButtonSpacing + ButtonWidth;
        }

        /// <summary>
        /// Only modes DockLeft and DockRight can give a vertical layout, and only when VerticalCaptions is set. Modes
        /// not listed leave the previous orientation unchanged.
        /// </summary>
        public override void SetDockingMode(DockingMode mode) {
            // Orientation is chosen here, and LayoutButtons below applies it by re-docking the
            // strip.
            switch (mode) {
                case DockingMode.DockLeft:
                case DockingMode.DockRight:
                    if (Manager.VerticalCaptions)
                        verticalLayout = true;
                    else
                        verticalLayout = false;
                    break;
                case DockingMode.Floating:
                case DockingMode.DockTop:
                case DockingMode.DockBottom:
                    verticalLayout = false;
                    break;
            }

            // The lock comes from the parent window's current mode, not from the mode argument;
            // while Floating, RestoreButtonClick ignores clicks and RefreshButtonImages draws
            // restore as disabled.
            IsStateLocked = (ParentWindow.DockingModeProperty == DockingMode.Floating);
            LayoutButtons();
        }

        /// <summary>
        /// Takes the strip's 14 pixel thickness off the window's DisplaySize: width when docked
        /// Left, height for any other dock. LayoutButtons calls this before changing Dock and
        /// GrowWindow after, so the space moves between axes. Example: a 200x100 window going from
        /// Top to Left becomes 200x86, then 214x86.
        /// </summary>
        public override void ShrinkWindow(Window window) {
            if (window != null) {
                // We do not exist as a docking side
                if (Dock != System.Windows.Forms.DockStyle.None) {
                    System.Drawing.Size size = window.DisplaySize;

                    if (Dock == System.Windows.Forms.DockStyle.Left)
                        size.Width -= ButtonSpacing;
                    else
                        size.Height -= ButtonSpacing;

                    window.DisplaySize = size;
                }
            }
        }

        /// <summary>
        /// Mirror of ShrinkWindow, reading Dock after it has been changed so the 14 pixels are
        /// added on the new axis.
        /// </summary>
        public override void GrowWindow(Window window) {
            if (window != null) {
                // We do not exist as a docking side
                if (Dock != System.Windows.Forms.DockStyle.None) {
                    System.Drawing.Size size = window.DisplaySize;

                    if (Dock == System.Windows.Forms.DockStyle.Left)
                        size.Width += ButtonSpacing;
                    else
                        size.Height += ButtonSpacing;

                    window.DisplaySize = size;
                }
            }
        }

        /// <summary>
        /// Black pixels in the button bitmaps are remapped to the caption text colour, fully opaque
        /// when enabled and at alpha 128 when disabled. The two ImageAttributes are static, so each
        /// instance rewrites the remap tables used by every caption button.
        /// </summary>
        protected override void InitializeColorMaps() {
            // Create images used to draw button images
            System.Drawing.Imaging.ColorMap enabledMap = new System.Drawing.Imaging.ColorMap();
            System.Drawing.Imaging.ColorMap disabledMap = new System.Drawing.Imaging.ColorMap();
            enabledMap.OldColor = System.Drawing.Color.Black;
            enabledMap.NewColor = Manager.CaptionTextInactive;
            disabledMap.OldColor = System.Drawing.Color.Black;
            disabledMap.NewColor = System.Drawing.Color.FromArgb(128, Manager.CaptionTextInactive);
            CaptionButtonBase.EnabledImageAttributes.SetRemapTable(new System.Drawing.Imaging.ColorMap[] { enabledMap }, System.Drawing.Imaging.ColorAdjustType.Bitmap);
            CaptionButtonBase.DisabledImageAttributes.SetRemapTable(new System.Drawing.Imaging.ColorMap[] { disabledMap }, System.Drawing.Imaging.ColorAdjustType.Bitmap);
        }

        /// <summary>
        /// Called once per attach from AttachPinnedContent; ReleasePinButtonSpace undoes the added
        /// spacing, so the two calls must stay paired or buttonExtent drifts. The pin button starts
        /// with disabled attributes until RefreshButtonImages runs.
        /// </summary>
        protected override void LayoutPinButton() {
            if (PinButton != null) {
                PinButton.Size = new System.Drawing.Size(12, 12);
                PinButton.Style = App.Ui.Rendering.VisualStyle.Flat2;
                PinButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
                buttonExtent += ButtonSpacing;
            }
        }

        protected override void ReleasePinButtonSpace() {
            buttonExtent -= ButtonSpacing;
        }

        /// <summary>
        /// LoadImages must run first because the images below index ButtonImages;
        /// base.CreateButtons runs last because it only hooks Click and GotFocus on buttons that
        /// already exist.
        /// </summary>
        protected override void CreateButtons() {
            // Create the images for the embedded buttons
            LoadImages();

            // Create embedded buttons
            CloseButton = new App.Ui.Controls.ImageButton();
            CloseButton.Image = ButtonImages.Images[(int)(ImageIndex.Close)];
            CloseButton.Style = App.Ui.Rendering.VisualStyle.Flat2;

            RestoreButton = new App.Ui.Controls.ImageButton();
            RestoreButton.Image = ButtonImages.Images[(int)(ImageIndex.Restore)];
            RestoreButton.Style = App.Ui.Rendering.VisualStyle.Flat2;

            // Set size and image style of buttons
            CloseButton.Size = new System.Drawing.Size(12, 12);
            RestoreButton.Size = new System.Drawing.Size(12, 12);
            CloseButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
            RestoreButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;

            // Add controls
            Controls.Add(CloseButton);
            Controls.Add(RestoreButton);

            // Hook into buttons
            base.CreateButtons();
        }

        /// <summary>
        /// The strip is cut into 10x10 images, and the colour of pixel (0,0) is treated as
        /// transparent.
        /// </summary>
        protected override void LoadImages() {
            System.Drawing.Size imageSize = new System.Drawing.Size(10, 10);
            System.Drawing.Point transparentPixel = new System.Drawing.Point(0, 0);

            // Load the general purpose images
            ButtonImages = App.Ui.Rendering.CursorLoader.LoadBitmapStrip(typeof(PlainCaptionButton), "Crownwood.DotNetMagic.Resources.ImagesCaptionPlain.bmp", imageSize, transparentPixel);
        }

        /// <summary>
        /// Called from SetMaximized to swap between the Maximized and Restore images.
        /// </summary>
        protected override void RefreshRestoreImage() {
            // WindowPane pinned state
            if (IsMaximized)
                RestoreButton.Image = ButtonImages.Images[(int)(ImageIndex.Maximized)];
            else
                RestoreButton.Image = ButtonImages.Images[(int)(ImageIndex.Restore)];
        }

        /// <summary>
        /// Each button gets enabled or disabled attributes from the same conditions its click
        /// handler tests: CloseEnabled for close, RestoreEnabled and not locked for restore, CanPin
        /// for pin.
        /// </summary>
        protected override void RefreshButtonImages() {
            if (CloseEnabled)
                CloseButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
            else
                CloseButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;

            if (RestoreEnabled && !IsStateLocked)
                RestoreButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
            else
                RestoreButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;

            if (PinButton != null) {
                if (PinnedContent.CanPin())
                    PinButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
                else
                    PinButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;

                // The pin image depends on two flags: a Docked state selects the AutoHide pair,
                // any other state the Pin pair, and being pinned to this ParentWindow selects the
                // Active variant of the pair. This also replaces the first image
                // AttachPinnedContent gave the pin button.
                bool isActive = PinnedContent.IsPinned(ParentWindow);

                if (PinnedContent.CurrentState == AutoHideControl.State.Docked) {
                    if (isActive)
                        PinButton.Image = ButtonImages.Images[(int)(ImageIndex.AutoHideActive)];
                    else
                        PinButton.Image = ButtonImages.Images[(int)(ImageIndex.AutoHide)];
                } else {
                    if (isActive)
                        PinButton.Image = ButtonImages.Images[(int)(ImageIndex.PinActive)];
                    else
                        PinButton.Image = ButtonImages.Images[(int)(ImageIndex.Pin)];
                }
            }
        }

        /// <summary>
        /// Every call ends in RefreshButtonImages, so callers that change enabled or locked flags
        /// only need to call this method.
        /// </summary>
        protected override void LayoutButtons() {
            // Are we in AutoHide mode
            if (verticalLayout) {
                // Do we need to change our edge
                if (Dock != System.Windows.Forms.DockStyle.Left) {
                    ShrinkWindow(ParentWindow);
                    Dock = System.Windows.Forms.DockStyle.Left;
                    GrowWindow(ParentWindow);
                }

                // Correctly position first button
                int offset = ButtonInset;
                // Vertical layout stacks buttons from the top: close at y 3, restore at 17, pin at
                // 31.
                CloseButton.Location = new System.Drawing.Point(ButtonTop, offset);
                CloseButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
                CloseButton.Show();
                offset += ButtonSpacing;

                // Correctly position second button
                RestoreButton.Location = new System.Drawing.Point(ButtonTop, offset);
                RestoreButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
                RestoreButton.Show();
                offset += ButtonSpacing;

                // Correctly position activate button
                if (PinButton != null) {
                    // The pin button is positioned but not shown here; AttachPinnedContent adds it
                    // to Controls.
                    PinButton.Location = new System.Drawing.Point(ButtonTop, offset);
                    PinButton.Anchor = System.Windows.Forms.AnchorStyles.Top;
                }
            } else {
                // Do we need to change our edge
                if (Dock != System.Windows.Forms.DockStyle.Top) {
                    ShrinkWindow(ParentWindow);
                    Dock = System.Windows.Forms.DockStyle.Top;
                    GrowWindow(ParentWindow);
                }

                // Read after any dock change, since docking to a new edge can resize the strip.
                System.Drawing.Size clientSize = ClientSize;

                // Correctly position first button
                int offset = ButtonInset;
                // Buttons are placed from the right edge inward. With a client width of 200: close
                // at x 185, restore at 171, pin at 157; the Right anchor keeps them there when the
                // width changes.
                CloseButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonWidth, ButtonTop);
                CloseButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
                CloseButton.Show();
                offset += ButtonSpacing;

                // Correctly position second button
                RestoreButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonWidth, ButtonTop);
                RestoreButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
                RestoreButton.Show();
                offset += ButtonSpacing;

                // Correctly position activate button
                if (PinButton != null) {
                    PinButton.Location = new System.Drawing.Point(clientSize.Width - offset - ButtonWidth, ButtonTop);
                    PinButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
                }
            }

            RefreshButtonImages();
        }

        /// <summary>
        /// Each groove is a light line plus a dark line that together outline a thin rectangle one
        /// pixel wide inside. Horizontal example with width 200 and buttonExtent 29: right = 168,
        /// light lines run (3,5) to (168,5) and (3,5) to (3,6), and dark lines run (168,5) to
        /// (168,7) and back to (3,7).
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
            System.Drawing.Size size = ClientSize;
            System.Drawing.Point[] lightPoints = new System.Drawing.Point[4];
            System.Drawing.Point[] darkPoints = new System.Drawing.Point[4];

            if (verticalLayout) {
                int bottom = size.Height - ButtonInset - 1;
                int right = LineOffset + ButtonTop;
                // Grooves start below the buttons: 3 + 29 = 32 without a pin button, 46 with one.
                int top = ButtonInset + buttonExtent;

                lightPoints[3].X = lightPoints[2].X = lightPoints[0].X = LineOffset;
                lightPoints[2].Y = lightPoints[1].Y = lightPoints[0].Y = top;
                lightPoints[1].X = LineOffset + 1;
                lightPoints[3].Y = bottom;

                darkPoints[2].X = darkPoints[1].X = darkPoints[0].X = right;
                darkPoints[3].Y = darkPoints[2].Y = darkPoints[1].Y = bottom;
                darkPoints[0].Y = top;
                darkPoints[3].X = right - 1;
            } else {
                int bottom = LineOffset + ButtonTop;
                int right = size.Width - ButtonInset - buttonExtent;

                lightPoints[3].X = lightPoints[2].X = lightPoints[0].X = ButtonInset;
                lightPoints[2].Y = lightPoints[1].Y = lightPoints[0].Y = LineOffset;
                lightPoints[1].X = right;
                lightPoints[3].Y = LineOffset + 1;

                darkPoints[2].X = darkPoints[1].X = darkPoints[0].X = right;
                darkPoints[3].Y = darkPoints[2].Y = darkPoints[1].Y = bottom;
                darkPoints[0].Y = LineOffset;
                darkPoints[3].X = ButtonInset;
            }

            // Highlight and shadow colours are both derived from Manager.BackColor, and the using
            // blocks dispose the pens after painting.
            using (System.Drawing.Pen lightPen = new System.Drawing.Pen(System.Windows.Forms.ControlPaint.LightLight(Manager.BackColor)))
            using (System.Drawing.Pen darkPen = new System.Drawing.Pen(System.Windows.Forms.ControlPaint.Dark(Manager.BackColor))) {
                // Draw the lines in the correct orientation
                e.Graphics.DrawLine(lightPen, lightPoints[0], lightPoints[1]);
                e.Graphics.DrawLine(lightPen, lightPoints[2], lightPoints[3]);
                e.Graphics.DrawLine(darkPen, darkPoints[0], darkPoints[1]);
                e.Graphics.DrawLine(darkPen, darkPoints[2], darkPoints[3]);

                // Move the lines
                if (verticalLayout) {
                    // Shifts the same point set 4 pixels across the strip so the second groove
                    // sits parallel to the first.
                    for (int index = 0;index < 4;index++) {
                        lightPoints[index].X += 4;
                        darkPoints[index].X += 4;
                    }
                } else {
                    for (int index = 0;index < 4;index++) {
                        lightPoints[index].Y += 4;
                        darkPoints[index].Y += 4;
                    }
                }

                // Draw the lines in the correct orientation
                e.Graphics.DrawLine(lightPen, lightPoints[0], lightPoints[1]);
                e.Graphics.DrawLine(lightPen, lightPoints[2], lightPoints[3]);
                e.Graphics.DrawLine(darkPen, darkPoints[0], darkPoints[1]);
                e.Graphics.DrawLine(darkPen, darkPoints[2], darkPoints[3]);
            }

            base.OnPaint(e);
        }
    }
}
