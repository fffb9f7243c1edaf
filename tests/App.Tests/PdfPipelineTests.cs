using System.Diagnostics;
using System.Drawing;
using System.IO;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Drawing.Document.Pdf;
using Reader.Drawing;
using Reader.Drawing.Colors;
using Xunit;

namespace App.Tests
{
	/// <summary>
	/// The whole path from PageFactory to the PDF file. It joins the test build with the font layer
	/// (XpsDrawingContext needs FontConfiguration), see tests/App.Tests/App.Tests.csproj.
	/// </summary>
	public class PdfPipelineTests
	{
		/// <summary>
		/// Draws two pages the way loaders do: through PageFactory and the page's DrawingContext.
		/// </summary>
		internal static DocumentModel DrawTwoPages()
		{
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new Core.Legacy.ConversionOptions());
			PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));

			object first = pages.BeginPage(null);
			DrawingContext c = pages.ContentElement;
			c.Save().SetFillColor(new RgbColor(1, 0, 0)).AddRectangle(50, 700, 200, 100).PaintPath(PageOptions2.Selectable);
			c.SetStrokeColor(new RgbColor(0, 0, 1)).SetLineWidth(3).MoveTo(50, 650).LineTo(300, 650).CurveTo(350, 600, 400, 700, 450, 650).PaintPath(PageOptions2.Printable);
			c.Circle(300, 400, 80).PaintPath(PageOptions2.Hidden);
			c.SetFillColor(new RgbColor(0, 0.5, 0)).Rectangle(new BoundingBox(200, 300, 400, 500)).PaintPath(PageOptions2.Selectable).Restore();
			using (Bitmap bitmap = new Bitmap(4, 4))
			{
				bitmap.SetPixel(0, 0, Color.Yellow);
				c.DrawImage(bitmap, new BoundingBox(50, 50, 150, 150));
			}
			pages.Output.Pages.Add(pages.CreateUriElement(new BoundingBox(50, 700, 250, 800), "http://example.com/"));
			pages.Output.Pages.Add(pages.CreateIdElement(new BoundingBox(50, 50, 150, 150), "target"));
			pages.FinishPage(first);

			object second = pages.BeginPage(new BoundingBox(0, 0, 300, 400));
			pages.ContentElement.SetFillColor(new RgbColor(0, 0, 0)).AddCircle(150, 200, 50).PaintPath(PageOptions2.Selectable | PageOptions2.Printable);
			pages.RegisterPosition("target", new BoundingBox(10, 300, 100, 350));
			pages.FinishPage(second);
			return document;
		}

		[Fact]
		public void PagesDrawnThroughPageFactoryMakeACheckedPdf()
		{
			string path = Path.GetTempFileName();
			using (DocumentModel document = DrawTwoPages())
				document.Save(path);
			string check = PdfOutputTests.Run("qpdf", "--check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
			Assert.DoesNotContain("WARNING", check);
			string info = PdfOutputTests.Run("pdfinfo", "-f 1 -l 2 " + path);
			Assert.Contains("Pages:           2", info);
			Assert.Matches("Page +1 size: +595 x 842 pts", info);
			Assert.Matches("Page +2 size: +300 x 400 pts", info);
			string plain = path + ".qdf";
			PdfOutputTests.Run("qpdf", "--qdf --object-streams=disable " + path + " " + plain);
			string text = File.ReadAllText(plain);
			Assert.Contains("/URI (http://example.com/)", text);
			Assert.Contains("/Dest (target)", text);
			Assert.Matches("2 \\[ XYZ +10 +350 +null +\\] \"target\"", PdfOutputTests.Run("pdfinfo", "-dests " + path));
			Assert.Contains("/Subtype /Image", text);
			Assert.Contains("\nW\n", text);
		}

		[Fact]
		public void UserPasswordAndRightsAreEnforced()
		{
			string path = Path.GetTempFileName();
			DocumentInfo security = new DocumentInfo(PermissionFlags.Print);
			security.UserPassword = "user";
			security.OwnerPassword = "owner";
			using (DocumentModel document = DrawTwoPages())
				document.Save(path, security, false);
			Assert.Contains("invalid password", PdfOutputTests.Run("qpdf", "--check " + path));
			string check = PdfOutputTests.Run("qpdf", "--password=user --check " + path);
			Assert.True(check.StartsWith("exit 0"), check);
			string info = PdfOutputTests.Run("pdfinfo", "-upw user " + path);
			Assert.Contains("Pages:           2", info);
			Assert.Contains("print:yes copy:no change:no addNotes:no", info);
		}
	}
}
