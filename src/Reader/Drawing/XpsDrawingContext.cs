/*
 * Shared state for drawing one document. The constructor reads the config's "font" child to get
 * the layer collection, and fills it from a cache file when a path is set. Font lookups go to a
 * host, which is created when none is given. Images are loaded through the registry once per
 * source text and kept until disposal. Color names are mapped to unique color-space names. Two
 * events run their handlers newest first. Dispose frees the cached images and releases each layer.
 */
using System;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.FontSettings;
using App.Drawing.Charting;
using App.Core;
using Reader.Drawing.Colors;

namespace Reader.Drawing {
    /// <summary>
    /// Holds the fonts, colors and images shared while drawing a document.
    /// </summary>
    class XpsDrawingContext : IDisposable {
        #region Member variables

        /// <summary>
        /// Kept so that Resources can return it.
        /// </summary>
        private ConfigNode config;

        private Recorder recorder;

        /// <summary>
        /// Never null after construction, because both constructors create a DrawingHost when none
        /// is passed.
        /// </summary>
        private DrawingHost host;

        /// <summary>
        /// Comes from the font configuration's Variants. Dispose releases each value but does not
        /// clear the collection.
        /// </summary>
        private FilterArgs.LayerCollection layers;

        private ImageLoaderRegistry loader;

        public bool Compact = false;

        public bool Embedded = false;

        /// <summary>
        /// The same list is passed to every loader call in LoadImage, so it builds up across all
        /// loaded images.
        /// </summary>
        public System.Collections.ArrayList imageSources = new System.Collections.ArrayList();

        /// <summary>
        /// Stores the color spaces by color name.
        /// </summary>
        private System.Collections.Hashtable colorSpaces = new System.Collections.Hashtable();

        /// <summary>
        /// Stores the unique color space names by color name.
        /// </summary>
        private System.Collections.Hashtable colorNames = new System.Collections.Hashtable();

        /// <summary>
        /// Stores the loaded images by source.
        /// </summary>
        private System.Collections.Hashtable images = new System.Collections.Hashtable();

        private event FilterPredicate layerFilter;

        private event FontVisitor elementRendered;

        /// <summary>
        /// Set before anything is freed, so a second Dispose call does nothing.
        /// </summary>
        protected bool disposed = false;

        #endregion

        #region Construction

        public XpsDrawingContext(DrawingHost host, Recorder recorder, ConfigNode config) {
            // The "font" child must be a FontConfiguration. Otherwise the as cast gives null and
            // reading Variants throws.
            FontConfiguration fonts = config.GetChild("font") as FontConfiguration;
            layers = fonts.Variants;
            this.config = config;
            // The cache is loaded only when the path is neither null nor empty.
            if (fonts.FontsCachePath != null && fonts.FontsCachePath.Length > 0) layers.LoadCache(fonts.FontsCachePath);
            this.recorder = recorder; this.host = host;
            if (this.host == null) this.host = new DrawingHost();

            loader = ImageLoaderRegistry.Instance;
        }

        /// <param name="embedded">The value of <see cref="Embedded"/>.</param>
        /// <param name="compact">The value of <see cref="Compact"/>.</param>
        public XpsDrawingContext(DrawingHost host, bool flag1, bool flag2, bool embedded, bool compact, Recorder recorder, ConfigNode config) {
            // Does the same setup as the other constructor, and also sets the Embedded and Compact
            // fields.
            Compact = compact; Embedded = embedded;
            FontConfiguration fonts = config.GetChild("font") as FontConfiguration;
            layers = fonts.Variants;
            if (fonts.FontsCachePath != null && fonts.FontsCachePath.Length > 0) layers.LoadCache(fonts.FontsCachePath);
            this.config = config; this.recorder = recorder; this.host = host == null ? new DrawingHost() : host;
            loader = ImageLoaderRegistry.Instance;
        }

        #endregion

        #region Member methods

        public IFontFace ResolveElement(IFontDescriptor descriptor, int index, bool exact, ref bool found) {
            // Hands the lookup to the host and passes this context along. The host sets found
            // through the ref argument.
            if (host != null) return host.ResolveFont(descriptor, index, exact, this, ref found);
            return null;
        }

