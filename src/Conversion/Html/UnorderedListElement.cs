using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the UL element (and MENU, DIR): a list block whose items carry bullets.
    /// </summary>
    internal class UnorderedListElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            OrderedListElement.WriteList(reader, xmlWriter, true, 1, contentStack);
        }
    }
}
