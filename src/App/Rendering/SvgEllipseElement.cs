/*
 * An ellipse shape, drawn only when both rx and ry are positive; its bounds reach rx across and ry
 * up and down from (cx, cy).
 */
using App.Core;

namespace App.Rendering
{
	internal class SvgEllipseElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 6; }
		}

		public override bool IsRendered
		{
			get { return GetRx().GetValue() > 0 && GetRy().GetValue() > 0; }
		}

		public SvgLengthAttribute GetCx() { return Length("cx"); }
		public SvgLengthAttribute GetCy() { return Length("cy"); }
		public SvgLengthAttribute GetRx() { return new SvgSizeAttribute(GetAttribute("rx"), 0); }
		public SvgLengthAttribute GetRy() { return new SvgSizeAttribute(GetAttribute("ry"), 0); }

		public BoundingBox GetBounds(double em, double ex, BoundingBox viewport)
		{
			double cx = GetCx().ToDouble(em, ex, viewport.Width);
			double cy = GetCy().ToDouble(em, ex, viewport.Height);
			// Unlike a circle's r, rx takes percentages of the viewport width and ry of its
			// height, so rx="10%" with width 200 gives 20.
			double rx = GetRx().ToDouble(em, ex, viewport.Width);
			double ry = GetRy().ToDouble(em, ex, viewport.Height);
			return new BoundingBox(cx - rx, cy - ry, cx + rx, cy + ry);
		}
	}
}
