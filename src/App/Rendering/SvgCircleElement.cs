/*
 * A circle shape, drawn only when its radius r is positive; its bounds are the square reaching r
 * from (cx, cy) on each side.
 */
using App.Core;

namespace App.Rendering
{
	internal class SvgCircleElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 2; }
		}

		public override bool IsRendered
		{
			get { return GetR().GetValue() > 0; }
		}

		public SvgLengthAttribute GetCx() { return Length("cx"); }
		public SvgLengthAttribute GetCy() { return Length("cy"); }
		public SvgLengthAttribute GetR() { return new SvgSizeAttribute(GetAttribute("r"), 0); }

		public BoundingBox GetBounds(double em, double ex, BoundingBox viewport)
		{
			double cx = GetCx().ToDouble(em, ex, viewport.Width);
			double cy = GetCy().ToDouble(em, ex, viewport.Height);
			// A percentage r is taken of Diagonal(viewport), while cx uses the viewport width and
			// cy its height.
			double r = GetR().ToDouble(em, ex, Diagonal(viewport));
			return new BoundingBox(cx - r, cy - r, cx + r, cy + r);
		}
	}
}
