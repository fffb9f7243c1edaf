using System;

namespace App.Core {
	/// <summary>
	/// A point as a value: an x and a y coordinate.
	/// </summary>
	internal struct DoublePoint {
		public double X;
		public double Y;

		public DoublePoint(double x, double y) {
			X = x;
			Y = y;
		}

		public static DoublePoint operator +(DoublePoint left, DoublePoint right) {
			return new DoublePoint(left.X + right.X, left.Y + right.Y);
		}

		public static DoublePoint operator -(DoublePoint left, DoublePoint right) {
			return new DoublePoint(left.X - right.X, left.Y - right.Y);
		}

		public static DoublePoint operator *(DoublePoint point, double factor) {
			return new DoublePoint(point.X * factor, point.Y * factor);
		}

		public static DoublePoint operator *(double factor, DoublePoint point) {
			return point * factor;
		}

		public override string ToString() {
			return X + " " + Y;
		}
	}
}
