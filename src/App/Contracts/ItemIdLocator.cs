/*
 * Reads an XML package to find an itemID value, and runs WordML conversions between files, streams
 * and memory. ItemIdLocator loads the package's own stream as its document, then scans each part's
 * target child package and keeps the first itemID attribute found on a root element.
 * WordMlConverter's entry points open or create streams and pass them, with the options and
 * recorder, to a LicenseChecker constructor that receives the output by reference. File-based
 * entry points set options.SourcePath and SourceLength first, and memory-based ones rewind the
 * output before returning it.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using Publishing.Packaging;

namespace App.Contracts
{
	/// <summary>
	/// After Load, the instance holds the package's main XML, and ItemId holds the search result.
	/// </summary>
	internal class ItemIdLocator : XmlDocument
	{
		/// <summary>
		/// Stays empty when no part's target root element carries an itemID attribute.
		/// </summary>
		public string ItemId = "";

		public virtual void Load(Package package)
		{
			// With no resolver, loading resolves no external resources such as DTDs.
			this.XmlResolver = null;
			base.Load(package.GetStream());

            foreach (PackagePart part in package.Parts) {
                // Parts whose target lookup yields null are skipped.
                Package target = package.Children[part.Target];
                if (target != null) {
                    XmlDocument _doc = new XmlDocument();
                    _doc.XmlResolver = null;
                    _doc.Load(target.GetStream());

                    foreach (XmlAttribute _attr in _doc.DocumentElement.Attributes) {
                        // Only the local name is compared, so any namespace prefix matches. The
                        // return ends the search at the first hit across all parts.
                        if (_attr.LocalName == "itemID") {
                            this.ItemId = _attr.Value;
                            return;
                        }
                    }
                }

            }
		}
	}

    internal class WordMlConverter {

        public WordMlConverter() {
        }


        public void ConvertFileToFile(string sourceFile, string targetFile, WordMlOptions options, Recorder recorder) {

            Stream input = new FileStream(sourceFile, FileMode.Open, FileAccess.Read);
            Stream output = new FileStream(targetFile, FileMode.Create, FileAccess.Write);

            options.SourcePath = sourceFile;
            options.SourceLength = input.Length;

            // Because output is passed by ref, the closing below acts on whatever stream output
            // refers to after the call.
            ConvertStreams(input, ref output, options, recorder);

            // Errors raised while closing are swallowed.
            try {
                if (input != null)
                    input.Close();

                if (output != null)
                    output.Close();
                input = null;
                output = null;
            }
            catch { }
        }

		public void ConvertStreams(Stream input, ref Stream output, WordMlOptions options, Recorder recorder) {
            LicenseChecker checker = new LicenseChecker(input, ref output, options, recorder);
			// A Status of 0 is treated as failure, and any other value returns normally.
			if(checker!=null && checker.Status == 0)
				throw new Exception("Invalid or expired license. Please, contact Dalronia at 'sales@docvendor.example' for additional details.");
		}
		
		public Stream ConvertToMemory(Stream input, WordMlOptions options, Recorder recorder) {
			Stream output = new MemoryStream();
            ConvertStreams(input, ref output, options, recorder);
            // Rewound so the caller reads from the start of what was written.
            output.Position = 0;
            return output;
        }

        public Stream ConvertFileToMemory(string input, WordMlOptions options, Recorder recorder)
        {
            Stream fileStream = new FileStream(input, FileMode.Open, FileAccess.Read);
            options.SourcePath = input;
            options.SourceLength = fileStream.Length;
            Stream output = new MemoryStream();
            ConvertStreams(fileStream, ref output, options, recorder);

            output.Position = 0;

            try
            {

                if (fileStream != null)
                    fileStream.Close();
                fileStream = null;
            }
            catch { }

            return output;
        }

		public Stream ConvertSource(string firstPath, string secondPath, bool flag, WordMlOptions options, Recorder recorder) {
			// A null or empty firstPath falls back to converting secondPath alone.
			if(firstPath==null || firstPath.Length==0)
                return ConvertFileToMemory(secondPath, options, recorder);

            Stream output = new MemoryStream();
            LicenseChecker checker = new LicenseChecker(firstPath, secondPath, ref output, options, recorder);
			if(checker != null && checker.Status == 0)
				throw new Exception("Invalid or expired license. Please, contact Dalronia at 'sales@docvendor.example' for additional details.");

			output.Position = 0;
			return output;
		}
		/// <summary>
		/// Status is not inspected here, so a status of 0 does not throw.
		/// </summary>
		public void ConvertStreamsTo(Stream first, Stream second, ref Stream output, WordMlOptions options, Recorder recorder) {
            LicenseChecker checker = new LicenseChecker(first, second, ref output, options, recorder);
		}
	}
}
