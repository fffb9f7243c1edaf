/*
 * Tests the XSL-FO input path from parsed elements up to finished PDF pages. Parse feeds an
 * in-memory FO string through the parser into an element tree, and Find walks that tree, so
 * property, page-master and warning tests can check values without laying anything out. The later
 * tests write an FO file to the temporary folder, place it through a PDF document model, save it,
 * and read the result back with the external pdfinfo, pdftotext, pdffonts and qpdf tools through
 * PdfOutputTests.Run. Warnings are collected into one string by LogText and searched for their
 * messages.
 */
using System.IO;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Xml.Formatting.PageLayout;
using Core.Xml;
using Reader.Xml.Parsing;
using Xunit;

namespace App.Tests
{
	public class FoInputTests
	{
		private const string Head = "<?xml version=\"1.0\"?>\n<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"";

		/// <summary>
		/// Returns null when the parser's result is not an ElementContext, such as for input that
		/// is not well-formed, so a caller can assert on the null.
		/// </summary>
		private static ElementContext Parse(string fo, Recorder recorder)
		{
			XmlSource source = XmlSource.Create(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(fo)), Path.GetTempPath());
			return new FoParser(source.CreateReader(recorder), null).Parse(recorder) as ElementContext;
		}

		/// <summary>
		/// A depth-first search in document order that returns the first element with this local
		/// name, or null. Elements whose Contents is null are treated as leaves.
		/// </summary>
		private static FoElement Find(FoElement element, string name)
		{
			if(element.Name.Name == name)
				return element;
			if(element.Contents != null)
				foreach(FoElement child in element.Contents)
				{
					FoElement found = Find(child, name);
					if(found != null)
						return found;
				}
			return null;
		}

