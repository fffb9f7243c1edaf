using App.Core;

namespace App.Rendering
{
	/// <summary>
	/// A straight piece of a flattened SVG path, which text on a path is set along.
	/// </summary>
	internal class PathSegment
	{
		private Point start;
		private Point end;

		public PathSegment(Point start, Point end)
		{
			this.start = start;
			this.end = end;
		}

		public Point Start
		{
			get { return start; }
		}

		public Point End
		{
			get { return end; }
		}

		public double Length
		{
			get { return System.Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y)); }
		}

		/// <summary>
		/// The point the given distance back from the end.
		/// </summary>
		public Point PointAt(double distanceFromEnd)
		{
			double length = Length;
			if (length == 0)
				return new Point(end.X, end.Y);
			double t = distanceFromEnd / length;
			return new Point(end.X - (end.X - start.X) * t, end.Y - (end.Y - start.Y) * t);
		}
	}
}
