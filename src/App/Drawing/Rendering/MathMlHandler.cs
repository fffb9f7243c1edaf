/*
 * Recognizes MathML sources for the document loader and offers previews for them. When no format
 * is known, the source's MIME type decides; for XML sources the root element is read and matched
 * by prefix, namespace or local name. The handler reports that it cannot write, and builds
 * thumbnails by handing the source, the model and the model's resources to ImageRenderer.
 */
using System;
using System.Collections;
using System.Xml;
using Core.Xml;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Reader.Drawing;
using App.Core;
using System.Security.Policy;

namespace App.Drawing.Rendering
{
	internal class MathMlHandler : IDocumentHandler
	{
		#region IDocumentHandler Members
        /// <summary>
        /// MIME types are kept as Hashtable keys. Only membership matters: the values are set to
        /// true and are never read.
        /// </summary>
        Hashtable mimeTypes;
        String[] extensions;
		public MathMlHandler()
		{
            mimeTypes = new Hashtable();
            mimeTypes["image/mathml+xml"] = true;
            mimeTypes["image/math"] = true;
            mimeTypes["xml/math"] = true;
            extensions = new String[] { ".mml" };
		}

		public string Name
		{
			get
			{
				return "MathML";
			}
		}

        public string[] Extensions
        {
            get
            {
                return extensions;
            }
        }

        public void Configure(ConfigNode config, bool overwrite, string path)
        {
        }

        public bool CanOpen(XmlSource source, SourceFormat format, Recorder recorder)
        {
            bool result = false;
            // Only SourceFormat.None and SourceFormat.Xml can return true; for None a null MIME
            // type leaves the result false.
            switch (format)
            {
                case SourceFormat.None:
                    {
                        string mimeType = source.MimeType;
                        if (mimeType != null)
                        {
                            // An exact key match is tried first. The prefix scan below runs only
                            // when it fails.
                            if (mimeTypes.ContainsKey(mimeType))
                            {
                                result = true;
                            }
                            if (result == false)
                            {
                                // Prefix matching accepts a MIME type with trailing parameters.
                                // For example, "image/mathml+xml; charset=utf-8" starts with a
                                // known key and is accepted.
                                foreach (String key in mimeTypes.Keys)
                                {
                                    if (mimeType.StartsWith(key))
                                    {
                                        result = true;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case SourceFormat.Xml:
                    {
                        // Any exception from reading the root, such as malformed XML, is swallowed
                        // and turns into false, so the caller never sees it.
                        try
                        {
                            source.ReadRootElement(new SilentXmlResolver(), new Evidence(), recorder);
                            // Any one of the three tests is enough. For example, an unprefixed
                            // <math> root with no namespace still matches on its local name alone.
                            if ("m".Equals(source.Prefix) || "http://www.w3.org/1998/Math/MathML".Equals(source.NamespaceURI) || "math".Equals(source.LocalName))
                            {
                                result = true;
                            }
                        }
                        catch
                        {
                            result = false;
                        }
                    }
                    break;
                // Every other format is declined.
                default:
                    result = false;
                    break;
            }
            return result;
        }

        public bool SupportsWrite
        {
            get
            {
                return false;
            }
        }

        public IDocumentItem Open(XmlSource source, DocumentModel model, Recorder recorder, ConfigNode config, PageBase page)
        {
            return null;
        }

        public bool SupportsPreview
        {
            get
            {
                return true;  
            }
        }

       public Image CreateThumbnail(XmlSource source, DocumentModel model)
        {
            try
            {
                // If building the renderer throws, the exception is swallowed and null is
                // returned, so a failed preview yields no thumbnail.
                return new ImageRenderer(source, model, model.Resources);
            }
            catch
            {
                return null;
            }
        }

        public IDictionary Metadata
        {
            get
            {
                return null;
            }
        }

		#endregion
	}
}
