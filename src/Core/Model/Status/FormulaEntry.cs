/*
 * Computes one shape formula for the shape given as the context: GetLength evaluates up to three
 * arguments, with a missing one read as zero, then applies the function picked by a PresetShape
 * code. Arguments that are adjust values or earlier formulas are evaluated through that same
 * shape.
 */
using System;

namespace Core.Model.Status
{
	/// <summary>
	/// One formula of a shape (an eqn of v:f): a function of up to three arguments, as
	/// "sum #0 0 @1" gives #0 + 0 - @1. Angles are in degrees times 65536, as VML writes them.
	/// </summary>
	internal class FormulaEntry : FormulaArg
	{
		/// <summary>
		/// VML angle units per degree, so 90 degrees is 5898240.
		/// </summary>
		private const double Degree = 65536d;

		private FormulaArg first;
		private FormulaArg second;
		private FormulaArg third;
		private int function;

		public FormulaEntry(FormulaArg first, FormulaArg second, FormulaArg third, int function)
		{
			this.first = first;
			this.second = second;
			this.third = third;
			this.function = function;
		}

		private static double Value(FormulaArg arg, IMeasureContext context)
		{
			return arg == null ? 0 : arg.GetLength(LengthUnit.None, context);
		}

		private static double Radians(double angle)
		{
			// For example, 5898240 / 65536 gives 90 degrees, and 90 degrees is pi/2 radians.
			return angle / Degree * Math.PI / 180d;
		}

		public override double GetLength(LengthUnit unit, IMeasureContext context)
		{
			double v = Value(first, context);
			double p1 = Value(second, context);
			double p2 = Value(third, context);
			switch (function)
			{
				case PresetShape.Val:
					return v;
				case PresetShape.Sum:
					return v + p1 - p2;
				case PresetShape.Product:
					// A zero divisor gives 0 instead of infinity or NaN; product 10 3 4 gives 7.5.
					return p2 == 0 ? 0 : v * p1 / p2;
				case PresetShape.Mid:
					return (v + p1) / 2;
				case PresetShape.Abs:
					return Math.Abs(v);
				case PresetShape.Min:
					return Math.Min(v, p1);
				case PresetShape.Max:
					return Math.Max(v, p1);
				case PresetShape.If:
					return v > 0 ? p1 : p2;
				case PresetShape.Mod:
					// The length of the vector of all three arguments; 3 4 0 gives 5.
					return Math.Sqrt(v * v + p1 * p1 + p2 * p2);
				case PresetShape.Atan2:
					// Atan2 takes p1 as y and v as x, and the result is in VML angle units.
					return Math.Atan2(p1, v) * 180d / Math.PI * Degree;
				case PresetShape.Sin:
					return v * Math.Sin(Radians(p1));
				case PresetShape.Cos:
					return v * Math.Cos(Radians(p1));
				case PresetShape.Tan:
					return v * Math.Tan(Radians(p1));
				case PresetShape.CosAtan2:
					return v * Math.Cos(Math.Atan2(p2, p1));
				case PresetShape.SinAtan2:
					return v * Math.Sin(Math.Atan2(p2, p1));
				case PresetShape.Sqrt:
					return Math.Sqrt(v);
				case PresetShape.SumAngle:
					// p1 and p2 are plain degrees, so they are scaled before they are added to v,
					// which is already in VML angle units.
					return v + p1 * Degree - p2 * Degree;
				case PresetShape.Ellipse:
					// A zero radius gives 0, and Max keeps Sqrt from getting a negative number
					// when |v| exceeds p1.
					return p1 == 0 ? 0 : p2 * Math.Sqrt(Math.Max(0, 1 - (v / p1) * (v / p1)));
			}
			// An unknown function code gives 0.
			return 0;
		}

		public override string ToString()
		{
			return function + " " + first + " " + second + " " + third;
		}
	}
}
