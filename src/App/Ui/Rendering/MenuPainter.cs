/*
 * Paints the parts of menu and toolbar items with GDI+ in one of several visual styles:
 * backgrounds, borders, centred images, text, separators, grip dots and gradient fills, plus
 * helpers that derive related colours and measure text. Every member is static, and the only
 * shared state is three mark images loaded once by the static constructor; the check-mark one
 * supplies CheckMarkSize. DrawItem and DrawBorderedItem are the composite entry points. Each fills
 * a background, lays out image and text through DrawImageAndText, then draws a border, and that
 * order keeps the outline on top of everything else. Most painters switch on VisualStyle first and
 * ItemState second. VisualStyle.None leaves backgrounds, borders, images and separators untouched.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace App.Ui.Rendering
{
    /// <summary>
    /// Holds no instance state. Callers pass the Graphics, bounds, colours and state on every call,
    /// and nothing is remembered between calls except the mark images.
    /// </summary>
    internal class MenuPainter
    {
        /// <summary>
        /// Mark images shared by all calls. They are assigned once in the static constructor, and
        /// CheckMarkSize reads the check-mark one.
        /// </summary>
        static ImageHolder checkMarkImage;
        static ImageHolder radioCheckMarkImage;
        static ImageHolder subMenuMarkImage;
        
        /// <summary>
        /// Runs once, before the first use of any static member. It loads three bitmaps through
        /// CursorLoader.LoadBitmap, passing this type and a resource name, and wraps each in an
        /// ImageHolder. If any of these calls throws, the type initializer fails and every later
        /// use of MenuPainter throws TypeInitializationException.
        /// </summary>
        static MenuPainter()
        {			
            // Load the default menu mark images
            Bitmap checkMark = CursorLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuCheckMark.bmp", new Point(0,0));
            Bitmap radioCheckMark = CursorLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuRadioCheckMark.bmp", new Point(0,0));
            Bitmap subMenuMark = CursorLoader.LoadBitmap(typeof(MenuPainter), "Crownwood.DotNetMagic.Resources.MenuSubMenuMark.bmp", new Point(0,0));

            // Wrapping gives the marks the same ImageHolder members used by the other painters
            // here, such as ImageSize, which CheckMarkSize returns.
            checkMarkImage = new ImageHolder(checkMark);
            radioCheckMarkImage = new ImageHolder(radioCheckMark);
            subMenuMarkImage = new ImageHolder(subMenuMark);
        }
        
        /// <summary>
        /// Paints a complete item in three passes over the same bounds. Colours come in light/dark
        /// pairs for the pressed, hot-tracked and checked looks. Kind together with isChecked
        /// selects the checked-toolstrip appearance. imageAttr and plainImage only reach the image
        /// drawing, while alignment and orientation decide how image and text sit relative to each
        /// other.
        /// </summary>
        public static void DrawItem(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, bool enabled, Side alignment, Font font, Color textColor, Color backColor, string text, ImageHolder image, ImageAttributes imageAttr, Color pressedLight, Color pressedDark, Color trackLight, Color trackDark, Color checkedLight, Color checkedDark, Color borderColor, ButtonKind kind, bool isChecked, bool plainImage)
        {
            // The background goes first because its solid and gradient fills cover the whole
            // bounds and would hide anything drawn before them.
            DrawBackground(graphics, style, orientation, bounds, state, backColor, pressedLight, pressedDark, trackLight, trackDark, checkedLight, checkedDark, borderColor, kind, isChecked);
            DrawImageAndText(graphics, style, orientation, bounds, state, enabled, alignment, font, textColor, backColor, text, image, imageAttr, plainImage);
            // The border comes last so its one-pixel outline stays visible over the fill and over
            // any image that reaches the item's edge.
            DrawBorder(graphics, style, orientation, bounds, state, backColor, pressedLight, pressedDark, trackLight, trackDark, checkedLight, checkedDark, borderColor, kind, isChecked);
        }
        /// <summary>
        /// Fills the item's background from style and state, without text, image or border. The
        /// checked-toolstrip case (kind Toolstrip and isChecked true) overrides the state in
        /// Office2003 in every state, but in Flat2 and Standard only while the item is Normal; once
        /// it is hot, pressed or open, the state colours apply there. A Normal item that is not a
        /// checked toolstrip gets no fill in Standard and Office2003, so whatever is already
        /// painted beneath shows through.
        /// </summary>
        public static void DrawBackground(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, Color backColor, Color pressedLight, Color pressedDark, Color trackLight, Color trackDark, Color checkedLight, Color checkedDark, Color borderColor, ButtonKind kind, bool isChecked)
        {
            switch(style)
            {
                case VisualStyle.None:
                    // Nothing required, we leave the original
                    // background intact.
                    break;
                // Flat2 fills the whole bounds in every state, so it always covers what was
                // beneath; only the choice of brush varies.
                case VisualStyle.Flat2:

                    // The background color of items depends on the 
                    // items state and whether rendered in a toolstrip
                    // or elsewhere.
                    if ((kind == ButtonKind.Toolstrip) && isChecked && (state == ItemState.Normal))
                    {
                        // Blend in the selected color
                        using(HatchBrush hb = new HatchBrush(HatchStyle.Percent50, 
                                                    backColor,
                                                    ControlPaint.Light(backColor)))
                        {
                            // A 50% hatch alternates backColor and its lighter version pixel by
                            // pixel. This gives a checked toolstrip button at rest a dithered,
                            // lighter look while still deriving everything from backColor.
                            graphics.FillRectangle(hb, bounds);
                        }
                    }
                    else
                    {
                        // Plain background color
                        using(SolidBrush br = new SolidBrush(backColor))
                        {
                            graphics.FillRectangle(br, bounds);						
                        }
                    }
                    break;
                // Standard uses flat solid fills and only the light member of each pair:
                // checkedLight for a checked toolstrip at rest, trackLight for hot-tracked or open
                // items, and pressedLight for pressed ones.
                case VisualStyle.Standard:
                    if ((kind == ButtonKind.Toolstrip) && isChecked && (state == ItemState.Normal))
                    {
                        using(SolidBrush br = new SolidBrush(checkedLight))
                        {
                            graphics.FillRectangle(br, bounds);
                        }
                    }
                    else
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                                // Nothing to draw
                                break;
                            case ItemState.HotTrack:
                            case ItemState.Open:
                                // Darker color
                                using(SolidBrush br = new SolidBrush(trackLight))
                                {
                                    graphics.FillRectangle(br, bounds);
                                }
                                break;
                            case ItemState.Pressed:
                                // Lighter color
                                using(SolidBrush br = new SolidBrush(pressedLight))
                                {
                                    graphics.FillRectangle(br, bounds);
                                }
                                break;
                        }
                    }
                    break;
                // Office2003 fills with two-colour gradients running from the light to the dark
                // member of a pair. Unchecked items pick the pair the way Standard does. A checked
                // toolstrip uses the checked pair at rest and the pressed pair when hot-tracked,
                // pressed or open alike.
                case VisualStyle.Office2003:
                
                    // LinearGradientBrush measures the angle in degrees clockwise from the x-axis.
                    // So 90 makes items on a horizontal bar shade from top to bottom, and 0 makes
                    // items on a vertical bar shade from left to right, across the bar's thickness
                    // in both cases.
                    float angle = (orientation == BarOrientation.Horizontal) ? 90 : 0;

                    if ((kind == ButtonKind.Toolstrip) && isChecked)
                    {
                        // The gradient brush cannot be built on a rectangle with zero width or
                        // height, so empty or negative bounds are skipped here instead of
                        // throwing.
                        if (((bounds.Width > 0) && (bounds.Height > 0)))
                        {
                            switch(state)
                            {
                                case ItemState.Normal:
                                    // Darker color
                                    using(LinearGradientBrush br = new LinearGradientBrush(bounds, checkedLight, checkedDark, angle))
                                    {
                                        graphics.FillRectangle(br, bounds);
                                    }
                                    break;
                                case ItemState.HotTrack:
                                case ItemState.Pressed:
                                case ItemState.Open:
                                    // Lighter color
                                    using(LinearGradientBrush br = new LinearGradientBrush(bounds, pressedLight, pressedDark, angle))
                                    {
                                        graphics.FillRectangle(br, bounds);
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Same empty-bounds guard as in the checked branch. A Normal unchecked
                        // item draws nothing either way.
                        if (((bounds.Width > 0) && (bounds.Height > 0)))
                        {
                            switch(state)
                            {
                                case ItemState.Normal:
                                    // Nothing to draw
                                    break;
                                case ItemState.HotTrack:
                                case ItemState.Open:
                                    // Lighter color
                                    using(LinearGradientBrush br = new LinearGradientBrush(bounds, trackLight, trackDark, angle))
                                    {
                                        graphics.FillRectangle(br, bounds);
                                    }
                                    break;
                                case ItemState.Pressed:
                                    // Lighter color
                                    using(LinearGradientBrush br = new LinearGradientBrush(bounds, pressedLight, pressedDark, angle))
                                    {
                                        graphics.FillRectangle(br, bounds);
                                    }
                                    break;
                            }
                        }
                    }
                    break;
            }		
        }
        /// <summary>
        /// Places an optional image and optional text inside bounds and draws them through
        /// DrawImage and DrawText. With no image (a null holder or a null Image), only the text
        /// path runs. With an image but null or empty text, only the image is drawn, centred in the
        /// full bounds. When both are present, the sizes decide between the image alone, the image
        /// plus squeezed text, or both with even spacing.
        /// </summary>
        public static void DrawImageAndText(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, bool enabled, Side alignment, Font font, Color textColor, Color backColor, string text, ImageHolder image, ImageAttributes imageAttr, bool plainImage)
        {
            // If there is no image to draw
            if ((image == null) || (image.Image == null))
            {
                // Then only draw text if appropriate
                DrawText(graphics, style, orientation, state, enabled, bounds, font, textColor, backColor, text);
            }
            else
            {
                // Is text to be drawn?
                if ((text == null) || (text.Length == 0))
                {
                    // Only draw image
                    DrawImage(graphics, style, state, enabled, bounds, backColor, image, imageAttr, plainImage);
                }
                else
                {
                    // We need to draw text+image with appropriate alignment
                    Size txtSize = MeasureTextSize(graphics, font, text);
                    // gridDimension is the room along the axis where image and text sit next to
                    // each other; partDimension is what both need together; itemDimension is what
                    // the image alone needs. If grid is at most item, only the image is drawn,
                    // across the whole bounds. If grid is at most part, the image gets its exact
                    // size with no gap and the text takes the rest. Otherwise the spare room is
                    // split into thirds, used as gaps.
                    int gridDimension=0;
                    int partDimension=0;
                    int itemDimension=0;

                    // Setup grid dimension as the edge in appropriate direction
                    if (orientation == BarOrientation.Horizontal)
                    {
                        // Example: a horizontal item 100 wide with Side.Left, a 16×16 image and
                        // text measuring 40 gives grid 100, part 56 and item 16, so both fit.
                        // part3 is (100 − 56) / 3 = 14. GetImageArea puts the image at x 70 to 86
                        // from the left edge, and GetTextArea gives the text x 14 with width 70 −
                        // 28 = 42. That leaves 14-pixel gaps before the text, between text and
                        // image, and after the image.
                        switch(alignment)
                        {
                            case Side.Left:
                            case Side.Right:
                                gridDimension = bounds.Width;
                                partDimension = image.GetImageSize(style).Width + txtSize.Width;
                                itemDimension = image.GetImageSize(style).Width;
                                break;
                            case Side.Top:
                            case Side.Bottom:
                                gridDimension = bounds.Height;
                                partDimension = image.GetImageSize(style).Height + txtSize.Height;
                                itemDimension = image.GetImageSize(style).Height;
                                break;
                        }
                    }
                    else
                    {
                        // On a vertical bar the layout axes swap: Left and Right compare against
                        // the bounds' height, and Top and Bottom against its width. The
                        // horizontally measured text width is counted along the height because
                        // DrawText sets vertical direction for such bars.
                        switch(alignment)
                        {
                            case Side.Left:
                            case Side.Right:
                                gridDimension = bounds.Height;
                                partDimension = image.GetImageSize(style).Height + txtSize.Width;
                                itemDimension = image.GetImageSize(style).Width;
                                break;
                            case Side.Top:
                            case Side.Bottom:
                                gridDimension = bounds.Width;
                                partDimension = image.GetImageSize(style).Width + txtSize.Height;
                                itemDimension = image.GetImageSize(style).Height;
                                break;
                        }
                    }

                    // If there is not enough room to draw both image and text
                    if (gridDimension <= itemDimension)
                    {
                        // Draw just the image taking whole area
                        DrawImage(graphics, style, state, enabled, bounds, backColor, image, imageAttr, plainImage);
                    }
                    else
                    {
                        // If there is not enough room for both
                        if (gridDimension <= partDimension)
                        {
                            // We need to find width/height of image part and text part

                            // Image is minimum required
                            Rectangle imageArea = GetImageArea(bounds, 
                                image.GetImageSize(style), alignment, orientation, 0);

                            // Draw the image within the area
                            DrawImage(graphics, style, state, enabled, imageArea, backColor, image, imageAttr, plainImage);

                            // Use what is left for text
                            Rectangle textArea = GetTextArea(bounds, imageArea, alignment, orientation, 0);

                            // Draw the text within the area
                            DrawText(graphics, style, orientation, state, enabled, textArea, font, textColor, backColor, text);
                        }
                        else
                        {
                            // Both text+image can fit
                            int part3 = (gridDimension - partDimension) / 3;
                    
                            // Get the image dimensions
                            Rectangle imageArea = GetImageArea(bounds, image.GetImageSize(style), alignment, orientation, part3);

                            // Draw the image within the area
                            DrawImage(graphics, style, state, enabled, imageArea, backColor, image, imageAttr, plainImage);

                            // Use what is left for text
                            Rectangle textArea = GetTextArea(bounds, imageArea, alignment, orientation, part3);

                            // Draw the text within the area
                            DrawText(graphics, style, orientation, state, enabled, textArea, font, textColor, backColor, text);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Outlines the item after background and content are drawn. Flat2 uses the two-tone raised
        /// or sunken edges, whose colours both derive from backColor. Standard and Office2003 share
        /// a single rectangle in borderColor. A checked toolstrip is outlined in every state; other
        /// items are outlined only when not Normal.
        /// </summary>
        public static void DrawBorder(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, Color backColor, Color pressedLight, Color pressedDark, Color trackLight, Color trackDark, Color checkedLight, Color checkedDark, Color borderColor, ButtonKind kind, bool isChecked)
        {
            // GDI+ DrawRectangle with a one-pixel pen covers Width+1 by Height+1 pixels. Shrinking
            // by one keeps the right and bottom lines inside bounds, so a 20×20 item at 0,0 is
            // outlined from 0 to 19 on each axis.
            Rectangle r = new Rectangle(bounds.Left, bounds.Top, bounds.Width-1, bounds.Height-1);
		
            switch(style)
            {
                case VisualStyle.None:
                    // Nothing required, leaving original
                    // background image unchanged.
                    break;
                case VisualStyle.Flat2:
                    // In Flat2, Open is drawn like HotTrack (raised) and Pressed sinks. A checked
                    // toolstrip always looks sunk in, whatever its state.
                    if ((kind == ButtonKind.Toolstrip) && isChecked)
                    {
                        // Solid 1 unit border
                        DrawSunkenEdge(graphics, r, backColor);
                    }
                    else 
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                                // Nothing drawn
                                break;
                            case ItemState.HotTrack:
                            case ItemState.Open:
                                // Solid 1 unit border inverted
                                DrawRaisedEdge(graphics, r, backColor);
                                break;
                            case ItemState.Pressed:
                                // Solid 1 unit border
                                DrawSunkenEdge(graphics, r, backColor);
                                break;
                        }
                    }
                    break;
                case VisualStyle.Standard:
                case VisualStyle.Office2003:
                    if ((kind == ButtonKind.Toolstrip) && isChecked)
                    {
                        using(Pen p = new Pen(borderColor))
                        {
                            graphics.DrawRectangle(p, r);
                        }
                    }
                    else
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                                // Nothing drawn
                                break;
                            case ItemState.HotTrack:
                            case ItemState.Pressed:
                            case ItemState.Open:
                                using(Pen p = new Pen(borderColor))
                                {
                                    graphics.DrawRectangle(p, r);
                                }
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws text centred in bounds. Enabled text uses textColor whatever the style, even None;
        /// disabled text depends on the style. Because HotkeyPrefix.Show treats a single ampersand
        /// as the underline marker for the next character, a doubled ampersand is needed to show
        /// one.
        /// </summary>
        public static void DrawText(Graphics graphics, VisualStyle style, BarOrientation orientation, ItemState state, bool enabled, Rectangle bounds, Font font, Color textColor, Color backColor, string text)
        {			
            StringFormat format = new StringFormat();
		
            // Keep the text on a single line
            format.FormatFlags = StringFormatFlags.NoWrap;

            // Center the text in both directions
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
			
            // Deal with trimming long strings
            format.Trimming = StringTrimming.EllipsisCharacter;
			
            // Make the ampersand symbol into a hot key prefix
            format.HotkeyPrefix = HotkeyPrefix.Show;

            // Vertical bars draw the text running downward, matching the swapped measurement in
            // DrawImageAndText.
            if (orientation == BarOrientation.Vertical)
                format.FormatFlags |= StringFormatFlags.DirectionVertical;
			
            // Draw the item text itself appropriately
            if (enabled)
            {
                // textBrush starts as textColor, and bounds is a copy of the caller's Rectangle,
                // so the lightening and the one-pixel shift below affect only this call.
                Color textBrush = textColor;
            
                // In the AllGreyScale style, pressed text is drawn one step lighter through
                // ControlPaint.Light.
                if ((style == VisualStyle.AllGreyScale) && (state == ItemState.Pressed))
                    textBrush = ControlPaint.Light(textBrush);
        
                // Pressed flat items are shifted down and to the right
                if ((style == VisualStyle.Flat2) && (state == ItemState.Pressed))
                    bounds.Offset(1, 1);

                // A pressed Flat2 item has its text moved one pixel right and down just above, in
                // step with the shift DrawImage gives a pressed Flat2 image.
                using(SolidBrush b = new SolidBrush(textBrush))
                {
                    graphics.DrawString(text, font, b, bounds, format);
                }
            }
            else 
            {
                // Disabled text: Flat2 embosses it, Standard and Office2003 draw it flat in the
                // system grey-text colour, and None draws nothing.
                switch(style)
                {
                    case VisualStyle.None:
                        // Nothing to do
                        break;
                    case VisualStyle.Flat2:
                        // A white copy one pixel right and down is drawn first, then the grey text
                        // over it at the real position. The white shows only along the lower-right
                        // edges of each stroke, giving an etched look.
                        Rectangle r2 = bounds;

                        // Offset by a single pixel
                        r2.Offset(1, 1);
                        graphics.DrawString(text, font, Brushes.White, r2, format);

                        // Draw at requested position
                        using(SolidBrush b = new SolidBrush(SystemColors.GrayText))
                        {
                            graphics.DrawString(text, font, b, bounds, format);
                        }
                        break;
                    case VisualStyle.Standard:
                    case VisualStyle.Office2003:

                        using(SolidBrush b = new SolidBrush(SystemColors.GrayText))
                        {
                            graphics.DrawString(text, font, b, bounds, format);
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Draws the holder's image centred in bounds, choosing which of its variants to use from
        /// style, enabled and state. In Flat2, Standard and Office2003, a disabled item uses
        /// GetGreyedImage(backColor), and Flat2 adds a white copy beneath it. The holder must be
        /// non-null for those styles, since its members are read directly.
        /// </summary>
        public static void DrawImage(Graphics graphics, VisualStyle style, ItemState state, bool enabled, Rectangle bounds, Color backColor, ImageHolder image, ImageAttributes imageAttr, bool plainImage)
        {
            switch(style)
            {
                // VisualStyle.None returns without drawing, so an item in that style shows only
                // its text.
                case VisualStyle.None:
                    // Nothing to do
                    return;
                case VisualStyle.Flat2:
                    // The white image, shifted one pixel right and down, sits under the greyed
                    // image. This is the same etched effect DrawText gives disabled Flat2 text.
                    if (!enabled)
                    {
                        // Offset image by 1
                        Rectangle r2 = new Rectangle(bounds.Left + 1, bounds.Top + 1, 
                            bounds.Width - 1, bounds.Height - 1);

                        // Draw white version below
                        DrawImageCentered(graphics, r2, image.ImageSize, image.WhiteImage, imageAttr);
                    
                        // Draw grey/disabled version on top
                        DrawImageCentered(graphics, bounds, image.ImageSize, 
                            image.GetGreyedImage(backColor),
                            imageAttr);												
                    }
                    else
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                            case ItemState.HotTrack:
                            case ItemState.Open:
                                // Use 'normal' whatever it is
                                DrawImageCentered(graphics, bounds, image.ImageSize, image.Image, imageAttr);
                                break;
                            // The area starts one pixel further right and down but is also one
                            // pixel smaller, so after centring the image moves by at most one
                            // pixel. With an area 23 wide and a 16-wide image, its left edge goes
                            // from offset 3 to 4.
                            case ItemState.Pressed:
                                // Move down a single pixel
                                Rectangle r2 = new Rectangle(bounds.Left + 1, bounds.Top + 1, 
                                    bounds.Width - 1, bounds.Height - 1);
                            
                                DrawImageCentered(graphics, r2, image.ImageSize, image.Image, imageAttr);
                                break;
                        }
                    }
                    break;
                case VisualStyle.Standard:
                    // Standard shows the holder's DisabledImage while the item rests and its full
                    // image while pressed. While hot-tracked or open, it shows a raised image with
                    // a shadow, unless plainImage asks for the flat one.
                    if (!enabled)
                    {
                        DrawImageCentered(graphics, bounds, image.ImageSize, 
                                        image.GetGreyedImage(backColor), 
                                        imageAttr);
                    }
                    else
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                                // Use the 'disabled' version
                                DrawImageCentered(graphics, bounds, image.ImageSize, image.DisabledImage, imageAttr);
                                break;
                            case ItemState.Pressed:
                                // Use 'normal' whatever it is
                                DrawImageCentered(graphics, bounds, image.ImageSize, image.Image, imageAttr);
                                break;
                            case ItemState.HotTrack:
                            case ItemState.Open:
                                // The shadow area starts two pixels right and down, the raised
                                // area at the top left, and both are two pixels smaller than
                                // bounds. After centring, the greyed copy therefore lies exactly
                                // two pixels right of and below the full image drawn over it.
                                if (plainImage)
                                    DrawImageCentered(graphics, bounds, image.ImageSize, image.Image, imageAttr);
                                else
                                {
                                    // Shadow area offset down and to the right
                                    Rectangle shadowArea = new Rectangle(bounds.Left + 2, bounds.Top + 2, 
                                        bounds.Width-2, bounds.Height-2);

                                    // Raised area at the top left
                                    Rectangle raisedArea = new Rectangle(bounds.Left, bounds.Top, 
                                        bounds.Width-2, bounds.Height-2);

                                    // Draw the greyed shadow first
                                    DrawImageCentered(graphics, shadowArea, image.ImageSize, 
                                        image.GetGreyedImage(backColor), 
                                        imageAttr);
                            
                                    // Draw the raised version on top
                                    DrawImageCentered(graphics, raisedArea, image.ImageSize, image.Image, imageAttr);
                                }
                                break;
                        }
                    }
                    break;
                // Office2003 uses the full image in every enabled state; its highlighting comes
                // from the background and border painters.
                case VisualStyle.Office2003:
                    if (!enabled)
                    {
                        DrawImageCentered(graphics, bounds, image.ImageSize, 
                                        image.GetGreyedImage(backColor), 
                                        imageAttr);
                    }
                    else
                    {
                        switch(state)
                        {
                            case ItemState.Normal:
                            case ItemState.HotTrack:
                            case ItemState.Pressed:
                            case ItemState.Open:
                                // Use 'normal' image whatever it is
                                DrawImageCentered(graphics, bounds, image.ImageSize, image.Image, imageAttr);
                                break;
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws image inside r at size sz, centred when it fits; nothing is drawn for a null
        /// image. When sz fits, the source rectangle is the top-left sz of the bitmap, so a bitmap
        /// larger than sz is cropped rather than scaled. imageAttr, when given, is applied to the
        /// draw.
        /// </summary>
        public static void DrawImageCentered(Graphics graphics, Rectangle r, Size sz, Image image, ImageAttributes imageAttr)
        {
            if (image != null)
            {
                // Integer division rounds toward zero, so an odd difference leaves the extra pixel
                // on the right or bottom: a 16-wide image in a 23-wide area starts at offset 3.
                // When sz is the larger one, these offsets go negative and are handled below.
                int xPos = (r.Width - sz.Width)/2;
                int yPos = (r.Height - sz.Height)/2;

                // If target size is large enough
                if ((r.Width >= sz.Width) && (r.Height >= sz.Height))
                {
                    Rectangle r2 = new Rectangle(r.Left + xPos, r.Top + yPos, sz.Width, sz.Height);
				
                    if (imageAttr != null)
                        graphics.DrawImage(image, r2, 0, 0, sz.Width, sz.Height, GraphicsUnit.Pixel, imageAttr);
                    else
                        graphics.DrawImage(image, r2, 0, 0, sz.Width, sz.Height, GraphicsUnit.Pixel);
                    return;
                }

                // On an axis where the target is too small, the position is pinned to r's edge and
                // the size cut to r's; an axis that fits keeps its centred offset. For a 16×16
                // image in a 16×10 area, the height is cut to 10 with y offset 0, and x stays 0.
                int xDiff = sz.Width - r.Width;
                int yDiff = sz.Height - r.Height;

                if (xDiff > 0)
                {
                    xPos = 0;
                    // sz is a value copy, so cutting it here changes only the drawn size, not the
                    // caller's Size.
                    sz.Width = r.Width;
                }

                if (yDiff > 0)
                {
                    yPos = 0;
                    sz.Height = r.Height;
                }

                // Unlike the fitting case, the source rectangle here is the whole bitmap, so GDI+
                // scales all of it into r3, squeezing rather than cropping. In the example above,
                // the 16×16 image is drawn 16×10.
                Rectangle r3 = new Rectangle(r.Left + xPos, r.Top + yPos, sz.Width, sz.Height);

                if (imageAttr != null)
                    graphics.DrawImage(image, r3, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel, imageAttr);
                else
                    graphics.DrawImage(image, r3, 0, 0, image.Size.Width, image.Size.Height, GraphicsUnit.Pixel);
            }
        }
        /// <summary>
        /// Composite painter for items that use one flat colour per state instead of light/dark
        /// pairs. It runs FillItemBackground, then DrawImageAndText, then DrawBorderSides, in that
        /// order so the outline stays on top. missingBorder lets one side of an open item's outline
        /// be left out.
        /// </summary>
        public static void DrawBorderedItem(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, bool enabled, Side alignment, Font font, Color textColor, Color backColor, string text, ImageHolder image, Color pressedColor, Color hotColor, Color selectedColor, Color borderColor, Color openColor, Color openBorderColor, Borders missingBorder)
        {
            FillItemBackground(graphics, style, orientation, bounds, state, backColor, pressedColor, hotColor, selectedColor, borderColor, openColor);
            // No ImageAttributes and plainImage false are passed, so in Standard style a
            // hot-tracked or open image gets the raised-with-shadow look.
            DrawImageAndText(graphics, style, orientation, bounds, state, enabled, alignment, font, textColor, backColor, text, image, null, false);
            DrawBorderSides(graphics, style, orientation, bounds, state, backColor, pressedColor, hotColor, selectedColor, borderColor, openBorderColor, missingBorder);        
        }
        /// <summary>
        /// Flat2 repaints backColor in every state and leaves the highlighting to DrawBorderSides.
        /// Standard and Office2003 pick one solid colour for each of the four states. Unlike
        /// DrawBackground, this fills a Normal item with backColor too.
        /// </summary>
        public static void FillItemBackground(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, Color backColor, Color pressedColor, Color hotColor, Color selectedColor, Color borderColor, Color openColor)
        {
            switch(style)
            {
                case VisualStyle.None:
                    // Nothing required, leaving original
                    // background image unchanged.
                    break;
                case VisualStyle.Flat2:
                    // Always the background color
                    using(SolidBrush br = new SolidBrush(backColor))
                    {
                        graphics.FillRectangle(br, bounds);
                    }
                    break;
                case VisualStyle.Standard:
                case VisualStyle.Office2003:
                    
                    switch(state)
                    {
                        case ItemState.Normal:
                            using(SolidBrush br = new SolidBrush(backColor))
                            {
                                graphics.FillRectangle(br, bounds);
                            }
                            break;
                        case ItemState.HotTrack:
                            using(SolidBrush br = new SolidBrush(hotColor))
                            {
                                graphics.FillRectangle(br, bounds);
                            }
                            break;
                        case ItemState.Pressed:
                            using(SolidBrush br = new SolidBrush(pressedColor))
                            {
                                graphics.FillRectangle(br, bounds);
                            }
                            break;
                        case ItemState.Open:
                            using(SolidBrush br = new SolidBrush(openColor))
                            {
                                graphics.FillRectangle(br, bounds);
                            }
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws the outline for DrawBorderedItem. Flat2 raises a hot-tracked item and sinks
        /// pressed and open ones. Standard and Office2003 draw borderColor for hot-tracked and
        /// pressed items and openBorderColor for open ones. Normal items get no outline.
        /// </summary>
        public static void DrawBorderSides(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, ItemState state, Color backColor, Color pressedColor, Color hotColor, Color selectedColor, Color borderColor, Color openBorderColor, Borders missingBorder)
        {
            // Same one-pixel shrink as in DrawBorder, so the lines land on the last row and column
            // inside bounds.
            Rectangle r = new Rectangle(bounds.Left, bounds.Top, bounds.Width-1, bounds.Height-1);
		
            switch(style)
            {
                case VisualStyle.None:
                    // Nothing to draw
                    // background image unchanged.
                    break;
                case VisualStyle.Flat2:
                    switch(state)
                    {
                        case ItemState.Normal:
                            // Nothing drawn
                            break;
                        case ItemState.HotTrack:
                            DrawRaisedEdge(graphics, r, backColor);
                            break;
                        case ItemState.Pressed:
                        case ItemState.Open:
                            DrawSunkenEdge(graphics, r, backColor);
                            break;
                    }
                    break;
                case VisualStyle.Standard:
                case VisualStyle.Office2003:

                    switch(state)
                    {
                        case ItemState.Normal:
                            // Nothing drawn
                            break;
                        case ItemState.HotTrack:
                        case ItemState.Pressed:
                            using(Pen p = new Pen(borderColor))
                            {
                                graphics.DrawRectangle(p, r);
                            }
                            break;
                        case ItemState.Open:
                            // With missingBorder None, the whole rectangle is drawn. Otherwise
                            // each side is drawn unless missingBorder equals that side; for
                            // example, Borders.Bottom draws the top, left and right lines and
                            // leaves the bottom open.
                            if (missingBorder == Borders.None)
                            {
                                using(Pen p = new Pen(openBorderColor))
                                {
                                    graphics.DrawRectangle(p, r);
                                }
                            }
                            else
                            {
                                using(Pen p = new Pen(openBorderColor))
                                {
                                    // Draw partial borders
                                    if (missingBorder != Borders.Top)
                                        graphics.DrawLine(p, r.Left, r.Top, r.Right, r.Top);
                                    if (missingBorder != Borders.Bottom)
                                        graphics.DrawLine(p, r.Left, r.Bottom, r.Right, r.Bottom);
                                    if (missingBorder != Borders.Left)
                                        graphics.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom);
                                    if (missingBorder != Borders.Right)
                                        graphics.DrawLine(p, r.Right, r.Top, r.Right, r.Bottom);
                                }
                            }
                            break;
                    }
                    break;
            }
        }
        public static void MeasureItemWidth(Graphics graphics, VisualStyle style, Rectangle bounds, ItemState state, bool enabled, Font font, string text, Shortcut shortcut, bool isDefault, bool hasSubMenu, bool isChecked, bool isRadio, Size imageSize, ImageHolder image, Color textColor, Color backColor, Color pressedColor, Color hotColor, Color selectedColor, Color borderColor, Color openColor, Color openBorderColor)
        {
            int xPos = 0;

            if (hasSubMenu)
            {
                Size tmpSize = CheckMarkSize;
                xPos = tmpSize.Width;
                xPos += TextPadding * 2;
            }

            if (imageSize.Width <= 0)
            {
                Size tmpSize = CheckMarkSize;
                xPos = tmpSize.Width;
            }
            else
            {
                xPos += imageSize.Width;
            }

            xPos += TextPadding * 2;
                           
            int yPos = CheckMarkSize.Width;
            yPos += TextPadding * 2;
        }	
        /// <summary>
        /// Draws a separator line through the middle of bounds: vertical for a horizontal bar,
        /// horizontal for a vertical one. Standard draws one dark line the full length. Flat2 and
        /// Office2003 add a light line one pixel beside it and shorten both ends, Flat2 by a fixed
        /// couple of pixels and Office2003 by a tenth of the length.
        /// </summary>
        public static void DrawSeparator(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, Color darkColor, Color lightColor)
        {
            switch(style)
            {
                case VisualStyle.None:
                    return;
                case VisualStyle.Standard:
                    using(Pen dark = new Pen(darkColor))
                    {
                        if (orientation == BarOrientation.Horizontal)
                        {
                            // bounds.Right and bounds.Bottom lie one past the last pixel, hence
                            // the −1 terms. A 6-wide bounds at x 0 puts the line at x 2 and runs
                            // it down to the last row.
                            int xPos = bounds.Left + ((bounds.Width-1)/2);
                            graphics.DrawLine(dark, xPos, bounds.Top, xPos, bounds.Bottom-1);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-1)/2);
                            graphics.DrawLine(dark, bounds.Left, yPos, bounds.Right-1, yPos);
                        }
                    }
                    break;
                case VisualStyle.Flat2:
                    using(Pen dark = new Pen(darkColor))
                    using(Pen light = new Pen(lightColor))
                    {
                        if (orientation == BarOrientation.Horizontal)
                        {
                            // The dark line sits on the centre column and the light one on the
                            // column after it, both starting two pixels in from the top and ending
                            // two pixels short of the bottom.
                            int xPos = bounds.Left + ((bounds.Width-2)/2);
                            graphics.DrawLine(dark, xPos, bounds.Top+2, xPos, bounds.Bottom-3);
                            graphics.DrawLine(light, xPos+1, bounds.Top+2, xPos+1, bounds.Bottom-3);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-2)/2);
                            graphics.DrawLine(dark, bounds.Left+2, yPos, bounds.Right-3, yPos);
                            graphics.DrawLine(light, bounds.Left+2, yPos+1, bounds.Right-3, yPos+1);
                        }
                    }
                    break;
                case VisualStyle.Office2003:
                    using(Pen dark = new Pen(darkColor))
                    using(Pen light = new Pen(lightColor))
                    {
                        if (orientation == BarOrientation.Horizontal)
                        {
                            int xPos = bounds.Left + ((bounds.Width-2)/2);
                            // h10 is a tenth of the height, truncated, so heights under 10 give no
                            // inset. For a height of 25 it is 2: the dark line runs from Top+2 to
                            // Bottom−4, and the light line, one pixel right, from Top+3 to
                            // Bottom−3, one pixel lower.
                            int h10 = bounds.Height / 10;
                            graphics.DrawLine(dark, xPos, bounds.Top+h10, xPos, bounds.Bottom-h10-2);
                            graphics.DrawLine(light, xPos+1, bounds.Top+h10+1, xPos+1, bounds.Bottom-h10-1);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-2)/2);
                            int w10 = bounds.Width / 10;
                            graphics.DrawLine(dark, bounds.Left+w10, yPos, bounds.Right-w10-2, yPos);
                            graphics.DrawLine(light, bounds.Left+w10+1, yPos+1, bounds.Right-w10-1, yPos+1);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Same layout as DrawSeparator, but with dotted pens and each line doubled to two pixels
        /// wide. Standard draws two adjacent dark dotted lines; Flat2 and Office2003 draw two dark
        /// and then two light dotted lines side by side.
        /// </summary>
        public static void DrawDottedSeparator(Graphics graphics, VisualStyle style, BarOrientation orientation, Rectangle bounds, Color darkColor, Color lightColor)
        {
            switch(style)
            {
                case VisualStyle.None:
                    return;
                case VisualStyle.Standard:
                    using(Pen dark = new Pen(darkColor))
                    {
                        // The dash style must be set before the DrawLine calls, and it applies to
                        // every line drawn with this pen.
                        dark.DashStyle = DashStyle.Dot;

                        if (orientation == BarOrientation.Horizontal)
                        {
                            int xPos = bounds.Left + ((bounds.Width-1)/2);
                            graphics.DrawLine(dark, xPos+1, bounds.Top, xPos+1, bounds.Bottom-1);
                            graphics.DrawLine(dark, xPos, bounds.Top, xPos, bounds.Bottom-1);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-1)/2);
                            graphics.DrawLine(dark, bounds.Left, yPos, bounds.Right-1, yPos);
                            graphics.DrawLine(dark, bounds.Left, yPos+1, bounds.Right-1, yPos+1);
                        }
                    }
                    break;
                case VisualStyle.Flat2:
                    using(Pen dark = new Pen(darkColor))
                    using(Pen light = new Pen(lightColor))
                    {
                        dark.DashStyle = DashStyle.Dot;
                        light.DashStyle = DashStyle.Dot;

                        if (orientation == BarOrientation.Horizontal)
                        {
                            // The dark pair occupies xPos−1 and xPos and the light pair xPos+1 and
                            // xPos+2, four columns in all around the midpoint.
                            int xPos = bounds.Left + ((bounds.Width-2)/2);
                            graphics.DrawLine(dark, xPos-1, bounds.Top+2, xPos-1, bounds.Bottom-3);
                            graphics.DrawLine(dark, xPos, bounds.Top+2, xPos, bounds.Bottom-3);
                            graphics.DrawLine(light, xPos+1, bounds.Top+2, xPos+1, bounds.Bottom-3);
                            graphics.DrawLine(light, xPos+2, bounds.Top+2, xPos+2, bounds.Bottom-3);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-2)/2);
                            graphics.DrawLine(dark, bounds.Left+2, yPos-1, bounds.Right-3, yPos-1);
                            graphics.DrawLine(dark, bounds.Left+2, yPos, bounds.Right-3, yPos);
                            graphics.DrawLine(light, bounds.Left+2, yPos+1, bounds.Right-3, yPos+1);
                            graphics.DrawLine(light, bounds.Left+2, yPos+2, bounds.Right-3, yPos+2);
                        }
                    }
                    break;
                case VisualStyle.Office2003:
                    using(Pen dark = new Pen(darkColor))
                    using(Pen light = new Pen(lightColor))
                    {
                        dark.DashStyle = DashStyle.Dot;
                        light.DashStyle = DashStyle.Dot;

                        if (orientation == BarOrientation.Horizontal)
                        {
                            int xPos = bounds.Left + ((bounds.Width-2)/2);
                            // The same tenth-of-length inset as DrawSeparator, with each dark and
                            // light line doubled beside itself.
                            int h10 = bounds.Height / 10;
                            graphics.DrawLine(dark, xPos-1, bounds.Top+h10, xPos-1, bounds.Bottom-h10-2);
                            graphics.DrawLine(dark, xPos, bounds.Top+h10, xPos, bounds.Bottom-h10-2);
                            graphics.DrawLine(light, xPos+1, bounds.Top+h10+1, xPos+1, bounds.Bottom-h10-1);
                            graphics.DrawLine(light, xPos+2, bounds.Top+h10+1, xPos+2, bounds.Bottom-h10-1);
                        }
                        else
                        {
                            int yPos = bounds.Top + ((bounds.Height-2)/2);
                            int w10 = bounds.Width / 10;
                            graphics.DrawLine(dark, bounds.Left+w10, yPos-1, bounds.Right-w10-2, yPos-1);
                            graphics.DrawLine(dark, bounds.Left+w10, yPos, bounds.Right-w10-2, yPos);
                            graphics.DrawLine(light, bounds.Left+w10+1, yPos+1, bounds.Right-w10-1, yPos+1);
                            graphics.DrawLine(light, bounds.Left+w10+1, yPos+2, bounds.Right-w10-1, yPos+2);
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Draws a one-pixel frame on rect's own edge, including Right and Bottom, so callers pass
        /// a rectangle already shrunk by one. Left and top use ControlPaint.LightLight of
        /// backColor, and right and bottom use ControlPaint.Dark, which makes the area look raised.
        /// </summary>
        public static void DrawRaisedEdge(Graphics graphics, Rectangle rect, Color backColor)
        {
            using(Pen darkPen = new Pen(ControlPaint.LightLight(backColor)))
            using(Pen lightPen = new Pen(ControlPaint.Dark(backColor)))
            {
                graphics.DrawLine(darkPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
                graphics.DrawLine(darkPen, rect.Left, rect.Top, rect.Right, rect.Top);
                graphics.DrawLine(lightPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                graphics.DrawLine(lightPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
            }
        }
        /// <summary>
        /// The mirror of DrawRaisedEdge: the dark colour goes on the left and top and the very
        /// light one on the right and bottom, so the area looks pressed in. Where lines share a
        /// corner pixel, the later line overwrites the earlier one.
        /// </summary>
        public static void DrawSunkenEdge(Graphics graphics, Rectangle rect, Color backColor)
        {
            using(Pen darkPen = new Pen(ControlPaint.LightLight(backColor)))
            using(Pen lightPen = new Pen(ControlPaint.Dark(backColor)))
            {
                graphics.DrawLine(lightPen, rect.Left, rect.Bottom, rect.Left, rect.Top);
                graphics.DrawLine(lightPen, rect.Left, rect.Top, rect.Right, rect.Top);
                graphics.DrawLine(darkPen, rect.Right, rect.Top, rect.Right, rect.Bottom);
                graphics.DrawLine(darkPen, rect.Right, rect.Bottom, rect.Left, rect.Bottom);
            }
        }
        /// <summary>
        /// Draws a centred row of small raised dots in rect, or a column of them when vertical is
        /// true. Each dot is a 2×2 darkColor square over a 2×2 lightColor square shifted one pixel
        /// right and down, occupying a 3×3 cell, and dots repeat every four pixels. A rect shorter
        /// than 3 (or narrower, for a column) gets nothing.
        /// </summary>
        public static void DrawGripDots(Graphics graphics, VisualStyle style, Rectangle rect, Color darkColor, Color lightColor, bool vertical)
        {
            if (!vertical)
            {
                // Only draw dots if there is enough space
                if (rect.Height >= 3)
                {
                    int xPos = 0;
                    int width = rect.Width;
                    // The dot count comes from the length minus 8. With 4 or more pixels to spare,
                    // that gives width/4 dots. With 3 or fewer, the count starts at 1 and 3 more
                    // pixels are taken off, and truncating division keeps that 1 only for lengths
                    // of 8 or more. Examples: 40 gives 32/4 = 8 dots, 12 gives 1, 10 gives 1 (2−3
                    // = −1 and −1/4 = 0), and 7 gives 0 (−4/4 = −1).
                    width -= 8;
                    if (width <= 3)
                    {
                        xPos++;
                        width -= 3;
                    }
                    int others = width / 4;
                    xPos += others;

                    // Only draw dots if there is space
                    if (xPos > 0)
                    {
                        // Calculate centering of a 2x2 block
                        int yPos = (rect.Height-3)/2;
                        // The dots span 3 + (count−1)×4 pixels, since the last one uses only its
                        // 3×3 cell, and that span is centred. For example, 8 dots in a length of
                        // 40 use 31 pixels and start at (40−31)/2 = 4. yPos centres the 3-pixel
                        // dot height the same way.
                        int widthUsed = 3 + ((xPos-1)*4);
                        int xOffset = (rect.Width - widthUsed)/2;

                        using (SolidBrush dark = new SolidBrush(darkColor))
                        using (SolidBrush light = new SolidBrush(lightColor))
                        {
                            // The light square is filled first so the dark one, drawn one pixel up
                            // and left, covers all of it except an L-shaped light edge on its
                            // right and bottom.
                            for(int loop=0; loop<xPos; loop++)
                            {
                                graphics.FillRectangle(light, rect.X+xOffset+1, rect.Y+yPos+1, 2, 2);
                                graphics.FillRectangle(dark, rect.X+xOffset, rect.Y+yPos, 2, 2);
                                xOffset += 4;
                            }
                        }
                    }
                }
            }
            else
            {
                // Only draw dots if there is enough space
                if (rect.Width >= 3)
                {
                    // The vertical case repeats the same count and centring with height and width
                    // swapped, stacking the dots downward.
                    int yPos = 0;
                    int height = rect.Height;
                    height -= 8;
                    if (height <= 3)
                    {
                        yPos++;
                        height -= 3;
                    }
                    int others = height / 4;
                    yPos += others;

                    // Only draw dots if there is space
                    if (yPos > 0)
                    {
                        // Calculate centering of a 2x2 block
                        int xPos2 = (rect.Width-3)/2;
                        int heightUsed = 3 + ((yPos-1)*4);
                        int yOffset = (rect.Height - heightUsed)/2;

                        using (SolidBrush dark = new SolidBrush(darkColor))
                        using (SolidBrush light = new SolidBrush(lightColor))
                        {
                            for(int loop=0; loop<yPos; loop++)
                            {
                                graphics.FillRectangle(light, rect.X+xPos2+1, rect.Y+yOffset+1, 2, 2);
                                graphics.FillRectangle(dark, rect.X+xPos2, rect.Y+yOffset, 2, 2);
                                yOffset += 4;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Fills the control's client area with backColor or, when useGradient is true, with a
        /// left-to-right gradient anchored to the containing form rather than to the control. Every
        /// control in a form computes the same brush origin, so neighbouring controls painted this
        /// way show one continuous gradient instead of each restarting at its own left edge.
        /// </summary>
        public static void DrawGradientBackground(Graphics graphics, Control control, Color backColor, Color endColor, Color startColor, bool useGradient)
        {
            // The gradient spans the virtual screen and is positioned
            // relative to the form that contains the control
            if (useGradient) {
                // Find the form that contains the control
                Form f = control.FindForm();
                // The client rectangle is taken to screen coordinates and back into the form's
                // client coordinates, which yields the control's position inside the form. Without
                // a form, the client rectangle is used, whose origin is 0,0, so the gradient
                // starts at the control's own left edge.
                Rectangle r = control.RectangleToScreen(control.ClientRectangle);
                Rectangle r2;
                if (f != null) {
                    r2 = f.RectangleToClient(r);
                } else {
                    r2 = control.ClientRectangle;
                }
                // Negating the position gives the form's origin in the control's own coordinates,
                // which is where the brush must start for the gradient to line up across controls.
                // A control 120 pixels into the form gets a brush starting at x −120.
                r2.X = -r2.X;
                r2.Y = -r2.Y;
                // The brush spans the whole virtual screen, so the same shading serves any form
                // size.
                r2.Size = SystemInformation.VirtualScreen.Size;

                // The brush constructor rejects an empty rectangle, so with a zero virtual-screen
                // size the gradient branch paints nothing at all.
                if ((r2.Width > 0) && (r2.Height > 0)) {
                    using(LinearGradientBrush lgbrush = 
                           new LinearGradientBrush(r2, startColor, endColor, 0f)) {

                        // The blend goes from startColor at position 0 to endColor at 58% of the
                        // span and then holds endColor. With a 1920-wide virtual screen and the
                        // control 120 pixels in, endColor is reached at about −120 + 0.58 × 1920 ≈
                        // 994 in control coordinates and fills everything to the right.
                        Blend blend = new Blend();
                        blend.Factors= new float[]{ 0f, 1f, 1f };
                        blend.Positions = new float[]{ 0f, 0.58f, 1f };
                        lgbrush.Blend = blend;
                        graphics.FillRectangle(lgbrush, control.ClientRectangle);
                    }
                }
            } else {
                using(SolidBrush br = new SolidBrush(backColor)) {
                    graphics.FillRectangle(br, control.ClientRectangle);
                }
            }
        }
        /// <summary>
        /// With system colours, anything other than the highlight colour goes through
        /// ControlPaint.Light. Otherwise baseColor is mixed with white by ColorUtil.BlendColors
        /// using the factor 130.
        /// </summary>
        public static Color GetLighterColor(Color baseColor, bool useSystemColors)
        {
            if (useSystemColors)
            {
                // Color equality in System.Drawing also compares whether a colour is a known or
                // named one, so this matches SystemColors.Highlight itself and not another colour
                // with the same ARGB value.
                if (baseColor == SystemColors.Highlight)
                    return SystemColors.Highlight;
                
                return ControlPaint.Light(baseColor);
            }
            return ColorUtil.BlendColors(baseColor, Color.White, 130);
        }
        /// <summary>
        /// With system colours, this returns the window colour for the highlight colour and
        /// ControlPaint.LightLight for any other. Otherwise it blends with white using the factor
        /// 70.
        /// </summary>
        public static Color GetLightestColor(Color baseColor, bool useSystemColors)
        {
            if (useSystemColors)
            {
                if (baseColor == SystemColors.Highlight)
                    return SystemColors.Window;
                else
                    return  ControlPaint.LightLight(baseColor);
            }
            return ColorUtil.BlendColors(baseColor, Color.White, 70);
        }
        /// <summary>
        /// The system-colour branch gives the same result as GetLightestColor. Otherwise the result
        /// of GetLightestColor, taken on its blending path because useSystemColors is false there,
        /// is mixed with backColor using the factor 128.
        /// </summary>
        public static Color GetBlendedColor(Color baseColor, Color backColor, bool useSystemColors)
        {
            if (useSystemColors)
            {
                if (baseColor == SystemColors.Highlight)
                    return SystemColors.Window;
                else
                    return ControlPaint.LightLight(baseColor);
            }
            return ColorUtil.BlendColors(GetLightestColor(baseColor, useSystemColors), backColor, 128);
        }
        /// <summary>
        /// This method and the four Get...Color methods after it return their colour argument
        /// unchanged, whatever useSystemColors is.
        /// </summary>
        public static Color GetRawColor(Color backColor, bool useSystemColors)
        {
            return backColor;
        }
        public static Color GetBaseColor(Color baseColor, bool useSystemColors)
        {
            return baseColor;
        }
        public static Color GetActiveColor(Color baseColor, bool useSystemColors)
        {
            return baseColor;
        }
        public static Color GetInactiveColor(Color baseColor, bool useSystemColors)
        {
            return baseColor;
        }
        public static Color GetDefaultColor(Color baseColor, bool useSystemColors)
        {
            return baseColor;
        }
        /// <summary>
        /// GetDarkColor and GetLightColor apply ControlPaint.Dark and ControlPaint.Light, whatever
        /// useSystemColors is.
        /// </summary>
        public static Color GetDarkColor(Color backColor, bool useSystemColors)
        {
            return ControlPaint.Dark(backColor);
        }
        public static Color GetLightColor(Color backColor, bool useSystemColors)
        {
            return ControlPaint.Light(backColor);
        }
        /// <summary>
        /// The one-argument form passes false, so it always takes the blending path.
        /// </summary>
        public static Color GetSoftColor(Color backColor)
        {
            return GetSoftColor(backColor, false);
        }
        /// <summary>
        /// With system colours, backColor is returned as it is; otherwise it is mixed with white
        /// using the factor 200.
        /// </summary>
        public static Color GetSoftColor(Color backColor, bool useSystemColors)
        {
            if (useSystemColors)
                return backColor;

            return ColorUtil.BlendColors(backColor, Color.White, 200);
        }
        /// <summary>
        /// Both branches end in ControlPaint.Dark, except when system colours are on and backColor
        /// is exactly the system control colour, which maps to SystemColors.ControlDark instead.
        /// </summary>
        public static Color GetShadowColor(Color backColor, bool useSystemColors)
        {
            if (useSystemColors)
            {
                // Exception is when background color is the control background color
                if (backColor == SystemColors.Control)
                    return SystemColors.ControlDark;
                else
                    return ControlPaint.Dark(backColor);
            }
            return ControlPaint.Dark(backColor);
        }
        
        /// <summary>
        /// MeasureString returns fractional sizes. Truncating and adding one rounds them up, and a
        /// whole value grows by one as well: 40.3 by 15.2 becomes 41 by 16, and 40.0 becomes 41.
        /// </summary>
        public static Size MeasureTextSize(Graphics graphics, Font font, string text)
        {
            SizeF size = graphics.MeasureString(text, font);
            return new Size((int)size.Width + 1, (int)size.Height + 1);
        }
        /// <summary>
        /// Measures text more tightly than MeasureTextSize. MeasureCharacterRanges is asked for the
        /// one region covering every character; the width is that region's right edge plus one,
        /// truncated, and the height is the font's line height, truncated. text must not be null,
        /// since its Length is read first.
        /// </summary>
        public static Size MeasureTextBounds(Graphics graphics, Font font, string text)
        {
            Region[] regions = new Region[1];
            // A 9999 by 9999 layout box is large enough that ordinary menu text is laid out on one
            // line, so the region covers the full string.
            RectangleF layoutRect = new RectangleF(0, 0, 9999, 9999);
			
            CharacterRange[] charRanges = new CharacterRange[] 
                                          { new CharacterRange(0, text.Length) };

            StringFormat format = new StringFormat();
            format.SetMeasurableCharacterRanges(charRanges);
			
            regions = graphics.MeasureCharacterRanges(text, font, layoutRect, format);
			
            // regions holds one Region per character range set on the format, so index 0 is the
            // range that covers the whole text.
            layoutRect = regions[0].GetBounds(graphics);

            return new Size((int)(layoutRect.Right + 1), (int)font.GetHeight());
        }
        
        /// <summary>
        /// Reads the size of the check-mark image held since the static constructor.
        /// </summary>
        public static Size CheckMarkSize
        {
            get{ return checkMarkImage.ImageSize; }
        }

        public static int TextPadding
        {
            get{ return 2; }
        }
        
        /// <summary>
        /// Returns where the image goes inside bounds. The image sits on the side opposite
        /// alignment, because alignment names the side the text takes: Top puts the image, centred
        /// across, against the bottom edge, and Left puts it, centred vertically, against the right
        /// edge, each gap pixels in from that edge. GetTextArea then gives the text the space on
        /// the named side.
        /// </summary>
        private static Rectangle GetImageArea(Rectangle bounds, Size sz, Side alignment, BarOrientation orientation, int gap)
        {
            // Rotate the alignment for drawing vertical text
            if (orientation == BarOrientation.Vertical)
            {
                // On a vertical bar, each side is turned a quarter turn clockwise (Left to Top,
                // Top to Right, Right to Bottom, Bottom to Left), to match text drawn vertically.
                // GetTextArea applies the same mapping, and the two must stay in step or text and
                // image would overlap.
                switch(alignment)
                {
                    case Side.Left:
                        alignment = Side.Top;
                        break;
                    case Side.Right:
                        alignment = Side.Bottom;
                        break;
                    case Side.Top:
                        alignment = Side.Right;
                        break;
                    case Side.Bottom:
                        alignment = Side.Left;
                        break;
                }
            }
            
            // With the earlier example (bounds 100 by 22, a 16×16 image, gap 14, Side.Left), the
            // image lands at x Right − 30 = Left + 70 and y Top + 3. An image larger than bounds
            // gets a negative centring offset and overhangs both edges.
            switch(alignment)
            {
                case Side.Top:
                    int xPos1 = (bounds.Width - sz.Width)/2;
  
                    return new Rectangle(bounds.Left + xPos1, 
                        bounds.Bottom - sz.Height - gap, 
                        sz.Width, sz.Height);		
                case Side.Bottom:
                    int xPos = (bounds.Width - sz.Width)/2;
                    return new Rectangle(bounds.Left + xPos, bounds.Top + gap, sz.Width, sz.Height);
                case Side.Left:
                    int yPos = (bounds.Height - sz.Height)/2;
                    return new Rectangle(bounds.Right - sz.Width - gap, bounds.Top + yPos, sz.Width, sz.Height);
                case Side.Right:
                default:
                    int yPos2 = (bounds.Height - sz.Height)/2;
                    return new Rectangle(bounds.Left + gap, bounds.Top + yPos2, 
                        sz.Width, sz.Height);
            }
        }
        /// <summary>
        /// Returns the space for the text: it starts gap pixels in from the edge of bounds on the
        /// aligned side, ends gap pixels short of the image, and spans the full other dimension of
        /// bounds. For Left, x is bounds.Left+gap and the width is imageArea.Left − bounds.Left −
        /// 2×gap; with the example's image at 70 and gap 14, that is 14 to 56, width 42.
        /// </summary>
        private static Rectangle GetTextArea(Rectangle bounds, Rectangle imageArea, Side alignment, BarOrientation orientation, int gap)
        {
            // Rotate the alignment for drawing vertical text
            if (orientation == BarOrientation.Vertical)
            {
                switch(alignment)
                {
                    case Side.Left:
                        alignment = Side.Top;
                        break;
                    case Side.Right:
                        alignment = Side.Bottom;
                        break;
                    case Side.Top:
                        alignment = Side.Right;
                        break;
                    case Side.Bottom:
                        alignment = Side.Left;
                        break;
                }
            }

            // With gap 0, as DrawImageAndText passes when space is short, the text gets everything
            // between the bounds edge and the image.
            switch(alignment)
            {
                case Side.Top:
                    return new Rectangle(bounds.Left, bounds.Top + gap, 
                        bounds.Width, imageArea.Top - bounds.Top - (gap * 2));
                case Side.Bottom:
                    return new Rectangle(bounds.Left, imageArea.Bottom + gap, 
                        bounds.Width, bounds.Bottom - imageArea.Bottom - (gap * 2));
                case Side.Left:
                    return new Rectangle(bounds.Left + gap, bounds.Top, 
                        imageArea.Left - bounds.Left - (gap * 2), bounds.Height);
                case Side.Right:
                default:
                    return new Rectangle(imageArea.Right + gap, bounds.Top, 
                        bounds.Right - imageArea.Right - (gap * 2), bounds.Height);						
            }
        }
    }
}
