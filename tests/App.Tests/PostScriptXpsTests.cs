/*
 * Renders the same two pages to PostScript and XPS and checks each result with external tools.
 * Ghostscript rasterises and converts the PostScript, SharpZipLib lists and reads the XPS parts,
 * and xpstopdf turns XPS into PDF so that pdftotext, pdffonts and pdfinfo can check text, fonts,
 * links and destinations. Create prepares the pipeline and DrawTwoPages fills the document before
 * it is saved. Two further tests start from FO files and go through the formatter service; one of
 * them compares pixels at fixed points in each output format.
 */
using System.Drawing;
using System.IO;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.PostScript;
using App.Drawing.Document.Xps;
using Drawing.Document.Pdf;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The PostScript and XPS writers, offered next to PDF, fed through PageFactory and the pages'
	/// DrawingContext.
	/// </summary>
	public class PostScriptXpsTests
	{
		/// <summary>
		/// Font settings searching the DejaVu folder, with DejaVu Sans as the default family.
		/// </summary>
		internal static DocumentModel Create(string format)
		{
			// Handlers are registered and filters reloaded on every call, before the pipeline
			// looks the format up; the tests then assert which renderer type came back for "ps"
			// and "xps".
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.Register(new PostScriptFormat());
			DocumentPipeline.Register(new RenderStage());
			DocumentPipeline.ReloadFilters();
			FontTests.FontOptions options = new FontTests.FontOptions();
			options.Fonts.FontFamily = App.Drawing.Charting.FontFamily.Create("DejaVu Sans");
			return DocumentPipeline.Create(format, new Recorder(), options);
		}

		/// <summary>
		/// Two pages: paths, colours, a clip, an image and text in Helvetica and DejaVu Sans.
		/// </summary>
		internal static void DrawTwoPages(DocumentModel document)
		{
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
			object first = pages.BeginPage(null);
			DrawingContext c = pages.ContentElement;
			// Save here and Restore at the end of the green rectangle bracket the coloured
			// drawing, so its colours and line width end before the image and the text.
			c.Save().SetFillColor(new RgbColor(1, 0, 0)).AddRectangle(50, 700, 200, 100).PaintPath(PageOptions2.Selectable);
			c.SetStrokeColor(new RgbColor(0, 0, 1)).SetLineWidth(3).MoveTo(50, 650).LineTo(300, 650).CurveTo(350, 600, 400, 700, 450, 650).PaintPath(PageOptions2.Printable);
			// The circle painted as Hidden is the clip named in the summary; the green rectangle
			// after it is drawn before Restore.
			c.Circle(300, 400, 80).PaintPath(PageOptions2.Hidden);
			c.SetFillColor(new RgbColor(0, 0.5, 0)).Rectangle(new BoundingBox(200, 300, 400, 500)).PaintPath(PageOptions2.Selectable).Restore();
			// The image belongs to the document until it is saved.
			Bitmap bitmap = new Bitmap(4, 4);
			bitmap.SetPixel(0, 0, Color.Yellow);
			// A 4 by 4 bitmap with one yellow pixel is stretched over 100 by 100 points.
			c.DrawImage(bitmap, new BoundingBox(50, 50, 150, 150));
			bool found = false;
			// The Helvetica line, with parentheses and an accented letter, is what both format
			// tests read back through pdftotext.
			FontTests.Resolve(document.Resources, "Helvetica", 400, ref found).DrawText(72, 250, c, "Hello (Helvetica) caf\u00e9", 20);
			FontTests.Resolve(document.Resources, "DejaVu Sans", 400, ref found).DrawText(72, 200, c, "Gr\u00fc\u00dfe \u03a9 DejaVu", 20);
			pages.Output.Pages.Add(pages.CreateUriElement(new BoundingBox(50, 700, 250, 800), "http://example.com/"));
			// The link to "target" resolves to the position the second page registers at
			// 10,300–100,350; the PostScript test expects XYZ 10 350 on page 2, its left and top.
			pages.Output.Pages.Add(pages.CreateIdElement(new BoundingBox(50, 50, 150, 150), "target"));
			pages.FinishPage(first);
			// The first page passed null and took the factory's A4 box; this one brings its own
			// 300 by 400 box.
			object second = pages.BeginPage(new BoundingBox(0, 0, 300, 400));
			pages.ContentElement.SetFillColor(new RgbColor(0, 0, 0)).AddCircle(150, 200, 50).PaintPath(PageOptions2.Selectable | PageOptions2.Printable);
			FontTests.Resolve(document.Resources, "DejaVu Sans", 400, ref found).DrawText(20, 350, pages.ContentElement, "Second page", 16);
			pages.RegisterPosition("target", new BoundingBox(10, 300, 100, 350));
			pages.FinishPage(second);
		}

		[Fact]
		public void PostScriptRendersInGhostscript()
		{
			string path = Path.GetTempFileName();
			using (DocumentModel document = Create("ps"))
			{
				Assert.IsType<PsRenderer>(document);
				DrawTwoPages(document);
				document.Save(path);
			}
			string png = path + "-%d.png";
			// At 36 dpi Ghostscript writes one PNG per page through %d, so a second file and no
			// third file mean exactly two pages.
			string run = PdfOutputTests.Run("gs", "-dBATCH -dNOPAUSE -r36 -sDEVICE=png16m -sOutputFile=" + png + " " + path);
			Assert.True(run.StartsWith("exit 0"), run);
			Assert.DoesNotContain("Error", run);
			Assert.True(File.Exists(path + "-2.png") && !File.Exists(path + "-3.png"), run);
			string pdf = path + ".pdf";
			Assert.StartsWith("exit 0", PdfOutputTests.Run("gs", "-dBATCH -dNOPAUSE -sDEVICE=pdfwrite -sOutputFile=" + pdf + " " + path));
			// The glyph-indexed DejaVu text carries no Unicode, so only its font is checked here.
			Assert.Contains("Hello (Helvetica) caf\u00e9", PdfOutputTests.Run("pdftotext", "-enc UTF-8 " + pdf + " -"));
			string fonts = PdfOutputTests.Run("pdffonts", pdf);
			// DejaVu Sans must be embedded as a CID TrueType subset with Identity-H; the six
			// capitals and plus sign are the subset prefix.
			Assert.Matches(@"\n[A-Z]{6}\+DejaVuSans +CID TrueType +Identity-H +yes", fonts);
			Assert.Matches(@"\n[A-Z]{6}\+Helvetica ", fonts);
			Assert.Contains("http://example.com/", PdfOutputTests.Run("pdfinfo", "-url " + pdf));
			Assert.Matches("2 \\[ XYZ +10 +350 +null +\\] \"target\"", PdfOutputTests.Run("pdfinfo", "-dests " + pdf));
		}

		[Fact]
		public void XpsPackageConvertsToPdf()
		{
			string path = Path.GetTempFileName();
			using (DocumentModel document = Create("xps"))
			{
				Assert.IsType<XpsRenderer>(document);
				DrawTwoPages(document);
				document.Save(path);
			}
			string list = "";
			// Entry names are collected one per line so that the checks below can match parts by
			// substring.
			using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(path))
				foreach (ICSharpCode.SharpZipLib.Zip.ZipEntry entry in zip)
					list += entry.Name + "\n";
			string page = ReadPart(path, "Documents/1/Pages/1.fpage"), fixedDocument = ReadPart(path, "Documents/1/FixedDocument.fdoc");
			Assert.Contains("FixedPage.NavigateUri=\"http://example.com/\"", page);
			// The internal link is a URI relative to the page, pointing at FixedDocument.fdoc with
			// the name as fragment; the fdoc declares that name as a LinkTarget.
			Assert.Contains("FixedPage.NavigateUri=\"../FixedDocument.fdoc#target\"", page);
			Assert.Contains("<LinkTarget Name=\"target\"/>", fixedDocument);
			// Matching by substring lets ".odttf" and "Resources/Images/1." accept a font part or
			// image part whatever the rest of its name.
			foreach (string part in new string[] {"[Content_Types].xml", "_rels/.rels", "FixedDocumentSequence.fdseq", "Documents/1/FixedDocument.fdoc", "Documents/1/Pages/1.fpage", "Documents/1/Pages/2.fpage", "Documents/1/Pages/_rels/1.fpage.rels", "Documents/1/_rels/FixedDocument.fdoc.rels", ".odttf", "Documents/1/Resources/Images/1."})
				Assert.Contains(part, list);
			string pdf = path + ".pdf";
			string run = PdfOutputTests.Run("xpstopdf", path + " " + pdf);
			Assert.True(run.StartsWith("exit 0"), run);
			Assert.Contains("Pages:           2", PdfOutputTests.Run("pdfinfo", pdf));
			string text = PdfOutputTests.Run("pdftotext", "-enc UTF-8 " + pdf + " -");
			Assert.Contains("Hello (Helvetica) caf\u00e9", text);
			Assert.Contains("Gr\u00fc\u00dfe \u03a9 DejaVu", text);
			Assert.Contains("Second page", text);
		}

		/// <summary>
		/// A link to a name that no page holds keeps no target, so viewers are not sent nowhere.
		/// </summary>
		[Fact]
		public void XpsLinkToAMissingPositionLosesItsTarget()
		{
			string path = Path.GetTempFileName();
			using (DocumentModel document = Create("xps"))
			{
				PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 300, 400));
				object page = pages.BeginPage(null);
				// No page registers "nowhere", so the link has no position to point to.
				pages.Output.Pages.Add(pages.CreateIdElement(new BoundingBox(10, 10, 50, 50), "nowhere"));
				pages.FinishPage(page);
				document.Save(path);
			}
			Assert.DoesNotContain("#nowhere", ReadPart(path, "Documents/1/Pages/1.fpage"));
			// Even without the target, the package must still convert.
			Assert.StartsWith("exit 0", PdfOutputTests.Run("xpstopdf", path + " " + path + ".pdf"));
		}

		/// <summary>
		/// FO text in the default font (serif, a standard font XPS cannot embed) goes into the XPS
		/// package in the settings' default family, through the program's conversion service.
		/// </summary>
		[Fact]
		public void XpsSetsFoTextOfTheStandardFontsInTheDefaultFamily()
		{
			string fo = OperationsTests.Write("xps-default-font.fo", "<?xml version=\"1.0\"?><fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"200pt\"><fo:region-body margin=\"20pt\"/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\"><fo:block>Default serif text</fo:block><fo:block font-family=\"Helvetica\">Helvetica text</fo:block></fo:flow></fo:page-sequence></fo:root>");
			string path = Path.Combine(Path.GetTempPath(), "xps-default-font.xps");
			global::Core.Events.Automation.IFormatterService service = new global::Core.Events.Automation.FormatterService();
			// The Rtf destination's output is converted below by xpstopdf; the options are read
			// from conf/default.conf beside the test binaries.
			using (Conversion.DocumentWriter writer = service.CreateWriter(path, Conversion.DestinationFormat.Rtf, service.CreateOptions(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf")))))
			{
				using (Conversion.Transformer source = service.CreateTransformer(fo, Conversion.OutputMethod.Fo))
					Assert.True(service.Append(source, writer).Succeeded);
				Assert.True(writer.Save().Succeeded);
			}
			Assert.StartsWith("exit 0", PdfOutputTests.Run("xpstopdf", path + " " + path + ".pdf"));
			string text = PdfOutputTests.Run("pdftotext", path + ".pdf -");
			Assert.Contains("Default serif text", text);
			Assert.Contains("Helvetica text", text);
			// Serif text comes out in DejaVu Serif, embedded as TrueType.
			Assert.Matches(@"\n[A-Z]{6}\+DejaVuSerif +TrueType", PdfOutputTests.Run("pdffonts", path + ".pdf"));
		}

		/// <summary>
		/// An SVG graphic and a tiled PNG background of an FO document, both drawn through forms,
		/// are at the same place in the PDF, the PostScript, the XPS and the TIFF output, and the
		/// Alt output's page uses the SVG's shape.
		/// </summary>
		[Fact]
		public void SvgGraphicAndTiledBackgroundAreDrawnInEachFormat()
		{
			// A random folder name keeps runs apart; the FO refers to the SVG and the PNGs by
			// paths relative to itself.
			string folder = Path.Combine(Path.GetTempPath(), "forms-" + Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			// The SVG is 200 by 100: a red ground, a green circle at 170,30, the text, and a
			// two-unit strip filled with a pattern whose text is an x followed by 1500 accented
			// letters.
			File.WriteAllText(Path.Combine(folder, "drawing.svg"), "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'><rect width='200' height='100' fill='#ff0000'/>"
				+ "<circle cx='170' cy='30' r='20' fill='#00ff00'/><text x='10' y='80' font-size='24'>Hotel India</text><defs><pattern id='p' width='200' height='2' patternUnits='userSpaceOnUse'><text y='1' font-size='1'>x" + new string('\u00e9', 1500) + "</text></pattern></defs><rect y='98' width='200' height='2' fill='url(#p)'/></svg>");
			using (Bitmap tile = new Bitmap(10, 10))
			{
				using (Graphics g = Graphics.FromImage(tile))
					g.Clear(Color.Blue);
				tile.Save(Path.Combine(folder, "tile.png"), System.Drawing.Imaging.ImageFormat.Png);
			}
			// A band as wide as the page and shorter than its block is repeated down the block.
			using (Bitmap band = new Bitmap(400, 8))
			{
				using (Graphics g = Graphics.FromImage(band))
					g.Clear(Color.Magenta);
				band.Save(Path.Combine(folder, "band.png"), System.Drawing.Imaging.ImageFormat.Png);
			}
			string fo = Path.Combine(folder, "forms.fo");
			File.WriteAllText(fo, "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set><fo:simple-page-master master-name='p' page-width='300pt' page-height='200pt' margin='20pt'><fo:region-body/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'><fo:block><fo:external-graphic src=\"url('drawing.svg')\"/></fo:block>"
				+ "<fo:block background-image=\"url('tile.png')\" padding='10pt'>Tiled</fo:block><fo:block background-image=\"url('band.png')\" padding='8pt'/></fo:flow></fo:page-sequence></fo:root>");
			global::Core.Events.Automation.IFormatterService service = new global::Core.Events.Automation.FormatterService();
			foreach (Conversion.DestinationFormat destination in new Conversion.DestinationFormat[] {Conversion.DestinationFormat.Pdf2, Conversion.DestinationFormat.Html2, Conversion.DestinationFormat.Rtf, Conversion.DestinationFormat.Tiff2, Conversion.DestinationFormat.Alt})
			{
				string path = Path.Combine(folder, "forms." + destination);
				using (Conversion.DocumentWriter writer = service.CreateWriter(path, destination, service.CreateOptions(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf")))))
				{
					using (Conversion.Transformer source = service.CreateTransformer(fo, Conversion.OutputMethod.Fo))
						Assert.True(service.Append(source, writer).Succeeded);
					Assert.True(writer.Save().Succeeded);
				}
				// The Alt output is XML: the shape that holds "Hotel India" must be used by
				// reference on a page. continue skips the pixel checks.
				if (destination == Conversion.DestinationFormat.Alt)
				{
					System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
					xml.Load(path);
					string shape = xml.SelectSingleNode("//shape[.//text='Hotel India']/@name").Value;
					Assert.NotNull(xml.SelectSingleNode("//page//use[@ref='" + shape + "']"));
					continue;
				}
				if (destination == Conversion.DestinationFormat.Rtf)
				{
					// The pattern's text, longer than a read buffer, comes through whole.
					Assert.Contains(new string('\u00e9', 1500), ReadPart(path, "Documents/1/Pages/1.fpage"));
					// Appending ".pdf" to path makes the text and raster steps below use the
					// converted PDF.
					Assert.StartsWith("exit 0", PdfOutputTests.Run("xpstopdf", path + " " + (path += ".pdf")));
				}
				// The glyph-indexed PostScript text carries no Unicode: there the colours tell.
				if (destination == Conversion.DestinationFormat.Pdf2 || destination == Conversion.DestinationFormat.Rtf)
					Assert.Contains("Hotel India", PdfOutputTests.Run("pdftotext", path + " -"));
				string png = path + ".png";
				// The TIFF output is read as the image itself and Html2 output is rasterised by
				// Ghostscript; the PDFs go through pdftoppm, whose -singlefile root gains ".png",
				// giving path + ".png".
				if (destination == Conversion.DestinationFormat.Tiff2)
					png = path;
				else if (destination == Conversion.DestinationFormat.Html2)
					Assert.StartsWith("exit 0", PdfOutputTests.Run("gs", "-q -dBATCH -dNOPAUSE -r72 -sDEVICE=png16m -sOutputFile=" + png + " " + path));
				else
					PdfOutputTests.Run("pdftoppm", "-r 72 -png -singlefile " + path + " " + path);
				// The drawing stands on the first line from the left margin, the background fills
				// the block under it, tile by tile.
				using (Bitmap page = new Bitmap(png))
				{
					// At 72 dpi a page point is one pixel from the top left, so these probe the
					// SVG's red ground and green circle, a blue tile and the magenta band.
					Assert.Equal(Color.FromArgb(255, 0, 0), page.GetPixel(40, 30));
					Assert.Equal(Color.FromArgb(0, 255, 0), page.GetPixel(190, 30));
					Assert.Equal(Color.FromArgb(0, 0, 255), page.GetPixel(270, 135));
					Assert.Equal(Color.FromArgb(255, 0, 255), page.GetPixel(150, 161));
				}
			}
		}

		private static string ReadPart(string package, string name)
		{
			// GetEntry looks the part up by its exact name inside the package, and the whole part
			// is read as text.
			using (ICSharpCode.SharpZipLib.Zip.ZipFile zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(package))
			using (StreamReader reader = new StreamReader(zip.GetInputStream(zip.GetEntry(name))))
				return reader.ReadToEnd();
		}
	}
}
