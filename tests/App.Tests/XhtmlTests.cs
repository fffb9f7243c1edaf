/*
 * Converts XHTML and loose HTML to XSL-FO and PDF and checks what comes out. Folder writes each
 * page into a fresh temporary folder beside a fixed site.css, which the page's link element loads.
 * Find runs XPath with the fo prefix bound to the XSL-FO namespace, and CountWarnings counts the
 * Warning entries in a Recorder. The tests go through the converter directly, through the
 * registry's XHTML loader transform, and through the document pipeline into a PDF and a preview
 * bitmap, then read the results back with XPath, poppler tools and qpdf.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Conversion.Html;
using Xunit;

namespace App.Tests
{
	public class XhtmlTests
	{
		/// <summary>
		/// Rules come from three places: site.css (the h2 colour, .note italic, the div p margin),
		/// the style block, and style attributes. The block's p rule has no colon after font-size,
		/// which makes it the one CSS syntax error the conversion warns about.
		/// </summary>
		private const string Page = "<html xmlns=\"http://www.w3.org/1999/xhtml\" lang=\"en\"><head><title>Test  document</title>"
			+ "<link rel=\"stylesheet\" type=\"text/css\" href=\"site.css\"/>"
			+ "<style type=\"text/css\">h1 { font-size: 24pt; color: navy } #lead { text-align: justify } td.num { text-align: right }"
			+ " p { font-size 20pt; line-height: 1.4 }</style></head><body>"
			+ "<h1>Main heading</h1><p id=\"lead\" class=\"note\">A <b>bold</b>, <i>italic</i> and <code>code</code> paragraph.</p>"
			+ "<h2>Second</h2><div><p style=\"color: green; padding: 2px\">In a div</p></div><h3>Third</h3>"
			+ "<table border=\"1\"><tr><th>Name</th><th>Value</th></tr><tr><td colspan=\"2\">Both</td></tr><tr><td>a</td><td class=\"num\">1</td></tr></table>"
			+ "<ol><li>one</li><li>two</li></ol><ul><li>apple</li><li>pear</li></ul>"
			+ "<p><img src=\"pic.png\" width=\"20\" height=\"10\" alt=\"pic\"/> and <a href=\"http://example.com/x\">a link</a>.</p></body></html>";

		private static string Folder(string html)
		{
			// A GUID-named folder keeps each call's files apart from the others.
			string folder = Path.Combine(Path.GetTempPath(), "xhtml-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "site.css"), "h2 { color: #800000 }\n.note { font-style: italic }\ndiv p { margin-left: 10pt }\n");
			File.WriteAllText(Path.Combine(folder, "doc.xhtml"), html);
			return folder;
		}

		private static XmlElement Find(XmlDocument fo, string path)
		{
			XmlNamespaceManager names = new XmlNamespaceManager(fo.NameTable);
			names.AddNamespace("fo", "http://www.w3.org/1999/XSL/Format");
			return (XmlElement)fo.SelectSingleNode(path, names);
		}

		/// <summary>
		/// Entries may hold other kinds of log entry, so only those that are Warning are counted.
		/// </summary>
		private static int CountWarnings(Recorder recorder)
		{
			int count = 0;
			foreach (object entry in recorder.Entries)
				if (entry is Warning)
					count++;
			return count;
		}

		[Fact]
		public void XhtmlWithStyleSheetsConvertsToFoTheFoParserReads()
		{
			string folder = Folder(Page);
			Recorder recorder = new Recorder();
			string output = Path.Combine(folder, "doc.fo");
			new HtmlDocumentConverter().Convert(Path.Combine(folder, "doc.xhtml"), output, new XhtmlOptions(new PageSettings()), recorder);
			XmlDocument fo = new XmlDocument();
			fo.Load(output);

			// The two spaces in the title collapse to one in fo:title. h1 keeps 24pt, becomes
			// bold, and its navy is written as #000080. h2 takes its colour from site.css and a
			// 1.5em size that no sheet sets.
			Assert.Equal("Test document", Find(fo, "//fo:page-sequence/fo:title").InnerText);
			XmlElement h1 = Find(fo, "//fo:block[text()='Main heading']");
			Assert.Equal("24pt", h1.GetAttribute("font-size"));
			Assert.Equal("bold", h1.GetAttribute("font-weight"));
			Assert.Equal("#000080", h1.GetAttribute("color"));
			XmlElement h2 = Find(fo, "//fo:block[text()='Second']");
			Assert.Equal("#800000", h2.GetAttribute("color"));
			Assert.Equal("1.5em", h2.GetAttribute("font-size"));
			// #lead gets justify from the style block and italic from the .note rule in site.css.
			XmlElement lead = Find(fo, "//fo:block[@id='lead']");
			Assert.Equal("justify", lead.GetAttribute("text-align"));
			Assert.Equal("italic", lead.GetAttribute("font-style"));
			// The rest of the sheet applies after the declaration without a colon.
			Assert.Equal("1.4", lead.GetAttribute("line-height"));
			Assert.Equal("bold", Find(fo, "//fo:inline[.='bold']").GetAttribute("font-weight"));
			Assert.Equal("italic", Find(fo, "//fo:inline[.='italic']").GetAttribute("font-style"));
			Assert.Equal("monospace", Find(fo, "//fo:inline[.='code']").GetAttribute("font-family"));
			// The div's paragraph combines the linked sheet's div p margin with the green from its
			// own style attribute.
			XmlElement inDiv = Find(fo, "//fo:block[text()='In a div']");
			Assert.Equal("10pt", inDiv.GetAttribute("margin-left"));
			Assert.Equal("#008000", inDiv.GetAttribute("color"));
			// The table has two columns, the colspan cell spans 2, the th cells are bold, and
			// td.num is right-aligned.
			Assert.Equal(2, fo.GetElementsByTagName("fo:table-column").Count);
			Assert.Equal("2", Find(fo, "//fo:table-cell[.='Both']").GetAttribute("number-columns-spanned"));
			Assert.Equal("bold", Find(fo, "//fo:table-cell[.='Name']").GetAttribute("font-weight"));
			Assert.Equal("right", Find(fo, "//fo:table-cell[.='1']").GetAttribute("text-align"));
			// Ordered list labels are numbers with a period and unordered ones are U+2022. Links
			// and images become url('...') values, with the image's relative src resolved against
			// the page's folder.
			Assert.Equal("2.", Find(fo, "//fo:list-item[fo:list-item-body='two']/fo:list-item-label").InnerText);
			Assert.Equal("\u2022", Find(fo, "//fo:list-item[fo:list-item-body='pear']/fo:list-item-label").InnerText);
			Assert.Equal("url('http://example.com/x')", Find(fo, "//fo:basic-link").GetAttribute("external-destination"));
			Assert.Equal("url('" + new Uri(Path.Combine(folder, "pic.png")).AbsoluteUri + "')", Find(fo, "//fo:external-graphic").GetAttribute("src"));
			// Three bookmarks, one for each of the h1, h2 and h3 headings.
			Assert.Equal(3, fo.GetElementsByTagName("fo:bookmark").Count);
			// The one warning is the CSS syntax error.
			Assert.Equal(1, CountWarnings(recorder));

			// The FO parser reads the written file with a recorder of its own, which must stay
			// empty.
			Recorder parsed = new Recorder();
			Assert.NotNull(new Reader.Xml.Parsing.FoParser(XmlSource.Create(output).CreateReader(parsed), null).Parse(parsed));
			Assert.Empty(parsed.Entries);
			Directory.Delete(folder, true);

			// A body of text alone keeps its text.
			folder = Folder("<html><body>Plain &amp; simple</body></html>");
			// The second page reuses the earlier recorder and output variable, and only the flow's
			// text is checked.
			new HtmlDocumentConverter().Convert(Path.Combine(folder, "doc.xhtml"), output = Path.Combine(folder, "doc.fo"), new XhtmlOptions(new PageSettings()), recorder);
			fo.Load(output);
			Assert.Equal("Plain & simple", Find(fo, "//fo:flow").InnerText);
		}

		[Fact]
		public void HtmlThatIsNotWellFormedIsReadByTheLoaderAndFormatted()
		{
			// Initialize registers the loaders, so the registry can pick XHTML for a .html file
			// with unclosed tags and an emoji in its title.
			Conversion.Html.Bootstrap.Initialize();
			string folder = Folder("<!DOCTYPE html><html><title>T \U0001F600</title><p>one<p>two &amp; <b>three<ul><li>a<li>b</ul>");
			string path = Path.Combine(folder, "page.html");
			File.Move(Path.Combine(folder, "doc.xhtml"), path);
			Assert.Equal("XHTML", ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(path)));

			Recorder recorder = new Recorder();
			MemoryStream output = new MemoryStream();
			// The XHTML loader keeps its FO transform in its metadata under "transform FO". It
			// writes the FO to the stream, and the test expects it to return true.
			PredicateCallback transform = (PredicateCallback)ImageLoaderRegistry.Instance.FindLoader("XHTML").Metadata["transform FO"];
			Assert.True(transform(XmlSource.Create(path), output, null, recorder));
			XmlDocument fo = new XmlDocument();
			// The bytes are decoded as UTF-8 and a leading byte order mark is dropped before
			// LoadXml.
			fo.LoadXml(Encoding.UTF8.GetString(output.ToArray()).TrimStart('\uFEFF'));
			Assert.Equal("T \U0001F600", Find(fo, "//fo:title").InnerText);
			Assert.NotNull(Find(fo, "//fo:block[text()='one']"));
			// The unclosed p and b still yield a block starting with "two" that holds a bold
			// inline, and the two li elements become list items.
			Assert.Equal("bold", Find(fo, "//fo:block[starts-with(., 'two')]/fo:inline").GetAttribute("font-weight"));
			Assert.Equal(2, fo.GetElementsByTagName("fo:list-item").Count);
			Assert.Empty(recorder.Entries);

			// The loader hands the FO on to the XSL-FO loader, whose formatter gives the pages.
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.Combine(folder, "page.pdf");
			using (DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new global::Core.Legacy.ConversionOptions()))
			{
				Assert.NotNull(document.Place(XmlSource.Create(path), new PageFactory(document, null)));
				document.Save(pdf);
			}
			// No page size is given, so the pages come out at the A4 size in points.
			Assert.Matches("Page size: +595.276 x 841.89 pts", PdfOutputTests.Run("pdfinfo", pdf));
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// The lowest dark row of the bitmap (144 dpi) under the word's box (pdftotext -bbox, points).
		/// </summary>
		private static int Foot(System.Drawing.Bitmap page, string boxes, string word)
		{
			// The regex takes the word's box from pdftotext -bbox output in points, and doubling
			// turns points into pixels at 144 dpi (yMin 100.5 starts at row 201). Rows run 8
			// pixels past yMax so that glyph parts below the box count. The last row holding a
			// pixel with brightness under 0.5 is kept, and -1 means no such row was found.
			System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(boxes, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"([0-9.]+)\">" + word + "<");
			int foot = -1;
			for (int y = (int)(double.Parse(m.Groups[2].Value) * 2); y < (int)(double.Parse(m.Groups[4].Value) * 2) + 8; y++)
				for (int x = (int)(double.Parse(m.Groups[1].Value) * 2); x < (int)(double.Parse(m.Groups[3].Value) * 2); x++)
					if (page.GetPixel(x, y).GetBrightness() < 0.5)
						foot = y;
			return foot;
		}

		/// <summary>
		/// The page through the program's loader path into a PDF: the title in the document info,
		/// the bold font, the table's cells side by side (the colspan cell alone in its row), the
		/// lists' numbers and bullets, the image and the link's annotation. Drawn in the preview,
		/// the code stands on the line's baseline.
		/// </summary>
		[Fact]
		public void XhtmlPageFormatsThroughTheLoaderToPdfAndPreview()
		{
			// pic.png is written at 40 by 20, so pdfimages reports the file's own size rather than
			// the 20 by 10 the img tag asks for.
			string folder = Folder(Page);
			using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(40, 20))
				picture.Save(Path.Combine(folder, "pic.png"), System.Drawing.Imaging.ImageFormat.Png);
			string path = Path.Combine(folder, "doc.xhtml"), pdf = Path.Combine(folder, "doc.pdf");
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			using (DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}
			// pdfinfo shows the title and pdffonts the bold font. pdftotext -layout must show the
			// header cells on one line, the colspan cell alone, the list labels before their items
			// and the closing paragraph; qpdf --json shows the link's URI.
			Assert.Contains("Title:           Test document", PdfOutputTests.Run("pdfinfo", pdf));
			Assert.Contains("Times-Bold ", PdfOutputTests.Run("pdffonts", pdf));
			Assert.Matches("Second\\s+In a div\\s+Third\\s+Name +Value\\s+Both\\s+a +1\\s+1\\. +one\\s+2\\. +two\\s+\u2022 +apple\\s+\u2022 +pear\\s+and a link\\.", PdfOutputTests.Run("pdftotext", "-layout " + pdf + " -"));
			Assert.Matches("image +40 +20 +rgb", PdfOutputTests.Run("pdfimages", "-list " + pdf));
			Assert.Contains("\"/URI\": \"u:http://example.com/x\"", PdfOutputTests.Run("qpdf", "--json " + pdf));

			// Word boxes taken from the PDF are applied to the preview bitmap, so the check
			// depends on both layouts putting the words in the same places.
			string boxes = PdfOutputTests.Run("pdftotext", "-bbox " + pdf + " -");
			global::Core.Legacy.ConversionOptions options = new global::Core.Legacy.ConversionOptions();
			using (App.Drawing.Document.Surface.DocumentFormatter preview = new App.Drawing.Document.Surface.DocumentFormatter(new Reader.Drawing.XpsDrawingContext((App.Drawing.FontSettings.DrawingHost)null, new Recorder(), options), new RenderContext()))
			{
				preview.Place(XmlSource.Create(path), new PageFactory(preview, null));
				// The lowest dark rows under "code" and "and" may differ by at most one pixel,
				// which keeps the monospace inline on the line's baseline.
				using (System.Drawing.Bitmap page = ((App.Drawing.Document.Surface.SurfacePage)preview.Elements[0]).RenderBitmap(144))
					Assert.InRange(Foot(page, boxes, "code") - Foot(page, boxes, "and"), -1, 1);
			}
			Directory.Delete(folder, true);
		}

		[Fact]
		public void MissingBodyIsAnErrorAndAMissingStyleSheetAWarning()
		{
			// The page has no body element and links a sheet that does not exist. This overload
			// converts one stream into another, taking the Uri as the base for resolving none.css.
			string folder = Folder("<html><head><link rel=\"stylesheet\" href=\"none.css\"/></head><p>no body</p></html>");
			Recorder recorder = new Recorder();
			Stream output = new MemoryStream();
			new HtmlDocumentConverter().Convert(File.OpenRead(Path.Combine(folder, "doc.xhtml")), ref output, new Uri(Path.Combine(folder, "doc.xhtml")), new XhtmlOptions(new PageSettings()), recorder);

			// Two entries are recorded, exactly one of them a warning, and their joined text must
			// name none.css.
			Assert.Equal(2, recorder.Entries.Count);
			Assert.Equal(1, CountWarnings(recorder));
			Assert.Contains("none.css", ((LogEntry)new System.Collections.ArrayList(recorder.Entries)[0]).ToString() + ((LogEntry)new System.Collections.ArrayList(recorder.Entries)[1]).ToString());
			Directory.Delete(folder, true);
		}
	}
}
