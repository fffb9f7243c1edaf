using System;
using System.Drawing;
using Publishing;

namespace Core.Model
{
	/// <summary>
	/// The values an element ends with: its cascaded value, else its parent's for an inherited
	/// property or "inherit", else the initial value. Lengths in em and ex are measured against
	/// the element's font size.
	/// </summary>
	internal class ComputedStyle : IMeasureContext
	{
		private StyleTarget target;

		public ComputedStyle(StyleTarget target)
		{
			this.target = target;
		}

		private static bool IsInherit(CssValue value)
		{
			return value is KeywordValue && value.Type == 1 && value.ToString() == "inherit";
		}

		private ComputedStyle ParentStyle
		{
			get { return target.Parent == null ? null : target.Parent.ComputedStyle; }
		}

		/// <summary>
		/// The style that gives the property its value: this one, or the ancestor it inherits from.
		/// </summary>
		private ComputedStyle GetSource(ElementDefinition key, out CssValue value)
		{
			value = target.Style.GetValue(key);
			if (IsInherit(value) || value == null && MessageIds.Inherited.ContainsKey(key))
			{
				if (ParentStyle != null)
				{
					return ParentStyle.GetSource(key, out value);
				}
				value = null;
			}
			if (value == null)
			{
				value = MessageIds.InitialValues[key] as CssValue;
			}
			return this;
		}

		public CssValue GetValue(ElementDefinition key)
		{
			CssValue value;
			GetSource(key, out value);
			return value;
		}

		/// <summary>
		/// The property as a length in the unit; NaN when it is not a length.
		/// </summary>
		public double GetLength(ElementDefinition key, LengthUnit unit)
		{
			if (MessageIds.FontSize.Equals(key))
			{
				return FontSize * ExpressionEvaluator.Multiply(LengthUnit.Point, unit, null);
			}
			CssValue value;
			ComputedStyle source = GetSource(key, out value);
			ParsedValue length = value as ParsedValue;
			return length == null ? double.NaN : length.GetLength(unit, source);
		}

		public Color GetColor(ElementDefinition key)
		{
			ColorValue value = GetValue(key) as ColorValue;
			return value == null ? Color.Empty : value.Color;
		}

		/// <summary>
		/// The font size in points: the size keywords step by 1.2 from medium (12pt), and em, ex
		/// and percentages are of the parent's size.
		/// </summary>
		public double FontSize
		{
			get
			{
				double parentSize = ParentStyle == null ? 12 : ParentStyle.FontSize;
				CssValue value = target.Style.GetValue(MessageIds.FontSize);
				if (value == null || IsInherit(value))
				{
					return parentSize;
				}
				if (value is KeywordValue)
				{
					switch (value.Type)
					{
						case 34:
							return 12 / (1.2 * 1.2 * 1.2);
						case 35:
							return 12 / (1.2 * 1.2);
						case 36:
							return 12 / 1.2;
						case 37:
							return 12;
						case 38:
							return 12 * 1.2;
						case 39:
							return 12 * 1.2 * 1.2;
						case 40:
							return 12 * 1.2 * 1.2 * 1.2;
						case 41:
							return parentSize * 1.2;
						case 42:
							return parentSize / 1.2;
					}
					return parentSize;
				}
				ParsedValue length = value as ParsedValue;
				if (length == null)
				{
					return parentSize;
				}
				LengthUnit unit;
				double number = length.Evaluate(out unit, null);
				switch (unit)
				{
					case LengthUnit.Percent:
						return parentSize * number / 100;
					case LengthUnit.Em:
						return parentSize * number;
					case LengthUnit.Ex:
						return parentSize * number / 2;
				}
				return length.GetLength(LengthUnit.Point, null);
			}
		}

		public double GetFactor(LengthUnit source, LengthUnit unit)
		{
			double points;
			switch (source)
			{
				case LengthUnit.Em:
					points = FontSize;
					break;
				case LengthUnit.Ex:
					points = FontSize / 2;
					break;
				default:
					return ExpressionEvaluator.Multiply(source, unit, null);
			}
			return points * ExpressionEvaluator.Multiply(LengthUnit.Point, unit, null);
		}

		public double GetFactor(LengthUnit first, LengthUnit second, ArithmeticOperator op, out LengthUnit unit)
		{
			return ExpressionEvaluator.Multiply(first, second, op, out unit, null);
		}

		/// <summary>
		/// No function beyond those the parser knows is evaluated.
		/// </summary>
		public CssValue Evaluate(CssValue[] arguments, Tag function)
		{
			return null;
		}
	}
}
