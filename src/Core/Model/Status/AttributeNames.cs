using System;
using System.Collections;
using Publishing;
using Reader.Collections;

namespace Core.Model.Status
{
	/// <summary>
	/// The names of the VML elements and attributes. Their codes are those PresetShape.Bind
	/// switches on: an attribute's id is its name's code, an element's adds the code of the VML
	/// namespace (0x08000000), so the fill element is 134217951. One definition stands for each
	/// name, so nodes can be told apart by reference.
	/// </summary>
	internal class AttributeNames
	{
		public static readonly Tag Namespace = new Tag(0x08000000, "urn:schemas-microsoft-com:vml");
		public static readonly KeywordTable Keywords = CreateKeywords();
		private static readonly Hashtable definitions = new Hashtable();

		private static KeywordTable CreateKeywords()
		{
			KeywordTable keywords = new KeywordTable(64);
			keywords.Add("id", 106);
			keywords.Add("coordorigin", 137);
			keywords.Add("coordsize", 139);
			keywords.Add("fill", 223);
			keywords.Add("fillcolor", 226);
			keywords.Add("handles", 309);
			keywords.Add("insetpen", 436);
			keywords.Add("path", 464);
			keywords.Add("stroke", 573);
			keywords.Add("strokecolor", 581);
			keywords.Add("strokeweight", 583);
			keywords.Add("formulas", 585);
			keywords.Add("textpath", 612);
			keywords.Add("textbox", 613);
			keywords.Add("v", 641);
			keywords.Add("stroked", 698);
			keywords.Add("filled", 699);
			return keywords;
		}

		public static readonly ElementDefinition Group = Element("group");
		public static readonly ElementDefinition ShapeType = Element("shapetype");
		public static readonly ElementDefinition Table = Element("table");
		public static readonly ElementDefinition Type = Attribute("type");
		public static readonly ElementDefinition Start = Attribute("startangle");
		public static readonly ElementDefinition End = Attribute("endangle");
		public static readonly ElementDefinition P1 = Attribute("from");
		public static readonly ElementDefinition P2 = Attribute("to");
		public static readonly ElementDefinition P3 = Attribute("control1");
		public static readonly ElementDefinition P4 = Attribute("control2");

		/// <summary>
		/// The style properties a shape is placed with; the keys the style attribute's
		/// declarations are stored under.
		/// </summary>
		public static readonly ElementDefinition Left = MessageIds.Left;
		public static readonly ElementDefinition Top = MessageIds.Top;
		public static readonly ElementDefinition Width = MessageIds.Width;
		public static readonly ElementDefinition Height = MessageIds.Height;

		/// <summary>
		/// The VML element of that local name.
		/// </summary>
		public static ElementDefinition Element(string name)
		{
			return Define(Keywords[name], Namespace, "v");
		}

		/// <summary>
		/// The attribute of that local name, which has no namespace.
		/// </summary>
		public static ElementDefinition Attribute(string name)
		{
			return Define(Keywords[name], null, null);
		}

		private static ElementDefinition Define(Tag name, Tag ns, string prefix)
		{
			lock (definitions)
			{
				int id = name.Code + (ns == null ? 0 : ns.Code);
				ElementDefinition definition = definitions[id] as ElementDefinition;
				if (definition == null)
				{
					definitions[id] = definition = new ElementDefinition(name, ns, prefix);
				}
				return definition;
			}
		}
	}
}
