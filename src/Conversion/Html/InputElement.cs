using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Text;

    /// <summary>
    /// Processes the INPUT element as the control looks: a framed box with its value (stars for
    /// a password), a box with a mark for a checkbox or radio button, a grey button with its
    /// label, the image of an image button; a hidden input shows nothing.
    /// </summary>
    internal class InputElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="addBrowse">Set for a file input, which a Browse button follows</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ref bool addBrowse)
        {
            string type = ("" + reader.GetAttribute("type")).ToLower();
            string value = reader.GetAttribute("value");
            bool check = reader.GetAttribute("checked") != null;
            switch (type)
            {
                case "hidden":
                    ContentWriter.SkipContent(reader);
                    return;
                case "image":
                    ImageElement.Process(reader, xmlWriter, new System.Collections.ArrayList());
                    return;
                case "checkbox":
                    Write(reader, xmlWriter, check ? "x" : "\u00A0", "1pt inset #808080", null);
                    return;
                case "radio":
                    Write(reader, xmlWriter, check ? "\u2022" : "\u00A0", "1pt inset #808080", null);
                    return;
                case "submit":
                case "reset":
                case "button":
                    Write(reader, xmlWriter, value != null ? value : type == "reset" ? "Reset" : type == "submit" ? "Submit" : "\u00A0", "1pt outset #d3d3d3", "#d3d3d3");
                    return;
                case "file":
                    addBrowse = true;
                    break;
            }
            int size;
            if (!int.TryParse(reader.GetAttribute("size"), out size))
            {
                size = 20;
            }
            StringBuilder text = new StringBuilder(value == null ? "" : type == "password" ? new string('*', value.Length) : value);
            // The box is as wide as its size in characters, about two to a space.
            while (text.Length < size / 2)
            {
                text.Append('\u00A0');
            }
            Write(reader, xmlWriter, text.ToString(), "1pt inset #808080", "#ffffff");
        }

        private static void Write(XmlReader reader, FoWriter xmlWriter, string text, string border, string background)
        {
            ContentWriter.WriteStart(reader, xmlWriter, "fo:inline", "border", border, "padding", "1pt", "background-color", background);
            xmlWriter.WriteString(text);
            ContentWriter.SkipContent(reader);
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
