using System;
using System.Collections;
using System.Xml;
using App.Core;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// An element of a parsed tree: its name, parent, owning document, attributes and contents,
	/// and the line and column of its start tag, taken when it is created.
	/// </summary>
	internal class Element : IXmlElement, IXmlLineInfo {

		//*****************
		//  Field
		//*****************

		protected QualifiedName name;
		protected IXmlElement parent;
		protected IXmlDocument document;
		protected IXmlAttributeCollection attributeSet;
		protected IList children;
		private int lineNumber;
		private int linePosition;

		//*****************
		//  Construct
		//*****************

		public Element( QualifiedName name, IXmlElement parent, IXmlDocument document, IXmlLineInfo lineInfo ) {
			this.name = name;
			this.parent = parent;
			this.document = document;
			if( lineInfo != null && lineInfo.HasLineInfo() ) {
				lineNumber = lineInfo.LineNumber;
				linePosition = lineInfo.LinePosition;
			}
		}

		//*********************

		public QualifiedName Name {
			get { return name; }
		}

		public IXmlDocument Owner2 {
			get { return document; }
		}

		public IXmlDocument Document {
			get { return document; }
			set { document = value; }
		}

		public IXmlElement Parent {
			get { return parent; }
		}

		public IList Contents {
			get { return children; }
		}

		public IXmlAttributeCollection Attributes {
			get { return attributeSet; }
			set { attributeSet = value; }
		}

		/// <summary>
		/// Adds this element to the contents being collected for its parent.
		/// </summary>
		public virtual void Load( IList contents, Element element, object state, Elements.FactoryDefault factory ) {
			contents.Add( this );
		}

		/// <summary>
		/// Takes the parsed attributes and contents; the element itself is the result.
		/// </summary>
		public virtual IXmlElement CreateChild( IXmlAttributeCollection attributes, IList contents, Recorder recorder ) {
			attributeSet = attributes;
			children = contents;
			return this;
		}

		public bool HasLineInfo() {
			return lineNumber > 0;
		}

		public int LineNumber {
			get { return lineNumber; }
		}

		public int LinePosition {
			get { return linePosition; }
		}
	}
}
