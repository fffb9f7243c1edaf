using System;

namespace Xml.Layout.Spans
{
	/// <summary>
	/// A space-specifier: minimum, optimum and maximum length, a precedence (int.MaxValue is
	/// "force") and whether the space is conditional, that is dropped at the edge of a line.
	/// </summary>
	internal class ExtentRange
	{
		/// <summary>
		/// No space: zero lengths with the lowest precedence, so any other space wins over it.
		/// </summary>
		public static readonly ExtentRange None = new ExtentRange(0, 0, 0, int.MinValue, true);

		private double minimum;
		private double optimum;
		private double maximum;
		private int precedence;
		private bool conditional;

		private ExtentRange(double minimum, double optimum, double maximum, int precedence, bool conditional)
		{
			this.minimum = minimum;
			this.optimum = optimum;
			this.maximum = maximum;
			this.precedence = precedence;
			this.conditional = conditional;
		}

		public static ExtentRange Create(double minimum, double optimum, double maximum, int precedence, bool conditional)
		{
			return new ExtentRange(minimum, optimum, maximum, precedence, conditional);
		}

		/// <summary>
		/// A space of one fixed length.
		/// </summary>
		public static ExtentRange Create(double length, int precedence, bool conditional)
		{
			return new ExtentRange(length, length, length, precedence, conditional);
		}

		/// <summary>
		/// Resolves two adjacent spaces into one. At a flagged edge (a line start or end)
		/// conditional spaces are dropped. Of the rest the higher precedence wins; spaces of equal
		/// precedence add up.
		/// </summary>
		public static ExtentRange Combine(ExtentRange first, ExtentRange second, bool flagged)
		{
			if(first == null)
				first = None;
			if(second == null)
				second = None;
			if(flagged)
			{
				if(first.conditional)
					first = None;
				if(second.conditional)
					second = None;
			}
			if(first == None)
				return second;
			if(second == None)
				return first;
			if(first.precedence > second.precedence)
				return first;
			if(first.precedence < second.precedence)
				return second;
			return new ExtentRange(first.minimum + second.minimum, first.optimum + second.optimum, first.maximum + second.maximum, first.precedence, first.conditional && second.conditional);
		}

		/// <summary>
		/// Combines a row of adjacent spaces from left to right.
		/// </summary>
		public static ExtentRange Combine(bool flagged, params ExtentRange[] spaces)
		{
			ExtentRange result = None;
			foreach(ExtentRange space in spaces)
			{
				result = Combine(result, space, flagged);
			}
			return result;
		}

		public double Minimum
		{
			get { return minimum; }
		}

		public double Optimum
		{
			get { return optimum; }
		}

		public double Maximum
		{
			get { return maximum; }
		}

		public int Precedence
		{
			get { return precedence; }
		}

		public bool IsConditional
		{
			get { return conditional; }
		}

		public bool IsFixed
		{
			get { return minimum == optimum && optimum == maximum; }
		}

		public static bool IsNone(ExtentRange range)
		{
			return range == None;
		}

		/// <summary>
		/// The length at an adjustment ratio: 0 gives the optimum, -1 (or less) the minimum, 1 the
		/// maximum, and values between move linearly toward them.
		/// </summary>
		public double ToDouble(double ratio)
		{
			if(ratio < 0)
				return optimum + Math.Max(ratio, -1) * (optimum - minimum);
			if(ratio > 0)
				return optimum + ratio * (maximum - optimum);
			return optimum;
		}
	}
}
