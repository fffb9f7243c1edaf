/*
 * Top element of a tree that acts as its own document and keeps the factory that built it, so code
 * holding the document can reach that factory.
 */
using System.Xml;
using Core.Xml;

namespace Xml.Parsing {
	/// <summary>
	/// Top element of a parsed document
	/// </summary>
	internal class RootElement : Element, IXmlDocument, IXmlElement {

		//*****************
		//  Field
		//*****************

		private Elements.FactoryDefault factory;

		//*****************
		//  Construct
		//*****************

		public RootElement( QualifiedName @class, IXmlLineInfo lineInfo, Elements.FactoryDefault factory ) : base( @class, null, null, lineInfo ) {
			// The root passes null as its document to the base class and then sets Document to
			// itself, giving it the same document that the factory hands to its descendants.
			Document = this;
			this.factory = factory;
		}

		//*********************

		public Elements.FactoryDefault Factory {
			get {
				return factory;
			}
		}
	}
}
