using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// What the element handlers share: the content of an element, each child through its
    /// handler, and the block or inline an element becomes, with its style and defaults.
    /// </summary>
    internal class ContentWriter
    {
        private static readonly ArrayList InlineNames = new ArrayList(new string[] { "a", "abbr", "acronym", "b", "bdo", "big", "br", "cite", "code", "del", "dfn", "em", "font", "i", "img", "input", "ins", "kbd", "label", "q", "samp", "small", "span", "strong", "sub", "sup", "textarea", "tt", "var" });

        /// <summary>
        /// True for the elements that stand in a line of text.
        /// </summary>
        public static bool IsInline(string name)
        {
            return InlineNames.Contains(name.ToLower());
        }

        /// <summary>
        /// Writes the content of the element the reader is on and leaves the reader on its end
        /// tag (or on the element itself when it is empty).
        /// </summary>
        public static void WriteContent(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            reader.MoveToElement();
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                {
                    break;
                }
                WriteNode(reader, xmlWriter, contentStack);
            }
        }

        /// <summary>
        /// Writes the node the reader is on: text as it stands, an element through its handler.
        /// An element no handler knows gives its content.
        /// </summary>
        public static void WriteNode(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    xmlWriter.WriteString(reader.Value);
                    xmlWriter.AddText(reader.Value);
                    contentStack.Add("text");
                    return;
                case XmlNodeType.EntityReference:
                    xmlWriter.WriteString(EntityResolver.Replace(reader.Name));
                    contentStack.Add("text");
                    return;
                case XmlNodeType.Element:
                    break;
                default:
                    return;
            }
            string name = reader.LocalName.ToLower();
            switch (name)
            {
                case "p": ParagraphElement.Process(reader, xmlWriter, contentStack); break;
                case "pre": PreElement.Process(reader, xmlWriter, contentStack); break;
                case "div":
                case "center":
                case "section":
                case "article":
                case "header":
                case "footer":
                case "nav":
                case "main":
                case "aside":
                case "figure":
                case "figcaption":
                case "fieldset":
                    DivElement.Process(reader, xmlWriter, contentStack); break;
                case "blockquote": BlockquoteElement.Process(reader, xmlWriter, contentStack); break;
                case "address": AddressElement.Process(reader, xmlWriter, contentStack); break;
                case "hr": HorizontalRuleElement.Process(reader, xmlWriter, contentStack); break;
                case "table": TableElement.Process(reader, xmlWriter, contentStack); break;
                case "h1":
                case "h2":
                case "h3":
                case "h4":
                case "h5":
                case "h6":
                    HeadingElement.Process(reader, xmlWriter, name, contentStack); break;
                case "abbr": AbbrElement.Process(reader, xmlWriter, contentStack); break;
                case "acronym": AcronymElement.Process(reader, xmlWriter, contentStack); break;
                case "br": LineBreakConverter.WriteLineBreak(reader, xmlWriter, contentStack); break;
                case "cite": CiteElement.Process(reader, xmlWriter, contentStack); break;
                case "code": CodeElement.Process(reader, xmlWriter, contentStack); break;
                case "dfn": DfnElement.Process(reader, xmlWriter, contentStack); break;
                case "em": EmElement.Process(reader, xmlWriter, contentStack); break;
                case "kbd": KbdElement.Process(reader, xmlWriter, contentStack); break;
                case "q": QElement.Process(reader, xmlWriter, contentStack); break;
                case "samp": SampElement.Process(reader, xmlWriter, contentStack); break;
                case "span": SpanElement.Process(reader, xmlWriter, contentStack); break;
                case "strong": StrongElement.Process(reader, xmlWriter, contentStack); break;
                case "var": VarElement.Process(reader, xmlWriter, contentStack); break;
                case "b": BoldElement.Process(reader, xmlWriter, contentStack); break;
                case "big": BigElement.Process(reader, xmlWriter, contentStack); break;
                case "i": ItalicElement.Process(reader, xmlWriter, contentStack); break;
                case "small": SmallElement.Process(reader, xmlWriter, contentStack); break;
                case "sub": SubElement.Process(reader, xmlWriter, contentStack); break;
                case "sup": SupElement.Process(reader, xmlWriter, contentStack); break;
                case "tt": TeletypeElement.Process(reader, xmlWriter, contentStack); break;
                case "del": DelElement.Process(reader, xmlWriter, contentStack); break;
                case "ins": InsElement.Process(reader, xmlWriter, contentStack); break;
                case "bdo": BdoElement.Process(reader, xmlWriter, contentStack); break;
                case "img": ImageElement.Process(reader, xmlWriter, contentStack); break;
                case "a": AnchorElement.Process(reader, xmlWriter, contentStack); break;
                case "ol": OrderedListElement.Process(reader, xmlWriter, contentStack); break;
                case "ul": UnorderedListElement.Process(reader, xmlWriter, contentStack); break;
                case "dl": DefinitionListElement.Process(reader, xmlWriter, contentStack); break;
                case "li":
                    xmlWriter.WriteStartElement("fo:list-block");
                    ListItemElement.Process(reader, xmlWriter, true, 0, contentStack);
                    xmlWriter.WriteEndElement();
                    break;
                case "script":
                case "style":
                    ScriptElement.Process(reader, xmlWriter); break;
                case "font": FontElement.Process(reader, xmlWriter, contentStack); break;
                case "form": FormElement.Process(reader, xmlWriter, contentStack); break;
                case "label": LabelElement.Process(reader, xmlWriter, contentStack); break;
                case "input":
                    bool addBrowse = false;
                    InputElement.Process(reader, xmlWriter, ref addBrowse);
                    if (addBrowse)
                    {
                        xmlWriter.WriteStartElement("fo:inline");
                        xmlWriter.WriteAttributeString("border", "1pt #d3d3d3 outset");
                        xmlWriter.WriteString("Browse...");
                        xmlWriter.WriteEndElement();
                    }
                    break;
                case "textarea": TextareaElement.Process(reader, xmlWriter, contentStack); break;
                default:
                    WriteContent(reader, xmlWriter, contentStack);
                    break;
            }
            contentStack.Add(name);
        }

        /// <summary>
        /// Starts the FO element an HTML element becomes: its id, the FO properties of its style
        /// attribute, of the style rules and of its HTML attributes, then the defaults given as
        /// name, value pairs (each only where nothing before set it).
        /// </summary>
        public static void WriteStart(XmlReader reader, FoWriter xmlWriter, string element, params string[] defaults)
        {
            xmlWriter.BreakPoint(reader.Name);
            xmlWriter.WriteStartElement(element);
            string attr = reader.GetAttribute("id");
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
            for (int i = 0; i + 1 < defaults.Length; i += 2)
            {
                if (defaults[i + 1] != null)
                {
                    xmlWriter.WriteAttributeString(defaults[i], defaults[i + 1]);
                }
            }
            reader.MoveToElement();
        }

        /// <summary>
        /// Ends what WriteStart started.
        /// </summary>
        public static void WriteEnd(FoWriter xmlWriter)
        {
            xmlWriter.WriteEndElement();
            xmlWriter.EndBlock();
        }

        /// <summary>
        /// The element as an fo:block holding its content.
        /// </summary>
        public static void WriteBlock(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack, params string[] defaults)
        {
            WriteStart(reader, xmlWriter, "fo:block", defaults);
            WriteContent(reader, xmlWriter, contentStack);
            WriteEnd(xmlWriter);
        }

        /// <summary>
        /// The element as an fo:inline holding its content.
        /// </summary>
        public static void WriteInline(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack, params string[] defaults)
        {
            WriteStart(reader, xmlWriter, "fo:inline", defaults);
            WriteContent(reader, xmlWriter, contentStack);
            WriteEnd(xmlWriter);
        }

        /// <summary>
        /// Moves to the next child element of the element at the depth, passing over text; false
        /// on the element's end tag.
        /// </summary>
        public static bool ReadChildElement(XmlReader reader, int depth)
        {
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth)
                {
                    return false;
                }
                if (reader.NodeType == XmlNodeType.Element)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes over the content of the element the reader is on, leaving the reader on its end
        /// tag.
        /// </summary>
        public static void SkipContent(XmlReader reader)
        {
            reader.MoveToElement();
            if (reader.IsEmptyElement)
            {
                return;
            }
            int depth = reader.Depth;
            while (reader.Read() && !(reader.NodeType == XmlNodeType.EndElement && reader.Depth == depth))
            {
            }
        }
    }
}
