/*
 * Builds SVG drawings in temporary folders, runs them through the document pipeline after start-up
 * registration, and checks the output with command-line PDF tools and pixel probes. Convert is the
 * shared path: it writes the drawing beside a small orange PNG, initializes the bootstrap,
 * registers the PDF handler, reloads the filters, places the SVG with the "SVG" loader and saves.
 * PixelAt maps points of a 400 by 300 drawing space onto the rendered raster, and Near compares
 * colours with a tolerance of 3 per channel. The other tests reach the TIFF writer through the
 * formatter service, reach the Alt writers, and paint an SVG image resource into a box by hand.
 */
using System.Drawing;
using System.IO;
using System.Xml;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Core.Drawing.Document.Alt;
using Drawing.Document.Pdf;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// SVG files opened through the loaders registered at start and saved to PDF.
	/// </summary>
	public class SvgPaintingTests
	{
		/// <summary>
		/// The drawing gives each feature its own region, so each pixel probe lands on one shape:
		/// fill and stroke, a clip in user space and one in objectBoundingBox units, path commands
		/// including an arc, both gradient kinds, nested transforms, a symbol drawn through use, a
		/// nested svg with a viewBox, a link, an external image, and text with a tspan.
		/// </summary>
		internal const string Drawing = @"<?xml version='1.0'?>
<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='400' height='300'>
  <defs>
    <linearGradient id='lin' x1='0' y1='0' x2='1' y2='0'><stop offset='0' stop-color='#0000ff'/><stop offset='1' stop-color='#ffff00'/></linearGradient>
    <radialGradient id='rad'><stop offset='0' stop-color='white'/><stop offset='1' stop-color='#008000'/></radialGradient>
    <symbol id='star' viewBox='0 0 10 10'><rect width='10' height='10' fill='#800080'/></symbol>
    <clipPath id='half'><rect x='300' y='10' width='40' height='80'/></clipPath>
    <clipPath id='box' clipPathUnits='objectBoundingBox'><rect width='0.5' height='1'/></clipPath>
  </defs>
  <rect x='10' y='10' width='80' height='60' fill='red' stroke='black' stroke-width='4'/>
  <circle cx='150' cy='40' r='30' fill='rgb(0,0,255)' stroke='#00ff00' stroke-width='3'/>
  <ellipse cx='240' cy='40' rx='40' ry='20' style='fill:orange;stroke:black'/>
  <circle cx='340' cy='50' r='40' fill='teal' clip-path='url(#half)'/>
  <path d='M 10 100 L 60 100 C 70 80 90 80 100 100 Q 120 130 140 100 A 20 20 0 0 1 180 100 Z' fill='none' stroke='blue' stroke-width='2'/>
  <rect x='200' y='90' width='80' height='40' fill='url(#lin)'/>
  <rect x='290' y='100' width='60' height='60' fill='url(#rad)'/>
  <g transform='translate(10,150)'><g transform='scale(2)'><rect x='0' y='0' width='20' height='10' fill='#00ffff'/></g></g>
  <use xlink:href='#star' x='80' y='150' width='30' height='30'/>
  <svg x='130' y='150' width='60' height='30' viewBox='0 0 20 20' preserveAspectRatio='xMidYMid meet'><rect width='20' height='20' fill='#ff00ff'/></svg>
  <a xlink:href='http://example.com/'><rect x='210' y='170' width='50' height='20' fill='#808000'/></a>
  <image x='280' y='170' width='40' height='40' xlink:href='dot.png'/>
  <text x='10' y='250' font-size='20' fill='black'>Hello <tspan fill='red' font-size='30'>SVG</tspan></text>
  <g clip-path='url(#box)'><text x='210' y='290' font-size='8'>a <a xlink:href='#x'>b</a><tspan>c <a xlink:href='#y'>d</a></tspan></text></g>
  <g clip-path='url(#box)'><rect width='40' height='20' transform='translate(340,270)' fill='#00ff00'/></g>
</svg>";

		/// <summary>
		/// Writes the drawing beside a PNG, opens it through the start-up registration and
		/// saves the PDF; returns its path.
		/// </summary>
		internal static string Convert(string svg, Recorder recorder)
		{
			// Each call gets its own random folder, so the drawing's relative href to dot.png
			// resolves to the PNG written beside it.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			using (Bitmap dot = new Bitmap(2, 2))
			{
				// i runs from 0 to 3 and maps to (i % 2, i / 2), so the pixels (0,0), (1,0), (0,1)
				// and (1,1) all become 255,128,0, the colour the painting test expects where the
				// image is drawn.
				for (int i = 0; i < 4; i++)
					dot.SetPixel(i % 2, i / 2, Color.FromArgb(255, 128, 0));
				dot.Save(Path.Combine(folder, "dot.png"), System.Drawing.Imaging.ImageFormat.Png);
			}
			string source = Path.Combine(folder, "drawing.svg");
			File.WriteAllText(source, svg);
			// Start-up initialization, registering the PDF handler and reloading the filters all
			// happen before Create asks for the "pdf" output.
			global::Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.Combine(folder, "drawing.pdf");
			using (DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				// The loader name "SVG" is passed explicitly, and a null result from Place fails
				// the test before anything is saved.
				Assert.NotNull(document.Place(XmlSource.Create(source), new PageFactory(document, null), "SVG"));
				document.Save(pdf);
			}
			return pdf;
		}

		/// <summary>
		/// The page's DefaultRGB space may move a channel by a step or two.
		/// </summary>
		private static void Near(int red, int green, int blue, Color actual)
		{
			// Each channel may differ from the expected value by at most 3, and the actual
			// colour's text becomes the failure message.
			Assert.True(System.Math.Abs(actual.R - red) <= 3 && System.Math.Abs(actual.G - green) <= 3 && System.Math.Abs(actual.B - blue) <= 3, actual.ToString());
		}

		private static Color PixelAt(Bitmap page, double x, double y)
		{
			// Scales a point of the 400 by 300 drawing to the raster. At 72 dpi a 400 by 300 pt
			// page gives 400 by 300 pixels, so (50, 40) reads pixel (50, 40); at other sizes the
			// point scales with the bitmap's width and height.
			return page.GetPixel((int)(x * page.Width / 400), (int)(y * page.Height / 300));
		}

		[Fact]
		public void SvgFileBecomesAPdfPageWithItsShapesTextLinkAndImage()
		{
			string pdf = Convert(Drawing, new Recorder());
			// qpdf checks the file's structure, then pdfinfo must report one page whose size is
			// the svg width and height in points.
			Assert.StartsWith("exit 0", PdfOutputTests.Run("qpdf", "--check " + pdf));
			string info = PdfOutputTests.Run("pdfinfo", pdf);
			Assert.Contains("Pages:           1", info);
			Assert.Matches("Page size: +400 x 300 pts", info);
			// Rewriting in qdf form with object streams disabled leaves the link annotation's URI
			// as plain text, so a string search can find it.
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + pdf + " " + pdf + ".qdf");
			Assert.Contains("/URI (http://example.com/)", File.ReadAllText(pdf + ".qdf"));
			// pdftoppm with -singlefile writes the page to pdf + ".png" at 72 dpi, the resolution
			// PixelAt's scaling matches.
			PdfOutputTests.Run("pdftoppm", "-png -r 72 -singlefile " + pdf + " " + pdf);
			using (Bitmap page = new Bitmap(pdf + ".png"))
			{
				// Probes in order: the rect's red, the circle's blue, the ellipse's orange from
				// its style attribute, and teal at 320 inside the clip rect spanning x 300..340.
				Near(255, 0, 0, PixelAt(page, 50, 40));
				Near(0, 0, 255, PixelAt(page, 150, 40));
				Near(255, 166, 0, PixelAt(page, 240, 40));
				Near(0, 128, 128, PixelAt(page, 320, 50));
				// x 360 lies inside the circle but outside the clip rect, so it stays white.
				Near(255, 255, 255, PixelAt(page, 360, 50));
				// translate(10,150) then scale(2) moves the 20 by 10 rect to 10..50 by 150..170,
				// which contains (45, 165). The symbol through use covers 80..110 by 150..180.
				Near(0, 255, 255, PixelAt(page, 45, 165));
				Near(128, 0, 128, PixelAt(page, 95, 165));
				// The nested svg scales its 20 by 20 viewBox by 1.5 to fit the 30-unit height and
				// centres it across 60 units, covering x 145..175. Next come the link's olive rect
				// and the PNG's orange at 280..320 by 170..210.
				Near(255, 0, 255, PixelAt(page, 160, 165));
				Near(128, 128, 0, PixelAt(page, 235, 180));
				Near(255, 128, 0, PixelAt(page, 300, 190));
				// A clip in the units of its group's box takes the box of the shape as moved
				Near(0, 255, 0, PixelAt(page, 350, 280));
				// After its translate the shape's box is 340..380 by 270..290, and the half-width
				// clip keeps 340..360. So 350 is green and 370, in the cut half, stays white.
				Near(255, 255, 255, PixelAt(page, 370, 280));
				// pdftotext reads the text and its tspan back as one run, "Hello SVG".
				Assert.Contains("Hello SVG", PdfOutputTests.Run("pdftotext", pdf + " -"));
				// The linear gradient runs from blue at x 200 to yellow at x 280. A point near
				// each end must be mostly blue, or mostly red and green.
				Color left = PixelAt(page, 202, 110), right = PixelAt(page, 278, 110);
				Assert.True(left.B > 200 && left.R < 60, left.ToString());
				Assert.True(right.R > 200 && right.G > 200 && right.B < 60, right.ToString());
				// The radial gradient fills 290..350 by 100..160, white at the centre (320,130).
				// The corner point (292,102) lies past the circle and is padded with the last
				// stop's green, whose G of 128 passes the test of more than 100.
				Color middle = PixelAt(page, 320, 130), edge = PixelAt(page, 292, 102);
				Assert.True(middle.R > 200 && middle.G > 200, middle.ToString());
				Assert.True(edge.G > 100 && edge.R < 100, edge.ToString());
			}
		}
	
		/// <summary>
		/// A TIFF page, drawn as the preview and the printer draw, fills the linear gradient from
		/// end to end and the radial one from its centre to its edge, padding the corners past it.
		/// </summary>
		[Fact]
		public void GradientsAreFilledAcrossTheirShapesOnTiffPages()
		{
			// The SVG is reached through an FO external-graphic, so the TIFF writer lays it out on
			// a 300 by 200 pt page instead of the SVG being placed on its own.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "gradients.svg"), "<svg xmlns='http://www.w3.org/2000/svg' width='200' height='100'><defs><linearGradient id='lin'><stop offset='0' stop-color='#0000ff'/><stop offset='1' stop-color='#ffff00'/></linearGradient>"
				+ "<radialGradient id='rad'><stop offset='0' stop-color='white'/><stop offset='1' stop-color='#008000'/></radialGradient></defs><rect width='100' height='100' fill='url(#lin)'/><rect x='100' width='100' height='100' fill='url(#rad)'/></svg>");
			string fo = Path.Combine(folder, "gradients.fo"), tif = Path.Combine(folder, "gradients.tif");
			File.WriteAllText(fo, "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set><fo:simple-page-master master-name='p' page-width='300pt' page-height='200pt'><fo:region-body/></fo:simple-page-master></fo:layout-master-set>"
				+ "<fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'><fo:block><fo:external-graphic src=\"url('gradients.svg')\"/></fo:block></fo:flow></fo:page-sequence></fo:root>");
			// The service makes the TIFF writer with options read from conf/default.conf under the
			// test binaries' folder. It appends the FO transformer to the writer and then saves,
			// and each step's result must report success.
			global::Core.Events.Automation.IFormatterService service = new global::Core.Events.Automation.FormatterService();
			using (global::Conversion.DocumentWriter writer = service.CreateWriter(tif, global::Conversion.DestinationFormat.Tiff2, service.CreateOptions(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, Path.Combine("conf", "default.conf")))))
			{
				using (global::Conversion.Transformer source = service.CreateTransformer(fo, global::Conversion.OutputMethod.Fo))
					Assert.True(service.Append(source, writer).Succeeded);
				Assert.True(writer.Save().Succeeded);
			}
			using (Bitmap page = new Bitmap(tif))
			{
				// The drawing stands at about (7.5, 11), on the first line
				Near(0, 0, 255, page.GetPixel(8, 60));
				// With the drawing's offset, x 106 is near the right end of the linear fill
				// (yellow). (157, 61) is the radial centre (white). (109, 13) and (205, 109) are
				// near the radial rect's top-left and bottom-right corners, past its circle, so
				// they are padded with green.
				Near(255, 255, 0, page.GetPixel(106, 60));
				Near(255, 255, 255, page.GetPixel(157, 61));
				Near(0, 128, 0, page.GetPixel(109, 13));
				Near(0, 128, 0, page.GetPixel(205, 109));
			}
		}

		/// <summary>
		/// On the Alt output the text goes through the line writer's glyph records: the words
		/// stand in the XML in their colours and sizes, and in the Alt PDF.
		/// </summary>
		[Fact]
		public void SvgTextIsWrittenByTheAltWriters()
		{
			// The registry must name SVG as the loader for the file, and that name is then passed
			// to Place for both outputs.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			string source = Path.Combine(folder, "text.svg");
			File.WriteAllText(source, "<svg xmlns='http://www.w3.org/2000/svg' width='400' height='300'><text x='10' y='250' font-family='DejaVu Sans' font-size='20' letter-spacing='2'>Hello <tspan fill='red' font-size='30'>SVG</tspan></text></svg>");
			global::Conversion.Html.Bootstrap.Initialize();
			string loader = ImageLoaderRegistry.Instance.FindLoaderName(XmlSource.Create(source));
			Assert.Equal("SVG", loader);
			// Registering the Alt factory and reloading the filters makes "alt" available to
			// Create. The DejaVu Sans folder is added to the font options so the drawing's
			// font-family can be found.
			DocumentPipeline.Register(new AltDocumentFactory());
			DocumentPipeline.ReloadFilters();
			global::Core.Legacy.ConversionOptions options = new global::Core.Legacy.ConversionOptions();
			App.Drawing.FontSettings.FontFolders.FolderList folders = new App.Drawing.FontSettings.FontFolders.FolderList();
			folders.Add(Path.GetDirectoryName(FontTests.DejaVuSans));
			options.FontOptions.Folders = folders;
			string xml = Path.Combine(folder, "text.xml"), pdf = Path.Combine(folder, "text.pdf");
			// The same drawing is placed twice: once saved as XML by the document's default
			// writer, and once with SetWriter("pdf") called before Save.
			foreach (string output in new string[] { xml, pdf })
				using (AltDocument document = (AltDocument)DocumentPipeline.Create("alt", new Recorder(), options))
				{
					Assert.NotNull(document.Place(XmlSource.Create(source), new PageFactory(document, null), loader));
					if (output == pdf)
						document.SetWriter("pdf");
					document.Save(output);
				}
			XmlDocument alt = new XmlDocument();
			alt.Load(xml);
			// Glyph records are told apart by size: 20 for the text's own run, 30 for the tspan.
			// The spacing attribute holds one 2 for each of the six characters of "Hello ", and
			// the tspan's red fill appears as #ff0000.
			XmlNode hello = alt.SelectSingleNode("//text[@size='20']"), svg = alt.SelectSingleNode("//text[@size='30']");
			Assert.Equal("Hello ", hello.InnerText);
			Assert.Equal("2 2 2 2 2 2", hello.Attributes["spacing"].Value);
			Assert.Equal("SVG", svg.InnerText);
			Assert.Equal("#ff0000", svg.Attributes["fill"].Value);
			// The tspan goes on after "Hello " and its letter spacing, 10 + 57.05 + 6 * 2.
			Assert.Matches("^1 0 0 -1 79\\.05\\d* 250$", svg.ParentNode.Attributes["matrix"].Value);
			// The Alt PDF must pass qpdf's check and give back the same text as the main PDF path.
			Assert.StartsWith("exit 0", PdfOutputTests.Run("qpdf", "--check " + pdf));
			Assert.Contains("Hello SVG", PdfOutputTests.Run("pdftotext", pdf + " -"));
		}

		[Fact]
		public void BrokenPathAndUnknownElementWarnAndTheRestIsDrawn()
		{
			// The drawing holds a path with a non-numeric coordinate, two patterns that link to
			// each other, an unknown element and an image with an empty href. Exactly two warnings
			// must be recorded, and the blue rect after them must still be drawn.
			Recorder recorder = new Recorder();
			// Two patterns that link to each other end the search for their attributes
			System.Threading.Tasks.Task<string> run = System.Threading.Tasks.Task.Run(() => Convert("<svg xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' width='400' height='300'><path d='M 10 10 L 100 10 L x 50' stroke='black'/>"
				+ "<defs><pattern id='a' xlink:href='#b'/><pattern id='b' xlink:href='#a' width='10' height='10'/></defs><rect width='50' height='50' fill='url(#a)'/>"
				+ "<blink/><image width='10' height='10' xlink:href='' transform='translate(100,0)'/><rect x='200' y='100' width='100' height='100' fill='blue'/></svg>", recorder));
			// Convert runs on a task with a 60-second limit, so a search that never ends fails the
			// test instead of hanging it.
			Assert.True(run.Wait(60000));
			string pdf = run.Result;
			Assert.Equal(2, recorder.Warnings.Count);
			PdfOutputTests.Run("pdftoppm", "-png -r 72 -singlefile " + pdf + " " + pdf);
			using (Bitmap page = new Bitmap(pdf + ".png"))
				Near(0, 0, 255, PixelAt(page, 250, 150));
		}

		[Fact]
		public void SvgImageOfAnotherDocumentIsDrawnInItsBox()
		{
			// The SVG is loaded as an image resource instead of being placed as a document, and
			// its first child page is painted into a box on a 400 by 300 page begun by hand.
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			string svg = Path.Combine(folder, "picture.svg");
			File.WriteAllText(svg, "<svg xmlns='http://www.w3.org/2000/svg' width='100' height='50'><rect width='100' height='50' fill='red'/>"
				+ "<circle cx='25' cy='25' r='20' fill='blue'/></svg>");
			global::Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string pdf = Path.Combine(folder, "page.pdf");
			Recorder recorder = new Recorder();
			using (DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 400, 300));
				object page = pages.BeginPage(null);
				App.Drawing.Document.Image picture = document.Resources.LoadImage(XmlSource.Create(svg), document);
				((App.Drawing.Document.Image.Page)picture.Children[0]).Paint(pages.ContentElement.Parent, new BoundingBox(100, 100, 300, 200), pages.ContentElement, recorder);
				// FinishPage closes the page begun above before the document is saved.
				pages.FinishPage(page);
				document.Save(pdf);
			}
			Assert.Equal(0, recorder.Warnings.Count);
			PdfOutputTests.Run("pdftoppm", "-png -r 72 -singlefile " + pdf + " " + pdf);
			using (Bitmap page = new Bitmap(pdf + ".png"))
			{
				// The box 100..300 by 100..200 is twice the 100 by 50 picture. So the circle at
				// (25,25) with r 20 lands at (150,150) with r 40 and is blue, (250,120) is on the
				// red rect, and (50,50) lies outside the box and stays white.
				Near(0, 0, 255, PixelAt(page, 150, 150));
				Near(255, 0, 0, PixelAt(page, 250, 120));
				Near(255, 255, 255, PixelAt(page, 50, 50));
			}
		}
}
}
