using System;
using System.IO;
using System.Text;
using App.Core;
using App.Drawing.FontSettings;
using Drawing.Document.Pdf;
using Reader.Drawing;

namespace App.Drawing.Document.PostScript
{
	/// <summary>
	/// The PostScript output document. Pages are PostScriptDocument pages and forms are
	/// PatternResource tiles, both drawn into ShadingEntry layers; one PostScriptWriter collects the
	/// fonts, images, forms and patterns they use. Save writes the header, the procedure set and
	/// those resources, then the pages.
	/// </summary>
	internal class PsRenderer : DocumentModel, ConversionDocument
	{
		private PostScriptWriter writer;

		public PsRenderer(Recorder recorder, ConfigNode config, RenderContext context)
			: base(new XpsDrawingContext((DrawingHost)null, recorder, config), context)
		{
			writer = new PostScriptWriter(config, this, config.GetChild("pdf-output") as PdfOutputSettings);
			writer.Log = recorder;
		}

		public Recorder Log
		{
			get { return Recorder; }
		}

		public override LayeredPage AddPath(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			PostScriptDocument page = new PostScriptDocument(this, paths.Count, bounds, writer);
			paths.Add(page);
			return page;
		}

		public override DocumentObject CreatePage(BoundingBox bounds)
		{
			if (disposed)
				throw new ObjectDisposedException("ArtDoc");
			PatternResource form = new PatternResource(this, bounds, writer);
			pages.Add(form);
			return form;
		}

		/// <summary>
		/// An evaluation run draws the producer's mark on every page first. A null stream only
		/// finishes the document.
		/// </summary>
		public override void Save(Stream stream, string fileName, DocumentInfo info, bool allFonts)
		{
			base.Save(stream, fileName, info, allFonts);
			if (stream == null)
				return;
			if (LicenseState.IsEvaluation())
				foreach (PostScriptDocument page in paths)
					page.DrawLogo();
			writer.Save(stream, paths.Count);
			foreach (PostScriptDocument page in paths)
				page.WriteDocument(stream, false);
			byte[] trailer = Encoding.ASCII.GetBytes("%%Trailer\n%%EOF\n");
			stream.Write(trailer, 0, trailer.Length);
			stream.Flush();
		}
	}
}
