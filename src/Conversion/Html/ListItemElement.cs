using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Text;
    using System.Collections;
    using Core.Model;
    using Xml.HtmlReading;

    /// <summary>
    /// Processes the LI element: a list item whose label is a bullet or the item's number in the
    /// list-style-type of its style (type attribute of the list, else disc or decimal).
    /// </summary>
    internal class ListItemElement
    {
        private static readonly string[] Types = { "none", "disc", "circle", "square", "decimal", "lower-alpha", "upper-alpha", "lower-latin", "upper-latin", "lower-roman", "upper-roman" };

        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="bullet">The item of an unordered list</param>
        /// <param name="number">The number of an ordered list's item; 0 with no bullet gives no label</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, bool bullet, int number, ArrayList contentStack)
        {
            bool item = reader.LocalName.ToLower() == "li";
            if (item)
            {
                ContentWriter.WriteStart(reader, xmlWriter, "fo:list-item");
            }
            else
            {
                xmlWriter.BreakPoint("li");
                xmlWriter.WriteStartElement("fo:list-item");
            }
            string type = GetListStyleType(xmlWriter.Current, bullet ? "disc" : "decimal");
            xmlWriter.WriteStartElement("fo:list-item-label");
            xmlWriter.WriteAttributeString("end-indent", "label-end()");
            xmlWriter.WriteStartElement("fo:block");
            xmlWriter.WriteAttributeString("text-align", "end");
            if (bullet || number > 0)
            {
                xmlWriter.WriteString(GetLabel(type, number));
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("fo:list-item-body");
            xmlWriter.WriteAttributeString("start-indent", "body-start()");
            xmlWriter.WriteStartElement("fo:block");
            if (item)
            {
                ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            }
            else
            {
                // An element that is no item stands in the body of an item of its own.
                ContentWriter.WriteNode(reader, xmlWriter, contentStack);
            }
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
            ContentWriter.WriteEnd(xmlWriter);
        }

        /// <summary>
        /// The list-style-type the item has: from its style or its list's, else from the type
        /// attribute of the list or the item, else the default.
        /// </summary>
        private static string GetListStyleType(TaggedRangeNode node, string defaultType)
        {
            CssValue value = node.ComputedStyle.GetValue(MessageIds.ListStyleType);
            if (value != null)
            {
                return value.ToString();
            }
            // The list-style shorthand is kept as written; its type is the word that names one.
            value = node.ComputedStyle.GetValue(MessageIds.ListStyle);
            if (value != null)
            {
                foreach (string word in value.ToString().ToLowerInvariant().Split(' '))
                {
                    if (Array.IndexOf(Types, word) >= 0)
                    {
                        return word;
                    }
                }
            }
            string type = node.GetAttribute("type");
            if (type == null && node.ParentElement != null)
            {
                type = node.ParentElement.GetAttribute("type");
            }
            switch (type)
            {
                case "1": return "decimal";
                case "a": return "lower-alpha";
                case "A": return "upper-alpha";
                case "i": return "lower-roman";
                case "I": return "upper-roman";
                case "disc":
                case "circle":
                case "square":
                    return type;
            }
            return defaultType;
        }

        /// <summary>
        /// The label of the item: a bullet, or the number with a full stop.
        /// </summary>
        public static string GetLabel(string type, int number)
        {
            switch (type)
            {
                case "none": return "";
                case "disc": return "\u2022";
                case "circle": return "\u25E6";
                case "square": return "\u25AA";
                case "lower-alpha":
                case "lower-latin":
                    return ToLetters(number).ToLower() + ".";
                case "upper-alpha":
                case "upper-latin":
                    return ToLetters(number) + ".";
                case "lower-roman": return ToRoman(number).ToLower() + ".";
                case "upper-roman": return ToRoman(number) + ".";
            }
            return number + ".";
        }

        private static string ToLetters(int number)
        {
            string letters = "";
            for (; number > 0; number = (number - 1) / 26)
            {
                letters = (char)('A' + (number - 1) % 26) + letters;
            }
            return letters;
        }

        private static string ToRoman(int number)
        {
            int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
            string[] digits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
            StringBuilder roman = new StringBuilder();
            for (int i = 0; i < values.Length; i++)
            {
                for (; number >= values[i]; number -= values[i])
                {
                    roman.Append(digits[i]);
                }
            }
            return roman.ToString();
        }
    }
}
