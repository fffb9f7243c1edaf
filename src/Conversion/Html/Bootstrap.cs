using System;

namespace Conversion.Html
{
    /// <summary>
    /// One-time set-up of the conversion modules: registers the input loaders with the loader
    /// registry. Later calls do nothing.
    /// </summary>
    internal class Bootstrap
    {
        private static bool initialized;

        public static void Initialize()
        {
            if (initialized)
                return;
            initialized = true;
            // The gzip metafile loader ("g") tries a stream silently, so it comes before the MathML
            // handler ("f"), which would report a .wmz it is offered as XML that does not parse.
            foreach (string letter in new string[] { "b", "c", "e", "g", "f", "h", "l" })
                nFFFF.Invoke(letter);
        }
    }
}
