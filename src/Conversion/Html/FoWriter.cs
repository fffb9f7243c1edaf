using System;

namespace Conversion.Html
{
    using System.IO;
    using System.Xml;
    using System.Text;
    using System.Collections;
    using App.Core;
    using Core.Model;
    using Xml.HtmlReading;

    /// <summary>
    /// The XmlWriter the element handlers write the XSL-FO through. Besides the markup it keeps
    /// what the conversion shares: the options, the base URI, the title and bookmarks, the style
    /// rules of the head and the node of the HTML element being written, whose cascaded style
    /// becomes FO properties. An attribute written twice on one element keeps its first value, so
    /// the style attribute goes before the style sheets and those before an element's defaults.
    /// </summary>
    internal class FoWriter : XmlTextWriter
    {
        /// <summary>
        /// Width and height of the page area as length expressions; BodyWriter takes the widths of
        /// divs and tables from the first.
        /// </summary>
        public string area = "0pt";
        public string areaq = "0pt";

        private Recorder recorder;
        private XhtmlFoConverter converter;
        private XhtmlOptions options;
        private Uri baseUri;
        private string title = "";
        private string linkColor;
        private ArrayList bookmarkEntries = new ArrayList();
        private bool convertPixels = true;
        private double pixelConvertor = 0.7443;
        private bool prevBreakPoint;
        private string currentTag;
        private string contentWidth;

        private AttributeParser document;
        private FoWriter owner;
        private TaggedRangeNode current;
        private ArrayList attributeNames = new ArrayList();
        private bool skipAttribute;
        private bool textBlock;
        private string lastWidth = "0pt";

        public FoWriter(string path, Recorder recorder, XhtmlFoConverter converter) : base(path, Encoding.UTF8)
        {
            Initialize(recorder, converter);
        }

        public FoWriter(Stream stream, Recorder recorder, XhtmlFoConverter converter) : base(stream, Encoding.UTF8)
        {
            Initialize(recorder, converter);
        }

        public FoWriter(Stream stream, Uri baseUri, Recorder recorder, XhtmlFoConverter converter) : this(stream, recorder, converter)
        {
            this.baseUri = baseUri;
        }

        public FoWriter(TextWriter writer, Recorder recorder) : base(writer)
        {
            Initialize(recorder, null);
        }

        /// <summary>
        /// A writer for a part of the document; OtherEncoding gives it the state of the writer it
        /// writes for.
        /// </summary>
        public FoWriter(TextWriter writer, bool convertPixels, double pixelConvertor) : base(writer)
        {
            Initialize(null, null);
            this.convertPixels = convertPixels;
            this.pixelConvertor = pixelConvertor;
        }

        private void Initialize(Recorder recorder, XhtmlFoConverter converter)
        {
            this.recorder = recorder;
            this.converter = converter;
            // Element names carry their prefix ("fo:block"), which a namespace-aware writer rejects.
            Namespaces = false;
        }

        #region Shared state

        public Recorder Recorder
        {
            get { return recorder; }
        }

        public XhtmlOptions Options
        {
            get { return options; }
            set { options = value; }
        }

        public XhtmlOptions Settings
        {
            get { return options; }
        }

