/*
 * Reads a font file once, at construction, into a FontFile. It scales the head, hhea, post and
 * OS/2 values to fractions of the em, caches the advance widths and glyf offsets, picks a Windows
 * Unicode cmap and reads the English names. After that, the IFontMetrics members answer from these
 * cached fields. Glyph boxes come from the glyf headers or, for CFF fonts, from
 * FontFile.GetGlyphBounds, which runs the glyph program. TableFontTrueType reopens the file
 * whenever a separate copy of the tables is needed.
 */
using System;
using System.IO;
using System.Text;
using App.Drawing.Charting;

namespace App.Model
{
	/// <summary>
	/// Metrics and names of a TrueType or OpenType font file, read from its head, hhea, hmtx, OS/2,
	/// post, name, cmap and glyf tables, or its CFF outlines. Glyph boxes are indexed by glyph index; values are fractions of the
	/// em.
	/// </summary>
	internal class FontInfo : IFontMetrics
	{
		private FontFile file;
		private string path;
		private double unitsPerEm;
		private int[] advances;
		private int[] offsets;
		private FontTable cmap;
		private App.Core.BoundingBox bounds;
		private double ascender, descender, lineGap, capHeight, xHeight, italicAngle;
		private double underlinePosition, underlineThickness, strikeoutPosition, strikeoutThickness;
		private string familyName, subfamilyName, fullName, postScriptName;
		private ushort weightClass = 400, selection;
		private bool isFixedPitch;

		/// <summary>
		/// A file with neither glyf nor CFF outlines (a CFF2 variable font, say) throws
		/// InvalidDataException, so the scan of the font folders skips it.
		/// </summary>
		public FontInfo(string path)
		{
			// The path is kept so that TableFontTrueType can reopen the same file later.
			this.path = path;
			// FontFile copies each table into its own byte array, so the stream can be closed at
			// once and every later read works from memory.
			using (FileStream stream = File.OpenRead(path))
				file = new FontFile(stream);
			byte[] head = file.GetTableData("head");
			byte[] hhea = file.GetTableData("hhea");
			byte[] post = file.GetTableData("post");
			byte[] os2 = file.GetTableData("OS/2");
			// This must be set before any call to Em. For example, with 2048 units per em, a hhea
			// ascender of 1854 becomes about 0.905.
			unitsPerEm = StreamReader.ReadUInt16(head, 18);
			bounds = new App.Core.BoundingBox(Em(StreamReader.ReadInt16(head, 36)), Em(StreamReader.ReadInt16(head, 38)), Em(StreamReader.ReadInt16(head, 40)), Em(StreamReader.ReadInt16(head, 42)));
			ascender = Em(StreamReader.ReadInt16(hhea, 4));
			descender = Em(StreamReader.ReadInt16(hhea, 6));
			lineGap = Em(StreamReader.ReadInt16(hhea, 8));
			// The post italic angle is a 16.16 fixed-point number. For example, 0xFFF40000 read as
			// an int is -786432, which gives -12.0 degrees.
			italicAngle = StreamReader.ReadInt32(post, 4) / 65536.0;
			underlinePosition = Em(StreamReader.ReadInt16(post, 8));
			underlineThickness = Em(StreamReader.ReadInt16(post, 10));
			isFixedPitch = StreamReader.ReadUInt32(post, 12) != 0;
			// These are the fallbacks when the OS/2 table has no x-height or cap height: cap
			// height equals the ascender and x-height is half of it.
			capHeight = ascender;
			xHeight = ascender / 2;
			if (os2 != null)
			{
				weightClass = (ushort)StreamReader.ReadUInt16(os2, 4);
				strikeoutThickness = Em(StreamReader.ReadInt16(os2, 26));
				strikeoutPosition = Em(StreamReader.ReadInt16(os2, 28));
				selection = (ushort)StreamReader.ReadUInt16(os2, 62);
				// The x-height and cap-height fields at offsets 86 and 88 exist only from OS/2
				// version 2 on, and the length check guards a short table.
				if (StreamReader.ReadUInt16(os2, 0) >= 2 && os2.Length >= 90)
				{
					xHeight = Em(StreamReader.ReadInt16(os2, 86));
					capHeight = Em(StreamReader.ReadInt16(os2, 88));
				}
			}
			int glyphCount = file.GlyphCount;
			// Glyphs past this count repeat the last advance. For example, with metricCount 3,
			// glyph 5 reads entry 2 at offset 8.
			int metricCount = (int)StreamReader.ReadUInt16(hhea, 34);
			byte[] hmtx = file.GetTableData("hmtx");
			advances = new int[glyphCount];
			for (int i = 0; i < glyphCount; i++)
				advances[i] = (int)StreamReader.ReadUInt16(hmtx, Math.Min(i, metricCount - 1) * 4);
			// Offsets are set only for glyf fonts, so a null offsets array later selects the CFF
			// path in the indexer.
			if (file.GetTableData("glyf") != null)
				offsets = file.GetGlyphOffsets();
			else if (file.GetTableData("CFF ") == null)
				throw new InvalidDataException(path + " has neither TrueType nor CFF outlines");
			foreach (FontTable table in file.CMaps)
			{
				// A platform 3 table with encoding 1 or 10 is taken when none is chosen yet, and
				// encoding 10 replaces any earlier choice. So the last 3/10 table wins if there is
				// one, and otherwise the first 3/1 table.
				if (table.PlatformId == 3 && (table.EncodingId == 1 || table.EncodingId == 10) && (cmap == null || table.EncodingId == 10))
					cmap = table;
			}
			// With no usable cmap, an empty table makes every lookup give glyph 0 and leaves Codes
			// empty.
			if (cmap == null)
				cmap = new FontTable();
			ReadNames(file.GetTableData("name"));
		}

