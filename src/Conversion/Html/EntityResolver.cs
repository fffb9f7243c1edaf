using System;

namespace Conversion.Html
{
    using Core.Xml;

    /// <summary>
    /// The text of a named entity the XHTML reader leaves unexpanded (its DTD is not read).
    /// </summary>
    internal class EntityResolver
    {
        /// <summary>
        /// The entity table's character, else the one HTML defines for the name; an unknown name
        /// gives nothing.
        /// </summary>
        public static string Replace(string name)
        {
            string value = EntityTable.GetEntity(name);
            if (value.Length == 0)
            {
                value = System.Net.WebUtility.HtmlDecode("&" + name + ";");
                if (value.StartsWith("&"))
                {
                    value = "";
                }
            }
            return value;
        }
    }
}
