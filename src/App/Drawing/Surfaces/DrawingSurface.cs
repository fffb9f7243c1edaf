namespace App.Drawing.Surfaces
{
    internal partial class DrawingSurface
    {
    }
}