		[Fact]
		public void RegistryNamesXslFoForAnFoRootOnlyAndOpenListsIt()
		{
			Conversion.Html.Bootstrap.Initialize();
			string fo = Path.Combine(Path.GetTempPath(), "fo-input-root.xml");
			string other = Path.Combine(Path.GetTempPath(), "fo-input-other.xml");
			File.WriteAllText(fo, Head + "/>");
			File.WriteAllText(other, "<?xml version=\"1.0\"?><root><block/></root>");

			// Only a file whose root is fo:root is claimed by the XSL-FO loader. Another XML root
			// yields no loader name at all.
			Assert.Equal("XSL-FO", ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(fo)));
			Assert.Null(ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(other)));
			Assert.Contains("XSL-FO Documents (*.fo)|*.fo", ImageLoaderRegistry.Instance.BuildOpenFileFilter());
		}

		[Fact]
		public void PropertiesInheritAndFontSizeAndMarginsCompute()
		{
			Recorder recorder = new Recorder();
			// The root sets 10pt and a quoted family name, and the block's 1.5em, the inline's 50%
			// and the nested block's "larger" are each resolved against the size inherited from
			// their parent.
			ElementContext root = Parse(Head + " font-size=\"10pt\" font-family=\"Helvetica, 'DejaVu Sans'\">"
				+ "<fo:layout-master-set><fo:simple-page-master master-name=\"A\" margin-top=\"10mm\" margin-left=\"1in\" margin-right=\"2.54cm\" margin-bottom=\"6pc\">"
				+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference=\"A\"><fo:flow flow-name=\"xsl-region-body\" text-align=\"justify\">"
				+ "<fo:block font-size=\"1.5em\" color=\"#ff0000\" padding=\"1pt 2pt\" border=\"0.5pt solid rgb(0, 0, 255)\" border-left-width=\"3pt\" space-before=\"6pt\">a<fo:inline font-size=\"50%\">b</fo:inline>"
				+ "<fo:block font-size=\"larger\">c</fo:block></fo:block></fo:flow></fo:page-sequence></fo:root>", recorder);

			FoElement block = Find(root, "block");
			FoElement inline = Find(root, "inline");
			// 1.5em of the inherited 10pt gives 15, and 50% of that gives the inline 7.5. "larger"
			// on the nested block gives 18, which is 15 * 1.2. The argument 12 is not used because
			// the root sets a size.
			Assert.Equal(15, block.GetFontSize(12), 6);
			Assert.Equal(7.5, inline.GetFontSize(12), 6);
			Assert.Equal(18, ((FoElement)block.Contents[2]).GetFontSize(12), 6);
			// The inline inherits the family from the root with the quotes removed from 'DejaVu
			// Sans'.
			Assert.Equal("Helvetica, DejaVu Sans", inline[FoNames.FontFamily].ToString());
			// Color channels are scaled to 0..1, so #ff0000 gives R = 1. Color is inherited from
			// the block by the inline.
			Assert.Equal(1, ((ColorValue)inline[FoNames.Color]).R);
			Assert.Equal(0, ((ColorValue)root[FoNames.BackgroundColor]).A);
			FoElement nested = (FoElement)block.Contents[2];
			Assert.Equal(4, nested[FoNames.TextAlign].Type);
			// space-before is not passed on: the block has its own 6pt, and the nested block,
			// which sets none, measures 0.
			Assert.Equal(6, block[FoNames.SpaceBefore].Apply(null, 0).Measure(), 6);
			Assert.Equal(0, nested[FoNames.SpaceBefore].Apply(null, 0).Measure(), 6);
			// The two-value padding "1pt 2pt" sets 1 for top and bottom and 2 for left and right.
			// In the border shorthand, the later border-left-width overrides only the left side: 3
			// there, 0.5 elsewhere.
			Assert.Equal(2, block[FoNames.PaddingLeft].Apply(null, 0).Measure(), 6);
			Assert.Equal(1, block[FoNames.PaddingBottom].Apply(null, 0).Measure(), 6);
			Assert.Equal(3, block[FoNames.BorderLeftWidth].Apply(null, 0).Measure(), 6);
			Assert.Equal(0.5, block[FoNames.BorderTopWidth].Apply(null, 0).Measure(), 6);
			Assert.Equal(4, block[FoNames.BorderRightStyle].Type);
			// rgb(0, 0, 255) from the border shorthand scales to B = 1 on every side, including
			// the bottom.
			Assert.Equal(1, ((ColorValue)block[FoNames.BorderBottomColor]).B);

			FoElement master = Find(root, "simple-page-master");
			// Each margin is converted to points: 10mm gives 28.3465, while 1in, 2.54cm and 6pc (6
			// * 12pt) all give 72.
			Assert.Equal(28.3465, master[FoNames.MarginTop].Apply(null, 0).Measure(), 3);
			Assert.Equal(72, master[FoNames.MarginLeft].Apply(null, 0).Measure(), 6);
			Assert.Equal(72, master[FoNames.MarginRight].Apply(null, 0).Measure(), 6);
			Assert.Equal(72, master[FoNames.MarginBottom].Apply(null, 0).Measure(), 6);
			Assert.Empty(recorder.Warnings);
		}

		[Fact]
		public void PageSequenceMasterPicksTheMasterForEachPage()
		{
			Recorder recorder = new Recorder();
			string masters = "";
			foreach(string name in new string[] { "cover", "odd", "even", "blank" })
				masters += "<fo:simple-page-master master-name=\"" + name + "\" page-width=\"100pt\" page-height=\"200pt\" margin-left=\"10pt\" margin-right=\"0pt\" margin-top=\"0pt\" margin-bottom=\"0pt\"><fo:region-body margin-top=\"5pt\"/><fo:region-before extent=\"20pt\"/></fo:simple-page-master>";
			// All four masters share one size: the page width is 100, margin-left is 10 and
			// margin-right is 0, so the inner width is 90. The body's 5pt top margin leaves 195 of
			// the 200 height, and the region-before extent is 20.
			ElementContext root = Parse(Head + "><fo:layout-master-set>" + masters
				+ "<fo:page-sequence-master master-name=\"book\">"
				+ "<fo:single-page-master-reference master-reference=\"cover\"/>"
				+ "<fo:repeatable-page-master-reference master-reference=\"even\" maximum-repeats=\"2\"/>"
				+ "<fo:repeatable-page-master-alternatives>"
				+ "<fo:conditional-page-master-reference master-reference=\"blank\" blank-or-not-blank=\"blank\"/>"
				+ "<fo:conditional-page-master-reference master-reference=\"odd\" odd-or-even=\"odd\"/>"
				+ "<fo:conditional-page-master-reference master-reference=\"even\" odd-or-even=\"even\"/>"
				+ "</fo:repeatable-page-master-alternatives></fo:page-sequence-master></fo:layout-master-set></fo:root>", recorder);
			PageSequence set = (PageSequence)root.Contents[0];
			// The cursor is obtained by looking up the page-sequence-master name through the
			// factory's namespace table, the same way region names are resolved below.
			IPageMasterCursor cursor = set.FindPageSequenceChild(root.Factory.Namespaces["book"]).CreateEnumerator();
			FoSettings settings = new FoSettings(new App.Drawing.Document.PageSettings(), new App.Drawing.Charting.FontConfiguration());

			string picked = "";
			// One row per page, and the four flags of each row are passed to MoveNext in order.
			// The sixth row, whose third flag is set, is where the blank master is chosen.
			bool[,] pages = { { true, false, false, true }, { false, false, false, false }, { false, false, false, true },
				{ false, false, false, true }, { false, false, false, false }, { false, false, true, true }, { false, false, false, false } };
			for(int page = 0; page < pages.GetLength(0); page++)
			{
				Assert.True(cursor.MoveNext(pages[page, 0], pages[page, 1], pages[page, 2], pages[page, 3]));
				PageLayout2.SimplePageLayout layout = (PageLayout2.SimplePageLayout)cursor.Current(page + 1, null, settings, null);
				picked += ((MasterReference)layout.OwnerMaster[FoNames.MasterName]).Key.Name + " ";
				Assert.Equal(100, layout.OuterArea.Width, 6);
				Assert.Equal(90, layout.InnerArea.Width, 6);
				PageRegion before = layout.GetRegion(root.Factory.Namespaces["xsl-region-before"]);
				Assert.Equal(20, before.RegionArea.Height, 6);
				Assert.Equal(195, layout.GetRegion(root.Factory.Namespaces["xsl-region-body"]).RegionArea.Height, 6);
			}
			// Page 1 takes the single cover reference. Even is then repeated up to its maximum of
			// 2 for pages 2 and 3, and the alternatives choose by the flags from page 4 on.
			Assert.Equal("cover even even odd even blank even ", picked);
			Assert.Empty(recorder.Warnings);
		}

		[Fact]
		public void UnknownElementAndBadValueAreWarnedAtTheirLines()
		{
			Recorder recorder = new Recorder();
			ElementContext root = Parse(Head + ">\n<fo:page-sequence master-reference=\"A\">\n<fo:flow flow-name=\"xsl-region-body\">\n"
				+ "<fo:blok>x</fo:blok>\n<fo:block font-size=\"big\" margin-top=\"3\">y</fo:block>\n</fo:flow></fo:page-sequence></fo:root>", recorder);

			Assert.NotNull(Find(root, "block"));
			Assert.Null(Find(root, "blok"));
			// The invalid "big" font-size is dropped, so the size falls back to the default
			// argument of 12.
			Assert.Equal(12, Find(root, "block").GetFontSize(12), 6);
			string log = LogText(recorder);
			Assert.Contains("blok is not allowed in flow; skipped. <fo:blok> at line 5", log);
			Assert.Contains("Invalid font-size value \"big\". <fo:block> at line 6", log);
			// Exactly two warnings means the unitless margin-top="3" adds none of its own.
			Assert.Equal(2, recorder.Warnings.Count);

			// Content that is not well-formed after a nested end tag is an error, not a cut document.
			Recorder broken = new Recorder();
			// The unterminated "&amp" makes the document not well-formed, so Parse returns null
			// and the recorder holds an error.
			Assert.Null(Parse(Head + "><fo:page-sequence master-reference=\"A\"><fo:flow flow-name=\"xsl-region-body\"><fo:block>one</fo:block>&amp</fo:flow></fo:page-sequence></fo:root>", broken));
			StringWriter brokenLog = new StringWriter();
			broken.Messages.WriteTo(brokenLog);
			Assert.Contains("Invalid fo file", brokenLog.ToString());
		}

		[Fact]
		public void FoDocumentPlacedAndSavedGivesTheMastersPagesAndBlockAreas()
		{
			string path = Path.Combine(Path.GetTempPath(), "fo-input-blocks.fo");
			// The 300x400 page with 20pt margins gives a 260 wide content area starting at x 20.
			// The region-body's 30pt top margin puts the top of the body at 400 - 20 - 30 = 350.
			File.WriteAllText(path, Head + "><fo:layout-master-set>"
				+ "<fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"400pt\" margin=\"20pt\">"
				+ "<fo:region-body margin-top=\"30pt\" column-count=\"2\"/><fo:region-before extent=\"20pt\"/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference=\"p\"><fo:static-content flow-name=\"xsl-region-before\">"
				+ "<fo:block background-color=\"#cccccc\" padding=\"5pt\"/></fo:static-content><fo:flow flow-name=\"xsl-region-body\">"
				+ "<fo:block background-color=\"yellow\" border=\"2pt solid red\" padding=\"20pt\" space-after=\"10pt\"/>"
				+ "<fo:block break-before=\"page\" space-before=\"30pt\" background-color=\"#00ff00\" padding=\"100pt\"/>"
				+ "<fo:block background-color=\"blue\" padding=\"100pt\"/><fo:block keep-with-next=\"always\" background-color=\"red\" padding=\"40pt\"/>"
				+ "<fo:block padding=\"60pt\"/><fo:block background-image=\"fo-input-tile.png\" background-repeat=\"no-repeat\" padding=\"20pt\"/></fo:flow></fo:page-sequence></fo:root>");
			using(System.Drawing.Bitmap tile = new System.Drawing.Bitmap(8, 8))
				tile.Save(Path.Combine(Path.GetTempPath(), "fo-input-tile.png"), System.Drawing.Imaging.ImageFormat.Png);
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			Recorder recorder = new Recorder();
			string pdf = Path.GetTempFileName();
			using(DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				// The body is 330 high. The yellow block fills page 1, and the page break puts the
				// 200 high green block on page 2. The blue block's 200 then needs page 3, and the
				// red 80 block kept with the next 120 block does not fit under it, so both go on
				// to page 4.
				Assert.Equal(4, document.Place(XmlSource.Create(path), new PageFactory(document, null)).Children.Count);
				document.Save(pdf);
			}

			string info = PdfOutputTests.Run("pdfinfo", "-f 1 -l 4 " + pdf);
			Assert.Contains("Pages:           4", info);
			Assert.Matches("Page +4 size: +300 x 400 pts", info);
			string plain = pdf + ".qdf";
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + pdf + " " + plain);
			string text = File.ReadAllText(plain);
			// The bordered block at the top of the body (y 350 down), the header band in the
			// region-before, the block after the page break on the next page (its space before
			// left out at the top), and the block kept with the next one on the last page.
			Assert.Contains("1 1 0 rg\n20 306 260 44 re\nf", text);
			Assert.Contains("1 0 0 rg\n20 348 260 2 re\nf", text);
			// The header block's 5pt top and bottom padding give it a height of 10, from 370 to
			// 380 under the page margin.
			Assert.Contains("0.8 0.8 0.8 rg\n20 370 260 10 re\nf", text);
			Assert.Contains("0 1 0 rg\n20 150 260 200 re\nf", text);
			Assert.Contains("1 0 0 rg\n20 270 260 80 re\nf", text);
			// The image beside the document, in the top-left corner of its block (an 8 pixel
			// image at 96 dpi is 6 points).
			Assert.Contains("6 0 0 6 20 144 cm\n/form0 Do", text);
			Assert.Contains("Column-count is not honoured", LogText(recorder));
		}

		[Fact]
		public void TextIsWrappedAlignedInItsFontsAndGoesOnOverThePages()
		{
			string words = "The quick brown fox jumps over the lazy dog. Pack my box with five dozen liquor jugs. ";
			string path = Path.Combine(Path.GetTempPath(), "fo-input-text.fo");
			// The bordered justified block has 1pt border and 3pt padding inside the 20pt margins,
			// so its lines run from x 24 to 300 - 24 = 276.
			File.WriteAllText(path, Head + "><fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"300pt\" margin=\"20pt\">"
				+ "<fo:region-body margin-top=\"30pt\"/><fo:region-before extent=\"20pt\"/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference=\"p\"><fo:static-content flow-name=\"xsl-region-before\">"
				+ "<fo:block text-align=\"end\" font-family=\"Helvetica\">Page <fo:page-number/></fo:block></fo:static-content>"
				+ "<fo:flow flow-name=\"xsl-region-body\" font-family=\"Helvetica\" font-size=\"10pt\"><fo:block>" + words + words + "</fo:block>"
				+ "<fo:block text-align=\"justify\" border=\"1pt solid blue\" padding=\"3pt\">" + words + "<fo:inline font-weight=\"bold\">Bold words</fo:inline> and "
				+ "<fo:inline font-style=\"italic\" color=\"red\">italic</fo:inline> end. " + words + "</fo:block>"
				+ "<fo:block font-family=\"DejaVu Sans\" font-size=\"14pt\" text-align=\"center\">Centered x <fo:inline baseline-shift=\"super\">2</fo:inline></fo:block>"
				+ "<fo:block break-before=\"page\">" + string.Concat(System.Linq.Enumerable.Repeat(words, 15)) + "THE END</fo:block></fo:flow></fo:page-sequence></fo:root>");
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.GetTempFileName();
			using(DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}

			Assert.Contains("Pages:           3", PdfOutputTests.Run("pdfinfo", pdf));
			string fonts = PdfOutputTests.Run("pdffonts", pdf);
			// The trailing space on "Helvetica " keeps a match from being satisfied by the bold or
			// oblique names alone.
			foreach(string font in new string[] { "Helvetica ", "Helvetica-Bold", "Helvetica-Oblique", "DejaVuSans" })
				Assert.Contains(font, fonts);
			// Every line once and in order: the text read back, without the headers, is the text
			// of the blocks.
			string text = "";
			int page = 0;
			foreach(string line in PdfOutputTests.Run("pdftotext", pdf + " -").Replace("\f", "\n").Split('\n'))
			{
				// Each header line must carry the next page number. Any other non-empty line,
				// apart from the tool's "exit 0" line, is appended to the body text.
				if(line.StartsWith("Page "))
					Assert.Equal("Page " + ++page, line.Trim());
				else if(line.Trim().Length > 0 && line != "exit 0")
					text += line.Trim() + " ";
			}
			Assert.Equal(3, page);
			string expected = words + words + words + "Bold words and italic end. " + words + "Centered x 2 " + string.Concat(System.Linq.Enumerable.Repeat(words, 15)) + "THE END ";
			// Double spaces are collapsed in the expected text, because the words end in a space
			// and the read-back text joins lines with single spaces.
			Assert.Equal(expected.Replace("  ", " "), text);
			// The justified block's full lines reach its right edge (276), its last line does not.
			string boxes = PdfOutputTests.Run("pdftotext", "-f 1 -l 1 -bbox-layout " + pdf + " -");
			Assert.Equal(3, System.Text.RegularExpressions.Regex.Matches(boxes, "<line xMin=\"24.000000\" yMin=\"[0-9.]+\" xMax=\"276.000000\"").Count);
			// The superscript stands above the word before it, by a third of the font size.
			System.Text.RegularExpressions.Match x = System.Text.RegularExpressions.Regex.Match(boxes, "yMax=\"([0-9.]+)\">x</word>");
			System.Text.RegularExpressions.Match two = System.Text.RegularExpressions.Regex.Match(boxes, "yMax=\"([0-9.]+)\">2</word>");
			// baseline-shift="super" in a 14pt block raises the 2 by 14 / 3 points, checked to one
			// decimal place.
			Assert.Equal(14.0 / 3, double.Parse(x.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) - double.Parse(two.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
		}

		[Fact]
		public void BreakToAnOddPageLeavesABlankPageOfTheBlankMaster()
		{
			string masters = "";
			string[] names = { "odd", "even", "blank" };
			for(int i = 0; i < names.Length; i++)
				masters += "<fo:simple-page-master master-name=\"" + names[i] + "\" page-width=\"" + new int[] { 100, 150, 50 }[i] + "pt\" page-height=\"100pt\"><fo:region-body/></fo:simple-page-master>";
			string path = Path.Combine(Path.GetTempPath(), "fo-input-blank.fo");
			File.WriteAllText(path, Head + "><fo:layout-master-set>" + masters + "<fo:page-sequence-master master-name=\"m\"><fo:repeatable-page-master-alternatives>"
				+ "<fo:conditional-page-master-reference master-reference=\"blank\" blank-or-not-blank=\"blank\"/>"
				+ "<fo:conditional-page-master-reference master-reference=\"odd\" odd-or-even=\"odd\"/>"
				+ "<fo:conditional-page-master-reference master-reference=\"even\" odd-or-even=\"even\"/>"
				+ "</fo:repeatable-page-master-alternatives></fo:page-sequence-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference=\"m\"><fo:flow flow-name=\"xsl-region-body\"><fo:block padding=\"10pt\"/>"
				+ "<fo:block break-before=\"odd-page\" padding=\"10pt\"/></fo:flow></fo:page-sequence></fo:root>");
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.GetTempFileName();
			using(DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}
			string info = PdfOutputTests.Run("pdfinfo", "-f 1 -l 3 " + pdf);
			Assert.Contains("Pages:           3", info);
			Assert.Matches("Page +1 size: +100 x 100 pts", info);
			Assert.Matches("Page +2 size: +50 x 100 pts", info);
			Assert.Matches("Page +3 size: +100 x 100 pts", info);
		}

		[Fact]
		public void UnknownMasterGivesThePageOfTheSettingsAndAWarning()
		{
			// The second layout-master-set holds no master at all.
			foreach(string masters in new string[] { "><fo:simple-page-master master-name=\"p\"><fo:region-body/></fo:simple-page-master></fo:layout-master-set>", "/>" })
			{
				string path = Path.Combine(Path.GetTempPath(), "fo-input-nomaster.fo");
				File.WriteAllText(path, Head + "><fo:layout-master-set" + masters + "<fo:page-sequence master-reference=\"q\"><fo:flow flow-name=\"xsl-region-body\"/>"
					+ "</fo:page-sequence></fo:root>");
				Conversion.Html.Bootstrap.Initialize();
				DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
				DocumentPipeline.ReloadFilters();
				Recorder recorder = new Recorder();
				string pdf = Path.GetTempFileName();
				using(DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
				{
					document.Place(XmlSource.Create(path), new PageFactory(document, null));
					document.Save(pdf);
				}
				// The page falls back to the size from the default page settings, together with a
				// warning.
				Assert.Matches("Page +1 size: +595.276 x 841.89 pts", PdfOutputTests.Run("pdfinfo", "-f 1 -l 1 " + pdf));
				Assert.Contains("Can not find page-master", LogText(recorder));
			}
		}

		/// <summary>
		/// Each warning is written on its own line through its ToString, so a message can be
		/// searched together with its element and line.
		/// </summary>
		private static string LogText(Recorder recorder)
		{
			string log = "";
			foreach(LogEntry entry in recorder.Warnings)
				log += entry + "\n";
			return log;
		}
	}
}
