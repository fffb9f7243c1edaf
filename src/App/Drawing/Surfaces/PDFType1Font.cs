/*
 * Supplies metrics and font-info objects for the fourteen built-in Type 1 fonts named in
 * fontNames. A GlyphCategory is chosen, and its integer value indexes the parallel static tables.
 * Type1FontInfo wraps a non-embedded PdfFont for comparison and lookup. Type1FontMetrics sets
 * fixed per-category proportions in its constructor, then Load builds GlyphBox entries from the
 * shared DrawingSurface width and bounds tables and reads kerning pairs from an embedded resource.
 * All sizes are fractions of the em, so table values in thousandths are divided by 1000.
 */
using System;
using App.Drawing.Charting;

namespace App.Drawing.Surfaces
{
	/// <summary>
	/// Every font property of this info object comes from the PdfFont built in the constructor, so
	/// it always reports itself as not embedded.
	/// </summary>
	internal class Type1FontInfo : App.Drawing.FontSettings.FilterArgs
	{
		public Type1FontInfo(GlyphCategory fontKind, App.Drawing.FontSettings.PseudoFontSettings settings)
			: base(settings, false) {
			font = new PdfFont(fontKind, true);
			kind = fontKind;
		}
		public override bool IsEmbedded {
			get { return false; }
		}

		public override int CompareTo(App.Drawing.FontSettings.FilterArgs Info) {
			// A LicenseManager argument always sorts after this object. Any other argument is cast
			// to Type1FontInfo and ordered by comparing the integer value of font.Name with that
			// argument's category.
			if (Info is App.Model.LicenseManager) return -1;
			Type1FontInfo info = Info as Type1FontInfo;
			return ((int)font.Name).CompareTo((int)info.Name);
		}

		public GlyphCategory Name {
			get { return kind; }
		}
		public override int FormatVersion {
			get { return 1; }
		}
		public override string Path {
			get { return "PDFType1Font : " + font.Name; }
		}

		public override string FontFamily {
			get { return font.PostScriptName; }
		}
		public override float CapHeight {
			get { return font.Ascent; }
		}
		public override System.Collections.IDictionary Properties {
			get { return font.Glyphs; }
		}
		public override ushort Flags {
			get { return font.Weight; }
		}
		public override System.Drawing.FontStyle Style {
			get { return font.Style; }
		}

		public override IFontFace GetFontFile(bool vertical) {
			return font;
		}

		private PdfFont font;
		private GlyphCategory kind;
	}

