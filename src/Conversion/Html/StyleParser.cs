using System;

namespace Conversion.Html
{
    using System.Collections;
    using App.Core;
    using Core.Model;
    using Xml.HtmlReading;

    /// <summary>
    /// Reads the declarations of a style attribute into the node of the element being written
    /// and writes them as FO properties, on the open element or into a table of properties. A
    /// declaration the CSS parser cannot read is warned of; the others apply.
    /// </summary>
    internal class StyleParser
    {
        public StyleParser(FoWriter xmlWriter, string style) : this(xmlWriter, style, null)
        {
        }

        public StyleParser(FoWriter xmlWriter, string style, Hashtable properties)
        {
            TaggedRangeNode node = xmlWriter.Current;
            if (node == null)
            {
                return;
            }
            AttributeParser document = xmlWriter.Document;
            document.Owner.Sheets.ParseStyle((CssString)style, document, node);
            // In a table the style attribute's values replace those the element's attributes gave.
            Hashtable values = properties == null ? null : new Hashtable();
            foreach (DictionaryEntry entry in node.Attributes)
            {
                AttributeApplier.WriteValue(xmlWriter, (ElementDefinition)entry.Key, (CssValue)entry.Value, values);
            }
            if (values != null)
            {
                foreach (DictionaryEntry entry in values)
                {
                    properties[entry.Key] = entry.Value;
                }
            }
        }
    }
}
