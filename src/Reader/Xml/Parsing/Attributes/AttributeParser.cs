using System;
using System.Collections;
using Core.Xml;

namespace Reader.Xml.Parsing.Attributes
{
	/// <summary>
	/// Parses the values of one FO property and knows how the property behaves when it is not
	/// given: whether it is inherited and what its initial value is. "inherit" takes the parent's
	/// value. A value the parser cannot read is reported as a warning at the element's line and
	/// dropped, so the element keeps the inherited or initial value.
	/// </summary>
	internal abstract class AttributeParser
	{
		private static readonly NameDictionary unboundNames = new NameDictionary();

		private bool inherited;
		private string initial;
		private Hashtable keywords = new Hashtable();

		/// <summary>
		/// keywords holds pairs of keyword and code, the code becoming the Type of the value.
		/// </summary>
		protected AttributeParser(bool inherited, string initial, object[] keywords)
		{
			this.inherited = inherited;
			this.initial = initial;
			for(int i = 0; i + 1 < keywords.Length; i += 2)
				this.keywords[keywords[i]] = keywords[i + 1];
		}

		public bool Inherited
		{
			get { return inherited; }
		}

		/// <summary>
		/// The initial value for the element; names are made in the element's document.
		/// </summary>
		public virtual IXmlAttribute GetInitial(FoElement element)
		{
			return ParseValue(initial, GetNames(element));
		}

		public IXmlAttribute Parse(QualifiedName name, IXmlElement owner, FoParser parser, IXmlAttributeCollection attributes, string value)
		{
			if(value == "inherit")
			{
				FoElement parent = owner.Parent as FoElement;
				if(parent != null)
					return parent[name];
				return GetInitial(owner as FoElement);
			}
			IXmlAttribute result = ParseValue(value, parser.Namespaces);
			if(result == null)
				parser.OnAttribute(ElementInfo.Create(owner), "Invalid " + name.Name + " value \"" + value + "\".");
			else
				Expand(result, attributes);
			return result;
		}

		/// <summary>
		/// A shorthand gives its parts to the properties it stands for; a property the element
		/// sets itself keeps its own value.
		/// </summary>
		protected virtual void Expand(IXmlAttribute value, IXmlAttributeCollection attributes)
		{
		}

		/// <summary>
		/// The value the text stands for, or null when it is not a value of this property.
		/// </summary>
		protected internal abstract IXmlAttribute ParseValue(string value, NameDictionary names);

		/// <summary>
		/// The keyword value for the text, or null when the property has no such keyword.
		/// </summary>
		protected IXmlAttribute ParseKeyword(string value)
		{
			object code = keywords[value];
			if(code == null)
				return null;
			return new EnumValue((int)code, value);
		}

		protected static NameDictionary GetNames(FoElement element)
		{
			if(element != null && element.Owner2 != null && element.Owner2.Factory != null)
				return element.Owner2.Factory.Namespaces;
			return unboundNames;
		}
	}
}
