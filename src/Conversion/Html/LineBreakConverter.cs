/*
 * Writes one fo:block for an HTML br, carrying its id, inline style and other attributes, and
 * reads the caller's contentStack to decide whether that block holds a preserved space.
 */
using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the Br element
    /// </summary>
    internal class LineBreakConverter
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void WriteLineBreak(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            xmlWriter.BreakPoint(reader.Name);

            xmlWriter.WriteStartElement("fo:block");

            string attr = null;

            attr = reader.GetAttribute("id");

            if (attr != null)
            {
                xmlWriter.WriteAttributeString("id", attr);
            }

            attr = reader.GetAttribute("style");

            if (attr != null)
            {
                new StyleParser(xmlWriter, attr);
            }

            AttributeApplier.Process(reader, xmlWriter);

            if (contentStack.Count > 0)
            {
                // When the previous recorded sibling was a br, div, p, pre or table, the block
                // gets white-space pre and one raw space so it is not empty. The attribute must
                // come before the raw text, since no attribute can be added once content is
                // written. An empty contentStack skips this.
                if ((contentStack[contentStack.Count - 1] as String) == "br" || (contentStack[contentStack.Count - 1] as String) == "div" ||
                    (contentStack[contentStack.Count - 1] as String) == "p" || (contentStack[contentStack.Count - 1] as String) == "pre" ||
                    (contentStack[contentStack.Count - 1] as String) == "table")
                {
                    xmlWriter.WriteAttributeString("white-space", "pre");
                    xmlWriter.WriteRaw(" ");
                }
            }

            reader.MoveToElement();

            // Any content of a br that is not self-closing is read and dropped up to its closing
            // tag.
            if (!reader.IsEmptyElement)
            {
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName.ToLower().Equals("br"))
                    {
                        break;
                    }
                }
            }

            xmlWriter.WriteEndElement();

            xmlWriter.EndBlock();
        }
    }
}
