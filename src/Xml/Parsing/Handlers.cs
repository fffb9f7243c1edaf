/*
 * Declares the callbacks and the parser contract for building XML elements and attributes from a
 * reader. Handlers get the qualified name, context objects and the parent or owning element, and
 * IElementParser exposes the reader, the line info and the namespaces while it parses.
 */
using System.Xml;
using App.Core;
using Core.Xml;

namespace Xml.Parsing
{
    internal delegate IXmlElement ElementHandler(QualifiedName name, XmlReader reader, Factory factory, IXmlElement parent, IXmlDocument document, IXmlLineInfo lineInfo);

    internal delegate IXmlAttribute AttributeHandler(QualifiedName name, IXmlElement element, Factory factory, IXmlAttributeCollection attributes, string value);
}

namespace Xml.Parsing.Elements
{
    internal interface IElementParser
    {
        IXmlDocument Parse(Recorder recorder);

        IXmlElement ParseChildElement(IXmlElement parent, object node);

        IXmlElement ParseTextNode(IXmlElement parent, object node);

        IXmlAttribute ParseAttribute(QualifiedName name, IXmlElement element, IXmlAttributeCollection attributes, string value);

        IXmlLineInfo LineInfo { get; }

        XmlReader Reader { get; }

        IXmlDocument CurrentElement { get; }

        NameDictionary Namespaces { get; }
    }

    /// <summary>
    /// This AttributeHandler returns an IXmlElement and differs from the one in Xml.Parsing, so
    /// code that imports both namespaces must qualify the name.
    /// </summary>
    internal delegate IXmlElement AttributeHandler(QualifiedName name, IXmlElement parent, IElementParser parser, object node);
}
