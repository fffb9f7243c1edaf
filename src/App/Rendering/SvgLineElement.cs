/*
 * Describes a line shape by its two endpoints, read as lengths, and gives its marker references
 * and the box those endpoints span inside a viewport.
 */
using App.Core;

namespace App.Rendering
{
	internal class SvgLineElement : SvgShapeElement
	{
		public override int ShapeType
		{
			get { return 3; }
		}

		public SvgLengthAttribute GetX1() { return Length("x1"); }
		public SvgLengthAttribute GetY1() { return Length("y1"); }
		public SvgLengthAttribute GetX2() { return Length("x2"); }
		public SvgLengthAttribute GetY2() { return Length("y2"); }

		public SvgMarkers Markers
		{
			get { return new SvgMarkers(this); }
		}

		public BoundingBox GetBounds(double em, double ex, BoundingBox viewport)
		{
			// Percentages resolve against the viewport's width for x and its height for y, without
			// adding the viewport origin; x1 = 50% with width 200 gives 100.
			double x1 = GetX1().ToDouble(em, ex, viewport.Width), x2 = GetX2().ToDouble(em, ex, viewport.Width);
			double y1 = GetY1().ToDouble(em, ex, viewport.Height), y2 = GetY2().ToDouble(em, ex, viewport.Height);
			// The box takes the smaller and larger of each pair, so x1 = 10 and x2 = 2 span 2 to
			// 10.
			return new BoundingBox(System.Math.Min(x1, x2), System.Math.Min(y1, y2), System.Math.Max(x1, x2), System.Math.Max(y1, y2));
		}
	}
}
