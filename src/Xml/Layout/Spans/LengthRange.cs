using System;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// The minimum, optimum and maximum length of a piece of content, as its spaces can shrink or
	/// stretch.
	/// </summary>
	internal struct LengthRange
	{
		public double Minimum;
		public double Optimum;
		public double Maximum;

		public LengthRange(double minimum, double optimum, double maximum)
		{
			this.Minimum = minimum;
			this.Optimum = optimum;
			this.Maximum = maximum;
		}

		public static LengthRange operator +(LengthRange left, LengthRange right)
		{
			return new LengthRange(left.Minimum + right.Minimum, left.Optimum + right.Optimum, left.Maximum + right.Maximum);
		}

		/// <summary>
		/// The length at an adjustment ratio, as ExtentRange.ToDouble: 0 gives the optimum, -1 the
		/// minimum and 1 the maximum.
		/// </summary>
		public double ToDouble(double ratio)
		{
			if(ratio < 0)
				return Optimum + Math.Max(ratio, -1) * (Optimum - Minimum);
			if(ratio > 0)
				return Optimum + ratio * (Maximum - Optimum);
			return Optimum;
		}
	}
}
