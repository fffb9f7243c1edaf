using System;
using System.Collections;
using System.IO;
using System.Security.Policy;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;

namespace App.Rendering
{
	/// <summary>
	/// The "SVG" loader: draws an SVG document on one page of its own size, with the "svg"
	/// settings of the configuration, and gives SVG images inside other documents their
	/// picture.
	/// </summary>
	internal class RenderingFormatHandler : IDocumentHandler
	{
		private static readonly string[] extensions = { ".svg" };
		private Hashtable metadata = new Hashtable();

		public string Name
		{
			get { return "SVG"; }
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public void Configure(ConfigNode config, bool enabled, string path)
		{
		}

		/// <summary>
		/// Known by the MIME type image/svg+xml or the extension .svg; read as XML, by its root
		/// element svg (in the SVG namespace or none).
		/// </summary>
		public bool CanOpen(XmlSource source, SourceFormat format, Recorder recorder)
		{
			switch (format)
			{
				case SourceFormat.None:
					if (source.MimeType != null && source.MimeType.StartsWith("image/svg+xml"))
						return true;
					string path = source.Uri != null ? source.Uri.AbsolutePath : source.Text;
					return path != null && Array.IndexOf(extensions, Path.GetExtension(path).ToLowerInvariant()) >= 0;
				case SourceFormat.Xml:
					try
					{
						source.ReadRootElement(new SilentXmlResolver(), new Evidence(), recorder);
						return "svg".Equals(source.LocalName) && (source.NamespaceURI == null || source.NamespaceURI.Length == 0 || SvgParser.Namespace.Equals(source.NamespaceURI));
					}
					catch
					{
						return false;
					}
			}
			return false;
		}

		public bool SupportsWrite
		{
			get { return true; }
		}

		/// <summary>
		/// Paints the drawing on a page of its size (of the page settings where it has none).
		/// A source that is no SVG drawing gives null; one that cannot be read gives a warning
		/// and null.
		/// </summary>
		public IDocumentItem Open(XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase page)
		{
			SvgRootElement root = Read(source, config, recorder);
			if (root == null)
				return null;
			SvgPainter painter = new SvgPainter(root, recorder, document.Resources);
			painter.BaseURI = source.BaseUri;
			painter.Paint(page, GetBounds(painter, config));
			return document.RootPlacement;
		}

		public bool SupportsPreview
		{
			get { return true; }
		}

		/// <summary>
		/// The picture of an SVG image in another document; null when it cannot be drawn.
		/// </summary>
		public Image CreateThumbnail(XmlSource source, DocumentModel document)
		{
			try
			{
				SvgRootElement root = Read(source, document.Config, document.Recorder);
				if (root == null)
					return null;
				SvgPainter painter = new SvgPainter(root, document.Recorder, document.Resources);
				return new SvgImage(document, source, root, GetBounds(painter, document.Config));
			}
			catch
			{
				return null;
			}
		}

		public IDictionary Metadata
		{
			get { return metadata; }
		}

		private SvgRootElement Read(XmlSource source, ConfigNode config, Recorder recorder)
		{
			if (!CanOpen(source, SourceFormat.Xml, recorder))
				return null;
			SvgOptions options = config == null ? null : config.GetChild("svg") as SvgOptions;
			try
			{
				return new SvgRootElement(source.ReadText(recorder), options, recorder);
			}
			catch (XmlException e)
			{
				recorder.Warnings.Add(new Warning("The SVG document cannot be read: " + e.Message, "PDFP", source.FilePath));
				return null;
			}
		}

		private static BoundingBox GetBounds(SvgPainter painter, ConfigNode config)
		{
			double width, height;
			painter.GetContentSize(out width, out height);
			PageSettings settings = config == null ? null : config.GetChild("page") as PageSettings;
			if (width <= 0)
				width = settings != null ? settings.Width : 595;
			if (height <= 0)
				height = settings != null ? settings.Height : 842;
			return new BoundingBox(0, 0, width, height);
		}
	}
}
