/*
 * Drives the conversion service the way COM clients and the legacy converter use it. Most tests
 * make a DocumentWriter for a PDF in the temp folder, append one or more Transformer sources to it
 * and save it. They then check the file with pdfinfo, pdftotext or qpdf through
 * PdfOutputTests.Run. Inputs are written by OperationsTests.Write, taken either from the shared
 * document and stylesheets or from the small XSL-FO strings built here. Settings are read from
 * conf/default.conf under the base directory, and all tests share the one static service.
 */
using System;
using System.IO;
using System.Linq;
using App.Core;
using Conversion;
using Core.Events.Automation;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The conversion API as a COM client and the legacy converter use it.
	/// </summary>
	public class ConversionApiTests
	{
		/// <summary>
		/// Fo opens a root with one 200 by 300 pt page master and leaves the root open; each
		/// Sequence adds a page sequence holding one block, so Fo, then n Sequences, then the
		/// closing tag give an n-page document.
		/// </summary>
		const string Fo = "<?xml version=\"1.0\"?><fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\"><fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"200pt\" page-height=\"300pt\"><fo:region-body/></fo:simple-page-master></fo:layout-master-set>";
		const string Sequence = "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\"><fo:block>x</fo:block></fo:flow></fo:page-sequence>";

		static IFormatterService service = new FormatterService();

		static DocumentSettings Settings()
		{
			return service.CreateOptions(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf")));
		}

		[Fact]
		public void ServiceFormatsXmlThroughItsStylesheetIntoPdf()
		{
			string xml = OperationsTests.Write("api-doc.xml", OperationsTests.Doc), xsl = OperationsTests.Write("api-style.xsl", OperationsTests.Style);
			string pdf = Path.Combine(Path.GetTempPath(), "api-doc.pdf");
			ConversionResult result;
			using (DocumentWriter writer = service.CreateWriter(pdf, DestinationFormat.Pdf2, Settings()))
			{
				using (Transformer source = service.CreateTransformer(xml, OutputMethod.Xml).ApplyTransform(service.CreateTransformer(xsl, OutputMethod.Xslt)))
					result = service.Append(source, writer);
				Assert.Equal(1, writer.PageCount);
				// The single page is counted before Save, and Add folds the save's result into the
				// append's, so the Succeeded check below covers both steps.
				result.Add(writer.Save());
			}
			Assert.True(result.Succeeded);
			Assert.StartsWith("%PDF", File.ReadAllText(pdf));
		}

		[Fact]
		public void LegacyRenderRunsBehindTheLicenceCheckWhichNoKeyPasses()
		{
			string pdf = Path.Combine(Path.GetTempPath(), "api-legacy.pdf");
			// Settings from an XML source run the legacy licence check, which renders its own test document
			global::Core.Legacy.RenderSettings settings = new global::Core.Legacy.RenderSettings(XmlSource.Create(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf"))));
			global::Core.Legacy.RenderResult result = global::Core.Legacy.Converter.RenderWithXslt(OperationsTests.Write("api-doc.xml", OperationsTests.Doc), OperationsTests.Write("api-style.xsl", OperationsTests.Style), pdf, settings);
			Assert.True(result.Succeeded, result.ToString());
			Assert.Matches("Pages: +1\n", PdfOutputTests.Run("pdfinfo", pdf));
			Assert.Contains("Hello", PdfOutputTests.Run("pdftotext", pdf + " -"));

			service.SetLicenseKey("0123-4567-89AB-CDEF");
			// Setting this key does not end evaluation: the service still reports
			// Security.EvaluationStatus and LicenseState stays in evaluation.
			Assert.Equal(Security.EvaluationStatus, service.GetLicenseKey());
			Assert.True(LicenseState.IsEvaluation());
		}

		[Fact]
		public void RendererFactoryAnswersPdfXpsAndPs()
		{
			Assert.IsType<global::Drawing.Document.Pdf.PdfRenderer>(Publishing.RendererFactory.CreateRenderer("pdf"));
			// Both lower-case pdf and upper-case XPS are accepted, and a name with no renderer
			// gives null rather than an exception.
			Assert.IsType<App.Drawing.Document.Xps.XpsRenderer>(Publishing.RendererFactory.CreateRenderer("XPS"));
			Assert.IsType<App.Drawing.Document.PostScript.PsRenderer>(Publishing.RendererFactory.CreateRenderer("ps"));
			Assert.Null(Publishing.RendererFactory.CreateRenderer("tiff"));
		}

		[Fact]
		public void AppendPagedLaysTheSourcePageOnTheRangeOfPages()
		{
			string document = OperationsTests.Write("api-three.fo", Fo + Sequence + Sequence + Sequence + "</fo:root>");
			string background = OperationsTests.Write("api-one.fo", Fo + Sequence + "</fo:root>");
			using (DocumentWriter writer = service.CreateWriter(Path.Combine(Path.GetTempPath(), "api-paged.pdf"), DestinationFormat.Pdf2, Settings()))
			{
				using (Transformer source = service.CreateTransformer(document, OutputMethod.Fo))
					Assert.True(service.Append(source, writer).Succeeded);
				// The first page's drawing states are counted after the three-page append, so the
				// pages' counts afterwards show which pages the background landed on.
				int before = writer.Renderer.Children[0].States.Count;
				using (Transformer source = service.CreateTransformer(background, OutputMethod.Fo))
					Assert.True(service.AppendPaged(source, writer, 1, 2, false, 0.5).Succeeded);
				// Pages 1 and 2 here are zero-based positions in Children: the first page keeps
				// its count while the second and third gain one state each, and no page is added.
				Assert.Equal(3, writer.PageCount);
				Assert.Equal(before, writer.Renderer.Children[0].States.Count);
				Assert.Equal(before + 1, writer.Renderer.Children[1].States.Count);
				Assert.Equal(before + 1, writer.Renderer.Children[2].States.Count);
				Assert.True(writer.Save().Succeeded);
			}
		}

		[Fact]
		public void BrokenStylesheetAndUnknownFormatGiveTheApisErrors()
		{
			string pdf = Path.Combine(Path.GetTempPath(), "api-broken.pdf");
			string xsl = OperationsTests.Write("api-broken.xsl", OperationsTests.Broken);
			using (DocumentWriter writer = service.CreateWriter(pdf, DestinationFormat.Pdf2, Settings()))
			using (Transformer source = service.CreateTransformer(OperationsTests.Write("api-doc.xml", OperationsTests.Doc), OutputMethod.Xml))
			{
				source.ApplyTransform(service.CreateTransformer(xsl, OutputMethod.Xslt));
				// The broken stylesheet makes Append return a failed result carrying the compile
				// error rather than throw, and the writer is disposed without the file being
				// created.
				ConversionResult result = service.Append(source, writer);
				Assert.False(result.Succeeded);
				Assert.Contains("XSLT compile error", result.Error.Message);
			}
			Assert.False(File.Exists(pdf));
			// 99 is not a DestinationFormat member, so CreateWriter throws before any file exists.
			ArgumentException unknown = Assert.Throws<ArgumentException>(() => service.CreateWriter(pdf, (DestinationFormat)99, Settings()));
			Assert.Equal("Unknown destination format.", unknown.Message);
			Assert.False(File.Exists(pdf));
		}

		/// <summary>
		/// Appends one source to a new PDF writer, lets the optional action change the writer after
		/// the append and before Save, and returns the path; every call with the same name
		/// overwrites that file.
		/// </summary>
		static string Convert(DocumentSettings settings, string input, OutputMethod method, string name, Action<DocumentWriter> set = null)
		{
			string pdf = Path.Combine(Path.GetTempPath(), name);
			using (DocumentWriter writer = service.CreateWriter(pdf, DestinationFormat.Pdf2, settings))
			{
				using (Transformer source = service.CreateTransformer(input, method))
					Assert.True(service.Append(source, writer).Succeeded);
				if (set != null)
					set(writer);
				Assert.True(writer.Save().Succeeded);
			}
			return pdf;
		}

		[Fact]
		public void PdfSettingsGiveTheInfoRightsAndPlainStreamsAndKeepTheOtherOptions()
		{
			DocumentSettings settings = Settings();
			settings.Title = "Quarterly Report";
			settings.Author = "Jane Doe";
			settings.PrintEnabled = false;
			settings.EditEnabled = false;
			settings.CompressStreams = false;
			global::Drawing.Document.Pdf.PdfOutputSettings options = settings.GetDocument().PdfOptions;
			// The options not set above keep the configuration's values: output condition and
			// profile join to (custom), subsets and Type 1 fonts on, Type 1 only off, system fonts
			// always embedded, and image opacity not ignored.
			Assert.Equal("(custom) True True False True False", string.Join(" ", options.OutputCondition + options.OutputProfile, options.MakeSubsets, options.UseType1Fonts, options.UseOnlyType1Fonts, options.EmbedSystemFontsAlways, options.IgnoreImageOpacity));

			// The settings go through their .conf file
			string conf = Path.Combine(Path.GetTempPath(), "api-settings.conf");
			// Saving the settings and reloading them through CreateOptions checks that title,
			// author, rights and stream compression survive the .conf file.
			settings.Save(conf);
			string pdf = Convert(service.CreateOptions(conf), OperationsTests.Write("api-info.fo", Fo + Sequence + "</fo:root>"), OutputMethod.Fo, "api-info.pdf");
			string info = PdfOutputTests.Run("pdfinfo", pdf);
			Assert.Contains("Title:           Quarterly Report", info);
			Assert.Contains("Author:          Jane Doe", info);
			string rights = PdfOutputTests.Run("qpdf", "--show-encryption " + pdf);
			Assert.Contains("print low resolution: not allowed", rights);
			Assert.Contains("modify other: not allowed", rights);
			Assert.Contains("extract for any purpose: allowed", rights);
			// With CompressStreams off no stream is Flate-encoded, yet the file still holds
			// streams.
			Assert.DoesNotContain("FlateDecode", File.ReadAllText(pdf));
			Assert.Contains("stream", File.ReadAllText(pdf));
		}

		[Fact]
		public void WriterPermissionsWithholdTheirOwnRightWithOrWithoutAPassword()
		{
			string fo = OperationsTests.Write("api-rights.fo", Fo + Sequence + "</fo:root>");
			Action<DocumentWriter>[] rights = {
				w => w.Permissions.AllowPrinting = false,
				w => w.Permissions.AllowCopy = false,
				w => w.Permissions.AllowEditing = false,
				w => w.Permissions.AllowAccessibility = false,
			};
			string[] withheld = {
				"print low resolution|print high resolution",
				"extract for accessibility|extract for any purpose",
				"modify other|modify anything",
				"extract for accessibility",
			};
			for (int i = 0; i < rights.Length; i++)
			{
				// row gives each lambda its own copy of the index; even rows also set an owner
				// password, so printing and editing are withheld with a password, copying and
				// accessibility without one.
				int row = i;
				string pdf = Convert(Settings(), fo, OutputMethod.Fo, "api-rights.pdf", w => { if (row % 2 == 0) w.OwnerPassword = "secret"; rights[row](w); });
				string shown = PdfOutputTests.Run("qpdf", "--show-encryption " + pdf);
				// The regex collects, in order, each label qpdf marks as not allowed, joined by |;
				// withholding copying, for example, gives extract for accessibility|extract for
				// any purpose.
				Assert.Equal(withheld[i], string.Join("|", System.Text.RegularExpressions.Regex.Matches(shown, "(.+): not allowed").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value)));
			}
			// With no right withheld and no password the writer does not encrypt the file.
			Assert.Contains("File is not encrypted", PdfOutputTests.Run("qpdf", "--show-encryption " + Convert(Settings(), fo, OutputMethod.Fo, "api-rights.pdf")));
		}

		[Fact]
		public void WordMlSettingsTurnOffLinksAndScaleAndRotateThePagesAndKeepTheOtherOptions()
		{
			DocumentSettings settings = Settings();
			settings.LinksEnabled = false;
			settings.Scale = 0.5;
			settings.Rotate = true;
			App.Contracts.WordMlOptions options = settings.GetDocument().WordOptions;
			// The WordML options the settings above leave alone: no bookmarks, no physical page
			// numbers, blank pages not avoided and no overlap.
			Assert.Equal("False False False 0", string.Join(" ", options.AddBookmarks, options.UsePhysicalPageNumbers, options.AvoidBlankPages, options.Overlap));

			// The page size is in twentieths of a point: 11906 by 16838 is 595.3 by 841.9 pt.
			string word = OperationsTests.Write("api-word.xml", "<?xml version=\"1.0\"?><w:wordDocument xmlns:w=\"http://schemas.microsoft.com/office/word/2003/wordml\"><w:body>"
				+ "<w:p><w:hlink w:dest=\"http://example.com/\"><w:r><w:t>Linked</w:t></w:r></w:hlink></w:p>"
				+ "<w:sectPr><w:pgSz w:w=\"11906\" w:h=\"16838\"/></w:sectPr></w:body></w:wordDocument>");
			string pdf = Convert(settings, word, OutputMethod.Auto, "api-word.pdf");
			// Scale 0.5 halves that to 297.65 by 420.95, and Rotate swaps width and height, giving
			// 420.95 x 297.65.
			Assert.Matches("Page size: +420.95 x 297.65 pts", PdfOutputTests.Run("pdfinfo", pdf));
			Assert.Contains("Linked", PdfOutputTests.Run("pdftotext", pdf + " -"));
			// With links off the hyperlink's text is still drawn, but no /Link annotation is
			// written.
			Assert.DoesNotContain("/Link", File.ReadAllText(pdf));
		}
	}
}
