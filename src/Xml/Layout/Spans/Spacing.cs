using System;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// The space on one side of a span: a fixed length, or a range that can shrink down to its
	/// minimum.
	/// </summary>
	internal class Spacing
	{
		public enum SpacingKind
		{
			Fixed,
			Range,
		}

		private SpacingKind type;
		private double length;
		private ExtentRange range;

		public Spacing(double length)
		{
			this.type = SpacingKind.Fixed;
			this.length = length;
			this.range = ExtentRange.Create(length, 0, false);
		}

		public Spacing(ExtentRange range)
		{
			this.type = SpacingKind.Range;
			this.range = range;
			this.length = range.Optimum;
		}

		public SpacingKind Type
		{
			get { return type; }
		}

		public double Length
		{
			get { return length; }
		}

		public ExtentRange Range
		{
			get { return range; }
		}
	}
}
