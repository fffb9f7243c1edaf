/*
 * Builds an FO document tree from an XmlReader. Parse requires the first element to have the local
 * name root and remembers the recorder that collects warnings and errors. It then sets rootElement
 * before any content is parsed, because the elements and text built here are all tied to it. The
 * overrides below create child elements, text nodes and attributes as content is read. Elements
 * and text their parent does not allow are rejected, and ids seen in attributes are collected into
 * ElementsById.
 */
using System;
using System.Xml;
using System.Collections;

using App.Core;
using Core.Xml;
using Xml.Parsing;

using Reader.Xml.Parsing.Attributes;
using Reader.Xml.Parsing.Elements;

namespace Reader.Xml.Parsing {
	//=========================================================================
	internal class FoParser : Factory {
		//=========================================================================
		private App.Drawing.Charting.FontInstanceCache fontCache;
		
		//=========================================================================
		protected ElementContext rootElement;

		//=========================================================================
		private App.Drawing.Charting.IFontDescriptor fontDescriptor;
		
		public readonly Hashtable Handlers = new Hashtable();

		/// <summary>
		/// The elements of the document by their id.
		/// </summary>
		public readonly Hashtable ElementsById = new Hashtable();
		
		//=====================================================================
		public FoParser(XmlReader reader, App.Drawing.Charting.IFontDescriptor descriptor) : base(FoNames.Namespace, FoNames.Elements, reader) {
			fontDescriptor = descriptor;
			// The cache is built once, from the same descriptor, and is handed out through
			// FontMapperProperty.
			fontCache = new App.Drawing.Charting.FontInstanceCache(descriptor);
		}
		
		//=====================================================================
		public App.Drawing.Charting.FontInstanceCache FontMapperProperty {
			get { return fontCache; }
		}
		
        //=====================================================================
		public override void OnAttribute(object source, string message) {
			// Writes to root, which Parse assigns from its recorder, so warnings go to the
			// recorder of the current parse; ParseElement also reports rejected elements through
			// here.
			root.Entries.Add(new Warning(message, "FO", source));
		}

		//=====================================================================
		public override IXmlAttribute ParseAttribute(QualifiedName name, IXmlElement owner, IXmlAttributeCollection attributes, string value) {
			// Trimming happens before both the id lookup and any parser, so " a1 " and "a1"
			// register the same id.
			value = value.Trim();
			// Only the first owner of an id is kept; a later element with the same id leaves the
			// table unchanged.
			if (name == FoNames.Id && !ElementsById.ContainsKey(value)) {
				ElementsById[value] = owner;
			}
			// A parser attached to the attribute name takes precedence; without one the base
			// factory handles the value.
			AttributeParser parser = name.Handler as AttributeParser;
			if (parser != null) {
				return parser.Parse(name, owner, this, attributes, value);
			}
			else {
				return base.ParseAttribute(name, owner, attributes, value);
			}
		}

		//=====================================================================
		public override IXmlElement ParseElement(QualifiedName name, IXmlElement parent, object state) {
			// The root element has no parent and is never checked against ElementLookup.
			if(parent != null) {
				if (ElementLookup.Get(parent.Name, name) == Filter.None) {
					OnAttribute(ElementInfo.Create(name, lineInfo), "Element " + name.Name + " is not allowed in " + parent.Name.Name + "; skipped.");
					// Skip moves the reader past the rejected element together with all its
					// descendants, so none of them is parsed.
					xmlReader.Skip();
					return null;
				}
			}
			// Built with rootElement, which Parse assigns before any content is parsed.
			Element foElement = new FoElement(name, parent, rootElement, lineInfo);
			return ParseElementContent(foElement, parent, state);
		}

