/*
 * Paints a caption button's background with the same bell-shaped gradient as the caption that owns
 * it, so the button blends into the bar behind it. The start and end colors follow the parent
 * window's focus and the manager's color settings, in the same way the caption chooses its own
 * colors.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Ui.Rendering;
namespace App.Ui.Captions
{
internal class CaptionButton : App.Ui.Controls.ImageButton
{
private OfficeCaption caption;
public CaptionButton(OfficeCaption owner)
{
caption = owner;
}
protected override void OnPaintBackground(PaintEventArgs e)
{
Rectangle window = caption.ClientRectangle;
// Shifting the caption's rectangle into button coordinates makes the brush span the whole caption.
// For example, caption (0,0,200,23) with the button at Left 183, Top 5 gives (-183,-5,200,23), so
// the button shows only its own slice of the gradient.
window.X = window.X - this.Left;
window.Y = window.Y - this.Top;
Color start;
Color finish;
bool focus = false;
if (caption.ParentWindow != null)
focus = caption.ParentWindow.ContainsFocus;
// Colors depend on whether the associated window has the input focus
if (focus)
{
if (caption.Manager.DefaultActiveColor)
{
// Use color provided by renderer
start = caption.Colors.ActiveStart;
finish = caption.Colors.ActiveEnd;
}
else
{
// Use color from configuration
start = System.Windows.Forms.ControlPaint.Light(caption.Manager.ActiveColor);
finish = System.Windows.Forms.ControlPaint.Dark(caption.Manager.ActiveColor);
}
}
else
{
if (caption.Manager.DefaultBackColor)
{
// Use color provided by renderer
start = caption.Colors.InactiveStart;
finish = caption.Colors.InactiveEnd;
}
else
{
// Use color from configuration
start = System.Windows.Forms.ControlPaint.Light(caption.Manager.BackColor);
finish = System.Windows.Forms.ControlPaint.Dark(caption.Manager.BackColor);
}
}
// The gradient runs top to bottom (90°) normally and left to right (0°) when the parent is docked
// left, which matches a vertical caption.
float angle = 90f;
if ((Parent != null) && (Parent.Dock == DockStyle.Left))
angle = 0f;
// LinearGradientBrush throws for an empty rectangle, so nothing is painted while the caption has
// no size.
if ((window.Width > 0) && (window.Height > 0))
{
using(LinearGradientBrush brush = new LinearGradientBrush(window, start, finish, angle))
{
brush.SetSigmaBellShape(1f, 1f);
e.Graphics.FillRectangle(brush, ClientRectangle);
}
}
}
}
}
