using System;
using System.IO;
using System.Collections;
using System.Xml;

using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Core.Xml;

namespace Reader.Xml.Parsing
{
	/// <summary>
	/// The XSL-FO input: a document whose root is fo:root, or a file named *.fo. Open formats it
	/// into pages.
	/// </summary>
	internal class XmlFormatHandler : IDocumentHandler
	{
		private string[] extensions = new string[] { ".fo" };
		private Hashtable metadata = new Hashtable();

		public string Name
		{
			get { return "XSL-FO"; }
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
		/// root element must be root in the XSL-FO namespace, and a source that cannot be read
		/// does not match. Stream probing never matches.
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
						return "root".Equals(source.LocalName) && FoNames.Uri.Equals(source.NamespaceURI);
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
		/// Parses the source and formats it into pages made through page.
		/// </summary>
		public IDocumentItem Open(XmlSource source, DocumentModel document, Recorder recorder, ConfigNode config, PageBase page)
		{
			return new App.Xml.Formatting.PageLayout.FormattingState(source, document, page);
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