		private double Em(int units)
		{
			// unitsPerEm is a double, so the division keeps the fraction.
			return units / unitsPerEm;
		}

		private void ReadNames(byte[] name)
		{
			// The name table has its record count at offset 2 and its string storage offset at 4,
			// followed by 12-byte records from offset 6. Only Windows US English (UTF-16BE) and
			// Mac language 0 records are read, and a later matching record overwrites an earlier
			// one.
			int count = (int)StreamReader.ReadUInt16(name, 2);
			int strings = (int)StreamReader.ReadUInt16(name, 4);
			for (int i = 0; i < count; i++)
			{
				int at = 6 + i * 12;
				int platform = (int)StreamReader.ReadUInt16(name, at);
				int language = (int)StreamReader.ReadUInt16(name, at + 4);
				int id = (int)StreamReader.ReadUInt16(name, at + 6);
				int length = (int)StreamReader.ReadUInt16(name, at + 8);
				int offset = strings + (int)StreamReader.ReadUInt16(name, at + 10);
				string text;
				if (platform == 3 && language == 0x409)
					text = Encoding.BigEndianUnicode.GetString(name, offset, length);
				else if (platform == 1 && language == 0)
					text = Encoding.ASCII.GetString(name, offset, length);
				else
					continue;
				switch (id)
				{
					case 1: familyName = text; break;
					case 2: subfamilyName = text; break;
					case 4: fullName = text; break;
					case 6: postScriptName = text; break;
				}
			}
		}

		public string Path { get { return path; } }
		public string FamilyName { get { return familyName; } }
		public string SubfamilyName { get { return subfamilyName; } }
		public string FullName { get { return fullName; } }
		public string PostScriptName { get { return postScriptName; } }
		public ushort WeightClass { get { return weightClass; } }
		/// <summary>
		/// A font counts as italic when bit 0 of the OS/2 selection is set or when the post angle
		/// is not zero.
		/// </summary>
		public bool IsItalic { get { return (selection & 1) != 0 || italicAngle != 0; } }
		public bool IsFixedPitch { get { return isFixedPitch; } }
		public double ItalicAngle { get { return italicAngle; } }
		public double UnitsPerEm { get { return unitsPerEm; } }
		public string TablePrefix { get { return file.TablePrefix; } }
		public FontTable CharacterMap { get { return cmap; } }

		/// <summary>
		/// A fresh copy of the font's tables, for subsetting and writing.
		/// </summary>
		public FontFile TableFontTrueType()
		{
			// The file is reopened so that subsetting, which replaces glyf, loca and head, works
			// on its own copy and leaves this instance's tables untouched.
			using (FileStream stream = File.OpenRead(path))
				return new FontFile(stream);
		}

		public int GetGlyphIndex(int code)
		{
			return cmap.GetGlyphIndex(code);
		}

		/// <summary>
		/// The advance of a glyph in font units; a glyph index out of range gives 0.
		/// </summary>
		public int GetAdvanceWidth(int glyph)
		{
			// Returns 0 for any index outside the glyph count, negative ones included.
			return glyph >= 0 && glyph < advances.Length ? advances[glyph] : 0;
		}

