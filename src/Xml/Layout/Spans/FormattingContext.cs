using System;
using App.Core;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// A box given by four signed edge offsets from an origin: the left edge lies at x = -Left, the
	/// right at x = Right, the top at y = Top and the bottom at y = -Bottom (the Y axis points up).
	/// Shrinking an edge means subtracting from its offset. Start, End, Before and After are the
	/// same edges named by the box's writing mode.
	/// </summary>
	internal class FormattingContext
	{
		private const int LeftEdge = 0;
		private const int RightEdge = 1;
		private const int TopEdge = 2;
		private const int BottomEdge = 3;

		private double left;
		private double right;
		private double top;
		private double bottom;
		private double minLength;
		private double maxLength = double.PositiveInfinity;
		private BidiDirection direction = BidiDirection.LeftToRight;

		public FormattingContext()
		{
		}

		/// <summary>
		/// A box from its absolute edges; Bottom is the depth below the origin and Top the height
		/// above it.
		/// </summary>
		public static FormattingContext Create(double left, double right, double bottom, double top, BidiDirection direction)
		{
			FormattingContext box = new FormattingContext();
			box.left = left;
			box.right = right;
			box.bottom = bottom;
			box.top = top;
			box.direction = direction;
			return box;
		}

		/// <summary>
		/// A box from its edges named by the writing mode.
		/// </summary>
		public static FormattingContext Create(BidiDirection direction, double before, double after, double start, double end)
		{
			FormattingContext box = new FormattingContext();
			box.direction = direction;
			box.Before = before;
			box.After = after;
			box.Start = start;
			box.End = end;
			return box;
		}

		public virtual double Left
		{
			get { return left; }
			set { left = value; }
		}

		public virtual double Right
		{
			get { return right; }
			set { right = value; }
		}

		public virtual double Top
		{
			get { return top; }
			set { top = value; }
		}

		public virtual double Bottom
		{
			get { return bottom; }
			set { bottom = value; }
		}

		public virtual BidiDirection Direction
		{
			get { return direction; }
		}

		public virtual double MinLength
		{
			get { return minLength; }
			set { minLength = value; }
		}

		public virtual double MaxLength
		{
			get { return maxLength; }
			set { maxLength = value; }
		}

		public virtual double Start
		{
			get { return GetEdge(StartEdge(Direction.Kind)); }
			set { SetEdge(StartEdge(Direction.Kind), value); }
		}

		public virtual double End
		{
			get { return GetEdge(StartEdge(Direction.Kind) ^ 1); }
			set { SetEdge(StartEdge(Direction.Kind) ^ 1, value); }
		}

		public double Before
		{
			get { return GetEdge(StartEdge(Direction.Base)); }
			set { SetEdge(StartEdge(Direction.Base), value); }
		}

		public double After
		{
			get { return GetEdge(StartEdge(Direction.Base) ^ 1); }
			set { SetEdge(StartEdge(Direction.Base) ^ 1, value); }
		}

		public double Width
		{
			get { return Left + Right; }
		}

		public double Height
		{
			get { return Top + Bottom; }
		}

		public double InlineProgressionDimension
		{
			get { return Start + End; }
		}

		public double BlockProgressionDimension
		{
			get { return Before + After; }
		}

		/// <summary>
		/// The length percentages of the box resolve against: its inline-progression-dimension.
		/// </summary>
		public double ReferenceLength
		{
			get { return InlineProgressionDimension; }
		}

		/// <summary>
		/// Extent on the before side of the origin, for a glyph the part above its baseline.
		/// </summary>
		public double Ascent
		{
			get { return Before; }
		}

		public double Descent
		{
			get { return After; }
		}

		public virtual FormattingContext Clone()
		{
			return Create(Left, Right, Bottom, Top, Direction);
		}

		/// <summary>
		/// The same box under another writing mode.
		/// </summary>
		public virtual FormattingContext Clone(BidiDirection direction)
		{
			return Create(Left, Right, Bottom, Top, direction);
		}

		/// <summary>
		/// The box turned counter-clockwise about its origin by angle (a multiple of 90 degrees),
		/// under the given writing mode. A quarter turn moves the top edge to the left, the left to
		/// the bottom, the bottom to the right and the right to the top.
		/// </summary>
		public virtual FormattingContext Clone(BidiDirection direction, int angle)
		{
			double l = Left, r = Right, t = Top, b = Bottom;
			int turns = ((angle / 90) % 4 + 4) % 4;
			for(int i = 0; i < turns; i++)
			{
				double oldLeft = l;
				l = t;
				t = r;
				r = b;
				b = oldLeft;
			}
			return Create(l, r, b, t, direction);
		}

		/// <summary>
		/// The box placed with its origin at the given point.
		/// </summary>
		public BoundingBox GetBounds(DoublePoint origin)
		{
			return new BoundingBox(origin.X - Left, origin.Y - Bottom, origin.X + Right, origin.Y + Top);
		}

		private static int StartEdge(Alignment2 progression)
		{
			switch(progression)
			{
				case Alignment2.Center: return RightEdge;
				case Alignment2.End: return TopEdge;
				case Alignment2.Justify: return BottomEdge;
				default: return LeftEdge;
			}
		}

		private double GetEdge(int edge)
		{
			switch(edge)
			{
				case LeftEdge: return Left;
				case RightEdge: return Right;
				case TopEdge: return Top;
				default: return Bottom;
			}
		}

		private void SetEdge(int edge, double value)
		{
			switch(edge)
			{
				case LeftEdge: Left = value; break;
				case RightEdge: Right = value; break;
				case TopEdge: Top = value; break;
				default: Bottom = value; break;
			}
		}
	}
}
