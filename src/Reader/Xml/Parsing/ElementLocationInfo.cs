/*
 * Adds nothing to FoElement; it only gives block-level elements a type of their own, built with
 * the same arguments.
 */
using System.Xml;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// A block-level FO element.
	/// </summary>
	internal class ElementLocationInfo : FoElement
	{
		public ElementLocationInfo(QualifiedName name, IXmlElement parent, ElementContext context, IXmlLineInfo lineInfo) : base(name, parent, context, lineInfo)
		{
		}
	}
}
