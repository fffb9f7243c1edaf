using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the Q element: an inline quotation between quotation marks.
    /// </summary>
    internal class QElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteStart(reader, xmlWriter, "fo:inline");
            xmlWriter.WriteString("\u201C");
            ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            xmlWriter.WriteString("\u201D");
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
