/*
 * Holds a rectangle as four corner coordinates. Every alias (X1, Left, X and the rest) and every
 * derived value (Width, Height, the extents) goes through the four virtual corner properties, so a
 * subclass that overrides them sees each read and write. Nothing reorders the corners, so a box
 * with Left above Right has a negative Width.
 */
using System;
using System.Drawing;

namespace App.Core {
	/// <summary>
	/// An axis-aligned box given by its lower-left and upper-right corners. The corner
	/// properties are virtual, so a subclass such as ArrayRectangle can write them through.
	/// </summary>
	internal class BoundingBox {
		/// <summary>
		/// Backing storage for the virtual corners; an overriding subclass may keep the values
		/// elsewhere.
		/// </summary>
		private double lowerLeftX;
		private double lowerLeftY;
		private double upperRightX;
		private double upperRightY;

		public BoundingBox() {
		}

		public BoundingBox(double x1, double y1, double x2, double y2) {
			// Goes through the virtual setters, so a subclass's overrides receive the initial
			// corners.
			LowerLeftX = x1;
			LowerLeftY = y1;
			UpperRightX = x2;
			UpperRightY = y2;
		}

		public virtual double LowerLeftX {
			get { return lowerLeftX; }
			set { lowerLeftX = value; }
		}

		public virtual double LowerLeftY {
			get { return lowerLeftY; }
			set { lowerLeftY = value; }
		}

		public virtual double UpperRightX {
			get { return upperRightX; }
			set { upperRightX = value; }
		}

		public virtual double UpperRightY {
			get { return upperRightY; }
			set { upperRightY = value; }
		}

		public double X1 {
			get { return LowerLeftX; }
			set { LowerLeftX = value; }
		}

		public double Y1 {
			get { return LowerLeftY; }
			set { LowerLeftY = value; }
		}

		public double X2 {
			get { return UpperRightX; }
			set { UpperRightX = value; }
		}

		public double Y2 {
			get { return UpperRightY; }
			set { UpperRightY = value; }
		}

		public double Left {
			get { return LowerLeftX; }
			set { LowerLeftX = value; }
		}

		public double Bottom {
			get { return LowerLeftY; }
			set { LowerLeftY = value; }
		}

		public double Right {
			get { return UpperRightX; }
			set { UpperRightX = value; }
		}

		public double Top {
			get { return UpperRightY; }
			set { UpperRightY = value; }
		}

		public double X {
			get { return LowerLeftX; }
			set { LowerLeftX = value; }
		}

		public double Y {
			get { return LowerLeftY; }
			set { LowerLeftY = value; }
		}

		public double Width {
			get { return UpperRightX - LowerLeftX; }
		}

		public double Height {
			get { return UpperRightY - LowerLeftY; }
		}

		/// <summary>
		/// The width, signed; setting it moves the upper-right corner.
		/// </summary>
		public double ExtentX {
			get { return Width; }
			// The lower-left corner stays fixed: Left 10 with ExtentX set to 5 gives Right 15.
			set { UpperRightX = LowerLeftX + value; }
		}

		public double ExtentY {
			get { return Height; }
			set { UpperRightY = LowerLeftY + value; }
		}

		public bool IsEmpty {
			// A zero-width or zero-height box, a line, counts as empty.
			get { return Width <= 0 || Height <= 0; }
		}

		public bool Contains(double x, double y) {
			// Edges are inclusive: for a box from 0 to 10, x = 10 is inside.
			return x >= LowerLeftX && x <= UpperRightX && y >= LowerLeftY && y <= UpperRightY;
		}

		public BoundingBox CopyFrom(BoundingBox source) {
			LowerLeftX = source.LowerLeftX;
			LowerLeftY = source.LowerLeftY;
			UpperRightX = source.UpperRightX;
			UpperRightY = source.UpperRightY;
			return this;
		}

		public BoundingBox Clone() {
			// Always builds a plain BoundingBox, whatever the runtime type of this box.
			return new BoundingBox(LowerLeftX, LowerLeftY, UpperRightX, UpperRightY);
		}

		public static explicit operator RectangleF(BoundingBox box) {
			// The lower-left corner becomes the rectangle's location, and each value is narrowed
			// to float.
			return new RectangleF((float)box.Left, (float)box.Bottom, (float)box.Width, (float)box.Height);
		}

		public override string ToString() {
			return "[" + LowerLeftX + " " + LowerLeftY + " " + UpperRightX + " " + UpperRightY + "]";
		}
	}
}
