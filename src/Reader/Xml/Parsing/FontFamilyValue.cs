/*
 * Holds a list value, such as font families, as an ordered copy of the given items; it converts to
 * itself and gives no number when applied or measured.
 */
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A list property value (type -7), such as the font families of font-family in order of
	/// preference.
	/// </summary>
	internal class FontFamilyValue : IXmlAttribute
	{
		private ArrayList items = new ArrayList();

		/// <summary>
		/// Copies the items, so later changes to the passed collection do not reach this value.
		/// </summary>
		public FontFamilyValue(ICollection items)
		{
			this.items.AddRange(items);
		}

		/// <summary>
		/// Returns the internal list itself, not a copy, so callers can change the value through
		/// it.
		/// </summary>
		public IList Items
		{
			get { return items; }
		}

		public int Type
		{
			get { return -7; }
		}

		public IXmlAttribute Convert(IXmlContext context)
		{
			return this;
		}

		public NumericAttribute Apply(IXmlContext context, double value)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName name)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public NumericAttribute Apply(IXmlContext context, QualifiedName name, QualifiedName key)
		{
			return new NumericAttribute(double.NaN, NumericAttribute.LengthKind.None);
		}

		public double Measure(IXmlContext context, QualifiedName name)
		{
			return double.NaN;
		}

		/// <summary>
		/// Any two lists match, whatever their items.
		/// </summary>
		public bool IsCompatible(IXmlAttribute other)
		{
			return other is FontFamilyValue;
		}

		public override string ToString()
		{
			// An empty list prints as an empty string; two families A and B print as "A, B".
			string[] names = new string[items.Count];
			for(int i = 0; i < names.Length; i++)
				names[i] = items[i].ToString();
			return string.Join(", ", names);
		}
	}
}
