using System.Xml;
using App.Core;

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

    /// <summary>
    /// Supplies unit conversion factors and evaluates CSS functions for length values.
    /// </summary>
    internal interface IMeasureContext
    {
        double GetFactor(LengthUnit source, LengthUnit target);

        /// <summary>
        /// For arithmetic between two units, and the out parameter returns the unit of the result.
        /// </summary>
        double GetFactor(LengthUnit first, LengthUnit second, ArithmeticOperator op, out LengthUnit unit);

        CssValue Evaluate(CssValue[] arguments, Tag function);
    }

    internal enum LengthUnit : int
    {
        None = 0,
        Point = 1,
        Pixel = 2,
        Percent = 3,
        Inch = 4,
        Centimeter = 5,
        Millimeter = 6,
        Pica = 7,
        Ex = 8,
        Degree = 9,
        Number = 10,
        Em = 11,
        Rem = 12,
    }

    internal enum ArithmeticOperator : int
    {
        None = 0,
        Add = 1,
        Subtract = 2,
        Multiply = 3,
        Divide = 4,
    }

    internal interface ParsedValue : CssValue
    {
        /// <summary>
        /// Converts the value into the requested unit, using the context for factors.
        /// </summary>
        double GetLength(LengthUnit unit, IMeasureContext context);

        double GetValue(out LengthUnit unit, IMeasureContext context);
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
