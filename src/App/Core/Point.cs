using System;
using System.Drawing;

namespace App.Core {
    ///<summary>The point primitive</summary>
    internal class Point {
        ///<summary>The x coordinate of a point</summary>
        protected internal double X;
        ///<summary>The y coordinate of a point</summary>
        protected internal double Y;

        ///<summary>Initializes a new instance of Point with specified x and y coordinates</summary>
        ///<param name="x">X coordinate</param>
        ///<param name="y">Y coordinate</param>
        public Point(double x, double y) {
            // Assigning through the virtual properties means a subclass override runs here, before
            // the subclass constructor body has set its own fields.
            PosX = x;
            PosY = y;
        }

        ///<summary>Initializes a new instance of Point (0, 0)</summary>
        public Point() {
        }
        
        ///<summary>A virtual modifiable x coordinate of the point</summary>
        public virtual double PosX {
            get {
                return X;
            }
            set {
                X = value;
            }
        }
        
        ///<summary>A virtual modifiable y coordinate of the point</summary>
        public virtual double PosY {
            get {
                return Y;
            }
            set {
                Y = value;
            }
        }

        ///<summary>Makes a copy of specified point object</summary>
        ///<param name="source">Point to copy</param>
        ///<returns>Returns a reference to self</returns>
        public Point CopyFrom(Point source) {
            // Copying goes through the virtual setters, so subclasses that mirror coordinates
            // elsewhere are updated too.
            PosX = source.PosX;
            PosY = source.PosY;
            return this;
        }

        ///<summary>Operator for Point + Point semantics</summary>
        public static Point operator +(Point left, Point right) {
            return new Point(left.PosX + right.PosX, left.PosY + right.PosY);
        }
        ///<summary>Operator for Point - Point semantics</summary>
        public static Point operator -(Point left, Point right) {
            return new Point(left.PosX - right.PosX, left.PosY - right.PosY);
        }
        ///<summary>Operator for Point * double semantics</summary>
        public static Point operator *(Point left, Double factor) {
            return new Point(left.PosX * factor, left.PosY * factor);
        }

        ///<summary>Operator for double * Point semantics</summary>
        public static Point operator *(Double factor, Point left) {
            return new Point(left.PosX * factor, left.PosY * factor);
        }
        
        ///<summary>Converts Point to PointF</summary>
        ///<returns>Returns PointF with the same (x, y) as the point</returns>
        public static implicit operator PointF(Point point) {
            // Narrowing to float can lose precision for large or finely detailed coordinates.
            return new PointF((float)point.PosX, (float)point.PosY);
        }

        ///<summary>Converts Point to DoublePoint</summary>
        ///<returns>Returns DoublePoint with the same (x, y) as the point</returns>
        public static implicit operator DoublePoint(Point point) {
            return new DoublePoint(point.PosX, point.PosY);
        }
        
        ///<summary>Returns a precedence in comparison for the Point class</summary>
        ///<returns>Returns 0 for the Point class as it is a base class</returns>
        protected virtual int ShapeKind() {
            return 0;
        }

        ///<summary>Tests whether obj is a Point with the same x and y as this Point structure</summary>
        ///<remarks>If the other object's ShapeKind is not greater, they are tested for X and Y equality. Otherwise, the comparison is delegated to the object with the greater ShapeKind.</remarks>
        public override bool Equals(object obj) {
            Point other = obj as Point;
            // Comparison is handed to the operand with the higher ShapeKind, so a Point and a
            // RadialBounds are unequal whichever side calls Equals.
            return ((other != null) && ((other.ShapeKind() <= ShapeKind()) ? ((other.PosX == PosX) && (other.PosY == PosY)) : other.Equals(this)));
        }
        ///<summary>Returns a hash code value that represents the current object</summary>
        public override int GetHashCode() {
            double x = PosX;
            // The hash depends on mutable coordinates, so a Point must not be changed while it is
            // a key in a hashed collection.
            return (x.GetHashCode() ^ PosY.GetHashCode());
        }
    }
}
