/*
 * Parses the border shorthands into a width, a style and a colour and copies them onto the
 * per-side properties. ParseValue splits the value with ShorthandParts and gives each part to the
 * first free slot whose parser reads it. Slots left empty get the sub-parser's initial value, and
 * the three are packed in a FontFamilyValue in width, style, colour order. Expand reads that order
 * back and writes each item to every name in its group that the collection lacks.
 */
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// border and border-top, -right, -bottom, -left: a width, a style and a colour in any order,
	/// each optional, for the sides given; what is left out takes its initial value.
	/// </summary>
	internal class BorderShorthandParser : AttributeParser
	{
		private AttributeParser width;
		private AttributeParser style;
		private AttributeParser color;
		private QualifiedName[] widths;
		private QualifiedName[] styles;
		private QualifiedName[] colors;

		public BorderShorthandParser(AttributeParser width, AttributeParser style, AttributeParser color, QualifiedName[] widths, QualifiedName[] styles, QualifiedName[] colors) : base(false, "", new object[0])
		{
			this.width = width;
			this.style = style;
			this.color = color;
			this.widths = widths;
			this.styles = styles;
			this.colors = colors;
		}

		protected internal override IXmlAttribute ParseValue(string value, NameDictionary names)
		{
			IXmlAttribute[] parts = new IXmlAttribute[3];
			foreach(string part in ShorthandParts.Split(value))
			{
				IXmlAttribute parsed;
				// Style is tried before colour and width. Once a slot is filled, a second value of
				// that kind falls through to the other parsers, and if none reads it the whole
				// value fails. For example, "1pt solid red" fills width, style and colour in turn.
				if(parts[1] == null && (parsed = style.ParseValue(part, names)) != null)
					parts[1] = parsed;
				else if(parts[2] == null && (parsed = color.ParseValue(part, names)) != null)
					parts[2] = parsed;
				else if(parts[0] == null && (parsed = width.ParseValue(part, names)) != null)
					parts[0] = parsed;
				else
					return null;
			}
			AttributeParser[] parsers = { width, style, color };
			for(int i = 0; i < parts.Length; i++)
			{
				// A slot left empty takes its parser's initial value, got with no element, so
				// "red" alone leaves width and style at their initials.
				if(parts[i] == null)
					parts[i] = parsers[i].GetInitial(null);
			}
			return new FontFamilyValue(parts);
		}

		protected override void Expand(IXmlAttribute value, IXmlAttributeCollection attributes)
		{
			IList items = ((FontFamilyValue)value).Items;
			// The group index matches the slots of ParseValue: 0 width, 1 style, 2 colour.
			QualifiedName[][] names = { widths, styles, colors };
			for(int i = 0; i < names.Length; i++)
			{
				foreach(QualifiedName name in names[i])
				{
					// A side property already in the collection keeps its value.
					if(attributes[name] == null)
						attributes[name] = (IXmlAttribute)items[i];
				}
			}
		}
	}
}
