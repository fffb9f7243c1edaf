using System;

namespace Conversion.Html
{
    using System.Collections;

    /// <summary>
    /// Turns the properties of the body into those of the region body: what the flow's block
    /// takes instead (fonts, margins, text) goes, and dir becomes the writing mode.
    /// </summary>
    internal class KeysParse
    {
        private static readonly string[] BlockPrefixes = { "font", "margin", "line-height", "letter-spacing", "word-spacing", "text-indent", "text-decoration", "text-transform", "white-space", "vertical-align", "width", "height", "language", "xml:lang" };

        public KeysParse(Hashtable properties)
        {
            ArrayList names = new ArrayList(properties.Keys);
            foreach (string name in names)
            {
                foreach (string prefix in BlockPrefixes)
                {
                    if (name.StartsWith(prefix))
                    {
                        properties.Remove(name);
                        break;
                    }
                }
            }
            if (properties.Contains("dir"))
            {
                properties["writing-mode"] = "rtl".Equals(properties["dir"]) ? "rl-tb" : "lr-tb";
                properties.Remove("dir");
            }
        }
    }
}
