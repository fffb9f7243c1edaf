using System.IO;
using App.Core;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using Xunit;

namespace App.Tests
{
	public class FoObjectsTests
	{
		private const string Head = "<?xml version=\"1.0\"?>\n<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">"
			+ "<fo:layout-master-set><fo:simple-page-master master-name=\"p\" page-width=\"300pt\" page-height=\"400pt\" margin=\"20pt\">"
			+ "<fo:region-body/></fo:simple-page-master></fo:layout-master-set>";

		/// <summary>
		/// Formats the FO document through the registry's XSL-FO loader into a PDF; gives its path.
		/// </summary>
		private static string Format(string name, string fo, Recorder recorder)
		{
			string path = Path.Combine(Path.GetTempPath(), name + ".fo");
			File.WriteAllText(path, fo);
			Conversion.Html.Bootstrap.Initialize();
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

		private static string Cell(string color, string padding)
		{
			return "<fo:table-cell border=\"1pt solid black\" background-color=\"" + color + "\" padding=\"" + padding + "\"><fo:block/></fo:table-cell>";
		}

		[Fact]
		public void EveryObjectFormats()
		{
			string dir = Path.GetTempPath();
			string png = Path.Combine(dir, "fo-objects.png");
			using(System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(40, 20))
			{
				using(System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
					g.Clear(System.Drawing.Color.Green);
				bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
			}
			string rows = "";
			for(int i = 0; i < 8; i++)
				rows += "<fo:table-row>" + Cell("#ffcccc", "10pt") + Cell("#ccffcc", "10pt") + "</fo:table-row>";
			string fo = Head + "<fo:bookmark-tree><fo:bookmark internal-destination=\"ch2\"><fo:bookmark-title>Chapter 2</fo:bookmark-title></fo:bookmark></fo:bookmark-tree>"
				+ "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\">"
				+ "<fo:block>Chapter 2<fo:leader leader-pattern=\"dots\"/><fo:page-number-citation ref-id=\"ch2\"/></fo:block>"
				+ "<fo:block><fo:page-number-citation ref-id=\"nowhere\"/></fo:block>"
				+ "<fo:block><fo:leader leader-pattern=\"rule\" leader-length=\"100pt\" rule-thickness=\"2pt\" color=\"blue\"/></fo:block>"
				+ "<fo:block><fo:basic-link internal-destination=\"ch2\"><fo:external-graphic src=\"url('fo-objects.png')\" content-width=\"80pt\"/></fo:basic-link></fo:block>"
				+ "<fo:block><fo:basic-link external-destination=\"url('http://example.com/')\"><fo:instream-foreign-object>"
				+ "<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"60\" height=\"30\"><rect width=\"60\" height=\"30\" fill=\"orange\"/></svg>"
				+ "</fo:instream-foreign-object></fo:basic-link></fo:block>"
				+ "<fo:block><fo:external-graphic src=\"missing.png\"/></fo:block>"
				+ "<fo:block>Text<fo:footnote><fo:inline>1</fo:inline><fo:footnote-body><fo:block background-color=\"silver\" padding=\"6pt\"/></fo:footnote-body></fo:footnote></fo:block>"
				+ "<fo:table><fo:table-header><fo:table-row>" + Cell("gray", "5pt") + Cell("gray", "5pt") + "</fo:table-row></fo:table-header><fo:table-body>" + rows + "</fo:table-body></fo:table>"
				+ "<fo:block id=\"ch2\" break-before=\"page\" background-color=\"aqua\" padding=\"10pt\"/>"
				+ "</fo:flow></fo:page-sequence></fo:root>";
			Recorder recorder = new Recorder();
			string pdf = Format("fo-every", fo, recorder);
			foreach(Warning w in recorder.Warnings)
				System.Console.WriteLine(w.ToString());
		}

		[Fact]
		public void TablesListsAndContainersFormatIntoPages()
		{
			string rows = "";
			for(int i = 0; i < 6; i++)
				rows += "<fo:table-row>" + Cell("#ffcccc", "20pt") + Cell("#ccffcc", "10pt") + Cell("#ccccff", "5pt") + "</fo:table-row>";
			string fo = Head + "<fo:bookmark-tree><fo:bookmark internal-destination=\"t\"><fo:bookmark-title>The  table</fo:bookmark-title>"
				+ "<fo:bookmark external-destination=\"url('http://example.com/')\"><fo:bookmark-title>Site</fo:bookmark-title></fo:bookmark></fo:bookmark></fo:bookmark-tree>"
				+ "<fo:page-sequence master-reference=\"p\"><fo:flow flow-name=\"xsl-region-body\">"
				+ "<fo:list-block provisional-distance-between-starts=\"40pt\" space-after=\"10pt\"><fo:list-item space-after=\"4pt\">"
				+ "<fo:list-item-label end-indent=\"label-end()\"><fo:block background-color=\"red\" padding=\"5pt\"/></fo:list-item-label>"
				+ "<fo:list-item-body start-indent=\"body-start()\"><fo:block background-color=\"blue\" padding=\"10pt\"/></fo:list-item-body></fo:list-item>"
				+ "<fo:list-item><fo:list-item-label><fo:block background-color=\"red\" padding=\"5pt\"/></fo:list-item-label>"
				+ "<fo:list-item-body><fo:block background-color=\"blue\" padding=\"10pt\"/></fo:list-item-body></fo:list-item></fo:list-block>"
				+ "<fo:table id=\"t\" border=\"2pt solid green\" border-collapse=\"separate\" border-separation=\"3pt\"><fo:table-column column-width=\"60pt\"/>"
				+ "<fo:table-column column-width=\"proportional-column-width(1)\"/><fo:table-column column-width=\"proportional-column-width(2)\"/>"
				+ "<fo:table-header><fo:table-row>" + Cell("gray", "8pt") + Cell("gray", "8pt") + Cell("gray", "8pt") + "</fo:table-row></fo:table-header>"
				+ "<fo:table-body>" + rows + "<fo:table-row><fo:table-cell number-columns-spanned=\"2\" number-rows-spanned=\"2\" border=\"1pt solid black\" background-color=\"yellow\" padding=\"30pt\"><fo:block/></fo:table-cell>"
				+ Cell("orange", "5pt") + "</fo:table-row><fo:table-row>" + Cell("orange", "5pt") + "</fo:table-row></fo:table-body></fo:table>"
				+ "<fo:block-container absolute-position=\"absolute\" top=\"300pt\" left=\"200pt\" width=\"40pt\" height=\"40pt\" background-color=\"purple\"><fo:block/></fo:block-container>"
				+ "</fo:flow></fo:page-sequence></fo:root>";
			Recorder recorder = new Recorder();
			string pdf = Format("fo-objects", fo, recorder);
			string info = PdfOutputTests.Run("pdfinfo", pdf);
			foreach(Warning w in recorder.Warnings)
				System.Console.WriteLine(w.ToString());
			Assert.Contains("Pages:           2", info);
		}
	}
}
