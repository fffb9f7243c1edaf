using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Text;
    using System.Collections;
    using System.Globalization;
    using App.Core;
    using Core.Model;
    using Core.Model.Conditions;
    using Xml.HtmlReading;

    /// <summary>
    /// Gives the element being written its markup attributes, so the selectors of the style rules
    /// see its id and classes, and writes as FO properties the declarations of the rules that
    /// match it, then what its presentational HTML attributes (align, bgcolor, width, …) say.
    /// </summary>
    internal class AttributeApplier
    {
        /// <summary>
        /// CSS properties FO has no place for, and shorthands whose longhands are written.
        /// </summary>
        private static readonly ArrayList Skipped = new ArrayList(new string[] { "display", "content", "quotes", "counter-reset", "counter-increment", "list-style", "list-style-type", "list-style-position", "min-width",
            "margin", "padding", "border", "border-top", "border-right", "border-bottom", "border-left", "border-width", "border-style", "border-color", "font", "background" });

        private static readonly string[] FontSizes = { "xx-small", "x-small", "small", "medium", "large", "x-large", "xx-large" };

        public static void Process(XmlReader reader, FoWriter xmlWriter)
        {
            Process(reader, xmlWriter, null);
        }

        public static void Process(XmlReader reader, FoWriter xmlWriter, Hashtable properties)
        {
            TaggedRangeNode node = xmlWriter.Current;
            if (node == null)
            {
                return;
            }
            for (bool more = reader.MoveToFirstAttribute(); more; more = reader.MoveToNextAttribute())
            {
                node.SetAttribute(reader.LocalName, reader.Value);
            }
            reader.MoveToElement();
            ConditionalStyle style = node.Style;
            Hashtable written = new Hashtable();
            // In a table the cascaded values replace those the element's attributes gave (the
            // style attribute's are among them, as the cascade ends with them).
            Hashtable values = properties == null ? null : new Hashtable();
            foreach (SelectorRule rule in style.Rules)
            {
                foreach (DictionaryEntry entry in rule.Attributes)
                {
                    if (!written.Contains(entry.Key))
                    {
                        written.Add(entry.Key, entry.Key);
                        WriteValue(xmlWriter, (ElementDefinition)entry.Key, style.GetValue((ElementDefinition)entry.Key), values);
                    }
                }
            }
            if (values != null)
            {
                foreach (DictionaryEntry entry in values)
                {
                    properties[entry.Key] = entry.Value;
                }
            }
            string name = node.LocalName;
            string attr = node.GetAttribute("align");
            if (attr != null && name != "img" && name != "table" && name != "caption")
            {
                xmlWriter.WriteProperty("text-align", attr.ToLowerInvariant(), properties);
            }
            attr = node.GetAttribute("valign");
            if (attr != null)
            {
                xmlWriter.WriteProperty("display-align", attr == "middle" ? "center" : attr == "bottom" ? "after" : "before", properties);
            }
            xmlWriter.WriteProperty("background-color", ToColor(node.GetAttribute("bgcolor")), properties);
            if (name == "font")
            {
                xmlWriter.WriteProperty("color", ToColor(node.GetAttribute("color")), properties);
                xmlWriter.WriteProperty("font-family", node.GetAttribute("face"), properties);
                xmlWriter.WriteProperty("font-size", ToFontSize(node.GetAttribute("size")), properties);
            }
            if (name != "img" && name != "body")
            {
                attr = node.GetAttribute("width");
                if (attr != null)
                {
                    xmlWriter.WriteProperty("width", xmlWriter.ToLength(attr), properties);
                }
                attr = node.GetAttribute("height");
                if (attr != null)
                {
                    xmlWriter.WriteProperty("height", xmlWriter.ToLength(attr), properties);
                }
            }
            if (node.GetAttribute("nowrap") != null)
            {
                xmlWriter.WriteProperty("wrap-option", "no-wrap", properties);
            }
        }

        /// <summary>
        /// Writes one CSS declaration as the FO property of the same name. Page breaks become FO
        /// breaks and keeps; a value FO cannot take is left out.
        /// </summary>
        public static void WriteValue(FoWriter xmlWriter, ElementDefinition key, CssValue value, Hashtable properties)
        {
            string name = key.LocalName;
            if (value == null || Skipped.Contains(name))
            {
                return;
            }
            string text = ToFo(xmlWriter, key, value);
            text = text == null ? null : text.Trim();
            if (text == null || text.Length == 0 || text == "inherit")
            {
                return;
            }
            switch (name)
            {
                case "page-break-before":
                case "page-break-after":
                    string side = name.Substring(11);
                    if (text == "always" || text == "left" || text == "right")
                    {
                        xmlWriter.WriteProperty("break-" + side, text == "left" ? "even-page" : text == "right" ? "odd-page" : "page", properties);
                    }
                    else if (text == "avoid")
                    {
                        xmlWriter.WriteProperty(side == "before" ? "keep-with-previous" : "keep-with-next", "always", properties);
                    }
                    return;
                case "page-break-inside":
                    if (text == "avoid")
                    {
                        xmlWriter.WriteProperty("keep-together", "always", properties);
                    }
                    return;
            }
            xmlWriter.WriteProperty(name, text, properties);
        }

        /// <summary>
        /// A CSS value as FO writes it: colours in hex (transparent when clear), lengths with
        /// pixels in points, ex as half an em, an expression measured in points, font families
        /// quoted where they hold spaces and URIs as url() against the document.
        /// </summary>
        private static string ToFo(FoWriter xmlWriter, ElementDefinition key, CssValue value)
        {
            ColorValue color = value as ColorValue;
            if (color != null)
            {
                return color.Color.A == 0 ? "transparent" : "#" + color.Color.R.ToString("x2") + color.Color.G.ToString("x2") + color.Color.B.ToString("x2");
            }
            ILengthValue length = value as ILengthValue;
            if (length != null)
            {
                string number = length.Number.ToString(CultureInfo.InvariantCulture);
                switch (length.Unit)
                {
                    case LengthUnit.Pixel:
                        return xmlWriter.ToLength(number + "px");
                    case LengthUnit.Ex:
                        return (length.Number / 2).ToString(CultureInfo.InvariantCulture) + "em";
                }
                return value.ToString();
            }
            ParsedValue expression = value as ParsedValue;
            if (expression != null)
            {
                double points = expression.GetLength(LengthUnit.Point, xmlWriter.Current == null ? null : xmlWriter.Current.ComputedStyle);
                return double.IsNaN(points) ? null : points.ToString(CultureInfo.InvariantCulture) + "pt";
            }
            UriValue uri = value as UriValue;
            if (uri != null)
            {
                string location = uri.Uri;
                try
                {
                    if (xmlWriter.BaseUri != null)
                    {
                        location = new Uri(xmlWriter.BaseUri, location).AbsoluteUri;
                    }
                }
                catch (UriFormatException)
                {
                }
                return "url('" + location + "')";
            }
            ValueList list = value as ValueList;
            if (list != null)
            {
                bool families = MessageIds.FontFamily.Equals(key);
                StringBuilder sb = new StringBuilder();
                foreach (CssValue item in list.Items)
                {
                    string text = ToFo(xmlWriter, key, item);
                    if (text == null)
                    {
                        return null;
                    }
                    if (sb.Length != 0)
                    {
                        sb.Append(families ? ", " : " ");
                    }
                    text = families ? text.Trim('\'', '"') : text;
                    sb.Append(families && text.IndexOf(' ') != -1 ? "'" + text + "'" : text);
                }
                return sb.ToString();
            }
            return value.ToString();
        }

        /// <summary>
        /// An HTML colour (#rgb, #rrggbb or a name) in hex; null when it is none.
        /// </summary>
        public static string ToColor(string text)
        {
            if (text == null)
            {
                return null;
            }
            int k = 0;
            ColorValue color = CssParser.ParseColor((CssString)text.Trim(), ref k);
            if (color == null)
            {
                return null;
            }
            return "#" + color.Color.R.ToString("x2") + color.Color.G.ToString("x2") + color.Color.B.ToString("x2");
        }

        /// <summary>
        /// The size of a font element: 1 to 7 are the size keywords, +n and -n a step larger or
        /// smaller.
        /// </summary>
        private static string ToFontSize(string size)
        {
            if (size == null || size.Length == 0)
            {
                return null;
            }
            if (size[0] == '+')
            {
                return "larger";
            }
            if (size[0] == '-')
            {
                return "smaller";
            }
            int number;
            if (!int.TryParse(size, out number))
            {
                return null;
            }
            return FontSizes[Math.Max(1, Math.Min(7, number)) - 1];
        }

        /// <summary>
        /// The width of the element being written: its CSS width, else its width attribute.
        /// </summary>
        public static string GetWidth(XmlReader reader, FoWriter xmlWriter)
        {
            CssValue value = xmlWriter.Current == null ? null : xmlWriter.Current.Style.GetValue(MessageIds.Width);
            if (value != null)
            {
                return ToFo(xmlWriter, MessageIds.Width, value);
            }
            string attr = reader.GetAttribute("width");
            return attr == null ? null : xmlWriter.ToLength(attr);
        }
    }
}
