using System;
using System.Xml;
using Core.Model.Conditions;

namespace Core.Model
{
	/// <summary>
	/// A node of a read document that takes style: the declarations of its own style attribute,
	/// the cascaded style of the rules that match it and its computed style.
	/// </summary>
	internal abstract class RangeNodeBase : ModelElement, StyleTarget
	{
		private StyleTarget parent;
		private AttributeParser parser;
		private AttributeCollection2 attributes = new AttributeCollection2();
		private ConditionalStyle style;
		private ComputedStyle computedStyle;

		protected RangeNodeBase(ElementDefinition definition, StyleTarget parent, AttributeParser parser) : base(definition, parent as ModelElement)
		{
			this.parent = parent;
			this.parser = parser;
		}

		public AttributeCollection2 Attributes
		{
			get { return attributes; }
		}

		public StyleTarget Parent
		{
			get { return parent; }
		}

		public AttributeParser Parser
		{
			get { return parser; }
		}

		/// <summary>
		/// Cascaded when first asked for, so every style sheet of the document is read by then.
		/// </summary>
		public ConditionalStyle Style
		{
			get
			{
				if (style == null)
				{
					style = new ConditionalStyle(this, parser == null ? null : parser.Rules);
				}
				return style;
			}
		}

		public ComputedStyle ComputedStyle
		{
			get
			{
				if (computedStyle == null)
				{
					computedStyle = new ComputedStyle(this);
				}
				return computedStyle;
			}
		}

		/// <summary>
		/// Writes the node and all below it as well-formed markup.
		/// </summary>
		public void WriteTo(XmlWriter writer)
		{
			if (IsText)
			{
				writer.WriteString(Text);
				return;
			}
			writer.WriteStartElement(LocalName);
			foreach (string name in AttributeNames)
			{
				try
				{
					writer.WriteAttributeString(XmlConvert.VerifyName(name), GetAttribute(name));
				}
				catch (XmlException)
				{
					// A name markup allows and XML does not is left out.
				}
			}
			foreach (StyleTarget child in Children)
			{
				child.WriteTo(writer);
			}
			writer.WriteEndElement();
		}
	}
}
