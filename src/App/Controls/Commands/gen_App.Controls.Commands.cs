namespace App.Controls.Commands
{
    internal enum Position
    {
        Near,
        Far,
        System
    }

    internal enum ContentMode
    {
        ImageAndText,
        ImageOnly,
        TextOnly
    }

    /// <summary>
    /// Both methods use the same buttons and style, so image and text bounds come from the same
    /// inputs.
    /// </summary>
    internal interface ILayoutCalculator
    {
        System.Drawing.Rectangle GetImageBounds(ButtonCollection buttons, IChildStyle style);
        System.Drawing.Rectangle GetTextBounds(ButtonCollection buttons, IChildStyle style);
    }

    internal interface IPopup
    {
        bool IsOpen();
        void Open(System.Drawing.Point location);
        void Close();
    }

    /// <summary>
    /// Colors for each state (normal, hover, pressed, checked, disabled) and gradient pairs are
    /// read from here instead of being stored in the button.
    /// </summary>
    internal interface IChildStyle
    {
        System.Drawing.Font Font { get; }
        App.Ui.Rendering.VisualStyle Style { get; }
        App.Ui.Rendering.BarOrientation ButtonOrientation { get; }
        ContentMode DisplayMode { get; }
        bool IsActive { get; }
        App.Ui.Rendering.Side TextPlacement { get; }
        bool IsHovered { get; }
        bool IsPressed { get; }
        System.Drawing.Rectangle Bounds { get; }
        System.Windows.Forms.Control Owner { get; }
        System.Drawing.Color TextColor { get; }
        System.Drawing.Color BorderColor { get; }
        System.Drawing.Color HoverBackColor { get; }
        System.Drawing.Color HoverBorderColor { get; }
        System.Drawing.Color PressedBackColor { get; }
        System.Drawing.Color PressedBorderColor { get; }
        System.Drawing.Color CheckedBackColor { get; }
        System.Drawing.Color CheckedBorderColor { get; }
        System.Drawing.Color DisabledTextColor { get; }
        System.Drawing.Color HoverGradientBegin { get; }
        System.Drawing.Color HoverGradientEnd { get; }
        System.Drawing.Color PressedGradientBegin { get; }
        System.Drawing.Color PressedGradientEnd { get; }
        System.Drawing.Color ShadowColor { get; }
    }
}
