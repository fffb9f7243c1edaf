using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the DIV element (and CENTER, centred, and the other blocks of sections): a block; its
    /// width is kept for the page area.
    /// </summary>
    internal class DivElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            bool center = reader.LocalName.ToLower() == "center";
            ContentWriter.WriteStart(reader, xmlWriter, "fo:block", "text-align", center ? "center" : null);
            string width = AttributeApplier.GetWidth(reader, xmlWriter);
            ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            ContentWriter.WriteEnd(xmlWriter);
            xmlWriter.SetWidth(width);
        }
    }
}
