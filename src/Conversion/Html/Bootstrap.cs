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
            // The loader nFFFF.Invoke("b") registers, until nFFFF itself is in the build.
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Reader.Xml.Parsing.XmlFormatHandler());
            // The loader nFFFF.Invoke("e") registers.
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Markup.MarkupFormatHandler());
        }
    }
}
