using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the TEXTAREA element: a framed block showing its text as written, in a
    /// monospace font.
    /// </summary>
    internal class TextareaElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteStart(reader, xmlWriter, "fo:block", "border", "1pt inset #808080", "padding", "2pt", "font-family", "monospace",
                "linefeed-treatment", "preserve", "white-space-collapse", "false", "white-space-treatment", "preserve");
            ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
