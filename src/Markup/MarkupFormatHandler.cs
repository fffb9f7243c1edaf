using System;
using System.IO;
using System.Collections;
using System.Xml;

using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Conversion.Html;
using Core.Model;
using Xml.HtmlReading;

namespace Markup
{
	/// <summary>
	/// The XHTML input: a document whose root is html, or a file named *.html, *.htm or *.xhtml.
	/// Open reads it with the HTML reader (so markup that is not well-formed is read as HTML's
	/// rules say), converts it to XSL-FO and hands that to the XSL-FO loader.
	/// </summary>
	internal class MarkupFormatHandler : IDocumentHandler
	{
		private string[] extensions = new string[] { ".html", ".htm", ".xhtml" };
		private Hashtable metadata = new Hashtable();

		/// <summary>
		/// What stands in the head of a document whose head and body the markup leaves out.
		/// </summary>
		private static readonly ArrayList HeadNames = new ArrayList(new string[] { "head", "title", "style", "link", "meta", "base", "script" });

		public MarkupFormatHandler()
		{
			metadata["transform FO"] = new PredicateCallback(TransformFo);
		}

		/// <summary>
		/// Writes the XSL-FO of a source (the first argument) to a stream (the second) with the
		/// XHTML options of the settings (the third), messages going to the recorder (the fourth).
		/// </summary>
		private bool TransformFo(params object[] args)
		{
			Conversion.DocumentSettings settings = args[2] as Conversion.DocumentSettings;
			Stream fo = Convert((XmlSource)args[0], settings == null ? null : settings.GetDocument(), (Recorder)args[3]);
			if(fo == null)
				return false;
			fo.CopyTo((Stream)args[1]);
			return true;
		}

		public string Name
		{
			get { return "XHTML"; }
		}

		public string[] Extensions
		{
			get { return extensions; }
		}

		public void Configure(ConfigNode config, bool enabled, string path)
		{
		}

		/// <summary>
		/// With SourceFormat.None a file matches by its extension, ignoring case; with Xml the
		/// root element must be html, in any namespace. Stream probing never matches.
		/// </summary>
		public bool CanOpen(XmlSource source, SourceFormat format, Recorder recorder)
		{
			switch(format)
			{
				case SourceFormat.None:
					if(source.FilePath != null)
					{
						string extension = Path.GetExtension(source.FilePath);
						foreach(string known in extensions)
						{
							if(string.Compare(known, extension, true) == 0)
								return true;
						}
					}
					return false;
				case SourceFormat.Xml:
					try
					{
						source.ReadRootElement(new SilentXmlResolver(), new System.Security.Policy.Evidence(), recorder);
						return "html".Equals(source.LocalName);
					}
					catch
					{
						return false;
					}
				default:
					return false;
			}
		}

		public bool SupportsWrite
		{
			get { return true; }
		}

		/// <summary>
		/// Converts the source to XSL-FO with the XHTML options of the configuration and opens the
		/// result with the XSL-FO loader; messages go to the recorder.
		/// </summary>
		public IDocumentItem Open(XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase page)
		{
			Stream fo = Convert(source, config, recorder);
			IDocumentHandler loader = ImageLoaderRegistry.Instance.FindLoader("XSL-FO");
			if(fo == null || loader == null)
				return null;
			string basePath = source.BaseUri == null ? null : source.BaseUri.ToString();
			return loader.Open(XmlSource.Create(fo, basePath), document, recorder, config, page);
		}

		/// <summary>
		/// The XSL-FO of the source: the HTML reader gives it as well-formed XHTML (the body
		/// implied where the markup has none), which HtmlDocumentConverter converts.
		/// </summary>
		public Stream Convert(XmlSource source, ConfigNode config, Recorder recorder)
		{
			Stream input = source.OpenStream(recorder);
			if(input == null)
				return null;
			AttributeParser html;
			try
			{
				HtmlDocumentLoader reader = new HtmlDocumentLoader();
				reader.Load();
				// The style is read again as the converter writes it; its messages come from there.
				html = reader.Parse(input, null, new Recorder());
			}
			finally
			{
				input.Close();
			}
			if(html.Root == null)
				return null;
			MemoryStream xhtml = new MemoryStream();
			// The attributes are written as the markup has them, xmlns among them.
			XmlTextWriter writer = new XmlTextWriter(xhtml, new System.Text.UTF8Encoding(false));
			writer.Namespaces = false;
			WriteDocument((ModelElement)html.Root, writer);
			writer.Flush();
			xhtml.Position = 0;
			XhtmlOptions options = config == null ? null : config.GetChild("xhtml") as XhtmlOptions;
			if(options == null)
			{
				PageSettings pageSettings = config == null ? null : config.GetChild("page") as PageSettings;
				options = new XhtmlOptions(pageSettings == null ? new PageSettings() : pageSettings);
			}
			return new HtmlDocumentConverter().Convert(xhtml, source.BaseUri, options, recorder);
		}

		private static void WriteDocument(ModelElement root, XmlWriter writer)
		{
			foreach(ModelElement child in root.Children)
			{
				if(child.LocalName == "body")
				{
					((StyleTarget)root).WriteTo(writer);
					return;
				}
			}
			writer.WriteStartElement(root.LocalName);
			writer.WriteStartElement("head");
			foreach(ModelElement child in root.Children)
			{
				if(HeadNames.Contains(child.LocalName))
				{
					if(child.LocalName == "head")
					{
						foreach(StyleTarget headChild in child.Children)
							headChild.WriteTo(writer);
					}
					else
						((StyleTarget)child).WriteTo(writer);
				}
			}
			writer.WriteEndElement();
			writer.WriteStartElement("body");
			foreach(ModelElement child in root.Children)
			{
				if(!HeadNames.Contains(child.LocalName))
					((StyleTarget)child).WriteTo(writer);
			}
			writer.WriteEndElement();
			writer.WriteEndElement();
		}

		public bool SupportsPreview
		{
			get { return false; }
		}

		public Image CreateThumbnail(XmlSource source, DocumentModel document)
		{
			return null;
		}

		public IDictionary Metadata
		{
			get { return metadata; }
		}
	}
}
