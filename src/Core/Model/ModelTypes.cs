/*
 * Declares the style model contracts. StyleTarget is an element with attributes, a computed style,
 * a parent and a conditional style. CssValue and its derived interfaces carry parsed values, which
 * ParsedValue turns into numbers by asking an IMeasureContext for unit factors and function
 * results.
 */
using System.Xml;
using App.Core;
using Publishing;

namespace Core.Model
{
    internal interface StyleTarget
    {
        ElementDefinition Name { get; }

        AttributeCollection2 Attributes { get; }

        ComputedStyle ComputedStyle { get; }

        StyleTarget Parent { get; }

        Conditions.ConditionalStyle Style { get; }

        AttributeParser Parser { get; }

        void WriteTo(XmlWriter writer);
    }

    internal interface CssValue
    {
        int Type { get; }
    }

    internal interface IMeasureContext
    {
        double GetFactor(LengthUnit source, LengthUnit target);

        /// <summary>
        /// The arithmetic overload takes two units and an operator and reports the unit of the
        /// result through the out parameter.
        /// </summary>
        double GetFactor(LengthUnit first, LengthUnit second, ArithmeticOperator op, out LengthUnit unit);

        CssValue Evaluate(CssValue[] arguments, Tag function);
    }

    internal enum LengthUnit : int
    {
        None = 0,
        Millimeter = 1,
        Centimeter = 2,
        Point = 3,
        Pixel = 4,
        Inch = 5,
        Pica = 6,
        Percent = 7,
        Radian = 8,
        Degree = 9,
        Grad = 10,
        Em = 11,
        Ex = 12,
        Number = 13,
        FixedPoint = 14,
        Emu = 15,
        Rem = 16,
    }

    internal enum ArithmeticOperator : int
    {
        None = 0,
        Add = 1,
        Subtract = 2,
        Multiply = 3,
        Divide = 4,
        Remainder = 5,
        Negate = 6,
    }

    internal interface ParsedValue : CssValue
    {
        /// <summary>
        /// GetLength asks for the value in a requested unit; Evaluate instead returns a number and
        /// reports whichever unit it chose through unit.
        /// </summary>
        double GetLength(LengthUnit unit, IMeasureContext context);

        double Evaluate(out LengthUnit unit, IMeasureContext context);
    }

    internal interface ILengthValue : ParsedValue, CssValue
    {
        double Number { get; }

        LengthUnit Unit { get; }
    }

    internal interface IStyledElement
    {
        CssString StyleAttribute { get; set; }
    }
}
