using System;

namespace Conversion.Html
{
    using System.Xml;

    /// <summary>
    /// Processes the SCRIPT element: its content is not shown.
    /// </summary>
    internal class ScriptElement
    {
        /// <param name="reader">Html Xml Reader</param>
        /// <param name="xmlWriter">Property wise xmlWriter</param>
        public static void Process(XmlReader reader, FoWriter xmlWriter)
        {
            ContentWriter.SkipContent(reader);
        }
    }
}
