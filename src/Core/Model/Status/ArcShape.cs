/*
 * Builds the path for an elliptical arc shape. Bind reads optional start and end angles in degrees
 * after the base binding; they default to 0 and 90. PrepareLayer then turns them into one arc
 * command. Its arguments are the box from the origin to Size, followed by two points on the
 * ellipse inscribed in that box. Bind has to run before PrepareLayer for attribute angles to take
 * effect.
 */
using System;
using System.Collections;
using Publishing;

namespace Core.Model.Status
{
	internal class ArcShape : PathShapeBase
	{
		internal override void Bind()
		{
			base.Bind();
			if (Attributes.Contains(AttributeNames.Start))
				start = ((ExpressionEvaluator) Attributes[AttributeNames.Start]).Value;
			if (Attributes.Contains(AttributeNames.End))
				end = ((ExpressionEvaluator) Attributes[AttributeNames.End]).Value;
		}

		/// <summary>
		/// Both angles are in degrees. They stay at these defaults unless Bind finds the matching
		/// attribute.
		/// </summary>
		private double start = 0;
		private double end = 90;
		public ArcShape(ElementDefinition name, StyleTarget parent, AttributeParser context):base(name, parent, context)
		{
		}

		public override void PrepareLayer()
		{
			ArrayList arg = new ArrayList();
			// The angles in radians; the fields keep their degrees for the next render.
			double start = this.start/180*Math.PI;
			double end = this.end/180*Math.PI;
			// Each angle is turned a quarter turn back and mirrored, which maps it onto the
			// ellipse's parametric angle. tmp comes from the smaller angle and tmp2 from the
			// larger, so the two points come out in the same order whichever angle is bigger. With
			// the defaults (0 and 90), tmp = 3π/2 and tmp2 = π.
			double tmp = -Math.Min(start - Math.PI/2, end - Math.PI/2)+Math.PI;
			double tmp2 = -Math.Max(start - Math.PI/2, end - Math.PI/2)+Math.PI;

			double x0 = 0;
			double x1 = Size.MeasureX();
			double y0 = 0;
			double y1 = Size.MeasureY();
			App.Core.DoublePoint p0 = new App.Core.DoublePoint(x0,y0);
			App.Core.DoublePoint p1 = new App.Core.DoublePoint(x1,y1);
			// (cos+1)/2 and (sin+1)/2 move the unit circle into the 0..1 range and then scale it
			// to the box. With the defaults, mid1 = (w/2, 0) and mid2 = (0, h/2).
			App.Core.DoublePoint mid1 = new App.Core.DoublePoint((x1-x0)*(Math.Cos(tmp)+1)/2,(y1-y0)*(Math.Sin(tmp)+1)/2);
			App.Core.DoublePoint mid2 = new App.Core.DoublePoint((x1-x0)*(Math.Cos(tmp2)+1)/2,(y1-y0)*(Math.Sin(tmp2)+1)/2);
			// Only the first segment carries the arc command. The None segments after it supply
			// its eight coordinate arguments in order: the box corners first, then the two ellipse
			// points.
			arg.Add(new PathSegment(new Coordinate(p0.X), PathCommand.WideArcRelative));
			arg.Add(new PathSegment(new Coordinate(p0.Y), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(p1.X), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(p1.Y), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(mid1.X), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(mid1.Y), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(mid2.X), PathCommand.None));
			arg.Add(new PathSegment(new Coordinate(mid2.Y), PathCommand.None));
			// The null End segment ends the command list.
			arg.Add(new PathSegment(null, PathCommand.End));
			Path.Data = new VmlPath(arg);
		}

	}
}
