/*
 * Lets the document loader accept Word 2003 XML files. CanOpen sniffs the root element of an XML
 * source, and Open converts the whole source in memory and wraps the result in a page-layout
 * formatting state.
 */
using System;
using System.Collections;
using System.IO;
using App.Core;

namespace App.Contracts
{
	internal class Word2003XmlFormat : App.Drawing.Document.Loaders.IDocumentHandler {

		Hashtable formats;
		string[] extensions = new string[]{".xml"};
		public Word2003XmlFormat() {
			this.formats = new Hashtable();
			this.formats["xml/word-ml"]=true;
		}

		public string Name {
			get { return "Word2003Xml"; }
		}

		public string[] Extensions {
			get { return extensions; }
		}

        public void Configure(App.Core.ConfigNode options, bool flag, string value) {
        }
		
		public bool CanOpen(App.Core.XmlSource source, App.Drawing.Document.Loaders.SourceFormat format, App.Core.Recorder recorder) {
			App.Drawing.Document.Loaders.SourceFormat current = format;
			if(current == App.Drawing.Document.Loaders.SourceFormat.Xml) {
				try {
					// The probe reads only the root element and uses a fresh recorder, so its
					// diagnostics never reach the caller's recorder. Any exception means the
					// source is rejected.
					source.ReadRootElement(new App.Core.SilentXmlResolver(),new System.Security.Policy.Evidence(),new App.Core.Recorder());
					// Any one match is enough: the prefix "w", the 2003 WordML namespace, or the
					// local name "wordDocument".
					if("w".Equals(source.Prefix) || "http://schemas.microsoft.com/office/word/2003/wordml".Equals(source.NamespaceURI) 
						|| "wordDocument".Equals(source.LocalName))
						return true;
				}
				catch {
					return false;
				}
			}
			else return false;
			return false;
		}

		public bool SupportsWrite {
			get {
				return true;
			}
		}

		public App.Drawing.Document.IDocumentItem Open(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model, App.Core.Recorder recorder, App.Core.ConfigNode options, App.Drawing.Document.Loaders.PageBase page) {
			
			Bootstrap.Initialize();
			// The options must contain a WordMlOptions child named "word".
			WordMlOptions wordOptions = (options.GetChild("word") as WordMlOptions);
            // This keeps only the last URI segment, so ".../docs/report.xml" becomes "report.xml".
            wordOptions.SourcePath = source.Uri.Segments[source.Uri.Segments.Length - 1];

            WordMlConverter converter = new WordMlConverter();
            Stream result = converter.ConvertToMemory(source.OpenStream(recorder), wordOptions, recorder);

			// The stream is rewound so the converted source is read from its first byte.
			result.Position = 0;
			App.Core.XmlSource converted = new App.Core.XmlSource.DocumentStream(result, true, source, null);
			
			return new App.Xml.Formatting.PageLayout.FormattingState(converted, model, page);
		}
            
		public bool SupportsPreview { 
			get { 
				return false; 
			} 
		}

		public App.Drawing.Document.Image CreateThumbnail(App.Core.XmlSource source, App.Drawing.Document.DocumentModel model) {
			throw new NotSupportedException();
		}

        public System.Collections.IDictionary Metadata {
            get { return null; }
        }
    }


}
