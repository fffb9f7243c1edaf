using System;
using System.Collections;
using System.Globalization;

namespace Core.Model.Status
{
	/// <summary>
	/// An argument of a shape formula or path: a number, an adjust value (#n), the result of an
	/// earlier formula (@n) or a measure of the shape (width, height, xcenter, ycenter). It is
	/// evaluated for the shape passed as the context, in the shape's coordinate units.
	/// </summary>
	internal class FormulaArg : ParsedValue
	{
		public enum ArgKind
		{
			Number,
			Adjust,
			Formula,
			Width,
			Height,
			XCenter,
			YCenter,
		}

		private ArgKind kind;
		private double number;

		public FormulaArg(ArgKind kind, double number)
		{
			this.kind = kind;
			this.number = number;
		}

		protected FormulaArg()
		{
		}

		public int Type
		{
			get { return ValueTypes.Number; }
		}

		public virtual double GetLength(LengthUnit unit, IMeasureContext context)
		{
			PresetShape shape = context as PresetShape;
			switch (kind)
			{
				case ArgKind.Adjust:
					ArrayList adjust = shape.Adjust;
					int index = (int)number;
					// A shape that gives fewer adjust values than its formulas use reads zero.
					return adjust == null || index >= adjust.Count ? 0 : ((ParsedValue)adjust[index]).GetLength(LengthUnit.None, shape);
				case ArgKind.Formula:
					FormulaArg formula = shape[(int)number];
					return formula == null ? 0 : formula.GetLength(LengthUnit.None, shape);
				case ArgKind.Width:
					return shape.Size.MeasureX();
				case ArgKind.Height:
					return shape.Size.MeasureY();
				case ArgKind.XCenter:
					return shape.Offset.MeasureX() + shape.Size.MeasureX() / 2;
				case ArgKind.YCenter:
					return shape.Offset.MeasureY() + shape.Size.MeasureY() / 2;
			}
			return number;
		}

		public double Evaluate(out LengthUnit unit, IMeasureContext context)
		{
			unit = LengthUnit.None;
			return GetLength(LengthUnit.None, context);
		}

		public override string ToString()
		{
			switch (kind)
			{
				case ArgKind.Adjust:
					return "#" + number;
				case ArgKind.Formula:
					return "@" + number;
				case ArgKind.Width:
					return "width";
				case ArgKind.Height:
					return "height";
				case ArgKind.XCenter:
					return "xcenter";
				case ArgKind.YCenter:
					return "ycenter";
			}
			return number.ToString(CultureInfo.InvariantCulture);
		}
	}
}
