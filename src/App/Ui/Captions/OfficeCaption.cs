/*
 * Draws and manages the caption bar of a docked window: a gradient background, grip dots, the
 * title text and a set of close, restore and pin buttons. The bar runs horizontally along the top,
 * or vertically along the left when the window is docked left or right and the manager enables
 * vertical captions. SetDockingMode picks that layout, and LayoutButtons and OnPaint follow it.
 * Colors come either from a renderer color scheme, which is reset when system preferences change,
 * or from the manager's configured colors, chosen by whether the parent window has focus. Button
 * icons are recolored through shared image attributes.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Microsoft.Win32;
using App.Ui.Rendering;
namespace App.Ui.Captions
{
internal class OfficeCaption : CaptionButtonBase
{
private const int ButtonInset = 3;
private const int GripLength = 6;
private const int ImageOffsetX = 0;
private const int ImageOffsetY = 5;
private const int ImageWidth = 12;
private const int ImageHeight = 11;
private const int ButtonWidth = 14;
private const int ButtonHeight = 13;
private const int GripInset = 3;
/// <summary>
/// Static, so one value is shared by every instance: the bar's thickness, recomputed from the
/// caption font by ApplyFont and used to shrink or grow windows.
/// </summary>
private static int captionSize;
/// <summary>
/// True when the bar lies along the left edge and its text is drawn vertically.
/// </summary>
private bool verticalCaption;
private App.Ui.Rendering.ColorScheme colors;
#region Enums
/// <summary>
/// Positions in the loaded image strip. Close is the close icon. Inactive and InactiveHot are the
/// restore icons for the normal and maximized states. Active and ActiveHot are the pin icons for
/// the unpinned and pinned states.
/// </summary>
private enum ImageIndex
{
Close = 0,
Active = 1,
ActiveHot = 2,
Inactive = 3,
InactiveHot = 4
}
#endregion
#region Construction
public OfficeCaption(CaptionBar manager, EventHandler closeHandler, EventHandler restoreHandler, EventHandler pinHandler, ContextMenuHandler contextHandler) :
base(manager, new Size(captionSize, captionSize), closeHandler, restoreHandler, pinHandler, contextHandler)
{
// The base constructor received the shared size as it stood at that moment; ApplyFont then
// recomputes it from this manager's font and lays out the buttons.
colors = new App.Ui.Rendering.ColorScheme();
verticalCaption = false;
ApplyFont(manager.CaptionFont);
// The handler resets the cached scheme colors when system settings change, and Dispose removes it
// again.
SystemEvents.UserPreferenceChanged += new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
}
#endregion
public App.Ui.Rendering.ColorScheme Colors
{
get {return colors;}
}
#region Property changes
public override void SetPropertyValue(App.Ui.Rendering.PropertyKind property, object value)
{
base.SetPropertyValue(property, value);
// The base handles the property first; only font and text color changes need extra work here.
switch ((App.Ui.Rendering.PropertyKind)property)
{
case App.Ui.Rendering.PropertyKind.CaptionFont:
ApplyFont((Font)value);
break;
case App.Ui.Rendering.PropertyKind.ActiveTextColor:
case App.Ui.Rendering.PropertyKind.InactiveTextColor:
// Text colors feed the icon remap tables, so the tables are rebuilt before repainting.
InitializeColorMaps();
Invalidate();
break;
}
}
#endregion
#region public methods
public override void OnActivate()
{
UpdateButtonAttributes();
Invalidate();
}
public override void OnDeactivate()
{
UpdateButtonAttributes();
Invalidate();
}
public override void SetTitle(string title)
{
Text = title;
Invalidate();
}
public override void SetDockingMode(DockingMode mode)
{
switch(mode)
{
case DockingMode.DockLeft:
case DockingMode.DockRight:
// Side docking gives a vertical bar only if the manager enables vertical captions; otherwise the
// bar stays on top.
if(this.Manager.VerticalCaptions)
{
verticalCaption = true;
Dock = DockStyle.Left;
}
else
{
verticalCaption = false;
Dock = DockStyle.Top;
}
break;
case DockingMode.Floating:
case DockingMode.DockTop:
case DockingMode.DockBottom:
verticalCaption = false;
Dock = DockStyle.Top;
break;
}
// A floating window locks its state, which keeps the restore button hidden in LayoutButtons.
IsStateLocked = (ParentWindow.DockingModeProperty == DockingMode.Floating);
LayoutButtons();
Invalidate();
}
public override void ShrinkWindow(Window window)
{
// The window's display size loses the caption's thickness in the direction the bar occupies. For
// example, 200×150 with a top bar 23 high becomes 200×127, and GrowWindow undoes it. Nothing
// changes for a null window or an undocked bar.
if((window != null) && (Dock != DockStyle.None))
{
Size sz = window.DisplaySize;
if(Dock == DockStyle.Left)
sz.Width = sz.Width - captionSize;
else
sz.Height = sz.Height - captionSize;
window.DisplaySize = sz;
}
}
public override void GrowWindow(Window window)
{
if((window != null) && (Dock != DockStyle.None))
{
Size sz = window.DisplaySize;
if(Dock == DockStyle.Left)
sz.Width = sz.Width + captionSize;
else
sz.Height = sz.Height + captionSize;
window.DisplaySize = sz;
}
}
#endregion
#region Protected Methods
#region Overridden methods
protected override void Dispose(bool disposing)
{
// Must detach from static events
if(disposing)
{
// The static system event would otherwise keep a reference to this control after disposal.
SystemEvents.UserPreferenceChanged -= new UserPreferenceChangedEventHandler(OnUserPreferenceChanged);
colors.Dispose();
}
base.Dispose (disposing);
}
protected override void LoadImages()
{
// Cuts the embedded bitmap into 12×11 images, which are read by ImageIndex.
ButtonImages = App.Ui.Rendering.CursorLoader.LoadBitmapStrip(typeof(CaptionBar2), "Crownwood.DotNetMagic.Resources.ImagesCaptionOffice2003.bmp", new Size(ImageWidth, ImageHeight), new Point(ImageOffsetX, 0));
}
/// <summary>
/// Shows the move cursor over the grip, but only while the parent form has focus. Because
/// &amp;&amp; binds tighter than ||, the grip is the first 9 pixels (inset 3 plus length 6) from
/// the left of a horizontal bar, or the last 9 from the bottom of a vertical one.
/// </summary>
protected override void OnMouseMove(MouseEventArgs e)
{
// Get the parent form
Form parentForm = FindForm();
// If we have a parent form and it is the active window
if ((parentForm != null) && parentForm.ContainsFocus)
{
// Is the mouse over the grip?
if(!verticalCaption && (e.X < (GripInset + GripLength)) ||
verticalCaption && (e.Y > Height - GripInset - GripLength))
Cursor = Cursors.SizeAll;
else
Cursor = Cursors.Default;
}
else
Cursor = Cursors.Default;
base.OnMouseMove (e);
}
protected override void OnMouseLeave(EventArgs e)
{
// Restore the cursor to being default
Cursor = Cursors.Default;
base.OnMouseLeave (e);
}
/// <summary>
/// Builds remap tables that turn opaque black icon pixels into the manager's active or inactive
/// text color. The image attributes are static members of CaptionButtonBase, so every caption
/// button using them picks up the new colors.
/// </summary>
protected override void InitializeColorMaps()
{
// Build the recolouring arrays for the images
ColorMap remapActive = new ColorMap();
ColorMap remapInactive = new ColorMap();
remapActive.OldColor = Color.FromArgb(255, 0, 0, 0);
remapActive.NewColor = this.Manager.ActiveTextColor;
remapInactive.OldColor = Color.FromArgb(255, 0, 0, 0);
remapInactive.NewColor = this.Manager.InactiveTextColor;
// Apply the remap tables to the image attributes
CaptionButtonBase.EnabledImageAttributes.SetRemapTable(new ColorMap[] {remapActive}, ColorAdjustType.Bitmap);
CaptionButtonBase.DisabledImageAttributes.SetRemapTable(new ColorMap[] {remapInactive}, ColorAdjustType.Bitmap);
}
protected override void LayoutPinButton()
{
if(PinButton != null)
{
PinButton.Size = new Size(ButtonWidth, ButtonHeight);
PinButton.Style = App.Ui.Rendering.VisualStyle.Office2003;
// Starts with the inactive look; UpdateButtonAttributes then switches to the active look if the
// window has focus.
PinButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
UpdateButtonAttributes();
}
}
protected override void RefreshRestoreImage()
{
if(IsMaximized)
RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.InactiveHot];
else
RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.Inactive];
}
protected override void RefreshButtonImages()
{
// Nothing happens without both a pin button and pinned content. Pin visibility follows CanPin, and
// the icon shows whether the parent window is pinned.
if((PinButton != null) && (PinnedContent != null))
{
bool visible = PinnedContent.CanPin();
if (visible)
{
bool left = PinnedContent.IsPinned(ParentWindow);
// Show and Hide run only when visibility actually changes.
if (!PinButton.Visible)
PinButton.Show();
if(left)
PinButton.Image = ButtonImages.Images[(int)ImageIndex.ActiveHot];
else
PinButton.Image = ButtonImages.Images[(int)ImageIndex.Active];
}
else
{
if (PinButton.Visible)
PinButton.Hide();
}
}
}
#endregion
protected void UpdateButtonAttributes()
{
if (ParentWindow != null)
{
// Icons take the active colors only when the parent window has focus and the manager does not ask
// for a plain active caption; otherwise every button uses the inactive colors. Each button is
// invalidated so it repaints with the new remap.
if(ParentWindow.ContainsFocus && !this.Manager.PlainActiveCaption)
{
// Change to selected colour
CloseButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
CloseButton.Invalidate();
if (RestoreButton != null)
{
RestoreButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
RestoreButton.Invalidate();
}
if (PinButton != null)
{
PinButton.ImageAttributes = CaptionButtonBase.EnabledImageAttributes;
PinButton.Invalidate();
}
}
else
{
// Change to unselected colour
CloseButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
CloseButton.Invalidate();
if (RestoreButton != null)
{
RestoreButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
RestoreButton.Invalidate();
}
if (PinButton != null)
{
PinButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
PinButton.Invalidate();
}
}
}
}
/// <summary>
/// Vertical bars stack buttons downward from y 3, centered across the width; for example, width 23
/// gives x 5, with close, restore and pin at y 3, 16 and 29. Horizontal bars place buttons right to
/// left from Width - 17, centered vertically; for example, 200×23 gives y 5 and x 183, 169 and 155.
/// A hidden button leaves no gap, and the pin button's visibility is left to RefreshButtonImages.
/// </summary>
protected override void LayoutButtons()
{
if(verticalCaption)
{
int left = (Width - ButtonWidth) / 2 + 1;
int top = 3;
if (CloseEnabled)
{
CloseButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
CloseButton.Anchor = AnchorStyles.Top;
CloseButton.Show();
top += ButtonHeight;
}
else
CloseButton.Hide();
// Restore is shown only when it is enabled and the state is not locked, as it is for floating
// windows.
if (RestoreEnabled && !IsStateLocked)
{
RestoreButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
RestoreButton.Anchor = AnchorStyles.Top;
RestoreButton.Show();
top += ButtonHeight;
RefreshRestoreImage();
}
else
RestoreButton.Hide();
// Position the pin button
if (PinButton != null)
{
PinButton.SetBounds(left, top, ButtonWidth, ButtonHeight);
PinButton.Anchor = AnchorStyles.Top;
top += ButtonHeight;
RefreshButtonImages();
}
}
else
{
int right = Width - ButtonWidth - 3;
int top = (Height - ButtonHeight) / 2;
if (CloseEnabled)
{
CloseButton.SetBounds(right, top, ButtonWidth, ButtonHeight);
CloseButton.Anchor = AnchorStyles.Right;
CloseButton.Show();
right -= ButtonWidth;
}
else
CloseButton.Hide();
if (RestoreEnabled && !IsStateLocked)
{
RestoreButton.SetBounds(right, top, ButtonWidth, ButtonHeight);
RestoreButton.Anchor = AnchorStyles.Right;
RestoreButton.Show();
right -= ButtonWidth;
RefreshRestoreImage();
}
else
RestoreButton.Hide();
// Position the pin button
if (PinButton != null)
{
PinButton.SetBounds(right, top, ButtonWidth, ButtonHeight);
PinButton.Anchor = AnchorStyles.Right;
right -= ButtonWidth;
RefreshButtonImages();
}
}
}
protected override void CreatePinButton()
{
PinButton = new CaptionButton(this);
}
protected override void CreateButtons()
{
// Images must be loaded before the buttons below are given their icons.
LoadImages();
// Create the restore and close buttons
CloseButton = new CaptionButton(this);
CloseButton.Image = ButtonImages.Images[(int)ImageIndex.Close];
CloseButton.Style = App.Ui.Rendering.VisualStyle.Office2003;
RestoreButton = new CaptionButton(this);
RestoreButton.Image = ButtonImages.Images[(int)ImageIndex.Inactive];
RestoreButton.Style = App.Ui.Rendering.VisualStyle.Office2003;
CloseButton.Size = new Size(ButtonWidth, ButtonHeight);
RestoreButton.Size = new Size(ButtonWidth, ButtonHeight);
CloseButton.Anchor = AnchorStyles.Right;
RestoreButton.Anchor = AnchorStyles.Right;
// Initial positions use the shared caption size; LayoutButtons later repositions the buttons from
// the control's actual width and height.
CloseButton.Location = new Point((captionSize - ButtonWidth - 3), (captionSize - ButtonHeight) / 2);
RestoreButton.Location = new Point(captionSize - 22, (captionSize - ButtonHeight) / 2);
CloseButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
RestoreButton.ImageAttributes = CaptionButtonBase.DisabledImageAttributes;
Controls.Add(CloseButton);
Controls.Add(RestoreButton);
base.CreateButtons ();
}
protected void ApplyFont(Font font)
{
// Thickness is the font height plus 10, with a minimum of 15 for a vertical bar or 14 otherwise.
// For example, a font 13.8 high gives 23, and one 3 high is raised to 14. The value is shared by
// all instances.
captionSize = (int)font.GetHeight() + 10;
int min = verticalCaption ? 15 : ButtonWidth;
if(captionSize < min)
captionSize = min;
Size = new Size(captionSize, captionSize);
LayoutButtons();
Invalidate();
}
protected override void OnPaintBackground(PaintEventArgs e)
{
// Do not call base.OnPaintBackground as we want to do all the painting
}
protected override void OnPaint(PaintEventArgs e)
{
// The pin image and icon colors are brought up to date before drawing.
RefreshButtonImages();
// Ensure image color is correct
UpdateButtonAttributes();
Color start;
Color finish;
Color text;
bool focus = false;
if (ParentWindow != null)
focus = ParentWindow.ContainsFocus;
// Colors depend on whether the associated window has the input focus
if (focus)
{
// When focused, the bar uses the renderer's active colors or a light-to-dark pair derived from the
// configured active color, and the unfocused branch does the same with back colors. Text uses the
// active color only when the window is focused and the caption is not plain.
if (this.Manager.DefaultActiveColor)
{
// Use color provided by renderer
start = colors.ActiveStart;
finish = colors.ActiveEnd;
}
else
{
// Use color from configuration
start = System.Windows.Forms.ControlPaint.Light(this.Manager.ActiveColor);
finish = System.Windows.Forms.ControlPaint.Dark(this.Manager.ActiveColor);
}
// Use active text configurable color
if (this.Manager.PlainActiveCaption)
text = this.Manager.InactiveTextColor;
else
text = this.Manager.ActiveTextColor;
}
else
{
if (this.Manager.DefaultBackColor)
{
// Use color provided by renderer
start = colors.InactiveStart;
finish = colors.InactiveEnd;
}
else
{
// Use color from configuration
start = System.Windows.Forms.ControlPaint.Light(this.Manager.BackColor);
finish = System.Windows.Forms.ControlPaint.Dark(this.Manager.BackColor);
}
// Use inactive text configurable color
text = this.Manager.InactiveTextColor;
}
Color start2;
Color finish2;
// Grip colors depend only on the back color setting, not on focus.
if (this.Manager.DefaultBackColor)
{
// Use color provided by renderer
start2 = colors.GripDark;
finish2 = colors.GripLight;
}
else
{
// Use color from configuration
start2 = System.Windows.Forms.ControlPaint.DarkDark(this.Manager.BackColor);
finish2 = System.Windows.Forms.ControlPaint.LightLight(this.Manager.BackColor);
}
if (ClientRectangle.Width > 0)
{
if (ClientRectangle.Height > 0)
{
// The gradient runs left to right on a vertical bar and top to bottom otherwise, the same
// directions CaptionButton uses, so buttons blend in.
using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, start, finish, verticalCaption ? 0f : 90f))
{
brush.SetSigmaBellShape(1f, 1f);
e.Graphics.FillRectangle(brush, ClientRectangle);
}
}
}
// Grab the size of the window
Size clientSize = ClientSize;
if(verticalCaption)
{
int len = clientSize.Height;
int girth = clientSize.Width;
Rectangle r = new Rectangle(0, 0, girth + 1, len);
// On a vertical bar the grip sits at the bottom, 3 pixels up. The text area is trimmed above it
// and shifted down past the top button, plus one more button height when the pin is visible.
App.Ui.Rendering.MenuPainter.DrawGripDots(e.Graphics, App.Ui.Rendering.VisualStyle.Office2003, new Rectangle(r.X, r.Bottom - GripInset - GripLength, r.Width, GripLength), start2, finish2, false);
// Move in from edge of control
r.Height = r.Height - 15;
r.X = r.X + 1;
r.Width = r.Width - 2;
r.Y = r.Y + CloseButton.Width;
r.Height = r.Height - CloseButton.Width;
if ((PinButton != null) && PinButton.Visible)
{
r.Y = r.Y + CloseButton.Height;
r.Height = r.Height - CloseButton.Height;
}
StringFormat stringFormat = new StringFormat();
stringFormat.Alignment = StringAlignment.Near;
stringFormat.LineAlignment = StringAlignment.Center;
stringFormat.Trimming = StringTrimming.EllipsisCharacter;
// DirectionVertical turns the text to run down the bar, and ellipsis trimming shortens titles that
// don't fit.
stringFormat.FormatFlags = StringFormatFlags.DirectionVertical | StringFormatFlags.NoWrap;
using (SolidBrush textBrush = new SolidBrush(text))
{
App.Ui.Rendering.FrameRenderer.DrawVerticalText(e.Graphics, Text, this.Manager.CaptionFont, r, textBrush, stringFormat);
}
} else {
int girth = clientSize.Width;
int len = clientSize.Height;
// On a horizontal bar the grip sits 3 pixels from the left. Text starts after it at x 9, and its
// width drops by the close button and, if visible, the pin button. For example, width 200 with
// 14-wide buttons leaves 177, or 163 with the pin.
Rectangle r = new Rectangle(0, 0, girth, len + 1);
App.Ui.Rendering.MenuPainter.DrawGripDots(e.Graphics, App.Ui.Rendering.VisualStyle.Office2003,
new Rectangle(r.X + GripInset, r.Y, GripLength, r.Height),
start2, finish2, true);
// Move in from edge of control
r.X = r.X + GripLength + GripInset;
r.Y = r.Y + 1;
r.Height = r.Height - 2;
r.Width = r.Width - (CloseButton.Width + GripInset + GripLength);
if ((PinButton != null) && PinButton.Visible)
r.Width = r.Width - CloseButton.Width;
StringFormat stringFormat = new StringFormat();
stringFormat.Alignment = StringAlignment.Near;
stringFormat.LineAlignment = StringAlignment.Center;
stringFormat.Trimming = StringTrimming.EllipsisCharacter;
stringFormat.FormatFlags = StringFormatFlags.NoWrap;
using (SolidBrush textBrush = new SolidBrush(text))
{
e.Graphics.DrawString(Text, this.Manager.CaptionFont, textBrush, r, stringFormat);
}
}
// Let base draw any children controls
base.OnPaint (e);
// Forces the close button to redraw now, after the caption beneath it has been painted.
CloseButton.Refresh();
}
private void OnUserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
{
// We must do a new color calculation
colors.Reset();
}
#endregion
}
}