		GlyphBox IFontMetrics.this[int glyph]
		{
			get
			{
				// An index out of range gives the NaN box. Every other glyph gets its advance in
				// em as the width and ascender minus descender as the height.
				if (glyph < 0 || glyph >= advances.Length)
					return GlyphBox.NaNValue;
				double width = Em(advances[glyph]);
				if (offsets == null)
				{
					int[] box = new int[4];
					file.GetGlyphBounds(glyph, box);
					// A CFF glyph whose corners coincide is treated as empty and given a zero box.
					if (box[0] == box[2] && box[1] == box[3])
						return new GlyphBox(width, ascender - descender, 0, 0, 0, 0);
					return new GlyphBox(width, ascender - descender, Em(box[0]), Em(box[1]), Em(box[2]), Em(box[3]));
				}
				byte[] glyf = file.GetTableData("glyf");
				// A glyf entry shorter than its 10-byte header has no outline, as with a space,
				// and gets a zero box.
				if (offsets[glyph + 1] - offsets[glyph] < 10)
					return new GlyphBox(width, ascender - descender, 0, 0, 0, 0);
				int at = offsets[glyph];
				// The header holds xMin, yMin, xMax and yMax as int16 values after the 2-byte
				// contour count.
				return new GlyphBox(width, ascender - descender, Em(StreamReader.ReadInt16(glyf, at + 2)), Em(StreamReader.ReadInt16(glyf, at + 4)), Em(StreamReader.ReadInt16(glyf, at + 6)), Em(StreamReader.ReadInt16(glyf, at + 8)));
			}
		}

		public App.Core.BoundingBox Bounds { get { return bounds; } }

		/// <summary>
		/// These interface members return the cached fields unchanged, as named on each line.
		/// </summary>
		double IFontMetrics.LeftBearing() { return ascender; }
		double IFontMetrics.RightBearing() { return descender; }
		double IFontMetrics.TotalHeight() { return capHeight; }
		double IFontMetrics.TotalWidth() { return xHeight; }
		double IFontMetrics.TopOffset() { return underlinePosition; }
		double IFontMetrics.BottomOffset() { return underlineThickness; }
		double IFontMetrics.LeftOffset() { return strikeoutPosition; }
		double IFontMetrics.RightOffset() { return strikeoutThickness; }
		/// <summary>
		/// Line spacing: ascender, descender and line gap of the hhea table.
		/// </summary>
		double IFontMetrics.GetWidth(bool vertical) { return ascender - descender + lineGap; }
		/// <summary>
		/// GetHeight is always 0, and GetDepth is half the x-height.
		/// </summary>
		double IFontMetrics.GetHeight(bool vertical) { return 0.0; }
		double IFontMetrics.GetDepth(bool vertical) { return xHeight / 2.0; }
		/// <summary>
		/// No kerning is read from the file.
		/// </summary>
		double IFontMetrics.MeasureSpan(int first, int second) { return 0.0; }
		/// <summary>
		/// This is 0 for every anchor and axis.
		/// </summary>
		double IFontMetrics.MeasureAnchor(FontAnchor anchor, App.Core.Axis axis, bool vertical) { return 0.0; }
		FontAnchor IFontMetrics.ResolveAnchor(App.Core.Axis axis, bool vertical)
		{
			return vertical ? FontAnchor.CapHeight : FontAnchor.Baseline;
		}
		/// <summary>
		/// The baseline table, laid out as the standard fonts' one.
		/// </summary>
		FontAdjustments IFontMetrics.GetAnchorPoint(FontAnchor anchor, bool vertical)
		{
			// Only the values named below are set, and the others keep their default. For example,
			// with ascender 0.9 and descender -0.2 in horizontal mode, Value5 = 0.35, Value3 =
			// (571.5 - 73) / 1000 = 0.4985 and Value2 is about -0.167. In vertical mode, Value7 =
			// 0.55, Value8 = -0.55 and Value1 = -0.35.
			FontAdjustments table = new FontAdjustments();
			if (vertical)
			{
				table.Value7 = (ascender - descender) / 2.0;
				table.Value8 = (descender - ascender) / 2.0;
				table.Value1 = -(ascender + descender) / 2.0;
				table.Value3 = (ascender - descender) * 0.3;
				table.Value2 = descender / 3.0 - ascender / 2.0;
				table.Value4 = table.Value6 = xHeight / 2 - (ascender + descender) / 2.0;
			}
			else
			{
				table.Value7 = ascender;
				table.Value8 = descender;
				table.Value5 = (ascender + descender) / 2.0;
				table.Value3 = (ascender * 635 + descender * 365) / 1000.0;
				table.Value2 = 5 * descender / 6.0;
				table.Value4 = table.Value6 = xHeight / 2;
			}
			return table;
		}
	}
}
