using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// A shorthand of one to four values for the top, right, bottom and left properties (margin,
	/// padding, border-width, -style, -color): one value sets all four, two set top and bottom
	/// then right and left, three set top, right and left, bottom.
	/// </summary>
	internal class BoxShorthandParser : AttributeParser
	{
		private AttributeParser item;
		private QualifiedName[] sides;

		public BoxShorthandParser(AttributeParser item, QualifiedName top, QualifiedName right, QualifiedName bottom, QualifiedName left) : base(false, "", new object[0])
		{
			this.item = item;
			this.sides = new QualifiedName[] { top, right, bottom, left };
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			string[] parts = ShorthandParts.Split(value);
			if(parts.Length < 1 || parts.Length > 4)
				return null;
			IXmlAttribute[] values = new IXmlAttribute[parts.Length];
			for(int i = 0; i < parts.Length; i++)
			{
				values[i] = item.ParseValue(parts[i], names);
				if(values[i] == null)
					return null;
			}
			IXmlAttribute top = values[0];
			IXmlAttribute right = values.Length > 1 ? values[1] : top;
			IXmlAttribute bottom = values.Length > 2 ? values[2] : top;
			IXmlAttribute left = values.Length > 3 ? values[3] : right;
			return new FontFamilyValue(new IXmlAttribute[] { top, right, bottom, left });
		}

		protected override void Expand(IXmlAttribute value, IXmlAttributeCollection attributes)
		{
			IList items = ((FontFamilyValue)value).Items;
			for(int i = 0; i < sides.Length; i++)
			{
				if(attributes[sides[i]] == null)
					attributes[sides[i]] = (IXmlAttribute)items[i];
			}
		}
	}
}
