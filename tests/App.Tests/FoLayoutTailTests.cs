/*
 * Tests later FO features through finished PDFs: index ranges and citation lists, hyphenation, and
 * the document title. Format wraps a page-sequence in a fixed 300x400 master, writes it to the
 * temporary folder, places and saves it through the PDF document model, and returns the PDF path.
 * Flow wraps blocks in the body flow, and Warnings joins the recorder's warnings into one string.
 * The tests read the output back with pdftotext and pdfinfo.
 */
using System;
using System.IO;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Xunit;

namespace App.Tests
{
	public class FoLayoutTailTests
	{
		/// <summary>
		/// The margins of 20 leave a 260 wide body for every test built on this head.
		/// </summary>
		private const string Head = "<?xml version=\"1.0\"?>\n<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">"
			+ "<fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"400pt\" margin=\"20pt\">"
			+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>";

		/// <summary>
		/// Formats the page-sequence's content through the registry's XSL-FO loader into a PDF;
		/// gives its path.
		/// </summary>
		private static string Format(string name, string sequence, Recorder recorder)
		{
			// Loads options from conf/default.conf under the base directory of the test run, so
			// the configured resources apply.
			return Format(name, sequence, recorder, new global::Core.Legacy.ConversionOptions(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf"))));
		}

		/// <summary>
		/// The FO file and the PDF are both named after the test, so runs overwrite their own
		/// earlier output in the temporary folder.
		/// </summary>
		private static string Format(string name, string sequence, Recorder recorder, global::Core.Legacy.ConversionOptions options)
		{
			string path = Path.Combine(Path.GetTempPath(), name + ".fo");
			File.WriteAllText(path, Head + "<fo:page-sequence master-reference=\"p\">" + sequence + "</fo:page-sequence></fo:root>");
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new global::Drawing.Document.Pdf.PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.Combine(Path.GetTempPath(), name + ".pdf");
			using(DocumentModel document = DocumentPipeline.Create("pdf", recorder, options))
			{
				document.Place(XmlSource.Create(path), new PageFactory(document, null));
				document.Save(pdf);
			}
			return pdf;
		}

		private static string Flow(string blocks)
		{
			return "<fo:flow flow-name=\"xsl-region-body\">" + blocks + "</fo:flow>";
		}

		private static string Warnings(Recorder recorder)
		{
			string text = "";
			foreach(Warning warning in recorder.Warnings)
				text += warning + "\n";
			return text;
		}

		[Fact]
		public void IndexRangesGiveTheirPagesToTheIndexPageCitationList()
		{
			Recorder recorder = new Recorder();
			// Apple range a1 begins on page 1 and ends after the page 2 block, and a2 lies on page
			// 3, so apple is cited on pages 1 to 3. Pear range p1 lies on page 2 and the pear
			// inline on page 3, giving 2 to 3.
			string pdf = Format("fo-tail-index", Flow(
				"<fo:block><fo:index-range-begin id=\"a1\" index-key=\"apple\"/>Apples on one.</fo:block>"
				+ "<fo:block break-before=\"page\">Pears on two.<fo:index-range-begin id=\"p1\" index-key=\"pear\"/></fo:block>"
				+ "<fo:index-range-end ref-id=\"a1\"/><fo:index-range-end ref-id=\"p1\"/>"
				+ "<fo:block break-before=\"page\">Apples <fo:index-range-begin id=\"a2\" index-key=\"apple\"/>on three.<fo:index-range-end ref-id=\"a2\"/> A <fo:inline index-key=\"pear\">pear</fo:inline>.</fo:block>"
				+ "<fo:block break-before=\"page\">Apple <fo:index-page-citation-list><fo:index-key-reference ref-index-key=\"apple\"/></fo:index-page-citation-list></fo:block>"
				+ "<fo:block>Pear <fo:index-page-citation-list><fo:index-key-reference ref-index-key=\"pear\"/></fo:index-page-citation-list></fo:block>"), recorder);

			// A marker inside a paragraph stands in its line.
			Assert.Contains("Apples on three.", PdfOutputTests.Run("pdftotext", "-f 3 -l 3 -layout " + pdf + " -"));
			string index = PdfOutputTests.Run("pdftotext", "-f 4 -l 4 " + pdf + " -");
			// Consecutive cited pages are merged into one range written with an en dash.
			Assert.Contains("Apple 1\u20133", index);
			Assert.Contains("Pear 2\u20133", index);
			Assert.Equal("", Warnings(recorder));
		}

		[Fact]
		public void IndexRangeWithoutItsBeginOrKeyIsReported()
		{
			Recorder recorder = new Recorder();
			// The end with ref-id b1 comes before its begin, the second begin has no id, the last
			// end has no ref-id, and the citation list refers to a key that no range uses. These
			// produce the four reported messages.
			Format("fo-tail-index-errors", Flow(
				"<fo:block>x</fo:block><fo:index-range-end ref-id=\"b1\"/><fo:block id=\"x1\">y</fo:block>"
				+ "<fo:index-range-begin id=\"b1\" index-key=\"k\"/><fo:index-range-begin index-key=\"k\"/><fo:index-range-end/>"
				+ "<fo:block><fo:index-page-citation-list><fo:index-key-reference ref-index-key=\"none\"/></fo:index-page-citation-list></fo:block>"), recorder);

			string log = Warnings(recorder);
			Assert.Contains("Corresponding fo:index-range-begin not found.", log);
			Assert.Contains("Unspecified id.", log);
			Assert.Contains("Unspecified ref-id.", log);
			Assert.Contains("No index range has the index-key none.", log);
		}

		/// <summary>
		/// end-indent="150pt" leaves 260 - 150 = 110 points of line width, which forces the long
		/// words in this sentence to break.
		/// </summary>
		private const string Narrow = "<fo:block hyphenate=\"true\" language=\"en\" country=\"US\" font-family=\"DejaVu Sans\" font-size=\"12pt\" end-indent=\"150pt\">"
			+ "The representation was incomprehensible.</fo:block>";

		[Fact]
		public void LongWordInANarrowHyphenatedBlockBreaksAtAPatternPoint()
		{
			Recorder recorder = new Recorder();
			string pdf = Format("fo-tail-hyphen", Flow(Narrow), recorder);

			string text = PdfOutputTests.Run("pdftotext", "-layout " + pdf + " -");
			// hyph_en_US.dic allows in-com-pre-hen-si-ble and rep-re-sen-ta-tion only.
			Assert.Matches("(rep-\\s*resentation|repre-\\s*sentation|represen-\\s*tation|representa-\\s*tion)", text);
			Assert.Matches("(in-\\s*comprehensible|incom-\\s*prehensible|incompre-\\s*hensible|incomprehen-\\s*sible)", text);
			Assert.Equal("", Warnings(recorder));
		}

		[Fact]
		public void MissingPatternFileIsReportedAndNoWordIsHyphenated()
		{
			Recorder recorder = new Recorder();
			global::Core.Legacy.ConversionOptions options = new global::Core.Legacy.ConversionOptions();
			((global::Reader.Xml.Parsing.FoSettings)options.GetChild("fo")).ResourcesPath = Path.Combine(Path.GetTempPath(), "no-hyphen-patterns");
			string pdf = Format("fo-tail-no-hyphen", Flow(Narrow), recorder, options);

			// With no patterns the words must wrap whole, so no hyphen appears anywhere in the
			// text.
			Assert.DoesNotContain("-", PdfOutputTests.Run("pdftotext", "-layout " + pdf + " -"));
			Assert.Contains("No hyphenation patterns for en_US are found in", Warnings(recorder));
		}

		[Fact]
		public void FirstPageSequenceTitleIsTheDocumentInfoTitle()
		{
			Recorder recorder = new Recorder();
			string pdf = Format("fo-tail-title", "<fo:title>Caf\u00e9 <fo:inline font-weight=\"bold\">and</fo:inline>\n  Index</fo:title>" + Flow("<fo:block>x</fo:block>"), recorder);

			string info = PdfOutputTests.Run("pdfinfo", pdf);
			// The title's markup is dropped and its newline and indent collapse to one space in
			// the document info.
			Assert.Matches("Title: +Caf\u00e9 and Index\n", info);
		}
	}
}
