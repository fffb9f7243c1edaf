using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the H1 to H6 elements: bold blocks, the larger the higher the level, kept with
    /// what follows. With bookmarks on, each heading gets an entry of the bookmark tree.
    /// </summary>
    internal class HeadingElement
    {
        private static readonly string[] Sizes = { "2em", "1.5em", "1.17em", "1em", "0.83em", "0.67em" };
        private static readonly string[] Margins = { "0.67em", "0.83em", "1em", "1.33em", "1.67em", "2.33em" };

        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="name">h1 to h6</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, string name, ArrayList contentStack)
        {
            int level = name[1] - '0';
            ContentWriter.WriteStart(reader, xmlWriter, "fo:block", "font-size", Sizes[level - 1], "font-weight", "bold",
                "margin-top", Margins[level - 1], "margin-bottom", Margins[level - 1], "keep-with-next", "always");
            // A heading the document names keeps its id; another gets one for its bookmark.
            string id = reader.GetAttribute("id");
            bool bookmark = xmlWriter.Options != null && xmlWriter.Options.Bookmarks;
            if (id == null && bookmark)
            {
                id = xmlWriter.NextId();
                xmlWriter.WriteAttributeString("id", id);
            }
            ContentWriter.WriteContent(reader, xmlWriter, contentStack);
            string title = string.Join(" ", xmlWriter.Current.InnerText.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
            if (bookmark && title.Length > 0)
            {
                xmlWriter.BookmarkEntries.Add(new BookmarkEntry(level, title, id));
            }
            ContentWriter.WriteEnd(xmlWriter);
        }
    }
}
