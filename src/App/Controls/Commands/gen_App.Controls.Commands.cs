/*
 * Enums and interfaces for laying out and styling a set of command buttons. ILayoutCalculator
 * computes a rectangle from a ButtonCollection and an IChildStyle. The style supplies font,
 * orientation, display mode, text placement, the owning control and the colors for normal,
 * disabled, highlighted, pressed and checked buttons. IPopup is opened at a point, closed, and
 * queried for its state.
 */
namespace App.Controls.Commands
{
    internal enum Position
    {
        Near,
        Far,
        System
    }

    /// <summary>
    /// Both is 0, so a field that is never set means both image and text.
    /// </summary>
    internal enum ContentMode
    {
        Both,
        ImageOnly,
        TextOnly
    }

    /// <summary>
    /// Both methods use the same buttons and style; Measure only sizes, Arrange also places the
    /// buttons.
    /// </summary>
    internal interface ILayoutCalculator
    {
        System.Drawing.Rectangle Measure(ButtonCollection buttons, IChildStyle style);
        System.Drawing.Rectangle Arrange(ButtonCollection buttons, IChildStyle style);
    }

    internal interface IPopup
    {
        bool IsOpen();
        void Open(System.Drawing.Point location);
        void Close();
    }

    /// <summary>
    /// Every member is a read-only getter, so each implementer decides where every value comes
    /// from.
    /// </summary>
    internal interface IChildStyle
    {
        System.Drawing.Font Font { get; }
        App.Ui.Rendering.VisualStyle Style { get; }
        App.Ui.Rendering.BarOrientation ButtonOrientation { get; }
        ContentMode DisplayMode { get; }
        bool IsActive { get; }
        App.Ui.Rendering.Side TextPlacement { get; }
        System.Windows.Forms.Control Owner { get; }
        System.Drawing.Color ForeColor { get; }
        System.Drawing.Color DisabledForeColor { get; }
        System.Drawing.Color HighlightColor { get; }
        System.Drawing.Color HighlightBorderColor { get; }
        System.Drawing.Color PressedColor { get; }
        System.Drawing.Color PressedBorderColor { get; }
        System.Drawing.Color CheckedColor { get; }
        System.Drawing.Color CheckedBorderColor { get; }
        System.Drawing.Color ImageMarginColor { get; }
        System.Drawing.Color SeparatorDarkColor { get; }
        System.Drawing.Color SeparatorLightColor { get; }
    }
}
