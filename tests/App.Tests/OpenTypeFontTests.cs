using System.IO;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Model;
using Drawing.Document.Pdf;
using Reader.Drawing;
using Xunit;

namespace App.Tests
{
	public class OpenTypeFontTests
	{
		internal const string NimbusSans = "/usr/share/fonts/opentype/urw-base35/NimbusSans-Regular.otf";

		/// <summary>
		/// A CFF-based .otf of the font folders is found, measured by its hmtx advances with glyph
		/// boxes from its charstrings, and embedded in the PDF as a CID-keyed CFF font (CID Type 0C)
		/// whose text pdftotext reads back where the measured width puts it.
		/// </summary>
		[Fact]
		public void CffFontIsMeasuredAndEmbedded()
		{
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string path = Path.GetTempFileName();
			double width;
			using (DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new FontTests.FontOptions(Path.GetDirectoryName(NimbusSans))))
			{
				PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
				object page = pages.BeginPage(null);
				bool found = false;
				IFontFace nimbus = FontTests.Resolve(document.Resources, "Nimbus Sans", 400, ref found);
				Assert.True(found);
				Assert.Equal("NimbusSans-Regular", nimbus.PostScriptName);
				GlyphBox box = nimbus.Metrics[nimbus.GetGlyphIndex('H')];
				Assert.True(box.Top > 0.7 && box.Top < 0.75, box.Top.ToString());
				nimbus.DrawText(72, 600, pages.ContentElement, "Gr\u00fc\u00dfe aus Nimbus", 20);
				width = FontTests.Measure(nimbus, "Gr\u00fc\u00dfe", 20);
				pages.FinishPage(page);
				document.Save(path);
			}
			Assert.Matches(@"\n[A-Z]{6}\+NimbusSans-Regular +CID Type 0C +Identity-H +yes +yes +yes", PdfOutputTests.Run("pdffonts", path));
			Assert.Contains("Gr\u00fc\u00dfe aus Nimbus", PdfOutputTests.Run("pdftotext", "-enc UTF-8 " + path + " -"));
			string boxes = PdfOutputTests.Run("pdftotext", "-bbox -enc UTF-8 " + path + " -");
			System.Text.RegularExpressions.Match word = System.Text.RegularExpressions.Regex.Match(boxes, "xMin=\"([0-9.]+)\" yMin=\"[0-9.]+\" xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">Gr\u00fc\u00dfe<");
			Assert.True(word.Success, boxes);
			Assert.Equal(width, double.Parse(word.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) - double.Parse(word.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
		}

		/// <summary>
		/// The CID-keyed CFF written for the PDF reads back with the CIDs asked for, .notdef at
		/// glyph 0, and the same widths and outlines as the glyphs it was cut from.
		/// </summary>
		[Fact]
		public void CidSubsetKeepsGlyphsUnderTheirCids()
		{
			FontFile file;
			using (FileStream stream = File.OpenRead(NimbusSans))
				file = new FontFile(stream);
			Font2 font = new TrueTypeReader(file).Font;
			System.Collections.SortedList glyphsByCid = new System.Collections.SortedList();
			glyphsByCid[(int)'H'] = font.GetGlyphIndex("H");
			glyphsByCid[0x20AC] = font.GetGlyphIndex("Euro");
			MemoryStream output = new MemoryStream();
			font.WriteCidFont(output, glyphsByCid);

			Font2 subset = new Font2(output.ToArray());
			Assert.True(subset.IsCidKeyed);
			Assert.Equal(3, subset.GlyphCount);
			Assert.Equal("cid72", subset.GetGlyphName(1));
			Assert.Equal("cid8364", subset.GetGlyphName(2));
			for (int i = 1; i < 3; i++)
			{
				OutlineSink original = font.Render((int)glyphsByCid.GetByIndex(i - 1)), copy = subset.Render(i);
				Assert.Equal(original.Width, copy.Width);
				Assert.Equal(original.Bounds, copy.Bounds);
				Assert.False(copy.IsEmpty);
			}
		}

		/// <summary>
		/// A CFF table cut short still lists the font by its names, but measuring a glyph reports
		/// the damage; a charstring calling a subroutine the font lacks does too.
		/// </summary>
		[Fact]
		public void DamagedCffIsReported()
		{
			byte[] bytes = File.ReadAllBytes(NimbusSans);
			// The first table record is "CFF "; its length becomes 1000 bytes.
			Assert.Equal("CFF ", System.Text.Encoding.ASCII.GetString(bytes, 12, 4));
			bytes[24] = 0; bytes[25] = 0; bytes[26] = 0x03; bytes[27] = 0xE8;
			string path = Path.GetTempFileName();
			File.WriteAllBytes(path, bytes);
			FontInfo info = new FontInfo(path);
			Assert.Equal("Nimbus Sans", info.FamilyName);
			IFontMetrics metrics = info;
			Assert.Throws<InvalidDataException>(() => metrics[info.GetGlyphIndex('H')]);

			FontFile file;
			using (FileStream stream = File.OpenRead(NimbusSans))
				file = new FontFile(stream);
			GlyphCollection glyphs = new TrueTypeReader(file).Glyphs;
			// 30000 callsubr endchar: a local subroutine past the font's few thousand.
			FontProgram program = FontProgram.Create(new MemoryStream(new byte[] { 28, 0x75, 0x30, 10, 14 }));
			Assert.IsType<CffFontProgram>(program);
			Assert.Throws<InvalidDataException>(() => program.Render(new OutlineSink(), glyphs, 0));
		}

		/// <summary>
		/// The glyph boxes and widths run from the CFF charstrings are those of the font's AFM file.
		/// </summary>
		[Fact]
		public void CharstringBoxesMatchTheAfm()
		{
			FontFile file;
			using (FileStream stream = File.OpenRead(NimbusSans))
				file = new FontFile(stream);
			Font2 font = new TrueTypeReader(file).Font;
			AfmParser afm = new AfmParser("/usr/share/fonts/type1/urw-base35/NimbusSans-Regular.afm");
			Assert.Equal(afm.FontBBox, font.FontBBox);
			int[] bounds = new int[4];
			// Straight stems, round bowls, a descender and flex-like joins.
			foreach (char c in "HOgx;&S@")
			{
				long[] box = (long[])afm.CharBoxes[(long)c];
				font.GetGlyphBounds(c, bounds);
				// The AFM rounds the curves' extremes its own way: within a unit.
				for (int i = 0; i < 4; i++)
					Assert.InRange(bounds[i], box[i] - 1, box[i] + 1);
				Assert.Equal((long)afm.CharWidths[(long)c], font.GetAdvanceWidth(font.Encoding.GetName(c)));
			}
		}
	}
}
