using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the SUB element: a subscript: smaller and below the baseline.
    /// </summary>
    internal class SubElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteInline(reader, xmlWriter, contentStack, "baseline-shift", "sub", "font-size", "smaller");
        }
    }
}
