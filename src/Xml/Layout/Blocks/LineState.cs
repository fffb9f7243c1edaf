using System;
using Xml.Layout.Spans;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Where a line stands while content is added to it: the advance so far (Add), the space
	/// still pending after it (Space, resolved only when more content follows) and whether the
	/// pending space sits at a line edge (IsFlagged), where conditional space is dropped.
	/// </summary>
	internal class LineState
	{
		private double add;
		private ExtentRange space;
		private bool flagged;

		public LineState(double add, bool flagged, ExtentRange space)
		{
			this.add = add;
			this.flagged = flagged;
			this.space = space == null ? ExtentRange.None : space;
		}

		public LineState(LineState other) : this(other.add, other.flagged, other.space)
		{
		}

		public double Add
		{
			get { return add; }
			set { add = value; }
		}

		public ExtentRange Space
		{
			get { return space; }
		}

		public bool IsFlagged
		{
			get { return flagged; }
			set { flagged = value; }
		}

		/// <summary>
		/// Adds a space after the pending one; the two resolve by precedence.
		/// </summary>
		public void AppendSpace(ExtentRange next)
		{
			space = ExtentRange.Combine(space, next, false);
		}

		public void AppendSpaces(ExtentRange first, ExtentRange second, ExtentRange third)
		{
			space = ExtentRange.Combine(false, space, first, second, third);
		}

		/// <summary>
		/// The pending space's length at the adjustment ratio (none for conditional space at a
		/// line edge); the space is used up.
		/// </summary>
		public double ResolveSpace(double ratio)
		{
			double length = flagged && space.IsConditional ? 0 : space.ToDouble(ratio);
			space = ExtentRange.None;
			return length;
		}

		/// <summary>
		/// The line's length with its pending space, at the adjustment ratio.
		/// </summary>
		public double GetLength(double ratio)
		{
			return add + (flagged && space.IsConditional ? 0 : space.ToDouble(ratio));
		}
	}
}
