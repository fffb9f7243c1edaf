using System;
using System.IO;
using App.Core;

namespace App.Contracts
{
	/// <summary>
	/// Word 2007 DOCX: a Word 2007 zip package, claimed by its extension, and opened as the flat
	/// XML form is.
	/// </summary>
	internal class WordPackageFormat : WordXmlFormat {

		string[] extensions = new string[]{".docx"};

		public override string Name {
			get { return "Word2007DocX"; }
		}

		public override string[] Extensions {
			get { return extensions; }
		}

		public override bool CanOpen(App.Core.XmlSource source, App.Drawing.Document.Loaders.SourceFormat format, App.Core.Recorder recorder) {
			if(format != App.Drawing.Document.Loaders.SourceFormat.None || source.FilePath == null)
				return false;
			foreach(string extension in extensions) {
				if(string.Compare(extension, Path.GetExtension(source.FilePath), true) == 0)
					return true;
			}
			return false;
		}
	}
}
