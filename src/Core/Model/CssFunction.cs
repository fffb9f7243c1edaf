/*
 * Builds style values for function calls whose result waits until GetValue receives a measure
 * context. The static factories wrap the parsed arguments in one of three nested kinds. Length
 * functions then resolve to an ExpressionEvaluator holding a number and a unit, and colour
 * functions to a ColorValue. A call by any other name goes back to the context's Evaluate with its
 * arguments as given.
 */
using System;
using System.Collections;
using System.Drawing;
using Publishing;
using Reader.Collections;

namespace Core.Model
{
	/// <summary>
	/// A function call in a style value: min, max and abs give lengths, rgb and gray give colours,
	/// and any other name is left to the measure context to evaluate.
	/// </summary>
	internal abstract class CssFunction : CssValue
	{
		internal static class Registry
		{
			/// <summary>
			/// Maps the five names to codes 1 to 5; codes 1 to 3 are the same numbers
			/// LengthFunction uses for min, max and abs.
			/// </summary>
			public static readonly KeywordTable Keywords = new KeywordTable(5);

			static Registry()
			{
				Keywords.Add("min", 1);
				Keywords.Add("max", 2);
				Keywords.Add("abs", 3);
				Keywords.Add("rgb", 4);
				Keywords.Add("gray", 5);
			}
		}

		/// <summary>
		/// LengthFunction and ColorFunction override this, while NamedFunction keeps Composit.
		/// </summary>
		public virtual int Type
		{
			get { return ValueTypes.Composit; }
		}

		public abstract CssValue GetValue(IMeasureContext context);

		public static CssFunction Min(ParsedValue first, ParsedValue second)
		{
			return new LengthFunction(first, second, 1);
		}

		public static CssFunction Max(ParsedValue first, ParsedValue second)
		{
			return new LengthFunction(first, second, 2);
		}

		public static CssFunction Abs(ParsedValue value)
		{
			// abs has no second operand, and GetLength returns before it would read one.
			return new LengthFunction(value, null, 3);
		}

		public static CssFunction Rgb(ParsedValue red, ParsedValue green, ParsedValue blue)
		{
			return new ColorFunction(new ParsedValue[] { red, green, blue }, null);
		}

		public static CssFunction Rgb(ParsedValue red, ParsedValue green, ParsedValue blue, ParsedValue alpha)
		{
			return new ColorFunction(new ParsedValue[] { red, green, blue }, alpha);
		}

		public static CssFunction Gray(ParsedValue level)
		{
			// The same value fills all three components, so each is evaluated separately to the
			// same level.
			return new ColorFunction(new ParsedValue[] { level, level, level }, null);
		}

		public static CssFunction Gray(ParsedValue level, ParsedValue alpha)
		{
			return new ColorFunction(new ParsedValue[] { level, level, level }, alpha);
		}

		public static CssFunction Create(IList arguments, Tag name)
		{
			// The list is copied into a new array, so later changes to the list do not reach the
			// function.
			CssValue[] values = new CssValue[arguments.Count];
			arguments.CopyTo(values, 0);
			return new NamedFunction(values, name);
		}

		/// <summary>
		/// min, max (code 1, 2) or abs (code 3) of lengths.
		/// </summary>
		private class LengthFunction : CssFunction, ParsedValue
		{
			private ParsedValue first;
			private ParsedValue second;
			private int code;

			public LengthFunction(ParsedValue first, ParsedValue second, int code)
			{
				this.first = first;
				this.second = second;
				this.code = code;
			}

			public override int Type
			{
				get { return ValueTypes.Length; }
			}

			/// <summary>
			/// Both operands are read in the requested unit, so max(3pt, 5pt) asked in pt gives 5.
			/// </summary>
			public double GetLength(LengthUnit unit, IMeasureContext context)
			{
				double a = first.GetLength(unit, context);
				if (code == 3)
				{
					return Math.Abs(a);
				}
				double b = second.GetLength(unit, context);
				return code == 1 ? Math.Min(a, b) : Math.Max(a, b);
			}

			/// <summary>
			/// Only the unit is kept from the first operand's evaluation; the result is then
			/// recomputed in that unit, so the function takes its unit from the first operand.
			/// </summary>
			public double Evaluate(out LengthUnit unit, IMeasureContext context)
			{
				first.Evaluate(out unit, context);
				return GetLength(unit, context);
			}

			public override CssValue GetValue(IMeasureContext context)
			{
				LengthUnit unit;
				double value = Evaluate(out unit, context);
				return new ExpressionEvaluator(value, unit);
			}
		}

		/// <summary>
		/// rgb() and gray(): components are 0-255, or percentages of 255; the alpha is 0-1.
		/// </summary>
		private class ColorFunction : CssFunction
		{
			private ParsedValue[] components;
			private ParsedValue alpha;

			public ColorFunction(ParsedValue[] components, ParsedValue alpha)
			{
				this.components = components;
				this.alpha = alpha;
			}

			public override int Type
			{
				get { return ValueTypes.Color; }
			}

			/// <summary>
			/// Percentages are taken of 255 whatever the scale, and other numbers are multiplied by
			/// scale, then clamped to 0 to 255 and rounded. So 50% gives 127.5, which Math.Round
			/// makes 128; an alpha of 0.5 at scale 255 also gives 128, and 1.2 gives 306, clamped
			/// to 255.
			/// </summary>
			private static int Component(ParsedValue value, IMeasureContext context, double scale)
			{
				LengthUnit unit;
				double number = value.Evaluate(out unit, context);
				if (unit == LengthUnit.Percent)
				{
					number = number * 255 / 100;
				}
				else
				{
					number = number * scale;
				}
				return (int)Math.Round(Math.Max(0, Math.Min(255, number)));
			}

			public override CssValue GetValue(IMeasureContext context)
			{
				// Without an alpha the colour is fully opaque.
				int a = alpha == null ? 255 : Component(alpha, context, 255);
				return new ColorValue(Color.FromArgb(a, Component(components[0], context, 1), Component(components[1], context, 1), Component(components[2], context, 1)));
			}
		}

		/// <summary>
		/// A function the parser does not know; the measure context evaluates it.
		/// </summary>
		private class NamedFunction : CssFunction
		{
			private CssValue[] arguments;
			private Tag name;

			public NamedFunction(CssValue[] arguments, Tag name)
			{
				this.arguments = arguments;
				this.name = name;
			}

			public override CssValue GetValue(IMeasureContext context)
			{
				// With no context there is nothing to evaluate against, and null is returned.
				return context == null ? null : context.Evaluate(arguments, name);
			}

			public override string ToString()
			{
				// Writes the label and the arguments joined by commas with no spaces, as in
				// "name(a,b)".
				return name.Label + "(" + string.Join(",", Array.ConvertAll(arguments, a => a.ToString())) + ")";
			}
		}
	}
}
