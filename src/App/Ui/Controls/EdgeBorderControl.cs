namespace App.Ui.Controls
{
    [System.ComponentModel.ToolboxItem(false)]
    internal class EdgeBorderControl : StyledControl
    {
        public EdgeBorderControl(App.Ui.Rendering.BarOrientation orientation, ITabRenderer renderer) : base(orientation, renderer) { }

        /// <summary>
        /// Paints a thin border along the edge given by Dock, in shades taken from BackColor.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // Three shades come from ControlPaint; the light one uses LightLight, not Light.
            System.Drawing.Color darkColor = System.Windows.Forms.ControlPaint.Dark(BackColor);
            System.Drawing.Color darkDarkColor = System.Windows.Forms.ControlPaint.DarkDark(BackColor);
            System.Drawing.Color lightColor = System.Windows.Forms.ControlPaint.LightLight(BackColor);

            // Office2003 theme colours replace these only while BackColor is still the system
            // Control colour. The light shade then equals the border colour, so left and top edges
            // match right and bottom ones.
            if (Style == App.Ui.Rendering.VisualStyle.Office2003 && BackColor == System.Drawing.SystemColors.Control)
            {
                darkColor = ThemeProvider.BackgroundDark;
                darkDarkColor = ThemeProvider.BackgroundBorder;
                lightColor = darkDarkColor;
            }

            // Dock values other than these four, such as Fill or None, draw nothing.
            switch (Dock)
            {

                case System.Windows.Forms.DockStyle.Right:
                    using (System.Drawing.Pen darkPen = new System.Drawing.Pen(darkColor), darkDarkPen = new System.Drawing.Pen(darkDarkColor))
                    {
                        // Right gets a two-pixel edge, the darker pixel outermost; with Width 10,
                        // lines fall at x=8 and x=9.
                        e.Graphics.DrawLine(darkPen, Width - 2, 0, Width - 2, Height);
                        e.Graphics.DrawLine(darkDarkPen, Width - 1, 0, Width - 1, Height);
                    }
                    break;

                case System.Windows.Forms.DockStyle.Left:
                    using (System.Drawing.Pen lightPen = new System.Drawing.Pen(lightColor))
                    {
                        // Left draws one light line at x=1, leaving column 0 unpainted.
                        e.Graphics.DrawLine(lightPen, 1, 0, 1, Height);
                    }
                    break;

                case System.Windows.Forms.DockStyle.Bottom:
                    using (System.Drawing.Pen darkPen = new System.Drawing.Pen(darkColor), darkDarkPen = new System.Drawing.Pen(darkDarkColor))
                    {
                        // Bottom mirrors Right on the y axis, using rows Height-2 and Height-1.
                        e.Graphics.DrawLine(darkPen, 0, Height - 2, Width, Height - 2);
                        e.Graphics.DrawLine(darkDarkPen, 0, Height - 1, Width, Height - 1);
                    }
                    break;

                case System.Windows.Forms.DockStyle.Top:
                    using (System.Drawing.Pen lightPen = new System.Drawing.Pen(lightColor))
                    {
                        // Top mirrors Left, one light row at y=1.
                        e.Graphics.DrawLine(lightPen, 0, 1, Width, 1);
                    }
                    break;
            }
        }
    }
}
