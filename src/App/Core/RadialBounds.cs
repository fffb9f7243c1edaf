using System;

namespace App.Core {
    ///<summary>The circle primitive</summary>
    internal class RadialBounds : Point {
        ///<summary>The radius of a circle</summary>
        protected double R;
        
        ///<summary>Initializes a new instance of the RadialBounds class with specified centre and radius</summary>
        ///<param name="centre">The coordinates of a centre of a constructed circle</param>
        ///<param name="radius">The radius of a constructed circle</param>
        public RadialBounds(Point centre, double radius) : base(centre.PosX, centre.PosY) {
            R = radius;
        }

        ///<summary>Initializes a new instance of the RadialBounds class with specified x, y and radius</summary>
        ///<param name="x">X coordinate</param>
        ///<param name="y">Y coordinate</param>
        ///<param name="radius">The radius</param>
        public RadialBounds(double x, double y, double radius) : base(x, y) {
            R = radius;
        }

        ///<summary>Initializes a new instance of the RadialBounds class (the (0, 0) circle with 0 radius)</summary>
        public RadialBounds() {
            // This sets the fields directly rather than through the virtual properties, so
            // subclasses such as ArrayCircle can build on this constructor before their own
            // storage exists.
            X = Y = R = 0;
        }
        
        ///<summary>A virtual modifiable radius of a circle</summary>
        public virtual double Radius {
            get {
                return R;
            }
            set {
                R = value;
            }
        }
        
        ///<summary>Determines whether specified coordinates are contained within this circle, or are on its circumference</summary>
        ///<param name="x">x coordinate of a point to test</param>
        ///<param name="y">y coordinate of a point to test</param>
        ///<returns>bool value indicating whether the specified point is contained</returns>
        public bool Contains(double x, double y) {
            // Squared distances avoid a square root, and the boundary counts as inside, e.g.
            // centre (0,0) with radius 5 contains (3,4) since 25 >= 25.
            return (Radius * Radius >= (x - PosX) * (x - PosX) + (y - PosY) * (y - PosY));
        }

        ///<summary>Tests how the specified BoundingBox lies relative to this circle</summary>
        ///<param name="box">BoundingBox to test</param>
        ///<returns>true if the circle is negligibly small, if all corners of the box are inside the circle, or if no corner of the box lies in the circle and no axis point of the circle lies in the box; otherwise false</returns>
        public bool Contains(BoundingBox box) {
            // if the circle is tiny, return true
            if (Radius * Radius < 0.000001 * (box.Width * box.Height)) {
                // Tiny means radius squared below a millionth of the box area; for a 100 x 50 box
                // the limit is 0.005, i.e. a radius below about 0.0707. A box with zero width or
                // height never takes this path.
                return true;
            }

            bool allContained = true;
            // From here on, allContained is cleared once any tested point lies outside, and
            // noneContained is set once any tested point lies inside.
            bool noneContained = false;

            // see if any corner of the box is in the circle
            if (Contains((double)box.Left, (double)box.Bottom)) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (Contains((double)box.Right, (double)box.Bottom)) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (Contains((double)box.Left, (double)box.Top)) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (Contains((double)box.Right, (double)box.Top)) {
                noneContained = true;
            } else {
                allContained = false;
            }

            // if all corners are inside circle, return true
            if (allContained) {
                return true;
            }
            // if any corner is inside circle, but not all of them, we can't
            // take short-cuts, return false
            if (noneContained) {
                return false;
            }
            
            // here all corners are definitely outside circle

            allContained = true;
            noneContained = false;

            // see if any axis-intersecting point of a circle lies inside of the box
            if (box.Contains(PosX,          PosY - Radius)) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (box.Contains(PosX,          PosY + Radius)) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (box.Contains(PosX - Radius, PosY         )) {
                noneContained = true;
            } else {
                allContained = false;
            }
            if (box.Contains(PosX + Radius, PosY         )) {
                noneContained = true;
            } else {
                allContained = false;
            }
            // if all are contained, thus contained whole circle, return false
            if (allContained) {
                return false;
            }
            // if some are contained, thus some of circle is outside, return false
            if (noneContained) {
                return false;
            }
            
            // no axis point is inside the box
            return true;
        }
        
        ///<summary>Calculates the angle (in radians) from the centre of the circle to specified coordinates</summary>
        ///<param name="x">x coordinate</param>
        ///<param name="y">y coordinate</param>
        ///<returns>The angle in radians, or NaN if the point lies within the circle</returns>
        ///<remarks>The zero angle is the direction from the circle's centre to a point (PosX + Radius, PosY), in right-hand coordinate system</remarks>
        public double ArcAngleTo(double x, double y) {
            // Points inside or on the circle return NaN. Beyond it the distance exceeds the
            // absolute radius, so it is nonzero and Radius / distance stays within the domain of
            // Acos.
            if (Contains(x, y)) {
                return double.NaN;
            }
            double distance = Math.Sqrt((x - PosX) * (x - PosX) + (y - PosY) * (y - PosY));
            if (y > PosY) {
                // Acos(Radius / distance) is the angle at the centre between the line to the point
                // and the radius to a tangent point.
                return Math.Acos((x - PosX) / distance) + Math.Acos(Radius / distance);
            } else {
                return 2 * Math.PI - Math.Acos((x - PosX) / distance) + Math.Acos(Radius / distance);
            }
        }
        
        ///<summary>Returns a precedence in comparison for the RadialBounds class</summary>
        ///<returns>Returns 1 for the RadialBounds class</returns>
        protected override int ShapeKind() {
            return 1;
        }

        ///<summary>Tests whether obj is a circle with the same x, y and radius as this object</summary>
        ///<remarks>If the other object's ShapeKind is not greater, they are tested for X, Y, and R equality. Otherwise, the comparison is delegated to the object with the greater ShapeKind.</remarks>
        public override bool Equals(object obj) {
            RadialBounds other = obj as RadialBounds;
            // As in Point, the operand with the higher ShapeKind decides, so this stays symmetric
            // with Point.Equals.
            return ((other != null) && ((other.ShapeKind() <= ShapeKind()) ? ((other.PosX == PosX) && (other.PosY == PosY) && (other.Radius == Radius)) : other.Equals(this)));
        }
        
        ///<summary>Returns a hash code value that represents the current object</summary>
        public override int GetHashCode() {
            double x = PosX;
            // The radius is included, matching Equals, and the same rule holds against mutating a
            // hashed key.
            return (x.GetHashCode() ^ PosY.GetHashCode() ^ Radius.GetHashCode());
        }

        ///<summary>Copies a circle from another object</summary>
        ///<param name="source">Reference to a circle to copy</param>
        ///<returns>Returns self reference</returns>
        public RadialBounds CopyFrom(RadialBounds source) {
            base.CopyFrom(source);
            Radius = source.Radius;
            return this;
        }
    }
}
