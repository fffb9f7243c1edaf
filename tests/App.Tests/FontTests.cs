using System.Collections;
using System.IO;
using App.Core;
using App.Drawing.Charting;
using App.Drawing.Document;
using App.Drawing.Document.Loaders;
using App.Drawing.FontSettings;
using App.Drawing.Surfaces;
using App.Model;
using Drawing.Document.Pdf;
using Reader.Drawing;
using Xunit;

namespace App.Tests
{
	public class FontTests
	{
		internal const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		/// <summary>
		/// Settings whose "font" group searches one folder, by default the DejaVu folder.
		/// </summary>
		internal class FontOptions : ConfigNode
		{
			public FontConfiguration Fonts = new FontConfiguration();
			public FontOptions() : this(Path.GetDirectoryName(DejaVuSans))
			{
			}
			public FontOptions(string folder)
			{
				FontFolders.FolderList folders = new FontFolders.FolderList();
				folders.Add(folder);
				Fonts.Folders = folders;
			}
			public override ConfigNode GetChild(string name) { return name == "font" ? Fonts : null; }
			protected override void Load(ConfigElement element) { }
			protected override void Save(ConfigElement element) { }
		}

		internal static IFontFace Resolve(XpsDrawingContext context, string family, ushort weight, ref bool found)
		{
			IFontDescriptor request = new FontInstance(new FontFamily[] { FontFamily.Create(family) }, App.Drawing.Charting.FontStyle.Normal, weight, 100f);
			return context.ResolveElement(request, 'W', false, ref found);
		}

		internal static double Measure(IFontFace face, string text, double size)
		{
			double width = 0;
			foreach (char c in text)
				width += face.Metrics[face.GetGlyphIndex(c)].Width * size;
			return width;
		}

		/// <summary>
		/// Font requests are answered from the font settings: a standard font measured with its AFM
		/// widths, and a TrueType file of the font folders measured with its hmtx advances.
		/// </summary>
		[Fact]
		public void FontsAreFoundThroughTheSettingsAndMeasured()
		{
			XpsDrawingContext context = new XpsDrawingContext((DrawingHost)null, new Recorder(), new FontOptions());
			bool found = false;
			IFontFace helvetica = Resolve(context, "Helvetica", 400, ref found);
			Assert.True(found);
			Assert.Equal("Helvetica", helvetica.PostScriptName);
			Assert.False(helvetica.IsEmbedded);
			// H 722, e 556, l 222, l 222, o 556 per 1000 em.
			Assert.Equal(22.78, Measure(helvetica, "Hello", 10), 6);
			Assert.Equal("Helvetica-Bold", Resolve(context, "Helvetica", 700, ref found).PostScriptName);

			IFontFace dejaVu = Resolve(context, "DejaVu Sans", 400, ref found);
			Assert.True(found);
			Assert.Equal("DejaVuSans", dejaVu.PostScriptName);
			Assert.True(dejaVu.IsEmbedded && dejaVu.IsSubset);
			FontInfo info = new FontInfo(DejaVuSans);
			double advances = 0;
			foreach (char c in "Hello")
				advances += info.GetAdvanceWidth(info.GetGlyphIndex(c));
			Assert.Equal(advances / info.UnitsPerEm * 12, Measure(dejaVu, "Hello", 12), 6);
			Assert.Equal("DejaVuSans-Bold", Resolve(context, "DejaVu Sans", 700, ref found).PostScriptName);
		}

		/// <summary>
		/// Text drawn through a page's DrawingContext in Helvetica (standard, not embedded) and
		/// DejaVu Sans (TrueType, embedded as a subset) comes out of the PDF as it went in, and
		/// pdftotext places a word as wide as its glyph advances.
		/// </summary>
		[Fact]
		public void TextIsWrittenToPdfInAStandardAndAnEmbeddedFont()
		{
			DocumentPipeline.Register(new PdfDocumentHandler());
			DocumentPipeline.ReloadFilters();
			string path = Path.GetTempFileName();
			double width;
			using (DocumentModel document = DocumentPipeline.Create("pdf", new Recorder(), new FontOptions()))
			{
				PageBase pages = new PageFactory(document, new BoundingBox(0, 0, 595, 842));
				object page = pages.BeginPage(null);
				bool found = false;
				IFontFace helvetica = Resolve(document.Resources, "Helvetica", 400, ref found);
				IFontFace dejaVu = Resolve(document.Resources, "DejaVu Sans", 400, ref found);
				helvetica.DrawText(72, 700, pages.ContentElement, "Hello (Helvetica) caf\u00e9", 20);
				dejaVu.DrawText(72, 600, pages.ContentElement, "Gr\u00fc\u00dfe \u03a9 DejaVu", 20);
				width = Measure(dejaVu, "Gr\u00fc\u00dfe", 20);
				pages.FinishPage(page);
				document.Save(path);
			}
			string fonts = PdfOutputTests.Run("pdffonts", path);
			Assert.Matches(@"\nHelvetica +Type 1 +WinAnsi +no +no", fonts);
			Assert.Matches(@"\n[A-Z]{6}\+DejaVuSans +CID TrueType +Identity-H +yes +yes +yes", fonts);
			string text = PdfOutputTests.Run("pdftotext", "-enc UTF-8 " + path + " -");
			Assert.Contains("Hello (Helvetica) caf\u00e9", text);
			Assert.Contains("Gr\u00fc\u00dfe \u03a9 DejaVu", text);
			string boxes = PdfOutputTests.Run("pdftotext", "-bbox -enc UTF-8 " + path + " -");
			System.Text.RegularExpressions.Match word = System.Text.RegularExpressions.Regex.Match(boxes, "xMin=\"([0-9.]+)\" yMin=\"[0-9.]+\" xMax=\"([0-9.]+)\" yMax=\"[0-9.]+\">Gr\u00fc\u00dfe<");
			Assert.True(word.Success, boxes);
			Assert.Equal(width, double.Parse(word.Groups[2].Value, System.Globalization.CultureInfo.InvariantCulture) - double.Parse(word.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture), 1);
		}

