using System;
using System.Collections;
using System.Globalization;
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
			WriteLinks();
			writer.Save(stream, paths.Count);
			foreach (PostScriptDocument page in paths)
				page.WriteDocument(stream, false);
			byte[] trailer = Encoding.ASCII.GetBytes("%%Trailer\n%%EOF\n");
			stream.Write(trailer, 0, trailer.Length);
			stream.Flush();
		}

		/// <summary>
		/// The links of each page and the named positions on it become pdfmarks in a layer above
		/// the page's content: a link to an "ID" goes to the named destination of that name, which
		/// shows its first position's top left corner.
		/// </summary>
		private void WriteLinks()
		{
			IDictionary named = options.GetNamedItems(this);
			foreach (PostScriptDocument page in paths)
			{
				ShadingEntry marks = null;
				foreach (PageObject link in page.CollectPageObjects())
				{
					string target;
					if (link.Properties["ID"] != null)
						target = "/Dest " + Name((string)link.Properties["ID"]);
					else if (link.Properties["URI"] != null)
						target = "/Action << /Subtype /URI /URI " + Text((string)link.Properties["URI"]) + " >>";
					else
						continue;
					BoundingBox area = link.Position.Bounds;
					if (marks == null)
						marks = (ShadingEntry)page[double.MaxValue];
					marks.WriteRaw("[ /Rect [" + Number(area.Left) + " " + Number(area.Bottom) + " " + Number(area.Right) + " " + Number(area.Top) + "] /Border [0 0 0] " + target + " /Subtype /Link /ANN pdfmark");
				}
				foreach (DictionaryEntry entry in named)
				{
					PagePosition[] positions = (PagePosition[])entry.Value;
					if (positions.Length == 0 || positions[0].Page != page)
						continue;
					if (marks == null)
						marks = (ShadingEntry)page[double.MaxValue];
					marks.WriteRaw("[ /Dest " + Name((string)entry.Key) + " /View [/XYZ " + Number(positions[0].Position.Left) + " " + Number(positions[0].Position.Top) + " null] /DEST pdfmark");
				}
			}
		}

		private string Number(double value)
		{
			return Math.Round(value, precision).ToString("0.########", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// A PostScript string: parentheses and backslashes escaped, other bytes as they are.
		/// </summary>
		private static string Text(string value)
		{
			return "(" + value.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
		}

		private static string Name(string value)
		{
			return Text(value) + " cvn";
		}
	}
}
