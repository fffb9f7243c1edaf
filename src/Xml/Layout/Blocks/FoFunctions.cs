using System;
using Core.Xml;
using Reader.Xml.Parsing;

namespace Xml.Layout.Blocks
{
	/// <summary>
	/// Resolves the property functions of lists and tables in length values. A list item lays its
	/// label and body out in areas of their own, so label-end() and body-start() are no indent
	/// inside them; proportional-column-width(n) is n times the unit the table has left over for
	/// the proportional columns.
	/// </summary>
	internal class FoFunctions : global::Xml.Parsing.ValueProvider
	{
		private double proportionalUnit = double.NaN;

		public FoFunctions(double fontSize, double proportionalUnit)
		{
			FontSize = fontSize;
			this.proportionalUnit = proportionalUnit;
		}

		public override AttributeHandler GetHandler(QualifiedName name)
		{
			switch(name.Name)
			{
				case "label-end":
				case "body-start":
					return new AttributeHandler(NoIndent);
				case "proportional-column-width":
					return new AttributeHandler(Proportional);
			}
			return null;
		}

		private IXmlAttribute NoIndent(IXmlAttribute[] arguments)
		{
			return new NumericAttribute(0, NumericAttribute.LengthKind.Point);
		}

		private IXmlAttribute Proportional(IXmlAttribute[] arguments)
		{
			NumericAttribute factor = arguments.Length == 1 ? arguments[0] as NumericAttribute : null;
			return new NumericAttribute(factor == null ? double.NaN : factor.Value * proportionalUnit, NumericAttribute.LengthKind.Point);
		}

		/// <summary>
		/// The element's property in points, percentages of reference; NaN for a keyword (auto)
		/// or a value that gives no length.
		/// </summary>
		public static double Length(FoElement element, QualifiedName name, double reference)
		{
			return Length(element[name], element.FontSize, reference, double.NaN);
		}

		/// <summary>
		/// The text of a name or a string value (an id, a destination, a source); null for
		/// none.
		/// </summary>
		public static string Text(IXmlAttribute value)
		{
			string text = value is global::Xml.Parsing.Name ? ((global::Xml.Parsing.Name)value).Key.Name : value is StringProperty ? ((StringProperty)value).Value : null;
			return text == null || text.Length == 0 ? null : text;
		}

		public static double Length(IXmlAttribute value, double fontSize, double reference, double proportionalUnit)
		{
			if(value == null || value.Type > 0)
				return double.NaN;
			return value.Apply(new FoFunctions(fontSize, proportionalUnit), reference).Measure();
		}
	}
}
