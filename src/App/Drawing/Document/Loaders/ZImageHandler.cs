/*
 * Recognises gzip-compressed metafile images by MIME type and serves them only as previews.
 * CanOpen accepts a source whose MIME type equals or starts with image/wmz or image/emz, and Open
 * yields no item. CreateThumbnail inflates the whole source into memory and hands it to a
 * PreviewImage. Any failure while building the thumbnail returns null instead of throwing, so
 * callers must treat null as "no preview".
 */
using System;
using System.Collections;
using System.Xml;

namespace App.Drawing.Document.Loaders
{
	internal class ZImageHandler : IDocumentHandler
	{
		/// <summary>
		/// Used as a set of MIME types: only the keys are read, and the stored true values never
		/// are.
		/// </summary>
		private System.Collections.Hashtable mimeTypes;

		public ZImageHandler() {
			mimeTypes = new System.Collections.Hashtable();
			mimeTypes["image/wmz"] = true;
			mimeTypes["image/emz"] = true;
		}

		/// <summary>
		/// Inflates the gzip input fully into a MemoryStream in chunks of at most 2048 bytes, then
		/// rewinds it so the reader starts at byte 0.
		/// </summary>
		private System.IO.Stream Decompress(System.IO.Stream input) {
			System.IO.Stream tmp = new ICSharpCode.SharpZipLib.GZip.GZipInputStream(input);
			System.IO.Stream tmp_s = new System.IO.MemoryStream();
			int l = 2048;
			byte[] buf = new byte[2048];
			while (true) {
				l = tmp.Read(buf, 0, l);
				if (l <= 0) break;
				tmp_s.Write(buf, 0, l);
			}
			tmp_s.Position = 0;
			return tmp_s;
		}

		public string Name {
			get { return "ZImage"; }
		}

		public string[] Extensions {
			get { return new string[0]; }
		}

		public void Configure(App.Core.ConfigNode node, bool enabled, string options) {
		}

		public bool CanOpen(App.Core.XmlSource source, SourceFormat format,
			App.Core.Recorder recorder) {
			bool result = false;
			// With no declared format the MIME type decides: an exact match first, then a prefix
			// match such as image/wmz;x. XML is refused and any other format is accepted.
			switch (format) {
				case SourceFormat.None:
					string mime = source.MimeType;
					if (mime == null) break;
					if (mimeTypes.ContainsKey(mime)) result = true;
					if (result) break;
					foreach (string s in mimeTypes.Keys) {
						if (mime.StartsWith(s)) result = true;
					}
					break;
				case SourceFormat.Xml:
					// not supported
					break;
				default:
					result = true;
					break;
			}
			return result;
		}
		public bool SupportsWrite {
			get { return false; }
		}
		public IDocumentItem Open(App.Core.XmlSource source,
			DocumentModel model, App.Core.Recorder recorder,
			App.Core.ConfigNode node, PageBase page) {
			return null;
		}
		public bool SupportsPreview {
			get { return true; }
		}
		public App.Drawing.Document.Image CreateThumbnail(App.Core.XmlSource container,
			DocumentModel model) {
			try {
				System.IO.Stream wmf = Decompress(container.OpenStream(model.Recorder));
				// The decompressed stream is wrapped with the true flag and the container's parent
				// source and text.
				return new App.Drawing.Document.Loaders.Images.PreviewImage(model, new App.Core.XmlSource.DocumentStream(
					wmf, true, container.ParentSource, container.Text));
			}
			catch {
				return null;
			}
		}
		public System.Collections.IDictionary Metadata {
			get { return null; }
		}
	}
}
