/*
 * Draws one two-page document through PageFactory and its DrawingContext, then checks what its XML
 * writer and its PDF writer make of it. Draw builds every shape, image, font, link, form and
 * destination, and each of the three tests disposes its own fresh copy in a using block. The XML
 * test reads the saved tree with XPath. The PDF test passes the file to qpdf, pdfinfo, pdftotext
 * and pdffonts through PdfOutputTests.Run and matches what they print.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Xml;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.FontSettings;
using Core.Drawing.Document.Alt;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The Alt output: a document drawn through PageFactory and the page's DrawingContext, saved
	/// by its XML writer (the factory's choice) and by its PDF writer.
	/// </summary>
	public class AltOutputTests
	{
		/// <summary>
		/// Page one (595 by 842) carries paths in RGB, CMYK and gray, a transformed hidden circle,
		/// a 4 by 4 image, text in two resolved fonts and a link; page two (300 by 400) carries a
		/// circle, one relative gradient used twice, a form placed at half size and a named
		/// destination.
		/// </summary>
		private static AltDocument Draw()
		{
			global::Core.Legacy.ConversionOptions options = new global::Core.Legacy.ConversionOptions();
			options.Alt.EmbedImages = true;
			options.Alt.EmbedSystemFontsAlways = false;
			FontFolders.FolderList folders = new FontFolders.FolderList();
			folders.Add(Path.GetDirectoryName(FontTests.DejaVuSans));
			options.FontOptions.Folders = folders;
			DocumentPipeline.Register(new AltDocumentFactory());
			DocumentPipeline.ReloadFilters();
			AltDocument document = (AltDocument)DocumentPipeline.Create("alt", new Recorder(), options);
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));

			object first = pages.BeginPage(null);
			DrawingContext c = pages.ContentElement;
			// This Save is undone by the Restore that ends the gray rectangle's chain, so the
			// transform set by Concat lasts only until then; the XML test finds the red rectangle
			// and the CMYK path outside the transformed state.
			c.Save().SetFillColor(new RgbColor(1, 0, 0)).AddRectangle(50, 700, 200, 100).PaintPath(PageOptions2.Selectable);
			c.SetStrokeColor(new CmykColorSpace(0, 0, 0, 1)).SetLineWidth(3).MoveTo(50, 650).LineTo(300, 650).CurveTo(350, 600, 400, 700, 450, 650).PaintPath(PageOptions2.Printable);
			// The circle about (300, 400) with radius 80 starts at its rightmost point, (380,
			// 400), which is how both the XML clip and the PDF content are matched.
			c.Concat(new AffineTransform(1, 0, 0, 1, 10, 20)).Circle(300, 400, 80).PaintPath(PageOptions2.Hidden);
			c.SetFillColor(new GrayColorSpace(0.5)).Rectangle(new BoundingBox(200, 300, 400, 500)).PaintPath(PageOptions2.Selectable).Restore();
			// Only pixel (0, 0) is set; the XML test decodes the embedded image and compares that
			// pixel with yellow.
			using (Bitmap bitmap = new Bitmap(4, 4))
			{
				bitmap.SetPixel(0, 0, Color.Yellow);
				c.DrawImage(bitmap, new BoundingBox(50, 50, 150, 150));
			}
			bool found = false;
			XpsDrawingContext fonts = ((DocumentModel)document).Resources;
			FontTests.Resolve(fonts, "Helvetica", 400, ref found).DrawText(72, 560, c, "Hello (Alt) caf\u00e9", 20);
			FontTests.Resolve(fonts, "DejaVu Sans", 400, ref found).DrawText(72, 500, c, "Gr\u00fc\u00dfe DejaVu", 20);
			pages.Output.Pages.Add(pages.CreateUriElement(new BoundingBox(50, 700, 250, 800), "http://example.com/"));
			pages.FinishPage(first);

			object second = pages.BeginPage(new BoundingBox(0, 0, 300, 400));
			c = pages.ContentElement;
			c.SetFillColor(new RgbColor(0, 0, 1)).AddCircle(150, 200, 50).PaintPath(PageOptions2.Selectable | PageOptions2.Printable);
			// One gradient relative to the box it fills, used for two boxes.
			GradientBrush gradient = new GradientBrush(new App.Core.Point(0, 0), new App.Core.Point(1, 0), new ArrayList { new GradientBrush.GradientStop(0, new RgbColor(1, 1, 0)), new GradientBrush.GradientStop(1, new RgbColor(0, 0.5, 0)) }, true);
			c.SetFillColor(gradient).AddRectangle(10, 10, 100, 50).PaintPath(PageOptions2.Selectable);
			c.AddRectangle(150, 20, 50, 100).PaintPath(PageOptions2.Selectable);
			// A form drawn once and placed on the page, scaled to half its size.
			DocumentObject form = document.CreatePage(new BoundingBox(0, 0, 100, 100));
			// The triangle is drawn into the form's own style, which the XML writer keeps as shape
			// Fm1 and the PDF writer as a form with BBox 0 0 100 100.
			form.ActiveStyle.SetFillColor(new RgbColor(0, 1, 0)).MoveTo(0, 0).LineTo(100, 0).LineTo(50, 100).PaintPath(PageOptions2.Selectable | PageOptions2.Readonly);
			// Placing the 100 by 100 form in a 50 by 50 box gives a scale of 50 / 100 = 0.5, which
			// the PDF shows as 0.5000 0 0 0.5000 200 300 cm.
			pages.Page.AddPosition(form, new BoundingBox(200, 300, 250, 350), null);
			// The destination box runs from (10, 300) to (100, 350); pdfinfo reports its left and
			// top, 10 and 350, on page 2, while the XML gives the zero-based page index 1.
			pages.RegisterPosition("target", new BoundingBox(10, 300, 100, 350));
			pages.FinishPage(second);
			return document;
		}

		[Fact]
		public void DrawnPagesAreWrittenAsAltXml()
		{
			string path = Path.GetTempFileName();
			using (AltDocument document = Draw())
				document.Save(path);
			XmlDocument xml = new XmlDocument();
			xml.Load(path);
			XmlElement root = xml.DocumentElement;
			Assert.Equal("2", root.GetAttribute("pages"));
			Assert.Equal("Helvetica", root.SelectSingleNode("resources/font[@name='F1']/@postscript-name").Value);
			Assert.Equal(FontTests.DejaVuSans, root.SelectSingleNode("resources/font[@name='F2']/@path").Value);
			using (Bitmap image = new Bitmap(new MemoryStream(Convert.FromBase64String(root.SelectSingleNode("resources/image[@name='Im1']").InnerText))))
				Assert.Equal(Color.Yellow.ToArgb(), image.GetPixel(0, 0).ToArgb());
			// RgbColor(0, 0.5, 0) is written as #008000: 0.5 times 255 is 127.5, written as 128,
			// that is 0x80.
			Assert.NotNull(root.SelectSingleNode("resources/linear-gradient/stop[@offset='1' and @color='#008000']"));

			XmlNode page = root.SelectSingleNode("page[@index='0']");
			Assert.Equal("0 0 595 842", page.Attributes["bounds"].Value);
			// What was drawn before the transform stays out of the state that holds it.
			Assert.Equal("#ff0000", page.SelectSingleNode("path[1]/@fill").Value);
			Assert.Equal("cmyk(0 0 0 1)", page.SelectSingleNode("path[2]/@stroke").Value);
			XmlNode clipped = page.SelectSingleNode("state[@matrix='1 0 0 1 10 20']/state[starts-with(@clip, 'M 380 400 C')]/path");
			// The gray rectangle from (200, 300) to (400, 500) is written as R with its origin,
			// width and height: 200 300 200 200.
			Assert.Equal("R 200 300 200 200", clipped.Attributes["d"].Value);
			Assert.Equal("gray(0.5)", clipped.Attributes["fill"].Value);
			Assert.Equal("50 50 150 150", page.SelectSingleNode("image[@ref='Im1']/@bounds").Value);
			Assert.Equal("Hello (Alt) caf\u00e9", page.SelectSingleNode("text[@font='F1' and @x='72' and @y='560' and @size='20']").InnerText);
			Assert.Equal("Gr\u00fc\u00dfe DejaVu", page.SelectSingleNode("text[@font='F2']").InnerText);
			// The link box is written as its four corners, counter-clockwise from the lower left.
			Assert.Equal("50 700 250 700 250 800 50 800", page.SelectSingleNode("link[@uri='http://example.com/']/@area").Value);
			Assert.Equal("1", root.SelectSingleNode("destinations/destination[@name='target']/@page").Value);
			Assert.Equal("M 0 0 L 100 0 L 50 100 Z", root.SelectSingleNode("resources/shape[@name='Fm1' and @bounds='0 0 100 100']/path[@fill='#00ff00']/@d").Value);
			Assert.Equal("Fm1", root.SelectSingleNode("resources/group/layer/@shape").Value);
			Assert.Equal("200 300 250 350", root.SelectSingleNode("page[@index='1']/use[@ref='Fm1']/@bounds").Value);
		}

		[Fact]
		public void DrawnPagesAreWrittenAsPdf()
		{
			string path = Path.GetTempFileName();
			using (AltDocument document = Draw())
			{
				document.SetWriter("pdf");
				// A format the document does not write keeps the writer chosen before.
				document.SetWriter("tiff");
				document.Save(path);
			}
			string check = PdfOutputTests.Run("qpdf", "--check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
			Assert.DoesNotContain("WARNING", check);
			string info = PdfOutputTests.Run("pdfinfo", "-f 1 -l 2 " + path);
			Assert.Contains("Pages:           2", info);
			Assert.Matches("Page +2 size: +300 x 400 pts", info);
			Assert.Matches("2 \\[ XYZ +10 +350 +null +\\] \"target\"", PdfOutputTests.Run("pdfinfo", "-dests " + path));
			string text = PdfOutputTests.Run("pdftotext", "-enc UTF-8 " + path + " -");
			Assert.Contains("Hello (Alt) caf\u00e9", text);
			Assert.Contains("Gr\u00fc\u00dfe DejaVu", text);
			string fonts = PdfOutputTests.Run("pdffonts", path);
			// In pdffonts output the column after the encoding tells whether a font is embedded;
			// both fonts show no, consistent with EmbedSystemFontsAlways = false in Draw.
			Assert.Matches(@"\nHelvetica +Type 1 +WinAnsi +no", fonts);
			Assert.Matches(@"\nDejaVuSans +TrueType +WinAnsi +no", fonts);

			string plain = path + ".qdf";
			// QDF mode with object streams disabled writes the content streams uncompressed, so
			// the operators below can be matched as plain text.
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + path + " " + plain);
			string content = File.ReadAllText(plain);
			Assert.Contains("/URI (http://example.com/)", content);
			Assert.Contains("/Subtype /Image", content);
			Assert.Contains("1 0 0 1 10 20 cm\nq\n380 400 m\n", content);
			// W n applies the circle clip, and the gray fill 0.5000 g with the rectangle 200 300
			// 200 200 re follows inside a further q.
			Assert.Contains("W n\nq\n0.5000 g\n200 300 200 200 re\nf\n", content);
			Assert.Matches("/BBox \\[\\s*0\\s+0\\s+100\\s+100\\s*\\]", content);
			Assert.Contains("0.5000 0 0 0.5000 200 300 cm\n/Fm1 Do\n", content);
			// The relative gradient is bound to each box in turn, not to the first one for good.
			Assert.Contains("W n\n100 0 0 50 10 10 cm\n/C", content);
			// Each cm maps the gradient's unit square onto its box: 100 0 0 50 10 10 maps it onto
			// the 100 by 50 rectangle at (10, 10), and 50 0 0 100 150 20 onto the 50 by 100
			// rectangle at (150, 20).
			Assert.Contains("W n\n50 0 0 100 150 20 cm\n/C", content);
		}

		/// <summary>
		/// RestoreState unwinds to the matching SaveState; with none open it throws.
		/// </summary>
		[Fact]
		public void RestoreWithoutSaveThrows()
		{
			using (AltDocument document = Draw())
			{
				DrawingContext c = document.Children[1].ActiveStyle;
				// RestoreState with no matching SaveState open on this context must throw
				// InvalidOperationException.
				Assert.Throws<InvalidOperationException>(() => c.RestoreState());
			}
		}
	}
}
