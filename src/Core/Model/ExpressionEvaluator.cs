using System;

namespace Core.Model
{
	/// <summary>
	/// A number with its unit, such as 12pt or 50%. Units are converted through the measure
	/// context; without one only the absolute units (mm, cm, pt, px, in, pc) convert.
	/// </summary>
	internal class ExpressionEvaluator : ILengthValue
	{
		private double value;
		private LengthUnit unit;

		public ExpressionEvaluator(double value, LengthUnit unit)
		{
			this.value = value;
			this.unit = unit;
		}

		public double Value
		{
			get { return value; }
			set { this.value = value; }
		}

		public double Number
		{
			get { return value; }
		}

		public LengthUnit Unit
		{
			get { return unit; }
			set { unit = value; }
		}

		public double GetLength(LengthUnit target, IMeasureContext context)
		{
			return value * Multiply(unit, target, context);
		}

		public double Evaluate(out LengthUnit unit, IMeasureContext context)
		{
			unit = this.unit;
			return value;
		}

		public int Type
		{
			get { return ValueTypes.Length; }
		}

		/// <summary>
		/// Points in one unit, or 0 for a unit that needs a context.
		/// </summary>
		private static double PointsPer(LengthUnit unit)
		{
			switch (unit)
			{
				case LengthUnit.Millimeter:
					return 72 / 25.4;
				case LengthUnit.Centimeter:
					return 72 / 2.54;
				case LengthUnit.Point:
					return 1;
				case LengthUnit.Pixel:
					return 0.75;
				case LengthUnit.Inch:
					return 72;
				case LengthUnit.Pica:
					return 12;
			}
			return 0;
		}

		/// <summary>
		/// The factor that turns a value in one unit into the other.
		/// </summary>
		public static double Multiply(LengthUnit source, LengthUnit target, IMeasureContext context)
		{
			if (source == target || source == LengthUnit.None || source == LengthUnit.Number)
			{
				return 1;
			}
			if (context != null)
			{
				return context.GetFactor(source, target);
			}
			double from = PointsPer(source);
			double to = PointsPer(target);
			return from == 0 || to == 0 ? double.NaN : from / to;
		}

		/// <summary>
		/// The factor and result unit of multiplying or dividing a value in one unit by a value
		/// in the other: a plain number keeps the other side's unit, and a length divided by a
		/// length gives a plain number.
		/// </summary>
		public static double Multiply(LengthUnit first, LengthUnit second, ArithmeticOperator op, out LengthUnit unit, IMeasureContext context)
		{
			if (context != null)
			{
				return context.GetFactor(first, second, op, out unit);
			}
			if (second == LengthUnit.None)
			{
				unit = first;
				return 1;
			}
			if (first == LengthUnit.None && op == ArithmeticOperator.Multiply)
			{
				unit = second;
				return 1;
			}
			unit = LengthUnit.None;
			if (op == ArithmeticOperator.Divide)
			{
				return Multiply(first, second, null);
			}
			return double.NaN;
		}

		public override bool Equals(object obj)
		{
			ExpressionEvaluator other = obj as ExpressionEvaluator;
			return other != null && other.value == value && other.unit == unit;
		}

		public override int GetHashCode()
		{
			return value.GetHashCode() ^ (int)unit;
		}

		public override string ToString()
		{
			return value.ToString(System.Globalization.CultureInfo.InvariantCulture) + UnitName(unit);
		}

		private static string UnitName(LengthUnit unit)
		{
			switch (unit)
			{
				case LengthUnit.Millimeter: return "mm";
				case LengthUnit.Centimeter: return "cm";
				case LengthUnit.Point: return "pt";
				case LengthUnit.Pixel: return "px";
				case LengthUnit.Inch: return "in";
				case LengthUnit.Pica: return "pc";
				case LengthUnit.Percent: return "%";
				case LengthUnit.Radian: return "rad";
				case LengthUnit.Degree: return "deg";
				case LengthUnit.Grad: return "grad";
				case LengthUnit.Em: return "em";
				case LengthUnit.Ex: return "ex";
			}
			return "";
		}
	}
}
