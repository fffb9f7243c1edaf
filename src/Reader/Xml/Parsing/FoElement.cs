using System;
using System.Xml;
using Core.Xml;
using Reader.Xml.Parsing.Attributes;
using Xml.Layout.Blocks;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// An element of a parsed XSL-FO document. Its indexer gives a property's value: the one the
	/// element specifies, else the parent's for an inherited property, else the property's
	/// initial value.
	/// </summary>
	internal class FoElement : global::Xml.Parsing.Element
	{
		public FoElement(QualifiedName name, IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}

		public IXmlAttribute this[QualifiedName name]
		{
			get
			{
				IXmlAttribute value = attributeSet == null ? null : attributeSet[name];
				if(value != null)
					return value;
				AttributeParser parser = name.Handler as AttributeParser;
				if(parser == null)
					return null;
				FoElement parentElement = parent as FoElement;
				if(parser.Inherited && parentElement != null)
					return parentElement[name];
				return parser.GetInitial(this);
			}
		}

		/// <summary>
		/// A position at the start of the element's content, made by the element's parser; null
		/// for an element no parser builds.
		/// </summary>
		public BlockObject CreatePosition(ContentContext context, BlockObject parent)
		{
			IElementParser builder = name.Handler as IElementParser;
			return builder == null ? null : builder.Finish(this, parent, context);
		}

		/// <summary>
		/// The computed font-size in points: em and % take the parent's computed size, keywords
		/// step by 1.2 from medium (12pt); without a parent, or for a value that gives no size,
		/// the size comes from the parent or defaultSize.
		/// </summary>
		public double GetFontSize(double defaultSize)
		{
			FoElement parentElement = parent as FoElement;
			double parentSize = parentElement == null ? defaultSize : parentElement.GetFontSize(defaultSize);
			IXmlAttribute value = attributeSet == null ? null : attributeSet[FoNames.FontSize];
			if(value == null)
				return parentSize;
			double size;
			NumericAttribute number = value as NumericAttribute;
			if(number != null)
			{
				global::Xml.Parsing.ValueProvider context = new global::Xml.Parsing.ValueProvider();
				context.FontSize = parentSize;
				size = number.Apply(context, parentSize).Measure();
			}
			else
			{
				switch(value.Type)
				{
					case FoNames.FontSizeSmaller:
						size = parentSize / 1.2;
						break;
					case FoNames.FontSizeLarger:
						size = parentSize * 1.2;
						break;
					default:
						// xx-small (1) to xx-large (7), medium (4) being 12pt.
						size = 12 * Math.Pow(1.2, value.Type - 4);
						break;
				}
			}
			if(double.IsNaN(size) || size < 0)
				return parentSize;
			return size;
		}
	}
}
