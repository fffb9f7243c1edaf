/*
 * Stores one shadow's parts in a table keyed by its own three names and answers lookups by name.
 * Like the other non-numeric values, it converts to itself and gives NaN when applied or measured.
 * It prints as its parts separated by spaces.
 */
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// One shadow of text-shadow (type -8): its offsets and colour, looked up by OffsetX, OffsetY
	/// and Color; a shadow without a colour has none (the text's colour is meant).
	/// </summary>
	internal class ShadowValue : IXmlAttribute
	{
		/// <summary>
		/// A dictionary of its own, so the part keys come only from these three fields and not from
		/// the FO namespace.
		/// </summary>
		private static readonly NameDictionary names = new NameDictionary();
		public static readonly QualifiedName OffsetX = names["offset-x"];
		public static readonly QualifiedName OffsetY = names["offset-y"];
		public static readonly QualifiedName Color = names["color"];

		private Hashtable parts = new Hashtable();

		public ShadowValue(IXmlAttribute offsetX, IXmlAttribute offsetY, IXmlAttribute color)
		{
			parts[OffsetX] = offsetX;
			parts[OffsetY] = offsetY;
			// A missing colour is left out of the table rather than stored, so the indexer gives
			// null for it.
			if(color != null)
				parts[Color] = color;
		}

		public IXmlAttribute this[QualifiedName name]
		{
			// Any name that is not stored, including an absent Color, gives null.
			get { return parts[name] as IXmlAttribute; }
		}

		public int Type
		{
			get { return -8; }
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

		public bool IsCompatible(IXmlAttribute other)
		{
			return other is ShadowValue;
		}

		public override string ToString()
		{
			// If the offsets print as 2pt and 3pt, this gives "2pt 3pt"; with the colour red it
			// gives "2pt 3pt red".
			return this[OffsetX] + " " + this[OffsetY] + (this[Color] == null ? "" : " " + this[Color]);
		}
	}
}
