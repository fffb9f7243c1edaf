using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.Document.Loaders.Images;
using Drawing.Document.Pdf;
using Reader.Drawing;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// Images loaded through the registry as Bootstrap fills it, and drawn on a PDF page as the
	/// layout code places them (BackgroundPainter: a box in page coordinates, y up).
	/// </summary>
	public class ImageLoaderTests
	{
		static string dir = Path.Combine(Path.GetTempPath(), "imageloader-" + Guid.NewGuid().ToString("N"));

		static ImageLoaderTests()
		{
			Directory.CreateDirectory(dir);
		}

		/// <summary>
		/// Loads each file and draws it at its own size down the page; returns the PDF path.
		/// </summary>
		static string DrawImages(ArrayList warnings, out ArrayList images, params string[] files)
		{
			global::Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			Recorder recorder = new Recorder();
			recorder.Warnings.ReportAdded += delegate(string message, string source, string data, double level) { warnings.Add(message); };
			DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions());
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
			object page = pages.BeginPage(null);
			DrawingContext c = pages.ContentElement;
			images = new ArrayList();
			double top = 800;
			foreach (string file in files)
			{
				App.Drawing.Document.Image image = ImageLoaderRegistry.Instance.LoadImage(XmlSource.Create(file), document);
				images.Add(image);
				App.Drawing.Document.Image.Page first = image[0];
				double w = first.Origin.Width, h = first.Origin.Height;
				first.Paint(c.Parent, new BoundingBox(50, top - h, 50 + w, top), c, recorder);
				top -= h + 20;
			}
			pages.FinishPage(page);
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".pdf");
			document.Save(path);
			return path;
		}

		static void WriteInt(Stream s, int value)
		{
			s.Write(BitConverter.GetBytes(value), 0, 4);
		}

		/// <summary>
		/// A DOS-EPS file: the 30-byte binary header, the PostScript section and a TIFF preview.
		/// </summary>
		internal static string DosEps()
		{
			byte[] ps = Encoding.ASCII.GetBytes("%!PS-Adobe-3.0 EPSF-3.0\n%%BoundingBox: 0 0 144 72\n%%EndComments\n0 0 1 setrgbcolor 0 0 144 72 rectfill\n");
			MemoryStream tiff = new MemoryStream();
			using (Bitmap bitmap = new Bitmap(40, 20))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.Blue);
					g.FillRectangle(Brushes.Red, 0, 0, 40, 10);
				}
				bitmap.Save(tiff, ImageFormat.Tiff);
			}
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".eps");
			using (FileStream fs = File.Create(path))
			{
				fs.Write(new byte[] { 0xC5, 0xD0, 0xD3, 0xC6 }, 0, 4);
				WriteInt(fs, 30);
				WriteInt(fs, ps.Length);
				WriteInt(fs, 0);
				WriteInt(fs, 0);
				WriteInt(fs, 30 + ps.Length);
				WriteInt(fs, (int)tiff.Length);
				fs.Write(new byte[] { 0xFF, 0xFF }, 0, 2);
				fs.Write(ps, 0, ps.Length);
				tiff.WriteTo(fs);
			}
			return path;
		}

		/// <summary>
		/// A placeable WMF of 2 by 1 inches (96 units an inch), a green rectangle over its window,
		/// gzip-compressed. It sets no map mode: its box is mapped onto the box it is drawn in.
		/// </summary>
		internal static string Wmz()
		{
			short[] words = {
				// placeable header: key, handle, box 0 0 192 96, 96 units an inch, reserved, checksum
				unchecked((short)0xCDD7), unchecked((short)0x9AC6), 0, 0, 0, 192, 96, 96, 0, 0, 0,
				// header: type, size, version, file size (words), objects, largest record, members
				1, 9, 0x300, 40, 0, 1, 7, 0, 0,
				// window origin and extent
				5, 0, 0x020B, 0, 0,
				5, 0, 0x020C, 96, 192,
				7, 0, 0x02FC, 0, unchecked((short)0xFF00), 0, 0,
				4, 0, 0x012D, 0,
				7, 0, 0x041B, 96, 192, 0, 0,
				3, 0, 0 };
			short sum = 0;
			for (int i = 0; i < 10; i++)
				sum ^= words[i];
			words[10] = sum;
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".wmz");
			using (FileStream fs = File.Create(path))
			using (GZipStream gz = new GZipStream(fs, CompressionMode.Compress))
				foreach (short w in words)
					gz.Write(BitConverter.GetBytes(w), 0, 2);
			return path;
		}

		/// <summary>
		/// A group of 300 by 200 points with a coordinate space of 3000 by 2000 from 1000,1000: a
		/// rect, an oval, a shape of a shape type whose adjust value its path reads, a path with
		/// fill and stroke colours whose formula reads an adjust value it lacks, and a group with
		/// its own coordinate space.
		/// </summary>
		internal static string Vml()
		{
			string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".vml");
			File.WriteAllText(path, @"<v:group xmlns:v=""urn:schemas-microsoft-com:vml"" style=""width:300pt;height:200pt"" coordorigin=""1000,1000"" coordsize=""3000,2000"">
  <v:rect style=""position:absolute;left:1100;top:1100;width:800;height:600"" fillcolor=""red"" strokecolor=""blue"" strokeweight=""2pt""/>
  <v:oval style=""position:absolute;left:2000;top:1100;width:800;height:600"" fillcolor=""#00ff00"" stroked=""f""/>
  <v:shapetype id=""tri"" coordsize=""21600,21600"" adj=""10800"" path=""m@0,0l21600,21600,0,21600xe"">
    <v:formulas><v:f eqn=""val #0""/></v:formulas>
  </v:shapetype>
  <v:shape type=""#tri"" adj=""21600"" style=""position:absolute;left:2900;top:1100;width:1000;height:800"" fillcolor=""yellow""/>
  <v:shape type=""#tri"" style=""position:absolute;left:3100;top:2000;width:800;height:800"" fillcolor=""black"" stroked=""f"">
    <v:formulas><v:f eqn=""val 0""/></v:formulas>
  </v:shape>
  <v:shape path=""m@0,0l1000,500,0,1000xe"" style=""position:absolute;left:1100;top:2000;width:800;height:800"" fillcolor=""fuchsia"" strokecolor=""navy"" strokeweight=""3pt"">
    <v:formulas><v:f eqn=""val #0""/></v:formulas>
  </v:shape>
  <v:group style=""position:absolute;left:2000;top:2000;width:1000;height:900"" coordorigin=""100,100"" coordsize=""100,100"">
    <v:rect style=""position:absolute;left:100;top:100;width:50;height:50"" fillcolor=""aqua"" stroked=""f""/>
    <v:rect style=""position:absolute;left:150;top:150;width:50;height:50"" fillcolor=""black"" stroked=""f""/>
  </v:group>
</v:group>");
			return path;
		}

		[Fact]
		public void VmlShapesAreDrawnInTheirColours()
		{
			ArrayList warnings = new ArrayList(), images;
			string pdf = DrawImages(warnings, out images, Vml());
			Assert.Equal("VmlDocumentImage", images[0].GetType().Name);
			Assert.Equal(300, ((App.Drawing.Document.Image)images[0])[0].Origin.Width);
			Assert.Equal(200, ((App.Drawing.Document.Image)images[0])[0].Origin.Height);
			Assert.Empty(warnings);
			string png = pdf + "-page";
			PdfOutputTests.Run("pdftoppm", "-r 72 -png -singlefile " + pdf + " " + png);
			using (Bitmap page = new Bitmap(png + ".png"))
			{
				// The drawing's top left corner is at 50, 42 from the page's top left.
				Assert.Equal(Color.FromArgb(255, 0, 0), page.GetPixel(100, 82));
				Assert.Equal(Color.FromArgb(0, 0, 255), page.GetPixel(60, 82));
				Assert.Equal(Color.FromArgb(0, 255, 0), page.GetPixel(190, 82));
				// The adjust value puts the triangle's tip over its right corner.
				Assert.Equal(Color.FromArgb(255, 255, 0), page.GetPixel(330, 122));
				Assert.Equal(Color.FromArgb(255, 255, 255), page.GetPixel(250, 62));
				// A shape's own formula puts the tip of its type's triangle at the left.
				Assert.Equal(Color.FromArgb(0, 0, 0), page.GetPixel(268, 166));
				Assert.Equal(Color.FromArgb(255, 0, 255), page.GetPixel(80, 182));
				Assert.Equal(Color.FromArgb(0, 255, 255), page.GetPixel(175, 164));
				Assert.Equal(Color.FromArgb(0, 0, 0), page.GetPixel(225, 209));
			}
		}

		[Fact]
		public void DosEpsIsDrawnByItsTiffPreviewAtItsBoundingBox()
		{
			ArrayList warnings = new ArrayList(), images;
			string pdf = DrawImages(warnings, out images, DosEps());
			Assert.IsType<PreviewImage>(images[0]);
			Assert.Equal(144, ((App.Drawing.Document.Image)images[0])[0].Origin.Width);
			Assert.Equal(72, ((App.Drawing.Document.Image)images[0])[0].Origin.Height);
			string list = PdfOutputTests.Run("pdfimages", "-list " + pdf);
			Assert.Matches("\\s40\\s+20\\s+rgb", list);
			Assert.Empty(warnings);
		}

		[Fact]
		public void WmzIsUnpackedAndDrawn()
		{
			ArrayList warnings = new ArrayList(), images;
			string pdf = DrawImages(warnings, out images, Wmz());
			Assert.IsType<PreviewImage>(images[0]);
			Assert.Equal(144, Math.Round(((App.Drawing.Document.Image)images[0])[0].Origin.Width));
			Assert.Contains("image", PdfOutputTests.Run("pdfimages", "-list " + pdf));
		}

		/// <summary>
		/// An FO document through the program's loader path, with external-graphics of each kind:
		/// each drawn at its place and size, the placeholders of a plain PostScript file and a
		/// missing file with their warnings.
		/// </summary>
		[Fact]
		public void FoDocumentWithEachKindOfImageFormatsToPdf()
		{
			string jpeg = Path.Combine(dir, "fo-photo.jpg"), png = Path.Combine(dir, "fo-photo.png"), ps = Path.Combine(dir, "fo-plain.ps");
			using (Bitmap bitmap = new Bitmap(60, 30))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
					g.Clear(Color.Orange);
				bitmap.Save(jpeg, ImageFormat.Jpeg);
				bitmap.Save(png, ImageFormat.Png);
			}
			File.WriteAllText(ps, "%!PS-Adobe-3.0\n%%BoundingBox: 0 0 100 100\n%%EndComments\nshowpage\n");
			string flow = "";
			foreach (string file in new string[] { DosEps(), Wmz(), Vml(), png, jpeg, ps, Path.Combine(dir, "none.png") })
				flow += "<fo:block><fo:external-graphic src=\"url('" + new Uri(file).AbsoluteUri + "')\"/></fo:block>";
			string fo = Path.Combine(dir, "images.fo"), pdf = Path.Combine(dir, "images.pdf");
			File.WriteAllText(fo, "<fo:root xmlns:fo='http://www.w3.org/1999/XSL/Format'><fo:layout-master-set><fo:simple-page-master master-name='p' page-width='595pt' page-height='842pt' margin='20pt'>"
				+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set><fo:page-sequence master-reference='p'><fo:flow flow-name='xsl-region-body'>" + flow + "</fo:flow></fo:page-sequence></fo:root>");
			global::Conversion.Html.Bootstrap.Initialize();
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			Recorder recorder = new Recorder();
			using (DocumentModel document = DocumentPipeline.Create("pdf", recorder, new global::Core.Legacy.ConversionOptions()))
			{
				document.Place(XmlSource.Create(fo), new PageFactory(document, null));
				document.Save(pdf);
			}
			Assert.Matches("image +40 +20 +rgb[^\\n]+\\n[^\\n]+image +192 +96 +rgb[^\\n]+\\n[^\\n]+image +60 +30 +rgb[^\\n]+\\n[^\\n]+image +60 +30 ", PdfOutputTests.Run("pdfimages", "-list " + pdf));
			// Down the page from its top (822): the EPS and the WMZ 144 by 72, the VML 300 by 200,
			// the PNG at 96 dpi, the JPEG at 72, the two placeholders 100 points square.
			string plain = pdf + ".qdf";
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + pdf + " " + plain);
			Assert.Matches("144 0 0 72 20 750 cm[^$]+144 0 0 72 20 678 cm[^$]+1 0 0 1 20 478 cm[^$]+45 0 0 22.5 20 455.5 cm[^$]+60 0 0 30 20 425.5 cm[^$]+20 325.5 100 100 re[^$]+20 225.5 100 100 re", File.ReadAllText(plain));
			PdfOutputTests.Run("pdftoppm", "-r 72 -png -singlefile " + pdf + " " + pdf);
			using (Bitmap page = new Bitmap(pdf + ".png"))
			{
				Assert.Equal(Color.FromArgb(0, 0, 255), page.GetPixel(90, 60));
				Assert.Equal(Color.FromArgb(0, 255, 0), page.GetPixel(90, 130));
				Assert.Equal(Color.FromArgb(255, 0, 0), page.GetPixel(70, 200));
				Assert.Equal(Color.FromArgb(255, 0, 255), page.GetPixel(50, 300));
			}
			string warnings = "";
			foreach (object warning in recorder.Warnings)
				warnings += warning + "\n";
			Assert.Contains("Cannot open image. File is incorrect or has unsupported format.", warnings);
			Assert.Contains("File none.png not found.", warnings);
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(warnings, "a placeholder stands in its place").Count);
		}

		[Fact]
		public void PostScriptWithoutPreviewAndMissingFileGivePlaceholderAndWarning()
		{
			string ps = Path.Combine(dir, "plain.ps");
			File.WriteAllText(ps, "%!PS-Adobe-3.0\n%%BoundingBox: 0 0 100 100\n%%EndComments\nshowpage\n");
			ArrayList warnings = new ArrayList(), images;
			DrawImages(warnings, out images, ps, Path.Combine(dir, "missing.png"));
			Assert.IsType<PlaceholderImage>(images[0]);
			Assert.IsType<PlaceholderImage>(images[1]);
			Assert.Contains("Cannot open image. File is incorrect or has unsupported format.", (string[])warnings.ToArray(typeof(string)));
			Assert.Contains("File missing.png not found.", (string[])warnings.ToArray(typeof(string)));
		}
	}
}
