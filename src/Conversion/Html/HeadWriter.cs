using System;

namespace Conversion.Html
{
    using System.Xml;
    using App.Core;
    using Core.Model;
    using Core.Model.Conditions;

    /// <summary>
    /// Processes the HEAD element: the title goes to the document, the style elements and the
    /// linked style sheets of the chosen media to the rules the body is styled with.
    /// </summary>
    internal class HeadWriter
    {
        /// <param name="reader">Html Xml Reader on the head element</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        public static void Write(XmlReader reader, FoWriter xmlWriter)
        {
            reader.MoveToElement();
            if (reader.IsEmptyElement)
            {
                return;
            }
            AttributeParser document = xmlWriter.Document;
            int depth = reader.Depth;
            while (ContentWriter.ReadChildElement(reader, depth))
            {
                switch (reader.LocalName.ToLower())
                {
                    case "title":
                        xmlWriter.Title = string.Join(" ", reader.ReadString().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
                        break;
                    case "style":
                        if (IsMedia(reader, xmlWriter))
                        {
                            RuleList rules = document.Owner.Sheets.ParseSheet((CssString)reader.ReadString(), document);
                            rules.ApplyScope(StyleSheetCache.ParseScope.Embedded);
                            document.Rules.Items.AddRange(rules.Items);
                        }
                        else
                        {
                            ContentWriter.SkipContent(reader);
                        }
                        break;
                    case "link":
                        string href = reader.GetAttribute("href");
                        if (href != null && ("" + reader.GetAttribute("rel")).ToLowerInvariant().Contains("stylesheet") && IsMedia(reader, xmlWriter))
                        {
                            LoadSheet(href, xmlWriter, document);
                        }
                        ContentWriter.SkipContent(reader);
                        break;
                    default:
                        ContentWriter.SkipContent(reader);
                        break;
                }
            }
        }

        /// <summary>
        /// True when the element's media attribute names the media of the options, or all, or
        /// when there is none.
        /// </summary>
        private static bool IsMedia(XmlReader reader, FoWriter xmlWriter)
        {
            string media = reader.GetAttribute("media");
            if (media == null || xmlWriter.Options == null)
            {
                return true;
            }
            foreach (string name in media.ToLowerInvariant().Split(','))
            {
                if (name.Trim() == "all" || name.Trim() == xmlWriter.Options.Media)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the style sheet at href, relative to the document; a sheet that cannot be read
        /// is warned of.
        /// </summary>
        private static void LoadSheet(string href, FoWriter xmlWriter, AttributeParser document)
        {
            string path = StyleSheetParser.ResolvePath(document, href);
            try
            {
                if (xmlWriter.BaseUri != null)
                {
                    Uri uri = new Uri(xmlWriter.BaseUri, href);
                    path = uri.IsFile ? uri.LocalPath : uri.AbsoluteUri;
                }
                RuleList rules = document.Owner.Sheets.LoadSheet(path, document, StyleSheetCache.ParseScope.External);
                if (rules != null)
                {
                    document.Rules.Items.AddRange(rules.Items);
                }
            }
            catch (Exception e)
            {
                document.Warn("Style sheet not read: " + e.Message, path);
            }
        }
    }
}