	/// <summary>
	/// Holds em-relative metrics for one category: constants set per case in the constructor, plus
	/// glyph boxes and kerning that Load fills in.
	/// </summary>
	internal class Type1FontMetrics : IFontMetrics
	{
		public Type1FontMetrics(GlyphCategory fontKind) {
			category = fontKind;
			// Each case sets a fixed bounding box and fixed line metrics as fractions of the em. A
			// category with no case leaves these fields at their default values.
			switch (category) {
				case GlyphCategory.Private:
					boundingBox = new App.Core.BoundingBox(-0.023, -0.25, 0.715, 0.805);
					xHeight = 0.426;
					capHeight = 0.562;
					ascender = 0.629;
					descender = -0.157;
					underlinePosition = 0.0;
					underlineThickness = 0.139;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.422;
					break;
				case GlyphCategory.Unassigned:
					boundingBox = new App.Core.BoundingBox(-0.113, -0.25, 0.749, 0.801);
					xHeight = 0.439;
					capHeight = 0.562;
					ascender = 0.629;
					descender = -0.157;
					underlinePosition = 0.0;
					underlineThickness = 0.139;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.422;
					break;
				case GlyphCategory.Wide:
					boundingBox = new App.Core.BoundingBox(-0.057, -0.25, 0.869, 0.801);
					xHeight = 0.439;
					capHeight = 0.562;
					ascender = 0.629;
					descender = -0.157;
					underlinePosition = 0.015;
					underlineThickness = 0.139;
					strikeoutPosition = 0.039;
					strikeoutThickness = 0.422;
					break;
				case GlyphCategory.Combining:
					boundingBox = new App.Core.BoundingBox(-0.027, -0.25, 0.849, 0.805);
					xHeight = 0.426;
					capHeight = 0.562;
					ascender = 0.629;
					descender = -0.157;
					underlinePosition = 0.015;
					underlineThickness = 0.139;
					strikeoutPosition = 0.039;
					strikeoutThickness = 0.422;
					break;
				case GlyphCategory.Symbol:
					boundingBox = new App.Core.BoundingBox(-0.166, -0.225, 1.0, 0.931);
					xHeight = 0.523;
					capHeight = 0.718;
					ascender = 0.718;
					descender = -0.207;
					underlinePosition = 0.0;
					underlineThickness = 0.138;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.477;
					break;
				case GlyphCategory.Control:
					boundingBox = new App.Core.BoundingBox(-0.17, -0.228, 1.003, 0.962);
					xHeight = 0.532;
					capHeight = 0.718;
					ascender = 0.718;
					descender = -0.207;
					underlinePosition = 0.0;
					underlineThickness = 0.138;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.477;
					break;
				case GlyphCategory.Ligature:
					boundingBox = new App.Core.BoundingBox(-0.174, -0.228, 1.114, 0.962);
					xHeight = 0.532;
					capHeight = 0.718;
					ascender = 0.718;
					descender = -0.207;
					underlinePosition = 0.015;
					underlineThickness = 0.138;
					strikeoutPosition = 0.044;
					strikeoutThickness = 0.477;
					break;
				case GlyphCategory.Mark:
					boundingBox = new App.Core.BoundingBox(-0.17, -0.225, 1.116, 0.931);
					xHeight = 0.523;
					capHeight = 0.718;
					ascender = 0.718;
					descender = -0.207;
					underlinePosition = 0.015;
					underlineThickness = 0.138;
					strikeoutPosition = 0.044;
					strikeoutThickness = 0.477;
					break;
				case GlyphCategory.Space:
					boundingBox = new App.Core.BoundingBox(-0.168, -0.218, 1.0, 0.898);
					xHeight = 0.45;
					capHeight = 0.662;
					ascender = 0.683;
					descender = -0.217;
					underlinePosition = 0.0;
					underlineThickness = 0.143;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.453;
					break;
				case GlyphCategory.Letter:
					boundingBox = new App.Core.BoundingBox(-0.168, -0.218, 1.0, 0.935);
					xHeight = 0.461;
					capHeight = 0.676;
					ascender = 0.683;
					descender = -0.217;
					underlinePosition = 0.0;
					underlineThickness = 0.143;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.453;
					break;
				case GlyphCategory.Punctuation:
					boundingBox = new App.Core.BoundingBox(-0.2, -0.218, 0.996, 0.921);
					xHeight = 0.462;
					capHeight = 0.669;
					ascender = 0.683;
					descender = -0.217;
					underlinePosition = 0.022;
					underlineThickness = 0.143;
					strikeoutPosition = 0.037;
					strikeoutThickness = 0.453;
					break;
				case GlyphCategory.Digit:
					boundingBox = new App.Core.BoundingBox(-0.169, -0.217, 1.01, 0.883);
					xHeight = 0.441;
					capHeight = 0.653;
					ascender = 0.683;
					descender = -0.217;
					underlinePosition = 0.022;
					underlineThickness = 0.143;
					strikeoutPosition = 0.037;
					strikeoutThickness = 0.453;
					break;
				case GlyphCategory.Halfwidth:
					boundingBox = new App.Core.BoundingBox(-0.18, -0.293, 1.09, 1.01);
					xHeight = 0.5;
					capHeight = 0.7;
					ascender = 1.01;
					descender = -0.293;
					underlinePosition = 0.0;
					underlineThickness = 0.143;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.453;
					break;
				case GlyphCategory.Narrow:
					boundingBox = new App.Core.BoundingBox(-0.001, -0.143, 0.981, 0.82);
					xHeight = 0.45;
					capHeight = 0.7;
					ascender = 0.82;
					descender = -0.143;
					underlinePosition = 0.0;
					underlineThickness = 0.143;
					strikeoutPosition = 0.0;
					strikeoutThickness = 0.453;
					break;
			}
			// This must be set before Load runs, because Load adds it to every glyph height.
			heightPadding = 0.15;
			Load();
		}