		/// <summary>
		/// A weight the family lacks is made up by a DecoratedFont over its regular face, which keeps
		/// the face's vertical metrics and writes stroked glyphs.
		/// </summary>
		[Fact]
		public void MissingBoldIsMadeUpFromTheRegularFace()
		{
			XpsDrawingContext context = new XpsDrawingContext((DrawingHost)null, new Recorder(), new FontOptions());
			bool found = false;
			IFontFace face = Resolve(context, "Symbol", 700, ref found);
			DecoratedFont bold = Assert.IsType<DecoratedFont>(face);
			Assert.Equal("Symbol", bold.Parent.PostScriptName);
			Assert.Equal(700, bold.Weight);
			Assert.Equal(bold.Parent.Metrics.GetWidth(true), bold.Metrics.GetWidth(true), 6);
			Assert.Equal(bold.Parent.Metrics[bold.GetGlyphIndex('a')].Width, bold.Metrics[bold.GetGlyphIndex('a')].Width, 6);
		}

		/// <summary>
		/// A family that is not installed falls back to the default family of the font settings
		/// (Times), and the recorder gets a warning.
		/// </summary>
		[Fact]
		public void MissingFontFallsBackToTheDefaultFamilyWithAWarning()
		{
			Recorder recorder = new Recorder();
			string warning = "";
			recorder.Warnings.ReportAdded += (message, source, data, level) => warning += message;
			XpsDrawingContext context = new XpsDrawingContext((DrawingHost)null, recorder, new FontOptions());
			bool found = true;
			IFontFace face = Resolve(context, "No Such Font", 400, ref found);
			Assert.False(found);
			Assert.Equal("Times-Roman", face.PostScriptName);
			Assert.Contains("No Such Font", warning);
		}

		/// <summary>
		/// A cmap written by TableSet (format 4 runs with falling and rising deltas, format 6) reads
		/// back to the same map.
		/// </summary>
		[Fact]
		public void CharacterMapsSurviveWritingAndReading()
		{
			FontTable unicode = new FontTable();
			unicode.PlatformId = 3;
			unicode.EncodingId = 1;
			int[] codes = { 32, 65, 66, 67, 0x20AC, 0x20AD, 0xFFFE };
			int[] glyphs = { 3, 36, 37, 500, 2, 1, 7 };
			for (int i = 0; i < codes.Length; i++)
				unicode.Map(codes[i], glyphs[i]);
			FontTable mac = new FontTable();
			mac.PlatformId = 1;
			mac.Format = 6;
			mac.Map(65, 36);
			mac.Map(70, 41);
			TableSet set = new TableSet();
			set.AddEntry(unicode);
			set.AddEntry(mac);
			MemoryStream stream = new MemoryStream();
			set.Save(stream);

			TableSet read = new TableSet(stream);
			FontTable first = read.GetEntry(0), second = read.GetEntry(1);
			Assert.Equal(1, first.PlatformId);
			Assert.Equal(41, first.GetGlyphIndex(70));
			Assert.Equal(0, first.GetGlyphIndex(66));
			Assert.Equal(4, second.Format);
			for (int i = 0; i < codes.Length; i++)
				Assert.Equal(glyphs[i], second.GetGlyphIndex(codes[i]));
			Assert.Equal(0, second.GetGlyphIndex(68));
		}

		/// <summary>
		/// A subset keeps the outlines of the used glyphs (and of composite parts) and the glyph
		/// numbering, and the file written is a valid sfnt: whole-file checksum 0xB1B0AFBA.
		/// </summary>
		[Fact]
		public void SubsetKeepsUsedOutlinesOnly()
		{
			FontFile file;
			using (FileStream stream = File.OpenRead(DejaVuSans))
				file = new FontFile(stream);
			FontTable cmap = null;
			foreach (FontTable table in file.CMaps)
				if (table.PlatformId == 3 && table.EncodingId == 1) cmap = table;
			int a = cmap.GetGlyphIndex('A'), b = cmap.GetGlyphIndex('B'), aGrave = cmap.GetGlyphIndex(0xC0);
			int count = file.GlyphCount, glyf = file.GetTableData("glyf").Length;
			Hashtable used = new Hashtable();
			used[aGrave] = aGrave;
			file.LimitGlyphsToGlyphs(used);
			MemoryStream output = new MemoryStream();
			file.Save(output);

			FontFile subset = new FontFile(output);
			int[] offsets = subset.GetGlyphOffsets();
			Assert.Equal(count, subset.GlyphCount);
			Assert.True(offsets[aGrave + 1] > offsets[aGrave]);
			Assert.True(offsets[a + 1] > offsets[a]);
			Assert.Equal(offsets[b], offsets[b + 1]);
			Assert.True(subset.GetTableData("glyf").Length < glyf / 100);
			byte[] bytes = output.ToArray();
			uint sum = 0;
			for (int i = 0; i < bytes.Length; i += 4)
				sum += (uint)(bytes[i] << 24 | bytes[i + 1] << 16 | bytes[i + 2] << 8 | bytes[i + 3]);
			Assert.Equal(0xB1B0AFBAu, sum);
		}
	}
}
