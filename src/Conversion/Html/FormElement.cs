using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the FORM element: a form: a block holding its controls.
    /// </summary>
    internal class FormElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteBlock(reader, xmlWriter, contentStack, "margin-bottom", "1em");
        }
    }
}
