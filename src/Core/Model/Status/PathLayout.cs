/*
 * Builds this shape's outline: PrepareLayer reads the width and height from Size, adds a fixed
 * sequence of path segments scaled by those two values, and then stores them as a VmlPath in
 * Path.Data, replacing whatever was there.
 */
using System.Collections;
 
namespace Core.Model.Status
{
    internal class PathLayout : PathShapeBase
    {
        public PathLayout(ElementDefinition attributeName, StyleTarget elementNode, AttributeParser parseContext)
            : base(attributeName, elementNode, parseContext)
        {
        }

        public override void PrepareLayer()
        {
            System.Collections.ArrayList temp = new ArrayList();

            double _Breite = Size.MeasureX();
            double _Hoehe = Size.MeasureY();

            // Figur zusammen stellen
            temp.Add(new PathSegment(new Coordinate(0.0), PathCommand.MoveTo));
            // For a 100 by 40 size, the coordinates run 0, 20, 50, 40, 100, 20, 50, 0, 0, 20, so
            // the last value repeats the second.
            temp.Add(new PathSegment(new Coordinate(_Hoehe / 2.0), PathCommand.None));

            // Between the opening MoveTo and the closing End, this is the only segment with a
            // command other than None.
            temp.Add(new PathSegment(new Coordinate(_Breite / 2.0), PathCommand.QuadraticCurveY));

            temp.Add(new PathSegment(new Coordinate(_Hoehe), PathCommand.None));
            temp.Add(new PathSegment(new Coordinate(_Breite), PathCommand.None));
            temp.Add(new PathSegment(new Coordinate(_Hoehe / 2.0), PathCommand.None));

            temp.Add(new PathSegment(new Coordinate(_Breite / 2.0), PathCommand.None));
            temp.Add(new PathSegment(new Coordinate(0.0), PathCommand.None));

            temp.Add(new PathSegment(new Coordinate(0.0), PathCommand.None));

            temp.Add(new PathSegment(new Coordinate(_Hoehe / 2.0), PathCommand.None));
            // This segment ends the list and is the only one with a null coordinate.
            temp.Add(new PathSegment(null, PathCommand.End));

            // assign
            Path.Data = new VmlPath(temp);
        }
    }
} // ns
