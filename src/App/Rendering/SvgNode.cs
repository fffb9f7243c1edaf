using System;
using System.Collections;
using System.Globalization;
using System.Xml;

namespace App.Rendering
{
	/// <summary>
	/// A node of the SVG tree. Type tells the painter what it is: 1 svg, 5 text, 12 image,
	/// 14 shape, 18 a, 21 use, 22 symbol, 26 import; other nodes are not painted where they
	/// stand. Presentation attributes and the declarations of the style attribute are kept as
	/// text, style winning; GetProperty takes an inherited property from the ancestors.
	/// </summary>
	internal abstract class SvgNode
	{
		private static readonly string[] InheritedProperties = {
			"fill", "fill-opacity", "fill-rule", "stroke", "stroke-width", "stroke-linecap", "stroke-linejoin",
			"stroke-miterlimit", "stroke-dasharray", "stroke-dashoffset", "stroke-opacity", "color", "visibility",
			"clip-rule", "marker", "marker-start", "marker-mid", "marker-end", "font-size", "font-family",
			"font-weight", "font-style", "text-anchor", "word-spacing", "letter-spacing" };

		protected Hashtable attributes = new Hashtable();
		private SvgNode parent;
		private SvgRootElement ownerRoot;

		public virtual int Type
		{
			get { return 0; }
		}

		public SvgNode Parent
		{
			get { return parent; }
		}

		/// <summary>
		/// The outermost svg element of the document, which holds the ids.
		/// </summary>
		public SvgRootElement OwnerRoot
		{
			get { return ownerRoot; }
		}

		public SvgCoreAttributes Core
		{
			get { return new SvgCoreAttributes(this); }
		}

		/// <summary>
		/// The attribute or style declaration of this element, or null.
		/// </summary>
		public string GetAttribute(string name)
		{
			return attributes[name] as string;
		}

		/// <summary>
		/// The value of this element; for an inherited property (or one set to "inherit") the
		/// nearest ancestor's when this element sets none. Null when nothing sets it.
		/// </summary>
		public string GetProperty(string name)
		{
			for (SvgNode node = this; node != null; node = node.parent)
			{
				string value = node.GetAttribute(name);
				if (value != null && value != "inherit")
					return value;
				if (value == null && Array.IndexOf(InheritedProperties, name) < 0)
					return null;
			}
			return null;
		}

		/// <summary>
		/// Takes the attributes of the element (xlink:href as "href") and then the declarations
		/// of its style attribute, and registers the id with the document.
		/// </summary>
		internal virtual void Load(SvgParser parser, XmlElement element, SvgNode parent)
		{
			this.parent = parent;
			ownerRoot = parser.Root;
			foreach (XmlAttribute attribute in element.Attributes)
			{
				if (attribute.Prefix == "xmlns" || attribute.Name == "xmlns")
					continue;
				attributes[attribute.LocalName] = attribute.Value;
			}
			string style = GetAttribute("style");
			if (style != null)
			{
				foreach (string declaration in style.Split(';'))
				{
					int colon = declaration.IndexOf(':');
					if (colon > 0)
						attributes[declaration.Substring(0, colon).Trim()] = declaration.Substring(colon + 1).Trim();
				}
			}
			string id = GetAttribute("id");
			if (id != null && id.Length != 0 && ownerRoot != null && !ownerRoot.GetIdTable().ContainsKey(id))
				ownerRoot.AddId(id, this);
		}

		public static bool TryParseNumber(string text, out double value)
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		/// <summary>
		/// Reads the number at position, after blanks and one comma; false (with position
		/// unchanged) when none stands there. "10-5" and "1.5.5" are two numbers each.
		/// </summary>
		public static bool ScanNumber(string text, ref int position, out double value)
		{
			value = 0;
			int i = SkipSeparators(text, position);
			int start = i;
			if (i < text.Length && (text[i] == '+' || text[i] == '-'))
				i++;
			int digits = 0;
			while (i < text.Length && char.IsDigit(text[i]))
			{
				i++;
				digits++;
			}
			if (i < text.Length && text[i] == '.')
			{
				i++;
				while (i < text.Length && char.IsDigit(text[i]))
				{
					i++;
					digits++;
				}
			}
			if (digits == 0)
				return false;
			if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
			{
				int exponent = i + 1;
				if (exponent < text.Length && (text[exponent] == '+' || text[exponent] == '-'))
					exponent++;
				if (exponent < text.Length && char.IsDigit(text[exponent]))
				{
					i = exponent;
					while (i < text.Length && char.IsDigit(text[i]))
						i++;
				}
			}
			if (!TryParseNumber(text.Substring(start, i - start), out value))
				return false;
			position = i;
			return true;
		}

		/// <summary>
		/// The position after blanks and at most one comma.
		/// </summary>
		public static int SkipSeparators(string text, int position)
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
				position++;
			if (position < text.Length && text[position] == ',')
			{
				position++;
				while (position < text.Length && char.IsWhiteSpace(text[position]))
					position++;
			}
			return position;
		}

		/// <summary>
		/// The numbers of a list such as a viewBox or points; reading stops at the first thing
		/// that is no number.
		/// </summary>
		public static ArrayList ParseNumbers(string text)
		{
			ArrayList numbers = new ArrayList();
			if (text == null)
				return numbers;
			int position = 0;
			double value;
			while (ScanNumber(text, ref position, out value))
				numbers.Add(value);
			return numbers;
		}
	}
}
