/*
 * Builds small XSL-FO documents on a 300 by 400 point page with 20 point margins, formats each to
 * PDF through the document pipeline, and checks the result with command-line PDF tools and with
 * the warnings the Recorder collects. Format wraps a flow, plus optional content placed before the
 * page sequence, in the shared header, writes it to the temp folder and returns the saved PDF's
 * path. The tests then read page counts, image lists, links and text, and match drawing operators
 * in qpdf's uncompressed output. Positions in those operators are PDF coordinates, with y rising
 * from the page bottom.
 */
using System.IO;
using System.Text.RegularExpressions;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Xunit;

namespace App.Tests
{
	public class FoObjectsTests
	{
		/// <summary>
		/// The region body is 260 by 360 points (300 and 400 less two 20pt margins), so its top
		/// edge lies at y 380 and its bottom at y 20.
		/// </summary>
		private const string Head = "<?xml version=\"1.0\"?>\n<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">"
			+ "<fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"400pt\" margin=\"20pt\">"
			+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>";

		/// <summary>
		/// Formats the flow through the registry's XSL-FO loader into a PDF; gives its path.
		/// </summary>
		private static string Format(string name, string before, string flow, Recorder recorder)
		{
			// File names come from name, so tests that pass different names never overwrite each
			// other's .fo or .pdf.
			string path = Path.Combine(Path.GetTempPath(), name + ".fo");
			// before lands between the layout-master-set and the page-sequence, which is where
			// fo:bookmark-tree belongs.
			File.WriteAllText(path, Head + before + "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\">" + flow + "</fo:flow></fo:page-sequence></fo:root>");
			Conversion.Html.Bootstrap.Initialize();
			// Create("pdf") below needs the PDF handler registered, and every call repeats this so
			// each test works on its own.
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.Combine(Path.GetTempPath(), name + ".pdf");
			using(DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}
			return pdf;
		}

		/// <summary>
		/// The block is empty, so a cell's height is its padding twice plus two 1pt borders: 5pt
		/// padding gives 12 points, 10pt gives 22.
		/// </summary>
		private static string Cell(string color, string padding)
		{
			return "<fo:table-cell border=\"1pt solid black\" background-color=\"" + color + "\" padding=\"" + padding + "\"><fo:block/></fo:table-cell>";
		}

		/// <summary>
		/// Puts each warning on its own line so that Assert.Contains can search all of them at
		/// once.
		/// </summary>
		private static string Warnings(Recorder recorder)
		{
			string text = "";
			foreach(Warning warning in recorder.Warnings)
				text += warning + "\n";
			return text;
		}

		[Fact]
		public void FoDocumentWithTablesListsGraphicsLinksLeadersFootnotesAndBookmarksFormatsToPdf()
		{
			// The PNG is written next to the .fo file, because the external-graphic's src names it
			// by a bare relative name.
			string png = Path.Combine(Path.GetTempPath(), "fo-objects.png");
			using(System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 20))
			{
				using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
					g.Clear(System.Drawing.Color.Green);
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			}
			string rows = "";
			// Twelve 22-point rows do not fit below the content above them, so the table runs onto
			// a second page and its header appears there again.
			for(int i = 0; i < 12; i++)
				rows += "<fo:table-row>" + Cell("#ffcccc", "10pt") + Cell("#ccffcc", "10pt") + "</fo:table-row>";
			Recorder recorder = new Recorder();
			string pdf = Format("fo-objects", "<fo:bookmark-tree><fo:bookmark internal-destination=\"ch2\"><fo:bookmark-title>Chapter 2 \u0394</fo:bookmark-title></fo:bookmark></fo:bookmark-tree>",
				"<fo:block text-align-last=\"justify\">Chapter 2 <fo:leader leader-pattern=\"dots\"/><fo:page-number-citation ref-id=\"ch2\"/></fo:block>"
				+ "<fo:block>See <fo:basic-link internal-destination=\"ch2\">chapter 2</fo:basic-link>.</fo:block>"
				+ "<fo:list-block provisional-distance-between-starts=\"40pt\"><fo:list-item><fo:list-item-label end-indent=\"label-end()\"><fo:block background-color=\"red\" padding=\"5pt\"/></fo:list-item-label>"
				+ "<fo:list-item-body start-indent=\"body-start()\"><fo:block background-color=\"blue\" padding=\"10pt\"/></fo:list-item-body></fo:list-item></fo:list-block>"
				+ "<fo:block><fo:basic-link internal-destination=\"ch2\"><fo:external-graphic src=\"url('fo-objects.png')\" content-width=\"80pt\"/></fo:basic-link></fo:block>"
				+ "<fo:block><fo:basic-link external-destination=\"url('http://example.com/')\"><fo:instream-foreign-object>"
				+ "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"60\" height=\"30\"><rect width=\"60\" height=\"30\" fill=\"orange\"/></svg>"
				+ "</fo:instream-foreign-object></fo:basic-link></fo:block>"
				+ "<fo:block>Note<fo:footnote><fo:inline baseline-shift=\"super\" font-size=\"8pt\">1</fo:inline><fo:footnote-body><fo:block background-color=\"silver\" padding=\"6pt\"/></fo:footnote-body></fo:footnote></fo:block>"
				+ "<fo:table border-collapse=\"separate\"><fo:table-column column-width=\"100pt\"/><fo:table-column column-width=\"proportional-column-width(1)\"/>"
				+ "<fo:table-header><fo:table-row>" + Cell("gray", "5pt") + Cell("gray", "5pt") + "</fo:table-row></fo:table-header><fo:table-body>" + rows + "</fo:table-body></fo:table>"
				+ "<fo:block id=\"ch2\" break-before=\"page\" padding=\"10pt\"/>", recorder);

