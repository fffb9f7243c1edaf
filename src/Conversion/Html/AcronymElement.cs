using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the ACRONYM element: an acronym, as an inline.
    /// </summary>
    internal class AcronymElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteInline(reader, xmlWriter, contentStack);
        }
    }
}
