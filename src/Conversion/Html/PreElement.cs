using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the PRE element: preformatted text: a block in a monospace font keeping spaces and line feeds.
    /// </summary>
    internal class PreElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteBlock(reader, xmlWriter, contentStack, "margin-top", "1em", "margin-bottom", "1em", "font-family", "monospace", "white-space", "pre", "linefeed-treatment", "preserve", "white-space-collapse", "false", "white-space-treatment", "preserve", "wrap-option", "no-wrap");
        }
    }
}
