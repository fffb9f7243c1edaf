using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the HR element: a horizontal rule: an empty block with a line along its top.
    /// </summary>
    internal class HorizontalRuleElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteBlock(reader, xmlWriter, contentStack, "margin-top", "0.5em", "margin-bottom", "0.5em", "border-top-style", "inset", "border-top-width", "1pt", "border-top-color", "#808080");
        }
    }
}
