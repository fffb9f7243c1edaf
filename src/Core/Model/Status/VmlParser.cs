/*
 * Builds a drawing tree from a VML document in one forward pass over an XmlReader. Load must run
 * first: it creates the style sheet cache and fills the handler table keyed by attribute id. Parse
 * turns each VML element into a node through CreateElement, hangs it under the current node and
 * hands its attributes to ReadAttributes. ReadAttributes sends the style attribute to the style
 * sheets, inset on a shape to PresetShape, and every other name through Apply to its registered
 * handler. A stack of flags records which open elements made nodes, so end tags move back up only
 * for those.
 */
using System;
using System.Collections;
using System.Xml;
using App.Core;
using Core.Model.Conditions;

namespace Core.Model.Status
{
	/// <summary>
	/// Reads a VML drawing into its tree of groups, shapes and their parts. Each attribute goes to
	/// the handler registered for its name (Load registers them); the style attribute's
	/// declarations go through the CSS property handlers. A drawing whose outermost VML element
	/// is not a group gets a default group around its shapes.
	/// </summary>
	internal class VmlParser
	{
		/// <summary>
		/// Only elements in this namespace make nodes; other elements are passed over, while their
		/// VML descendants still attach to the current node.
		/// </summary>
		public const string Namespace = "urn:schemas-microsoft-com:vml";

		/// <summary>
		/// The outline of v:rect in its default 1000 by 1000 coordinate space.
		/// </summary>
		private const string RectanglePath = "m0,0l1000,0,1000,1000,0,1000xe";

		/// <summary>
		/// Maps an attribute definition's Id to its handler; Apply ignores names that were never
		/// registered.
		/// </summary>
		private Hashtable handlers = new Hashtable();
		private StyleSheetCache sheets;

		public void Load()
		{
			// ReadAttributes sends style attributes to this cache, so Parse needs Load to have
			// run.
			sheets = new StyleSheetCache();
			Register("id", ShapeIdentifier.Handler);
			Register("type", CssParser.RawHandler);
			Register("adj", PresetShape.AdjustHandler);
			Register("coordorigin", CoordinatePair.PairHandler);
			Register("coordsize", PresetShape.SizeHandler);
			Register("filled", PresetShape.FilledHandler);
			Register("stroked", PresetShape.StrokedHandler);
			Register("on", BooleanLookup.Handler);
			Register("path", VmlPath.ApplyHandler);
			Register("v", VmlPath.ApplyHandler);
			Register("fillcolor", CssParser.ColorHandler);
			Register("strokecolor", CssParser.ColorHandler);
			Register("color", CssParser.ColorHandler);
			Register("strokeweight", CssParser.LengthHandler);
			Register("weight", CssParser.LengthHandler);
			Register("startangle", CssParser.LengthHandler);
			Register("endangle", CssParser.LengthHandler);
			Register("from", CoordinatePair.PairHandler);
			Register("to", CoordinatePair.PairHandler);
			Register("control1", CoordinatePair.PairHandler);
			Register("control2", CoordinatePair.PairHandler);
			// eqn holds a v:f formula, which is added to the owning shape rather than kept on the
			// element.
			Register("eqn", new ParserBase.ParseHandler(AddFormula));
		}

		private void Register(string name, ParserBase.ParseHandler handler)
		{
			handlers[AttributeNames.Attribute(name).Id] = handler;
		}

		/// <summary>
		/// v:f: the formula joins those of the shape (or shape type) its v:formulas belongs to.
		/// </summary>
		private static void AddFormula(XmlTokenReader token, AttributeParser parser, StyleTarget target)
		{
			// The v:f element's parent is v:formulas, and that element's parent is the shape or
			// shape type, so the formula goes two levels up. A v:f with no parent, or not under a
			// shape, adds nothing.
			PresetShape shape = target.Parent == null ? null : PresetShape.FindShape(target.Parent.Parent);
			if (shape != null)
			{
				shape.Add(token.CurrentValue);
			}
		}

