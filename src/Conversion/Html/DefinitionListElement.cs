using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the DL element: a block of terms (dt) each followed by its definitions (dd),
    /// which are indented.
    /// </summary>
    internal class DefinitionListElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            ContentWriter.WriteStart(reader, xmlWriter, "fo:block", "margin-top", "1em", "margin-bottom", "1em");
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
                {
                    string name = reader.NodeType == XmlNodeType.Element ? reader.LocalName.ToLower() : null;
                    if (name == "dt")
                    {
                        ContentWriter.WriteBlock(reader, xmlWriter, contentStack);
                    }
                    else if (name == "dd")
                    {
                        ContentWriter.WriteBlock(reader, xmlWriter, contentStack, "margin-left", "30pt");
                    }
                    else
                    {
                        ContentWriter.WriteNode(reader, xmlWriter, contentStack);
                    }
                }
            }
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
