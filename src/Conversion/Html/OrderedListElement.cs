using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the OL element: a list block whose items are numbered from its start attribute.
    /// </summary>
    internal class OrderedListElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            int start;
            if (!int.TryParse(reader.GetAttribute("start"), out start))
            {
                start = 1;
            }
            WriteList(reader, xmlWriter, false, start, contentStack);
        }

        /// <summary>
        /// The list block with one list item for each li (an item's value attribute sets its
        /// number and those after it). Text between the items is dropped, as FO allows none there;
        /// another element becomes an item without a label.
        /// </summary>
        public static void WriteList(XmlReader reader, FoWriter xmlWriter, bool bullet, int number, ArrayList contentStack)
        {
            // A list inside a list item starts without space around it.
            bool nested = false;
            for (Core.Model.StyleTarget node = xmlWriter.Current; node != null; node = node.Parent)
            {
                nested |= node.Name.LocalName == "li";
            }
            ContentWriter.WriteStart(reader, xmlWriter, "fo:list-block", "provisional-distance-between-starts", "2em", "provisional-label-separation", "0.5em",
                "margin-top", nested ? null : "1em", "margin-bottom", nested ? null : "1em");
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (ContentWriter.ReadChildElement(reader, depth))
                {
                    if (reader.LocalName.ToLower() == "li")
                    {
                        int value;
                        if (int.TryParse(reader.GetAttribute("value"), out value))
                        {
                            number = value;
                        }
                        ListItemElement.Process(reader, xmlWriter, bullet, number++, contentStack);
                    }
                    else
                    {
                        ListItemElement.Process(reader, xmlWriter, false, 0, contentStack);
                    }
                }
            }
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
