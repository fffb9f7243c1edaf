using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the P element: a paragraph: a block with a line of space around it.
    /// </summary>
    internal class ParagraphElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteBlock(reader, xmlWriter, contentStack, "margin-top", "1em", "margin-bottom", "1em");
        }
    }
}
