/*
 * Handles the flat-XML form of word-processing packages. CanOpen recognizes one by its root
 * element. Open then maps the package to WordML 2003 with Word2007Mapper, converts that with
 * WordMlConverter using the "word" options, and returns it wrapped for page formatting. Subclasses
 * change Name, Extensions and CanOpen and reuse Open unchanged.
 */
using System;
using System.Collections;
using System.IO;
using App.Core;

namespace App.Contracts
{
	/// <summary>
	/// Word 2007 XML: the flat XML form of a Word 2007 package (a pkg:package root). Its parts are
	/// mapped onto one WordML 2003 document, converted to XSL-FO and formatted, as
	/// Word2003XmlFormat does with its document.
	/// </summary>
	internal class WordXmlFormat : App.Drawing.Document.Loaders.IDocumentHandler {

		string[] extensions = new string[]{".xml"};

		public virtual string Name {
			get { return "Word2007Xml"; }
		}

		public virtual string[] Extensions {
			get { return extensions; }
		}

		public void Configure(App.Core.ConfigNode options, bool flag, string value) {
		}

		public virtual bool CanOpen(App.Core.XmlSource source, App.Drawing.Document.Loaders.SourceFormat format, App.Core.Recorder recorder) {
			// Only sources already detected as XML are considered. The root is probed with a
			// silent resolver and a fresh recorder, so probe errors do not reach the caller's
			// recorder. Any failure counts as not recognized.
			if(format != App.Drawing.Document.Loaders.SourceFormat.Xml)
				return false;
			try {
				source.ReadRootElement(new App.Core.SilentXmlResolver(),new System.Security.Policy.Evidence(),new App.Core.Recorder());
				return "package".Equals(source.LocalName) && Publishing.Packaging.Package.FlatNamespace.Equals(source.NamespaceURI);
			}
			catch {
				return false;
			}
		}

		public bool SupportsWrite {
			get { return true; }
		}

		public App.Drawing.Document.IDocumentItem Open(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model, App.Core.Recorder recorder, App.Core.ConfigNode options, App.Drawing.Document.Loaders.PageBase page) {
			// Initialization runs before the options are read or the mapper is used.
			Bootstrap.Initialize();
			WordMlOptions wordOptions = (options.GetChild("word") as WordMlOptions);
			// For a source ending in /docs/report.xml this gives report.xml.
			wordOptions.SourcePath = source.Uri.Segments[source.Uri.Segments.Length - 1];

			Stream document = Word2007Mapper.Read(source.OpenStream(recorder), recorder);
			// The mapper has already recorded why it failed; null tells the caller that no
			// document was opened.
			if(document == null)
				return null;
			Stream result = new WordMlConverter().ConvertToMemory(document, wordOptions, recorder);
			App.Core.XmlSource converted = new App.Core.XmlSource.DocumentStream(result, true, source, null);
			return new App.Xml.Formatting.PageLayout.FormattingState(converted, model, page);
		}

		public bool SupportsPreview {
			get { return false; }
		}

		public App.Drawing.Document.Image CreateThumbnail(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model) {
			throw new NotSupportedException();
		}

		public System.Collections.IDictionary Metadata {
			get { return null; }
		}
	}
}
