using System;
using System.Xml;
using Core.Xml;
using Reader.Xml.Parsing.Attributes;
using Xml.Layout.Blocks;
using App.Drawing.Charting;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// An element of a parsed XSL-FO document. Its indexer gives a property's value: the one the
	/// element specifies, else the parent's for an inherited property, else the property's
	/// initial value.
	/// </summary>
	internal class FoElement : global::Xml.Parsing.Element
	{
		private int startIndex;
		private int endIndex = -1;
		private IFontFace style;

		public FoElement(QualifiedName name, IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}

		/// <summary>
		/// The index of the element's first character in the character buffer of its block.
		/// </summary>
		public int StartIndex
		{
			get { return startIndex; }
			set { startIndex = value; }
		}

		/// <summary>
		/// The index of the element's last character in the buffer (StartIndex - 1 for none).
		/// </summary>
		public int EndIndex
		{
			get { return endIndex; }
			set { endIndex = value; }
		}

		/// <summary>
		/// The language hyphenation follows, or null for none.
		/// </summary>
		public string Language
		{
			get
			{
				StringProperty language = this[FoNames.Language] as StringProperty;
				return language == null ? null : language.Value;
			}
		}

		/// <summary>
		/// The inline progression a bidi-override forces, as a writing-mode kind: 1
		/// left-to-right, 2 right-to-left; 5 when the element forces none.
		/// </summary>
		public int BidiOverride
		{
			get
			{
				IXmlAttribute bidi = attributeSet == null ? null : attributeSet[FoNames.UnicodeBidi];
				if(bidi == null || bidi.Type != 3)
					return 5;
				return this[FoNames.Direction].Type == 2 ? 2 : 1;
			}
		}

		/// <summary>
		/// The font of the element's text: its font-family list (the first family the document's
		/// fonts have), font-style and font-weight, resolved through the resources of the
		/// document being formatted.
		/// </summary>
		public IFontFace Style
		{
			get
			{
				if(style == null)
				{
					ElementContext root = Owner2 as ElementContext;
					if(root == null || root.Resources == null)
						return null;
					System.Collections.ArrayList families = new System.Collections.ArrayList();
					FontFamilyValue list = this[FoNames.FontFamily] as FontFamilyValue;
					if(list != null)
					{
						foreach(IXmlAttribute item in list.Items)
						{
							FontFamily family = FontFamily.Create(item.ToString());
							if(family != null)
								families.Add(family);
						}
					}
					if(families.Count == 0)
						families.Add(FontFamily.Create("serif"));
					int fontStyle = this[FoNames.FontStyle].Type;
					IXmlAttribute weight = this[FoNames.FontWeight];
					ushort fontWeight = 400;
					if(weight.Type == 2 || weight.Type == 3)
						fontWeight = 700;
					else if(weight is NumericAttribute)
						fontWeight = (ushort)System.Math.Max(100, System.Math.Min(900, ((NumericAttribute)weight).Value));
					IFontDescriptor request = new FontInstance((FontFamily[])families.ToArray(typeof(FontFamily)), fontStyle == 2 || fontStyle == 3 ? FontStyle.Italic : FontStyle.Normal, fontWeight, 100f);
					bool found = false;
					style = root.Resources.ResolveElement(request, 'a', false, ref found);
				}
				return style;
			}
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
		/// The computed font-size in points from the default size of the document's text.
		/// </summary>
		public double FontSize
		{
			get
			{
				ElementContext root = Owner2 as ElementContext;
				return GetFontSize(root == null ? 12 : root.DefaultFontSize);
			}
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
