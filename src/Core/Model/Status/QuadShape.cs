/*
 * Builds the path for a four-point curve shape. Bind reads optional P1 to P4 attributes after the
 * base binding, replacing the defaults below. PrepareLayer then emits a move to P1 followed by a
 * single curve command. Bind has to run before PrepareLayer for attribute points to take effect.
 */
using System;
using System.Collections;
using Publishing;

namespace Core.Model.Status
{
	internal class QuadShape : PathShapeBase
	{
		internal override void Bind()
		{
			base.Bind();
			if (Attributes.Contains(AttributeNames.P1))
				P1 = (CoordinatePair)Attributes[AttributeNames.P1];
			if (Attributes.Contains(AttributeNames.P2))
				P2 = (CoordinatePair)Attributes[AttributeNames.P2];
			if (Attributes.Contains(AttributeNames.P3))
				P3 = (CoordinatePair)Attributes[AttributeNames.P3];
			if (Attributes.Contains(AttributeNames.P4))
				P4 = (CoordinatePair)Attributes[AttributeNames.P4];
		}

		/// <summary>
		/// These defaults hold until Bind finds the matching attribute.
		/// </summary>
		private CoordinatePair P1 = new CoordinatePair(new Coordinate(0), new Coordinate(0));
		private CoordinatePair P2 = new CoordinatePair(new Coordinate(10), new Coordinate(10));
		private CoordinatePair P3 = new CoordinatePair(new Coordinate(20), new Coordinate(0));
		private CoordinatePair P4 = new CoordinatePair(new Coordinate(30), new Coordinate(20));

		public QuadShape(ElementDefinition name, StyleTarget parent, AttributeParser context):base(name,parent,context)
		{
		}

		public override void PrepareLayer()
		{
			ArrayList arg = new ArrayList();
			arg.Add(new PathSegment(P1.X, PathCommand.MoveTo));
			arg.Add(new PathSegment(P1.Y, PathCommand.None));
			// The curve's arguments are P3, P4, then P2. The curve ends at P2, and P3 and P4 are
			// its first and second control points.
			arg.Add(new PathSegment(P3.X, PathCommand.CurveTo));
			arg.Add(new PathSegment(P3.Y, PathCommand.None));
			arg.Add(new PathSegment(P4.X, PathCommand.None));
			arg.Add(new PathSegment(P4.Y, PathCommand.None));
			arg.Add(new PathSegment(P2.X, PathCommand.None));
			arg.Add(new PathSegment(P2.Y, PathCommand.None));
			// The null End segment ends the command list.
			arg.Add(new PathSegment(null, PathCommand.End));
			Path.Data = new VmlPath(arg);
		}
	}
}
