using Xml.Parsing;
using Xml.Parsing.Elements;

namespace Core.Xml
{
	internal interface IXmlDocument : IXmlElement
	{
		n24CD Factory { get; }
	}
}
