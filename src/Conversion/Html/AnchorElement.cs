using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the A element: with href a basic link, to an id of the document for "#name",
    /// else to the address, in the body's link colour (blue without one) and underlined; without
    /// href an inline whose id is the anchor's name.
    /// </summary>
    internal class AnchorElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            string href = reader.GetAttribute("href");
            string name = reader.GetAttribute("name");
            if (href == null)
            {
                ContentWriter.WriteStart(reader, xmlWriter, "fo:inline", "id", name);
            }
            else
            {
                bool inside = href.StartsWith("#");
                ContentWriter.WriteStart(reader, xmlWriter, "fo:basic-link",
                    "internal-destination", inside ? href.Substring(1) : null,
                    "external-destination", inside ? null : ImageElement.ToUrl(href, xmlWriter),
                    "id", name, "color", xmlWriter.LinkColor == null ? "#0000ff" : AttributeApplier.ToColor(xmlWriter.LinkColor), "text-decoration", "underline");
            }
            ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
