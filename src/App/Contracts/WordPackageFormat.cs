using System;
using System.Collections;
using System.IO;
using App.Core;

namespace App.Contracts
{
	/// <summary>
	/// Word 2007 DOCX: a Word 2007 zip package, claimed by its extension. Its parts are
	/// mapped onto one WordML 2003 document, converted to XSL-FO and formatted, as
	/// Word2003XmlFormat does with its document.
	/// </summary>
	internal class WordPackageFormat : App.Drawing.Document.Loaders.IDocumentHandler {

		string[] extensions = new string[]{".docx"};

		public string Name {
			get { return "Word2007DocX"; }
		}

		public string[] Extensions {
			get { return extensions; }
		}

		public void Configure(App.Core.ConfigNode options, bool flag, string value) {
		}

		public bool CanOpen(App.Core.XmlSource source, App.Drawing.Document.Loaders.SourceFormat format, App.Core.Recorder recorder) {
			if(format != App.Drawing.Document.Loaders.SourceFormat.None || source.FilePath == null)
				return false;
			foreach(string extension in extensions) {
				if(string.Compare(extension, Path.GetExtension(source.FilePath), true) == 0)
					return true;
			}
			return false;
		}

		public bool SupportsWrite {
			get { return true; }
		}

		public App.Drawing.Document.IDocumentItem Open(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model, App.Core.Recorder recorder, App.Core.ConfigNode options, App.Drawing.Document.Loaders.PageBase page) {
			Bootstrap.Initialize();
			WordMlOptions wordOptions = (options.GetChild("word") as WordMlOptions);
			wordOptions.SourcePath = source.Uri.Segments[source.Uri.Segments.Length - 1];

			Stream document = Word2007Mapper.Read(source.OpenStream(recorder), recorder);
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
