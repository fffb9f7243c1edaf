/*
 * Gives a rect element's geometry as lengths and resolves them against a viewport in GetBounds.
 */
using App.Core;

namespace App.Rendering
{
	internal class SvgRectElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 1; }
		}

		public override bool IsRendered
		{
			// A negative width or height becomes the default 0 through SvgSizeAttribute, so it
			// also turns rendering off.
			get { return GetWidth().GetValue() > 0 && GetHeight().GetValue() > 0; }
		}

		public SvgLengthAttribute GetX() { return Length("x"); }
		public SvgLengthAttribute GetY() { return Length("y"); }
		public SvgLengthAttribute GetWidth() { return new SvgSizeAttribute(GetAttribute("width"), 0); }
		public SvgLengthAttribute GetHeight() { return new SvgSizeAttribute(GetAttribute("height"), 0); }
		/// <summary>
		/// Corner radii are sizes too, so a negative rx or ry becomes 0.
		/// </summary>
		public SvgLengthAttribute GetRx() { return new SvgSizeAttribute(GetAttribute("rx"), 0); }
		public SvgLengthAttribute GetRy() { return new SvgSizeAttribute(GetAttribute("ry"), 0); }

		public BoundingBox GetBounds(double em, double ex, BoundingBox viewport)
		{
			// Horizontal lengths take the viewport width as their reference and vertical ones the
			// height; the box ends at x plus width and y plus height.
			double x = GetX().ToDouble(em, ex, viewport.Width);
			double y = GetY().ToDouble(em, ex, viewport.Height);
			return new BoundingBox(x, y, x + GetWidth().ToDouble(em, ex, viewport.Width), y + GetHeight().ToDouble(em, ex, viewport.Height));
		}
	}
}
