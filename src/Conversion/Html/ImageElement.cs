using System;

namespace Conversion.Html
{
    using System.Xml;
    using System.Collections;

    /// <summary>
    /// Processes the IMG element: an external graphic of the image src names, relative to the
    /// document, as wide and high as its attributes say.
    /// </summary>
    internal class ImageElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        /// <param name="contentStack">Elements written before this one</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter, ArrayList contentStack)
        {
            string width = reader.GetAttribute("width");
            string height = reader.GetAttribute("height");
            ContentWriter.WriteStart(reader, xmlWriter, "fo:external-graphic", "src", ToUrl(reader.GetAttribute("src"), xmlWriter),
                "content-width", width == null ? null : xmlWriter.ToLength(width), "content-height", height == null ? null : xmlWriter.ToLength(height));
            ContentWriter.SkipContent(reader);
            ContentWriter.WriteEnd(xmlWriter);
        }

        /// <summary>
        /// The location as FO names it: url('…'), made absolute against the document's base.
        /// </summary>
        public static string ToUrl(string location, FoWriter xmlWriter)
        {
            if (location == null)
            {
                return null;
            }
            try
            {
                if (xmlWriter.BaseUri != null)
                {
                    location = new Uri(xmlWriter.BaseUri, location.Trim()).AbsoluteUri;
                }
            }
            catch (UriFormatException)
            {
            }
            return "url('" + location.Replace("'", "%27") + "')";
        }
    }
}