		public void Load() {
			// The three tables are parallel: position i in the code array matches position i in
			// this category's bounds and width arrays.
			DrawingSurface.Bounds[] charmetrics = characterMetrics[(int)category];
			ushort[] characters = characterCodes[(int)category];
			short[] widths = characterWidths[(int)category];

			DrawingSurface.Bounds metrics = new DrawingSurface.Bounds(0, 0, 0, 0);

			int i;
			// Walks positions from last to first. codeIndices maps each character code to its
			// position, stored as a byte, while glyphs is keyed by that position and not by the
			// code.
			for (i = characters.Length - 1; i >= 0; i--) {
				codeIndices[(int)characters[i]] = (byte)i	;
				metrics = charmetrics[i];
				// Top 700 and Bottom -200 give 900/1000 + 0.15 padding = 1.05, and a width entry
				// of 500 gives 0.5.
				double height = (metrics.Top - metrics.Bottom) / 1000.0 + heightPadding;
				double width = widths[i] / 1000.0;
				glyphs[i] = new GlyphBox(width, height, metrics.Left / 1000.0, metrics.Bottom / 1000.0, metrics.Right / 1000.0, metrics.Top / 1000.0);
			}

			// Kerning comes from the first manifest resource whose name ends in KerningData. If
			// none is found, both kerning lists stay empty and GetKerning returns 0.
			System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
			if (assembly != null) {
				System.IO.Stream kd = null;
				foreach (string res in assembly.GetManifestResourceNames()) {
					if (res.EndsWith("KerningData")) {
						kd = assembly.GetManifestResourceStream(res);
						break;
					}
				}
				{
					if (kd != null) {
						System.Resources.ResourceReader reader = new System.Resources.ResourceReader(kd);
						System.Collections.IDictionaryEnumerator enm = reader.GetEnumerator();
						while (enm.MoveNext()) {
							// Within that resource, only the entry named after this category's
							// font plus KerningData is used. If that entry is not a byte array,
							// the loop stops and kerning stays empty.
							if ((enm.Key is string) && (((string)enm.Key) == fontNames[(int)category] + "KerningData")) {
								byte[] data_ = enm.Value as byte[];
								if (data_ == null)
									break;
								// Each 4-byte record holds a big-endian byte pair and then a
								// big-endian signed value. Trailing bytes that do not fill a whole
								// record are ignored.
								int l2 = data_.Length / 4;
								for (int i2 = 0; i2 < l2; i2++) {
									// Bytes 41 56 FF B0 (hex) store key 16726 and value -80.
									// GetKerning binary-searches these keys, so it relies on the
									// records being in ascending key order.
									kerningPairs.Add((ushort)((data_[i2 * 4] << 8) | data_[i2 * 4 + 1]));
									kerningValues.Add((short)((data_[i2 * 4 + 2] << 8) | data_[i2 * 4 + 3]));
								}
								// Only the first matching entry is read.
								return;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Fourteen names, indexed by the category's integer value. Load appends KerningData to a
		/// name to find that font's kerning entry.
		/// </summary>
		internal static string[] fontNames = new string[]{
														"Times-Roman",
														"Times-Bold",
														"Times-Italic",
														"Times-BoldItalic",

														"Helvetica",
														"Helvetica-Bold",
														"Helvetica-Oblique",
														"Helvetica-BoldOblique",

														"Courier",
														"Courier-Bold",
														"Courier-Oblique",
														"Courier-BoldOblique",

														"ZapfDingbats",
														"Symbol"
													};

		/// <summary>
		/// The first twelve fonts share one code table, and the last two each have their own.
		/// </summary>
		private static ushort[][] characterCodes = new ushort[][]{
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,

															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,

															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,
															DrawingSurface.StandardCodes,

															DrawingSurface.DingbatsCodes,
															DrawingSurface.SymbolCodes
														};
		private static DrawingSurface.Bounds[][] characterMetrics = new DrawingSurface.Bounds[][]{
																	 DrawingSurface.TimesRomanBounds,
																	 DrawingSurface.TimesBoldBounds,
																	 DrawingSurface.TimesItalicBounds,
																	 DrawingSurface.TimesBoldItalicBounds,

																	 DrawingSurface.HelveticaBounds,
																	 DrawingSurface.HelveticaBoldBounds,
																	 DrawingSurface.HelveticaObliqueBounds,
																	 DrawingSurface.HelveticaBoldObliqueBounds,

																	 DrawingSurface.CourierBounds,
																	 DrawingSurface.CourierBoldBounds,
																	 DrawingSurface.CourierObliqueBounds,
																	 DrawingSurface.CourierBoldObliqueBounds,

																	 DrawingSurface.ZapfDingbatsBounds,
																	 DrawingSurface.SymbolBounds
																 };
		/// <summary>
		/// Oblique variants reuse the width table of the matching upright Helvetica font, and all
		/// four Courier entries share one table.
		/// </summary>
		private static short[][] characterWidths = new short[][]{
														  DrawingSurface.TimesRomanWidths,
														  DrawingSurface.TimesBoldWidths,
														  DrawingSurface.TimesItalicWidths,
														  DrawingSurface.TimesBoldItalicWidths,

														  DrawingSurface.HelveticaWidths,
														  DrawingSurface.HelveticaBoldWidths,
														  DrawingSurface.HelveticaWidths,
														  DrawingSurface.HelveticaBoldWidths,

														  DrawingSurface.CourierWidths,
														  DrawingSurface.CourierWidths,
														  DrawingSurface.CourierWidths,
														  DrawingSurface.CourierWidths,

														  DrawingSurface.ZapfDingbatsWidths,
														  DrawingSurface.SymbolWidths
													  };

		GlyphBox IFontMetrics.this[int index] {
			get {
				// A position with no loaded glyph gives GlyphBox.NaNValue instead of throwing.
				if (glyphs[index] != null)
					return (GlyphBox)glyphs[index];
				return GlyphBox.NaNValue;
			}
		}

		/// <summary>
		/// Vertical writing anchors at the cap height and horizontal writing at the baseline; the
		/// axis argument does not affect the result.
		/// </summary>
		public FontAnchor GetWritingDirection(App.Core.Axis direction, bool vertical) {
			if (vertical) {
				return FontAnchor.CapHeight;
			}
			else {
				return FontAnchor.Baseline;
			}
		}
		/// <summary>
		/// Derives eight offsets from the ascender, descender and x-height. With ascender 0.629 and
		/// descender -0.157, horizontal gives Value5 0.236, Value3 (399.415 - 57.305)/1000 = 0.342
		/// and Value2 -0.131. Vertical gives Value7 0.393 and Value1 -0.236.
		/// </summary>
		public FontAdjustments GetVectorMetrics(FontAnchor anchor, bool vertical) {
			FontAdjustments rect = new FontAdjustments();
			if (vertical) {
				rect.Value5 = 0.0;
				rect.Value7 = (ascender - descender) / 2.0;
				rect.Value8 = (descender - ascender) / 2.0;
				rect.Value1 = -(ascender + descender) / 2.0;
				rect.Value3 = (ascender - descender) * 0.3;
				rect.Value2 = descender / 3.0 - ascender / 2.0;
				rect.Value4 = xHeight / 2 - (ascender + descender) / 2.0;
				rect.Value6 = xHeight / 2 - (ascender + descender) / 2.0;
			}
			else {
				rect.Value1 = 0.0;
				rect.Value7 = ascender;
				rect.Value8 = descender;
				rect.Value5 = (ascender + descender) / 2.0;
				rect.Value3 = (ascender * 635 + descender * 365) / 1000.0;
				rect.Value2 = 5 * descender / 6.0;
				rect.Value4 = xHeight / 2;
				rect.Value6 = xHeight / 2;
			}
			return rect;
		}
		public double GetKerningDirection(FontAnchor anchor, App.Core.Axis direction, bool vertical) {
			return 0.0;
		}
		/// <summary>
		/// Only the low byte of each code is used, and the key is first*256 + second. For example,
		/// 65 and 86 give 16726, and a stored value of -80 returns -0.08. A pair that is not found
		/// returns 0.
		/// </summary>
		public double GetKerning(int first, int second) {
			byte b1 = (byte)first;
			byte b2 = (byte)second;
			int i = kerningPairs.BinarySearch((ushort)(b1 * 256 + b2));
			if (i >= 0)
				return (short)kerningValues[i] / unitsPerEm;
			return 0.0;
		}

		public App.Core.BoundingBox BoundingBox {
			get { return boundingBox; }
		}
		public double GetXHeight() {
			return xHeight;
		}
		public double GetCapHeight() {
			return capHeight;
		}
		public double GetAscender() {
			return ascender;
		}
		public double GetDescender() {
			return descender;
		}
		public double GetUnderlinePosition() {
			return underlinePosition;
		}
		public double GetUnderlineThickness() {
			return underlineThickness;
		}
		public double GetStrikeoutPosition() {
			return strikeoutPosition;
		}
		public double GetStrikeoutThickness() {
			return strikeoutThickness;
		}

		/// <summary>
		/// Line spacing is 1.8 times the x-height, so 0.439 gives 0.7902; the vertical flag does
		/// not change it.
		/// </summary>
		public double GetLineSpacing(bool vertical) {
			return (GetXHeight() * 1.8);
		}
		public double GetCharSpacing(bool vertical) {
			return -0.1;
		}
		/// <summary>
		/// Superscripts rise by half the x-height.
		/// </summary>
		public double GetSuperscriptOffset(bool vertical) {
			return GetXHeight() / 2.0;
		}

		/// <summary>
		/// The explicit IFontMetrics members forward to the public getters under different names.
		/// For example, LeftBearing returns the ascender, TotalWidth the x-height and GetWidth the
		/// line spacing, so callers going through the interface get those values.
		/// </summary>
		App.Core.BoundingBox IFontMetrics.Bounds {
			get { return BoundingBox; }
		}
		double IFontMetrics.LeftBearing() {
			return GetAscender();
		}
		double IFontMetrics.RightBearing() {
			return GetDescender();
		}
		double IFontMetrics.TotalHeight() {
			return GetCapHeight();
		}
		double IFontMetrics.TotalWidth() {
			return GetXHeight();
		}
		FontAnchor IFontMetrics.ResolveAnchor(App.Core.Axis direction, bool vertical) {
			return GetWritingDirection(direction, vertical);
		}
		FontAdjustments IFontMetrics.GetAnchorPoint(FontAnchor anchor, bool vertical) {
			return GetVectorMetrics(anchor, vertical);
		}
		double IFontMetrics.MeasureAnchor(FontAnchor anchor, App.Core.Axis direction, bool vertical) {
			return GetKerningDirection(anchor, direction, vertical);
		}
		double IFontMetrics.MeasureSpan(int first, int second) {
			return GetKerning(first, second);
		}
		double IFontMetrics.TopOffset() {
			return GetUnderlinePosition();
		}
		double IFontMetrics.BottomOffset() {
			return GetUnderlineThickness();
		}
		double IFontMetrics.LeftOffset() {
			return GetStrikeoutPosition();
		}
		double IFontMetrics.RightOffset() {
			return GetStrikeoutThickness();
		}
		double IFontMetrics.GetWidth(bool vertical) {
			return GetLineSpacing(vertical);
		}
		double IFontMetrics.GetHeight(bool vertical) {
			return GetCharSpacing(vertical);
		}
		double IFontMetrics.GetDepth(bool vertical) {
			return GetSuperscriptOffset(vertical);
		}

		private GlyphCategory category;
		private double heightPadding;
		private double ascender;
		private double descender;
		private double underlinePosition;
		private double underlineThickness;
		private double strikeoutPosition;
		private double strikeoutThickness;
		private App.Core.BoundingBox boundingBox;
		private double xHeight;
		private double capHeight;
		/// <summary>
		/// Divisor for kerning values, which are stored in thousandths of an em.
		/// </summary>
		private double unitsPerEm = 1000;
		/// <summary>
		/// Maps a character code to its table position; filled by Load.
		/// </summary>
		private System.Collections.Hashtable codeIndices = new System.Collections.Hashtable();
		private System.Collections.Hashtable glyphs = new System.Collections.Hashtable();

		/// <summary>
		/// Parallel lists: kerningPairs holds the packed byte-pair keys, and kerningValues holds
		/// the matching signed amounts at the same index.
		/// </summary>
		private System.Collections.ArrayList kerningPairs = new System.Collections.ArrayList();
		private System.Collections.ArrayList kerningValues = new System.Collections.ArrayList();
	}
}
