using System;
using System.Collections;
using System.Xml;
using App.Core;
using Core.Model.Conditions;

namespace Core.Model.Status
{
	/// <summary>
	/// A node of a VML drawing: its name, parsed attributes (the style attribute's declarations
	/// among them), parent and children.
	/// </summary>
	internal class DrawingElement : StyleTarget, AttributeHost
	{
		private ElementDefinition name;
		private StyleTarget parent;
		private AttributeParser parser;
		private AttributeCollection2 attributes = new AttributeCollection2();
		private ArrayList children = new ArrayList();
		private ConditionalStyle style;
		private ComputedStyle computedStyle;

		/// <summary>
		/// The element joins its parent's children.
		/// </summary>
		public DrawingElement(ElementDefinition name, StyleTarget parent, AttributeParser context)
		{
			this.name = name;
			this.parent = parent;
			this.parser = context;
			DrawingElement owner = parent as DrawingElement;
			if (owner != null)
			{
				owner.children.Add(this);
			}
		}

		public DrawingElement()
		{
		}

		public ElementDefinition Name
		{
			get { return name; }
		}

		public StyleTarget Parent
		{
			get { return parent; }
		}

		public IList Children
		{
			get { return children; }
		}

		public AttributeCollection2 Attributes
		{
			get { return attributes; }
		}

		public AttributeParser Parser
		{
			get { return parser; }
		}

		public void AddAttribute(ElementDefinition name, CssValue value)
		{
			attributes.Add(name, value);
		}

		/// <summary>
		/// The rules of the parse that match the element, then its own attributes.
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
		/// Sets the box to the element's width and height in points, from its left and bottom
		/// corner.
		/// </summary>
		public virtual void ApplyBounds(BoundingBox bounds)
		{
			ILengthValue width = Style.GetValue(AttributeNames.Width) as ILengthValue;
			ILengthValue height = Style.GetValue(AttributeNames.Height) as ILengthValue;
			if (width != null)
			{
				bounds.Right = bounds.Left + width.GetLength(LengthUnit.Point, this as IMeasureContext);
			}
			if (height != null)
			{
				bounds.Top = bounds.Bottom + height.GetLength(LengthUnit.Point, this as IMeasureContext);
			}
		}

		/// <summary>
		/// Takes the attributes of the template (a shape type) that this element does not set.
		/// </summary>
		protected void InheritAttributes(DrawingElement template)
		{
			if (template == null)
			{
				return;
			}
			foreach (DictionaryEntry entry in template.Attributes)
			{
				if (!attributes.Contains((ElementDefinition)entry.Key))
				{
					attributes.Add((ElementDefinition)entry.Key, (CssValue)entry.Value);
				}
			}
		}

		public void WriteTo(XmlWriter writer)
		{
			writer.WriteStartElement(name.Prefix, name.LocalName, name.NamespaceURI == null ? null : name.NamespaceURI.Label);
			foreach (DictionaryEntry entry in attributes)
			{
				ElementDefinition key = (ElementDefinition)entry.Key;
				if (key.NamespaceURI == null)
				{
					writer.WriteAttributeString(key.LocalName, entry.Value.ToString());
				}
			}
			foreach (DrawingElement child in children)
			{
				child.WriteTo(writer);
			}
			writer.WriteEndElement();
		}
	}
}
