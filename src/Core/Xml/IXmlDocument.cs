/*
 * The root element type: an IXmlElement that also exposes a FactoryDefault.
 */
using Xml.Parsing;
using Xml.Parsing.Elements;

namespace Core.Xml
{
	internal interface IXmlDocument : IXmlElement
	{
		FactoryDefault Factory { get; }
	}
}
