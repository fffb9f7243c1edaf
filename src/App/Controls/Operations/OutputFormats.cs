using System;
namespace App.Controls.Operations
{
    /// <summary>
    /// Names of the supported output formats.
    /// </summary>
    internal class OutputFormats
	{
        /// <summary>
        /// The class only groups the format name constants.
        /// </summary>
        public OutputFormats()
        {
        }
        /// <summary>
        /// These strings are the format names passed around as OutputFormat and format values.
        /// </summary>
        public const String XslFo = "XSL-FO";

        public const String Svg = "SVG";

        public const String Xhtml = "XHTML";
        public const String WordMl = "WordML";

    }
}