        public Uri BaseUri
        {
            get { return baseUri; }
            set { baseUri = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string LinkColor
        {
            get { return linkColor; }
            set { linkColor = value; }
        }

        public ArrayList BookmarkEntries
        {
            get { return bookmarkEntries; }
        }

        /// <summary>
        /// Whether lengths in pixels are written in points, PixelConvertor points a pixel.
        /// </summary>
        public bool ConvertPixels
        {
            get { return convertPixels; }
        }

        public double PixelConvertor
        {
            get { return pixelConvertor; }
        }

        public bool PrevBreakPoint
        {
            get { return prevBreakPoint; }
            set { prevBreakPoint = value; }
        }

        public string CurrentTag
        {
            get { return currentTag; }
            set { currentTag = value; }
        }

        /// <summary>
        /// The width of the last div or table written: its width property, 0pt when it has none.
        /// </summary>
        public string CurrentDocument
        {
            get { return lastWidth; }
        }

        /// <summary>
        /// The width BodyWriter leaves for the body's content.
        /// </summary>
        public string ContentWidth
        {
            get { return contentWidth; }
        }

        public string NextId()
        {
            return converter == null ? Guid.NewGuid().ToString("N") : "N" + converter.NextId();
        }

        /// <summary>
        /// The parse that holds the style rules of the document and takes the CSS warnings.
        /// </summary>
        public AttributeParser Document
        {
            get
            {
                if (document == null)
                {
                    HtmlDocumentLoader loader = new HtmlDocumentLoader();
                    loader.Load();
                    document = new AttributeParser(loader, recorder);
                    if (baseUri != null && baseUri.IsFile)
                    {
                        document.BaseUri = Path.GetDirectoryName(baseUri.LocalPath);
                    }
                }
                return document;
            }
        }

        /// <summary>
        /// The HTML element being written, with its style.
        /// </summary>
        public TaggedRangeNode Current
        {
            get { return current; }
        }

        /// <summary>
        /// Takes over the state of the writer this one writes a part for.
        /// </summary>
        public void OtherEncoding(FoWriter other)
        {
            owner = other;
            recorder = other.recorder;
            converter = other.converter;
            options = other.options;
            baseUri = other.baseUri;
            title = other.title;
            linkColor = other.linkColor;
            document = other.Document;
            current = other.current;
        }

        #endregion

        #region Elements

        /// <summary>
        /// Starts an HTML element: its node joins the tree under the element being written, so
        /// the selectors of the style rules see its ancestors.
        /// </summary>
        public void BreakPoint(string name)
        {
            current = new TaggedRangeNode(new ElementDefinition(new Publishing.Tag(0, name.ToLowerInvariant()), null), current, Document);
        }

        /// <summary>
        /// Adds text written to the element being written, so its node holds its text.
        /// </summary>
        public void AddText(string text)
        {
            if (current != null)
            {
                TaggedRangeNode node = new TaggedRangeNode(new ElementDefinition(new Publishing.Tag(0, "#PCDATA"), null), current, Document);
                node.Text = text;
            }
        }

        /// <summary>
        /// Ends the HTML element BreakPoint started.
        /// </summary>
        public void EndBlock()
        {
            if (current != null)
            {
                current = (TaggedRangeNode)current.Parent;
            }
        }

        /// <summary>
        /// Ends the element after its content was written by the part writer, taking back what
        /// the part collected.
        /// </summary>
        public void EndBlock(FoWriter part)
        {
            part.Flush();
            bookmarkEntries.AddRange(part.bookmarkEntries);
            lastWidth = part.lastWidth;
        }

        /// <summary>
        /// Sets the page area from the page settings when the body starts.
        /// </summary>
        public void InitializePage(XmlReader reader)
        {
            FoWriter target = owner == null ? this : owner;
            if (options != null)
            {
                target.area = new Core.Xml.NumericAttribute(options.Page.Width, Core.Xml.NumericAttribute.LengthKind.Point).ToString();
                target.areaq = new Core.Xml.NumericAttribute(options.Page.Height, Core.Xml.NumericAttribute.LengthKind.Point).ToString();
            }
        }

        /// <summary>
        /// Text and inline elements at the level of the flow go into a block of their own, which
        /// the next block-level element closes. True when the node starts a block.
        /// </summary>
        public bool WriteText(XmlReader reader)
        {
            switch (reader.NodeType)
            {
                case XmlNodeType.Text:
                case XmlNodeType.CDATA:
                case XmlNodeType.EntityReference:
                    OpenTextBlock();
                    return false;
                case XmlNodeType.Element:
                    if (ContentWriter.IsInline(reader.LocalName))
                    {
                        OpenTextBlock();
                        return false;
                    }
                    CloseTextBlock();
                    return true;
            }
            return prevBreakPoint;
        }

        private void OpenTextBlock()
        {
            if (!textBlock)
            {
                WriteStartElement("fo:block");
                textBlock = true;
            }
        }

        private void CloseTextBlock()
        {
            if (textBlock)
            {
                WriteEndElement();
                textBlock = false;
            }
        }

        /// <summary>
        /// Closes what the flow level left open.
        /// </summary>
        public void EndFoDocument()
        {
            CloseTextBlock();
            Flush();
        }

        /// <summary>
        /// Records the width of a div or table just written.
        /// </summary>
        public void SetWidth(string width)
        {
            lastWidth = width == null ? "0pt" : width;
        }

        /// <summary>
        /// The area less the width, when the width is absolute; em, ex and percentages depend on
        /// what holds them and leave the area as it is.
        /// </summary>
        public string SubtractArea(string area, string width)
        {
            if (width == null || width.IndexOf("em") != -1 || width.IndexOf("ex") != -1 || width.IndexOf("%") != -1 || width.IndexOf("auto") != -1)
            {
                return area;
            }
            return area + " - " + width;
        }

        public void Area(string value)
        {
            contentWidth = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Writes an FO property on the open element, or into the table when there is one; the
        /// first value a property gets stays.
        /// </summary>
        public void WriteProperty(string name, string value, Hashtable properties)
        {
            if (value == null)
            {
                return;
            }
            if (properties != null)
            {
                if (!properties.Contains(name))
                {
                    properties.Add(name, value);
                }
                return;
            }
            WriteAttributeString(name, value);
        }

        /// <summary>
        /// A length as FO takes it: pixels (also a bare number, as HTML attributes give them) in
        /// points when ConvertPixels is set.
        /// </summary>
        public string ToLength(string value)
        {
            value = value.Trim();
            double number;
            string digits = value.EndsWith("px") ? value.Substring(0, value.Length - 2) : value;
            if (double.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out number))
            {
                if (convertPixels)
                {
                    return (number * pixelConvertor).ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt";
                }
                return digits + "px";
            }
            return value;
        }

        public override void WriteStartElement(string prefix, string localName, string ns)
        {
            attributeNames.Clear();
            base.WriteStartElement(prefix, localName, ns);
        }

        public override void WriteStartAttribute(string prefix, string localName, string ns)
        {
            string name = prefix == null || prefix.Length == 0 ? localName : prefix + ":" + localName;
            skipAttribute = attributeNames.Contains(name);
            if (skipAttribute)
            {
                return;
            }
            attributeNames.Add(name);
            base.WriteStartAttribute(prefix, localName, ns);
        }

        public override void WriteString(string text)
        {
            if (skipAttribute)
            {
                return;
            }
            base.WriteString(text);
        }

        public override void WriteEndAttribute()
        {
            if (skipAttribute)
            {
                skipAttribute = false;
                return;
            }
            base.WriteEndAttribute();
        }

        #endregion
    }
}
