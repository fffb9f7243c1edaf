using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the BDO element: text in the direction its dir attribute gives.
    /// </summary>
    internal class BdoElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteInline(reader, xmlWriter, contentStack, "direction", reader.GetAttribute("dir"), "unicode-bidi", "bidi-override");
        }
    }
}
