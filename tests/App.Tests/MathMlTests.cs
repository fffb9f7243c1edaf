using System;
using System.IO;
using System.Text.RegularExpressions;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Loaders.Images;
using App.Drawing.Rendering;
using Drawing.Document.Pdf;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// MathML formulas through the image loaders (Conversion.Html.Bootstrap registers the MathML
	/// handler), drawn on a page of a PDF.
	/// </summary>
	public class MathMlTests
	{
		private const string Formula =
			"<math xmlns='http://www.w3.org/1998/Math/MathML' display='block'><mstyle mathsize='24pt'><mrow>" +
			"<mi>x</mi><mo>=</mo><mn>3</mn><mo>&times;</mo><mfrac><mrow><mn>1</mn><mo>+</mo><mi>a</mi></mrow><mn>2</mn></mfrac>" +
			"<mo>+</mo><msqrt><mi>b</mi><mo>+</mo><mn>7</mn></msqrt><mo>+</mo><mroot><mi>c</mi><mn>3</mn></mroot>" +
			"<mo>+</mo><msubsup><mi>y</mi><mn>5</mn><mn>6</mn></msubsup>" +
			"<munder><mo>lim</mo><mi>n</mi></munder><mfenced><mfrac><mi>p</mi><mi>q</mi></mfrac></mfenced>" +
			"<menclose notation='box'><mfoo>?</mfoo><mi>z</mi></menclose><mstyle mathvariant='bold' mathcolor='red'><mi>v</mi></mstyle>" +
			"<mtable frame='solid'><mtr><mtd><mn>11</mn></mtd><mtd><mn>12</mn></mtd></mtr><mtr><mtd><mn>21</mn></mtd><mtd><mn>22</mn></mtd></mtr></mtable>" +
			"</mrow></mstyle></math>";

		/// <summary>
		/// Loads the MathML text as an image and draws it at (20, 600) on an A4 page; gives the PDF.
		/// </summary>
		private static string Draw(string mathml, out Image image, out Recorder recorder)
		{
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			Conversion.Html.Bootstrap.Initialize();
			recorder = new Recorder();
			DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions());
			string file = Path.GetTempFileName() + ".mml";
			File.WriteAllText(file, mathml);
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
			object first = pages.BeginPage(null);
			image = ImageLoaderRegistry.Instance.LoadImage(XmlSource.Create(file), document);
			BoundingBox size = image[0].Origin;
			image[0].Paint(pages.Page, new BoundingBox(20, 600, 20 + size.Width, 600 + size.Height), pages.ContentElement, recorder);
			pages.FinishPage(first);
			string path = Path.GetTempFileName();
			document.Save(path);
			document.Dispose();
			return path;
		}

		/// <summary>
		/// The box of the first word of the page that reads text (top-down coordinates).
		/// </summary>
		private static double[] Word(string boxes, string text)
		{
			Match m = Regex.Match(boxes, "xMin=\"([0-9.]+)\" yMin=\"([0-9.]+)\" xMax=\"([0-9.]+)\" yMax=\"([0-9.]+)\">" + Regex.Escape(text) + "<");
			Assert.True(m.Success, text + " not found");
			return new double[] { double.Parse(m.Groups[1].Value), double.Parse(m.Groups[2].Value), double.Parse(m.Groups[3].Value), double.Parse(m.Groups[4].Value) };
		}

		/// <summary>
		/// Whether a row of the page (one pixel a point) between y1 and y2 is dark from x1 to x2.
		/// </summary>
		private static bool RuleBetween(byte[] pgm, int width, int offset, double x1, double x2, double y1, double y2)
		{
			for (int y = (int)Math.Ceiling(y1); y <= (int)y2; y++)
			{
				int dark = 0;
				for (int x = (int)x1; x < (int)x2; x++)
					if (pgm[offset + y * width + x] < 128)
						dark++;
				if (dark >= (int)(x2 - x1) - 2)
					return true;
			}
			return false;
		}

		[Fact]
		public void FormulaIsLaidOutAndDrawnOnAPdfPage()
		{
			Image image;
			Recorder recorder;
			string path = Draw(Formula, out image, out recorder);
			Assert.IsType<ImageRenderer>(image);
			StringWriter log = new StringWriter();
			recorder.Messages.WriteTo(log);
			Assert.Contains("Unknown element (mfoo)", log.ToString());
			Assert.True(PdfOutputTests.Run("qpdf", "--check " + path).StartsWith("exit 0"));
			string text = PdfOutputTests.Run("pdftotext", "-layout " + path + " -");
			foreach (string item in new string[] { "x=3\u00d7", "1 + a", "2", "b + 7", "c", "y", "5", "6", "p", "q", "z", "v", "11 12", "21 22" })
				Assert.True(text.Contains(item), item + " not in " + text);

			// The fraction's bar lies between numerator and denominator, the radical's bar over its
			// base: dark rows of the page drawn at one pixel a point.
			string boxes = PdfOutputTests.Run("pdftotext", "-bbox " + path + " -");
			double[] one = Word(boxes, "1"), a = Word(boxes, "a"), two = Word(boxes, "2");
			double[] b = Word(boxes, "b"), seven = Word(boxes, "7");
			Assert.True(one[3] < two[1] && one[0] > 20 && one[1] > 150 && one[1] < 250, string.Join(",", one));
			PdfOutputTests.Run("pdftoppm", "-r 72 -gray " + path + " " + path);
			byte[] pgm = File.ReadAllBytes(path + "-1.pgm");
			Assert.True(RuleBetween(pgm, 595, pgm.Length - 595 * 842, one[0], a[2], one[3] - 4, two[1] + 2));
			Assert.True(RuleBetween(pgm, 595, pgm.Length - 595 * 842, b[0], seven[2], b[1] - 8, b[1]));
		}

		/// <summary>
		/// An FO document through the program's loader path, with a formula in an
		/// instream-foreign-object and another in an external-graphic: both are drawn in their
		/// lines, the fraction's bar between numerator and denominator.
		/// </summary>
		[Fact]
		public void FormulasInAnFoDocumentAreDrawnInTheirLines()
		{
			string folder = Path.Combine(Path.GetTempPath(), "mathfo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "root.mml"), "<math xmlns='http://www.w3.org/1998/Math/MathML'><msqrt><mn>77</mn></msqrt></math>");
			string fo = Path.Combine(folder, "doc.fo"), path = Path.Combine(folder, "doc.pdf");
			File.WriteAllText(fo, "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set><fo:simple-page-master master-name='p' page-width='595pt' page-height='842pt' margin='20pt'>"
				+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set><fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'><fo:block>Is "
				+ "<fo:instream-foreign-object><math xmlns='http://www.w3.org/1998/Math/MathML' mathsize='24pt'><mfrac><mn>13</mn><mn>2</mn></mfrac></math></fo:instream-foreign-object>"
				+ " and <fo:external-graphic src=\"url('root.mml')\"/></fo:block></fo:flow></fo:page-sequence></fo:root>");
			Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			Recorder recorder = new Recorder();
			using (DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(fo), new PageFactory(document, null));
				document.Save(path);
			}
			Assert.Empty(recorder.Warnings);
			string boxes = PdfOutputTests.Run("pdftotext", "-bbox " + path + " -");
			double[] one = Word(boxes, "13"), two = Word(boxes, "2");
			// The external formula, a root, stands after the instream one.
			Assert.True(one[3] < two[1] && Word(boxes, "77")[0] > one[2]);
			PdfOutputTests.Run("pdftoppm", "-r 72 -gray " + path + " " + path);
			byte[] pgm = File.ReadAllBytes(path + "-1.pgm");
			Assert.True(RuleBetween(pgm, 595, pgm.Length - 595 * 842, one[0], one[2], one[3] - 4, two[1] + 2));
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// MathML that is not well-formed gives a logged error and no formula: the handler makes no
		/// image and the registry falls back to its placeholder with a warning.
		/// </summary>
		[Fact]
		public void MalformedMathMlGivesAWarningAndNoImage()
		{
			Image image;
			Recorder recorder;
			Draw("<math><mrow><mi>x</mo></mrow></math>", out image, out recorder);
			Assert.IsType<PlaceholderImage>(image);
			StringWriter log = new StringWriter();
			recorder.Messages.WriteTo(log);
			Assert.Contains("Parsing failed", log.ToString());
			Assert.Contains("Cannot open image", log.ToString());
		}
	}
}
