/*
 * Holds a unitless number as a length value that reports LengthUnit.None and returns the same
 * number from each accessor.
 */
using System;

namespace Core.Model
{
	/// <summary>
	/// A number with no unit; it scales whatever it is combined with.
	/// </summary>
	internal class NumberValue : ILengthValue
	{
		private double value;

		public NumberValue(double value)
		{
			this.value = value;
		}

		public double Number
		{
			get { return value; }
		}

		public LengthUnit Unit
		{
			get { return LengthUnit.None; }
		}

		/// <summary>
		/// The unit and context are ignored, so 1.5 asked for in points or in inches stays 1.5.
		/// </summary>
		public double GetLength(LengthUnit unit, IMeasureContext context)
		{
			return value;
		}

		public double Evaluate(out LengthUnit unit, IMeasureContext context)
		{
			unit = LengthUnit.None;
			return value;
		}

		public int Type
		{
			get { return ValueTypes.Number; }
		}

		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