			// The table fills two pages, and the ch2 block's break-before="page" starts the third,
			// which is why the citation below reads 3.
			Assert.Contains("Pages:           3", PdfOutputTests.Run("pdfinfo", pdf));
			// The PNG is embedded at its own 40 by 20 pixels, even though it is drawn 80 points
			// wide.
			Assert.Matches("image +40 +20 +rgb", PdfOutputTests.Run("pdfimages", "-list " + pdf));
			string json = PdfOutputTests.Run("qpdf", "--json " + pdf);
			// The links of the text and of the PNG, and the bookmark.
			Assert.Equal(3, Regex.Matches(json, "\"/Dest\": \"u:ch2\"").Count);
			Assert.Contains("\"/URI\": \"u:http://example.com/\"", json);
			Assert.Contains("\"/Title\": \"u:Chapter 2 \u0394\"", json);
			// ch2 must also appear in the /Dests name tree as a named destination.
			Assert.Matches("\"/Dests\": \\{\\s*\"/Names\": \\[\\s*\"u:ch2\"", json);
			// The citation gives the page of ch2 at the end of the line its leader fills.
			Assert.Matches("Chapter 2 +3\n", PdfOutputTests.Run("pdftotext", "-layout -f 1 -l 1 " + pdf + " -"));
			string plain = pdf + ".qdf";
			// QDF mode with object streams disabled leaves the content streams uncompressed, so
			// the drawing operators can be matched as plain text.
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + pdf + " " + plain);
			string text = File.ReadAllText(plain);
			// The list's label left of its body at the same top; the PNG 80 by 40, the SVG 60 by
			// 30; the footnote at the foot of the region; the header's cells side by side, on both
			// pages the table runs over.
			Assert.Contains("1 0 0 rg\n20 346 34 10 re", text);
			Assert.Contains("0 0 1 rg\n60 336 220 20 re", text);
			// content-width 80 scales the 40 by 20 PNG in proportion to 80 by 40, and its bottom
			// 296 is the list's bottom 336 less 40.
			Assert.Contains("80 0 0 40 20 296 cm\n/form0 Do", text);
			// The SVG's form is drawn unscaled at 60 by 30, with its bottom at 296 - 30 = 266.
			Assert.Contains("1 0 0 1 20 266 cm\n/form1 Do", text);
			// Silver is 192/255 ≈ 0.7529 per channel, and the footnote box starts at the region
			// bottom, y 20, 12 high from 6pt padding twice.
			Assert.Contains("0.7529 0.7529 0.7529 rg\n20 20 260 12 re", text);
			// The lines, and the citation drawn once its page is known, in the settings' 10pt.
			Assert.DoesNotContain(" 12 Tf", text);
			// The leader's dots, four curves each, along the line.
			Assert.True(Regex.Matches(text, " c\n").Count >= 4 * 30);
			// Gray is 128/255 ≈ 0.502. The first column is 100 wide and the proportional one takes
			// the remaining 260 - 100 = 160. The header sits at 242 on the first page.
			Assert.Contains("0.502 0.502 0.502 rg\n20 242 100 12 re", text);
			Assert.Contains("0.502 0.502 0.502 rg\n120 242 160 12 re", text);
			// On the second page the repeated header sits at the region top: 380 - 12 = 368.
			Assert.Contains("0.502 0.502 0.502 rg\n20 368 100 12 re", text);
			Assert.Contains("0.502 0.502 0.502 rg\n120 368 160 12 re", text);
		}

		[Fact]
		public void CitationOfAnUnknownIdGivesAWarning()
		{
			Recorder recorder = new Recorder();
			// No element carries id nowhere, so the citation cannot be resolved.
			Format("fo-citation", "", "<fo:block><fo:page-number-citation ref-id=\"nowhere\"/></fo:block>", recorder);
			Assert.Contains("The page-number-citation names the id nowhere, which no element has; no number is given.", Warnings(recorder));
		}

		[Fact]
		public void MissingImageGivesThePlaceholderAndAWarning()
		{
			Recorder recorder = new Recorder();
			string pdf = Format("fo-missing", "", "<fo:block><fo:external-graphic src=\"missing.png\"/></fo:block>", recorder);
			// The missing file still produces output: a placeholder is drawn in its place, and a
			// warning is recorded.
			Assert.Contains("cannot be loaded; a placeholder stands in its place. <fo:external-graphic>", Warnings(recorder));
			string plain = pdf + ".qdf";
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + pdf + " " + plain);
			// The placeholder's frame, 100 points square at the top of the region.
			Assert.Contains("20 280 100 100 re", File.ReadAllText(plain));
		}
	}
}
