using System.Collections;
using App.Core;

namespace Reader.Drawing.Colors
{
	/// <summary>
	/// A linear (A to B) or radial (B is a RadialBounds) gradient fill with colour stops. Its
	/// points are in the units of the box it fills (0 to 1) when it is relative; Resolve maps them
	/// onto a box.
	/// </summary>
	internal class GradientBrush : IColor
	{
		public enum SpreadMode { Pad, Reflect, Repeat }

		/// <summary>
		/// The mode Resolve is given by the writers: the box is the filled shape's bounds.
		/// </summary>
		public static int DefaultMode = 0;

		internal class GradientStop
		{
			public IColor In, Out;
			public double Offset;

			public GradientStop(double offset, IColor color)
			{
				Offset = offset;
				In = Out = color;
			}
		}

		internal class GradientPaint : IColorProfile
		{
			public AffineTransform Transform = new AffineTransform();
			public Point A, B;
			public SpreadMode Spread;
			internal ArrayList stops = new ArrayList();

			public int ComponentCount { get { return stops.Count > 0 ? ((GradientStop)stops[0]).Out.Profile.ComponentCount : 0; } }
			public string Name { get { return "GradientCS"; } }
			public IList GetStops() { return stops; }
			public IList Stops() { return stops; }
		}

		private GradientPaint paint = new GradientPaint();
		private bool relative;
		private double alpha = 1;

		public GradientBrush(Point a, Point b, IList stops, bool relative)
		{
			paint.A = a;
			paint.B = b;
			paint.stops.AddRange(stops);
			this.relative = relative;
		}

		/// <summary>
		/// A relative gradient placed on the box: its transform maps the unit square onto it. An
		/// absolute one is returned as it is.
		/// </summary>
		public GradientBrush Resolve(BoundingBox bounds, int mode)
		{
			if (!relative || bounds == null)
				return this;
			GradientBrush resolved = new GradientBrush(paint.A, paint.B, paint.stops, false);
			resolved.paint.Spread = paint.Spread;
			resolved.paint.Transform = AffineTransform.Multiply(paint.Transform, new AffineTransform(bounds.Width, 0, 0, bounds.Height, bounds.Left, bounds.Bottom));
			resolved.alpha = alpha;
			return resolved;
		}

		public IColorProfile Profile { get { return paint; } }
		public double[] Components { get { return paint.stops.Count > 0 ? ((GradientStop)paint.stops[0]).Out.Components : new double[0]; } }
		public IColor Complement { get { return this; } }
		public IColor Inverse { get { return this; } }
		public RgbColor ToRgb() { return paint.stops.Count > 0 ? ((GradientStop)paint.stops[0]).Out.ToRgb() : RgbColor.Transparent; }
		public double Alpha { get { return alpha; } }
		public double A { get { return alpha; } }
		public bool Equals(IColor other) { return ReferenceEquals(this, other); }
	}
}