		//=====================================================================
		public override IXmlDocument Parse(Recorder recorder) {
			// Stored first so that OnAttribute and the text nodes report into this recorder.
			root = recorder;
			recorder.BeginProgress("Parsing FO", 0);
			try {
				// Searching root element
				while (xmlReader.NodeType != System.Xml.XmlNodeType.Element && xmlReader.Read());
				if (xmlReader.NodeType == System.Xml.XmlNodeType.Element) {
					// Root element found
					if (xmlReader.LocalName != "root") {
						throw new Exception("fo:root is not top node.");
					}
					QualifiedName name = elementNames[xmlReader.LocalName];
					// A handler registered for the root name replaces the default root
					// construction, and its result is returned as the document.
					if (elementHandlers != null) {
						object handler = elementHandlers[name];
						if (handler != null) {
							IElementParser parser = handler as IElementParser;
							if (parser != null) {
								return parser.Parse(name, xmlReader, this, null, null, lineInfo) as IXmlDocument;
							}
							global::Xml.Parsing.Elements.AttributeHandler attributeHandler = handler as global::Xml.Parsing.Elements.AttributeHandler;
							if (attributeHandler != null) {
								return attributeHandler(name, null, this, null) as IXmlDocument;
							}
						}
					}

					// rootElement and element are set before ParseElementContent, so each child
					// built during parsing refers to this root.
					rootElement = new ElementContext(name, null, lineInfo, recorder, this);
					element = rootElement;
					ParseElementContent(rootElement, null, null);
					recorder.EndProgress();
					return rootElement;
				}
				else {
					recorder.EndProgress();
					return null;
				}
			}
			catch (Exception ex) {
				recorder.EndProgress();
				recorder.Entries.Add(new Error("Invalid fo file : " + ex.Message, "FO"));
				return null;
			}
		}
		
		//=====================================================================
		public virtual IXmlElement CreateTextElement(IXmlElement parent, string text, object state) {
			TextElement textElement = new TextElement(parent, rootElement, lineInfo, text, 10);
			textElement.CreateChild(null, null, root);
			return textElement;
		}
		
		//=====================================================================
		public override IXmlElement ParseChildElement(IXmlElement parent, object state) {
			QualifiedName name = elementNames[xmlReader.LocalName];
			// Dispatch order is an IElementParser handler, then an AttributeHandler delegate, and
			// only with neither of them ParseElement; the handler paths bypass the ElementLookup
			// check.
			object handler = name.Handler;
			if (handler != null) {
				IElementParser parser = handler as IElementParser;
				if (parser != null) {
					return parser.Parse(name, xmlReader, this, parent as FoElement, rootElement, lineInfo);
				}
				else {
					global::Xml.Parsing.Elements.AttributeHandler attributeHandler = handler as global::Xml.Parsing.Elements.AttributeHandler;
					if (attributeHandler != null) {
						return attributeHandler(name, parent, this, state);
					}
				}
			}
			return ParseElement(name, parent, state);
		}

		//=====================================================================
		public override IXmlElement ParseTextNode(IXmlElement parent, object state) {
			// Text under a parent that does not allow FoNames.Text is dropped silently, without
			// the warning that rejected elements get.
			if (ElementLookup.Get(parent.Name, FoNames.Text) == Filter.None) {
				return null;
			}
			switch(xmlReader.NodeType) {
				case System.Xml.XmlNodeType.Whitespace :
				case System.Xml.XmlNodeType.SignificantWhitespace :
					FoElement foElement = parent as FoElement;
					// block stays false when the parent is not an FoElement; for an FoElement it
					// is true unless its Display value has Type 2.
					bool block = false;
					if (foElement != null) {
						block = !(foElement[FoNames.Display].Type == 2);
					}
					TextElement textElement = new WhitespaceElement(parent, rootElement, lineInfo, xmlReader.Value, block, 10);
					textElement.CreateChild(null, null, root);
					return textElement;
				default :
					textElement = new TextElement(parent, rootElement, lineInfo, xmlReader.Value, 10);
					textElement.CreateChild(null, null, root);
					return textElement;
			}
		}
	}
}
