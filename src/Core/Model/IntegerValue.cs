/*
 * Wraps a whole number as a style value whose Type is ValueTypes.Integer and whose text is its
 * invariant-culture digits.
 */
using System;

namespace Core.Model
{
	internal class IntegerValue : CssValue
	{
		private int value;

		public IntegerValue(int value)
		{
			this.value = value;
		}

		public int Value
		{
			get { return value; }
		}

		public int Type
		{
			get { return ValueTypes.Integer; }
		}

		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