		private static DrawingElement CreateElement(string name, StyleTarget parent, AttributeParser parser)
		{
			ElementDefinition definition = AttributeNames.Element(name);
			// Unknown VML names fall through to a plain DrawingElement, which keeps the tree's
			// shape and still takes attributes.
			switch (name)
			{
				case "group":
					return new ShapeGroup(definition, parent, parser);
				case "shape":
				case "shapetype":
				case "rect":
					return new PresetShape(definition, parent, parser);
				case "oval":
					return new PathLayout(definition, parent, parser);
				case "arc":
					return new ArcShape(definition, parent, parser);
				case "curve":
					return new QuadShape(definition, parent, parser);
				case "fill":
					return new FillStyle(definition, parent, parser);
				case "stroke":
					return new StrokeStyle(definition, parent, parser);
				case "path":
					return new PathStyle(definition, parent, parser);
				case "textbox":
					return new TextBoxStyle(definition, parent, parser);
				case "textpath":
					return new TextRectStyle(definition, parent, parser);
				case "handles":
					return new HandleStyle(definition, parent, parser);
				case "formulas":
					return new GuideList(definition, parent, parser);
			}
			return new DrawingElement(definition, parent, parser);
		}

		public AttributeParser Parse(XmlReader reader)
		{
			AttributeParser parser = new AttributeParser(null, null);
			DeclarationReader token = new DeclarationReader(AttributeNames.Keywords);
			// Holds one bool for each open element that has an end tag: true when it made a node.
			// Empty elements push nothing, because the reader gives them no end tag.
			Stack open = new Stack();
			DrawingElement current = null;
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.EndElement)
				{
					if ((bool)open.Pop())
					{
						// Only a closing VML element steps current up to its parent.
						current = current.Parent as DrawingElement;
					}
					continue;
				}
				if (reader.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				bool empty = reader.IsEmptyElement;
				DrawingElement node = null;
				if (reader.NamespaceURI == Namespace)
				{
					// When the first VML element is not a group, a default group becomes both root
					// and current, and the element becomes its child. For example, a lone v:rect
					// ends up inside a default group.
					if (current == null && reader.LocalName != "group")
					{
						ShapeGroup root = new ShapeGroup(AttributeNames.Group, null, parser);
						root.Default = true;
						parser.Root = current = root;
					}
					node = CreateElement(reader.LocalName, current, parser);
					// When the first VML element is itself a group, that group becomes the root.
					if (parser.Root == null)
					{
						parser.Root = node;
					}
					ReadAttributes(reader, token, parser, node);
				}
				if (!empty)
				{
					open.Push(node != null);
					if (node != null)
					{
						current = node;
					}
				}
			}
			return parser;
		}

		private void ReadAttributes(XmlReader reader, DeclarationReader token, AttributeParser parser, DrawingElement node)
		{
			string name = reader.LocalName;
			for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
			{
				// Attributes in any namespace, xmlns declarations included, are skipped; only
				// unprefixed attributes are read.
				if (reader.NamespaceURI.Length != 0)
				{
					continue;
				}
				if (reader.LocalName == "style")
				{
					sheets.ParseStyle((CssString)reader.Value, parser, node);
				}
				else if (reader.LocalName == "inset" && node is PresetShape)
				{
					PresetShape.ParseInset(reader, parser, node, AttributeNames.Attribute("inset"));
				}
				else
				{
					Apply(token, parser, node, reader.LocalName, reader.Value);
				}
			}
			// Returns the reader to the element so the Read loop continues from there.
			reader.MoveToElement();
			// A rect without its own path gets the outline of its 1000 by 1000 space. This runs
			// after the attributes, so a path that was given wins.
			if (name == "rect" && !node.Attributes.Contains(AttributeNames.Attribute("path")))
			{
				Apply(token, parser, node, "path", RectanglePath);
			}
		}

		private void Apply(DeclarationReader token, AttributeParser parser, DrawingElement node, string name, string value)
		{
			ParserBase.ParseHandler handler = handlers[AttributeNames.Attribute(name).Id] as ParserBase.ParseHandler;
			if (handler == null)
			{
				return;
			}
			// The attribute is rewritten as a CSS declaration, so fillcolor="red" becomes
			// "fillcolor:red". That way the same token reader and handlers serve both attributes
			// and style. The handler runs only when a declaration is found.
			token.SetText((CssString)(name + ":" + value));
			if (token.FirstAttribute())
			{
				handler(token, parser, node);
			}
		}
	}
}
