/*
 * An element tree node with a qualified name, owning document, parent, content list and
 * replaceable attribute collection. Load takes contents, a parsed Element, a state object and a
 * factory, and CreateChild builds a nested element.
 */
using System.Collections;

using Xml.Parsing;
using Xml.Parsing.Elements;
using App.Core;

namespace Core.Xml
{
	internal interface IXmlElement
	{
		QualifiedName Name { get; }

		IXmlDocument Owner2 { get; }

		IXmlElement Parent { get; }
		
		IList Contents { get; }

		IXmlAttributeCollection Attributes { get; set; }
		
		void Load( IList contents, Element element, object state, FactoryDefault factory );

		IXmlElement CreateChild( IXmlAttributeCollection attributes, IList contents, Recorder recorder );
	}
}
