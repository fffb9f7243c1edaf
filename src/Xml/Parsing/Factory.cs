/*
 * Builds an element tree from an XmlReader by recursive descent. Parse skips ahead to the first
 * element and lets a registered handler build the document if one matches; otherwise it creates a
 * RootElement and fills it through ParseElementContent. ParseElementContent collects attributes
 * through ParseAttribute and then reads child nodes, sending elements to ParseChildElement, which
 * recurses, and text to ParseTextNode. Finally it asks the element to build its result with the
 * Recorder stored in root. All methods share one reader, and the child loop depends on
 * ParseElementContent leaving it on the node after the element's end.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Collections;
using Core.Xml;
using App.Core;

namespace Xml.Parsing {
	/// <summary>
	/// XML Factory
	/// </summary>
	internal class Factory : Elements.FactoryDefault {

		//***********************
		//  Fields
		//***********************

		private XmlSource context;
		private System.Collections.Hashtable userData = new System.Collections.Hashtable();
		private NameDictionary namespaces = new NameDictionary();
		/// <summary>
		/// The default context can be replaced through Builder.
		/// </summary>
		private IXmlContext builder = new ValueProvider();

		protected System.Xml.XmlReader xmlReader;
		protected System.Xml.IXmlLineInfo lineInfo;
		protected IXmlDocument element;
		protected System.Collections.IDictionary elementHandlers;
		protected System.Collections.IDictionary attributeHandlers;
		protected readonly NameDictionary attributeNames;
		protected readonly NameDictionary elementNames;
		protected Recorder root;

		//*********************
		//  Construct
		//*********************

		public Factory ( NameDictionary attributeRoot, NameDictionary elementRoot, System.Xml.XmlReader xmlReader ) {

			// 属性の宣言空間
			attributeNames = attributeRoot == null ? new NameDictionary() : attributeRoot;

			// 要素の宣言空間
			elementNames = elementRoot == null ? new NameDictionary() : elementRoot;

			// XmlReader
			this.xmlReader = xmlReader;
			// Line info comes either from the reader itself or from the inner reader of an
			// XmlValidatingReader; otherwise it stays null, and elements are created with no line
			// info.
			if(xmlReader != null) {
				if( xmlReader is System.Xml.IXmlLineInfo ) {
					lineInfo = xmlReader as System.Xml.IXmlLineInfo;
				} else if( xmlReader is XmlValidatingReader ) {
					lineInfo = (((XmlValidatingReader)xmlReader).Reader as System.Xml.IXmlLineInfo);
				}
			}

		}

		//*********************
		//  Public method
		//*********************

		public NameDictionary Namespaces {
			get {
				return namespaces;
			}
		}

		public XmlSource Context {
			get {
				return context;
			}
			set {
				context = value;
			}
		}
	
		public System.Collections.Hashtable UserData {
			get {
				return userData;
			}
		}

		public XmlReader Reader {
			get {
				return xmlReader;
			}
		}

		public System.Xml.IXmlLineInfo LineInfo {
			get {
				return lineInfo;
			}
		}

		public IXmlDocument CurrentElement {
			get {
				return element;
			}
		}

		public virtual void OnAttribute( object stream, string encoding ) {
			// nothing
		}

		public virtual IXmlElement ParseElement( QualifiedName @class, IXmlElement parent, object option ) {
			// this.element is the root set by Parse, so every parsed element is tied to the same
			// document.
			Element element = new Element( @class, parent, this.element, lineInfo );
			return ParseElementContent( element, parent, option );
		}

		public IXmlElement ParseElementContent( IXmlElement element, IXmlElement parent, object option ) {
			IXmlAttributeCollection attrList = null;

			// 属性の取得
			if( xmlReader.MoveToFirstAttribute() ) {
				attrList = new AttributeSet( attributeNames );
				// Each attribute name is mapped through attributeNames. A handler that returns
				// null drops the attribute, and a repeated key overwrites the earlier value.
				QualifiedName class_ = attributeNames[xmlReader.Name];
				IXmlAttribute value = ParseAttribute( class_, element, attrList, xmlReader.Value );
				if( value != null ) {
					attrList[class_] = value;
				}
				while( xmlReader.MoveToNextAttribute() ) {
					class_ = attributeNames[xmlReader.Name];
					value = ParseAttribute( class_, element, attrList, xmlReader.Value );
					if( value != null ) {
						attrList[class_] = value;
					}
				}
				xmlReader.MoveToElement();
			} else {
				attrList = null;
			}

			// 属性を取得
			element.Attributes = attrList;

			// 子要素の取得
			System.Collections.IList childList = null;
			// An empty element such as <a/> has no content; the else branch reads past it and
			// passes no child list.
			if( !xmlReader.IsEmptyElement && xmlReader.NodeType != XmlNodeType.EndElement ) {
				childList = new System.Collections.ArrayList();
				xmlReader.Read();

				// Nested elements are consumed by the recursion, so only this element's own end
				// tag stops the loop. Text nodes are advanced here because ParseTextNode does not
				// move the reader. Comments and processing instructions are skipped.
				while( xmlReader.NodeType != XmlNodeType.EndElement ) {
					IXmlElement child;
					switch( xmlReader.NodeType ) {
						case XmlNodeType.Element:
							child = ParseChildElement( element, option );
							if( child != null ) {
								child.Load( childList, element as Element, option, this );
							}
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
						case XmlNodeType.Whitespace:
							child = ParseTextNode( element, option );
							if( child != null ) {
								child.Load( childList, element as Element, option, this );
							}
							xmlReader.Read();
							break;
						default:
							xmlReader.Read();
							break;
					}
				}
				// Reading past the root's end tag can fail at the end of the document; that failure is
				// ignored so the finished element is still returned.
				int endDepth = xmlReader.Depth;
				try {
					xmlReader.Read();
				}
				catch {
					if( endDepth > 0 ) {
						throw;
					}
				}
			} else {
				// 終了
				xmlReader.Read();
				childList = null;
			}


			// childList is null for empty elements and attrList is null for elements without
			// attributes.
			return element.CreateChild( attrList, childList, root );
		}

		public NameDictionary ElementNames {
			get {
				return elementNames;
			}
		}

		public IXmlContext Builder {
			get {
				return builder;
			}
			set {
				builder = value;
			}
		}

		public NameDictionary AttributeNames {
			get {
				return attributeNames;
			}
		}

		public Recorder Root {
			get {
				return root;
			}
		}

		//*********************

		public virtual IXmlAttribute ParseAttribute( QualifiedName aName, IXmlElement element, IXmlAttributeCollection insertTo, string value ) {
			// Neither attributeHandlers nor elementHandlers is assigned in this class; while they
			// are null, every attribute takes the default path.
			if( attributeHandlers != null ) {
				AttributeHandler handler = attributeHandlers[aName] as AttributeHandler;
				if( handler != null ) {
					return handler( aName, element, this, insertTo, value );
				}
			}

			// デフォルト
			return ParseAttributeDefault( aName, element, this, insertTo, value, lineInfo );
		}

		/// <summary>
		/// The raw attribute text is wrapped unchanged, and the other parameters are ignored.
		/// </summary>
		public static IXmlAttribute ParseAttributeDefault( QualifiedName aName, IXmlElement element, Factory Fc, IXmlAttributeCollection insertTo, string value, IXmlLineInfo lineInfo ) {
			return new String( value );
		}

		/// <summary>
		/// The element's Handler decides how it is built: an ElementHandler gets the reader, an
		/// AttributeHandler gets the option, and with neither a plain Element is parsed.
		/// </summary>
		public virtual IXmlElement ParseChildElement( IXmlElement parent, object option ) {
			// Elements are looked up by LocalName, but ParseTextNode uses Name, which for text,
			// CDATA and whitespace nodes is "#text", "#cdata-section" or "#whitespace"; handlers
			// for those nodes are registered under those names.
			QualifiedName class_ = elementNames[xmlReader.LocalName];
			object value = class_.Handler;
			if( value != null ) {
				ElementHandler handler = value as ElementHandler;
				if( handler != null ) {
					return handler( class_, xmlReader, this, parent, element, lineInfo );
				} else {
					Elements.AttributeHandler handler2 = value as Elements.AttributeHandler;
					if( handler2 != null ) {
						return handler2( class_, parent, this, option );
					}
				}
			}
			return ParseElement( class_, parent, option );
		}

		public virtual IXmlElement ParseTextNode( IXmlElement parent, object option ) {
			QualifiedName class_ = elementNames[xmlReader.Name];
			object value = class_.Handler;
			if( value != null ) {
				ElementHandler handler = value as ElementHandler;
				if( handler != null ) {
					return handler( class_, xmlReader, this, parent, element, lineInfo );
				} else {
					Elements.AttributeHandler handler2 = value as Elements.AttributeHandler;
					if( handler2 != null ) {
						return handler2( class_, parent, this, option );
					}
				}
			}

			Element child = new TextElement( class_, parent, element, lineInfo, xmlReader.Value );
			child.CreateChild( null, null, root );
			return child;
		}

		public virtual IXmlDocument Parse( Recorder recorder ) {

			// root must be set before parsing, because ParseElementContent passes it to every
			// CreateChild call.
			root = recorder;
			
			// The XML declaration, comments and whitespace before the first element are skipped; a
			// reader that ends before any element gives null.
			while( xmlReader.NodeType != XmlNodeType.Element ) {
				if( !xmlReader.Read() ) {
					// no element
					return null;
				}
			}

			QualifiedName @class = elementNames[xmlReader.LocalName];

			// elementHandlers is consulted only for the top element; child elements use their
			// QualifiedName's Handler instead.
			if( elementHandlers != null ) {
				object value = elementHandlers[@class];
				if( value != null ) {
					ElementHandler handler = value as ElementHandler;
					if( handler != null ) {
					     return handler( @class, xmlReader, this, null, null, lineInfo ) as IXmlDocument;
					} else {
						Elements.AttributeHandler handler2 = value as Elements.AttributeHandler;
					    if( handler2 != null ) {
							 return handler2( @class, null, this, null ) as IXmlDocument;
					    }
					}
				}
			}

			// element is set before content is parsed, so children are created with this root as
			// their document; the RootElement itself is returned, not the value from
			// ParseElementContent.
			element = new RootElement( @class, lineInfo, this );
			ParseElementContent( element as Element, null, null );

			return element;	 // top element

		}

	}
}