        public IFontFace ResolveReference(XmlSource source, IFontDescriptor descriptor, bool subset) {
            // Only FileConfigSource sources resolve. The layer is found by the source's text, and
            // null is returned when there is no match.
            if (source is XmlSource.FileConfigSource) {
                FilterArgs args = layers[source.Text]; if (args != null) return args.CreateFace(subset);
            }
            return null;
        }

        public FilterArgs.LayerCollection Layers {
            get { return layers; }
        }

        /// <param name="name">Name of Color object</param>
        /// <param name="colorSpace">Color space string representation</param>
        public IccBasedColorSpace.IccBasedKind RegisterColor(string name, string colorSpace) {
            // A name that is already registered returns its stored kind, and colorSpace is ignored
            // for it.
            string registered = colorNames[name] as string;
            IccBasedColorSpace.IccBasedKind kind = colorSpaces[name] as IccBasedColorSpace.IccBasedKind;
            if (registered == null) {
                if (!colorNames.ContainsValue(colorSpace)) colorNames[name] = colorSpace; else {
                    // Keeps each color-space value unique. For example, "A" then "B" then "C", all
                    // with "DeviceRGB", store "DeviceRGB", "DeviceRGB0" and "DeviceRGB1".
                    int suffix = 0; while (colorNames.ContainsValue(colorSpace + suffix)) suffix++;
                    colorNames[name] = colorSpace + suffix;
                }
                // The kind is built from the color name, not from the color-space string.
                colorSpaces[name] = kind = new IccBasedColorSpace.IccBasedKind(name);
            }
            return kind;
        }

        /// <summary>
        /// Gets the recorder associated with this context.
        /// </summary>
        public Recorder Model {
            // Returns the same recorder as the Recorder property.
            get { return recorder; }
        }

        public Recorder Recorder { get { return recorder; } }

        /// <param name="source"></param>
        /// <param name="model">The document the image belongs to.</param>
        public Image LoadImage(XmlSource source, DocumentModel model) {
            // Keyed by source text, so sources with the same text share one image. A null result
            // is stored as well, so the load is not tried again.
            if (!images.ContainsKey(source.Text)) images[source.Text] = loader.LoadImage(source, model, imageSources);
            // Gives null if the cached object is not an Image.
            return images[source.Text] as Image;
        }

        public ConfigNode Resources { get { return config; }  }

        public ImageLoaderRegistry Loader { get { return loader; } }

        public event FilterPredicate LayerFilter {
            add { layerFilter += value; }
            remove { layerFilter -= value; }
        }

        public event FontVisitor ElementRendered {
            add { elementRendered += value; }
            remove { elementRendered -= value; }
        }

        public bool RaiseLayerFilter(FilterArgs args) {
            if (layerFilter != null) {
                Delegate[] handlers = layerFilter.GetInvocationList();
                // Goes through the handlers from newest to oldest. It stops at the first one that
                // returns false, so older handlers never run. With no handlers the answer is true.
                for (int i = handlers.Length - 1; i >= 0; i--) {
                    FilterPredicate handler = handlers[i] as FilterPredicate;
                    if (!handler(args)) return false;
                }
            }
            return true;
        }

        public void RaiseElementRendered(IFontFace face) {
            if (elementRendered != null) {
                Delegate[] handlers = elementRendered.GetInvocationList();
                // Every handler is called, newest first, and none can stop the others.
                for (int i = handlers.Length - 1; i >= 0; i--) {
                    FontVisitor handler = handlers[i] as FontVisitor;
                    handler(face);
                }
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            // Stops finalization, since Dispose(true) has already freed the managed resources.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object and its images and layers.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release the images and layers; otherwise, <c>false</c>.
        /// </param>
        /// <remarks>The method does nothing if object already disposed.</remarks>
        protected virtual void Dispose(bool disposing) {
            if (!disposed) {
                disposed = true; // Set disposed flag.

                // With disposing false, only the flag is set.
                if (disposing) {
                    // The cache is cleared after its images are freed, so later LoadImage calls
                    // would load again.
                    foreach (Image image in images.Values) image.Dispose(); images.Clear();
                    foreach (FilterArgs args in layers.Values) args.Release();
                }
            }
        }

        #endregion
    }
}
