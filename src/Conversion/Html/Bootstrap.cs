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
            // The loaders of nFFFF's letters, until nFFFF itself is in the build.
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Reader.Xml.Parsing.XmlFormatHandler());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Rendering.RenderingFormatHandler());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Rendering.MathMlHandler());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Document.Loaders.ZImageHandler());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new App.Drawing.Document.Loaders.Images.EpsLoader());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Drawing.Document.Vml.VmlFormatHandler());
            App.Drawing.Document.Loaders.ImageLoaderRegistry.Instance.AddLoader(new Markup.MarkupFormatHandler());
        }
    }
}
