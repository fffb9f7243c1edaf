using System;
using System.IO;
using System.Collections;
using App.Drawing.Charting;

namespace App.Model
{
	/// <summary>
	/// A TrueType font face. Glyphs holds the glyph indices used so far, which a subset embeds.
	/// </summary>
	internal class FontDefinition : IFontFace
	{
		private FontInfo info;
		private IFontMetrics metrics;
		private Hashtable glyphs = new Hashtable();
		private Hashtable kerningPairs = new Hashtable();
		private bool isEmbedded = true, isSubset, isBold;
		private FontStyle style;

		public FontDefinition(FontInfo info)
		{
			this.info = info;
			metrics = info;
			style = info.IsItalic ? FontStyle.Italic : FontStyle.Normal;
		}

		public FontInfo Info { get { return info; } }
		public string Path { get { return info.Path; } }
		public bool IsEmbedded { get { return isEmbedded; } set { isEmbedded = value; } }
		public bool IsSubset { get { return isSubset; } set { isSubset = value; } }
		public string Description { get { return info.FamilyName + " " + info.SubfamilyName; } }
		public string PostScriptName { get { return info.PostScriptName; } }
		public string FullName { get { return info.FullName; } }
		public Hashtable Glyphs { get { return glyphs; } }
		/// <summary>
		/// Set for vertical writing.
		/// </summary>
		public bool IsBold { get { return isBold; } set { isBold = value; } }
		public FontStyle Style { get { return style; } set { style = value; } }
		public ushort Weight { get { return info.WeightClass; } }
		public float Ascent { get { return (float)metrics.LeftBearing(); } }
		public IFontMetrics Metrics { get { return metrics; } set { metrics = value; } }
		public Hashtable KerningPairs { get { return kerningPairs; } }
		public bool HasOutlines { get { return true; } }
		public bool HasBitmaps { get { return false; } }
		public bool IsValid { get { return info.CharacterMap.Codes.Count > 0; } }

		public int GetGlyphIndex(int code)
		{
			return info.GetGlyphIndex(code);
		}

		/// <summary>
		/// Marks a glyph as used. Glyph 0 (missing glyph) is only marked when forced.
		/// </summary>
		public bool TrySubset(int glyph, bool force)
		{
			if (glyph == 0 && !force)
				return false;
			glyphs[glyph] = glyph;
			return true;
		}

		public void Unload(int glyph)
		{
			glyphs.Remove(glyph);
		}

		/// <summary>
		/// Whether the glyph is marked used, marking it when apply is set.
		/// </summary>
		public bool TryApply(int glyph, bool apply, bool force)
		{
			return glyphs.ContainsKey(glyph) || (apply && TrySubset(glyph, force));
		}

		/// <summary>
		/// Matches a request for the font's family (case aside), weight and italic or upright
		/// style.
		/// </summary>
		public bool Compare(IFontDescriptor descriptor)
		{
			return descriptor.Families != null && descriptor.Families.Length > 0
				&& string.Compare(descriptor.Families[0].Name, info.FamilyName, true) == 0
				&& descriptor.Weight == Weight && (descriptor.Style == FontStyle.Normal) == (style == FontStyle.Normal);
		}

		public void DrawText(double x, double y, App.Drawing.Document.DrawingContext context, string text, double size)
		{
			context.SetFont(this, size);
			context.MoveTo(x, y);
			context.ShowText(text);
		}

		public void DrawText(double x, double y, App.Drawing.Document.DrawingContext context, ArrayList glyphs, ArrayList widths, double size)
		{
			context.SetFont(this, size);
			context.MoveTo(x, y);
			context.ShowText(glyphs, widths);
		}

		/// <summary>
		/// Writes the font file, with only the used glyphs' outlines when IsSubset is set. Nothing
		/// is written when embed is false. A font with CFF outlines is written as a CID-keyed CFF
		/// font whose CIDs are the Unicode codes (below 0x10000) of its glyphs.
		/// </summary>
		public void WriteTo(Stream stream, bool embed)
		{
			if (!embed)
				return;
			FontFile file = info.TableFontTrueType();
			if (info.TablePrefix == "OpenType")
			{
				SortedList glyphsByCid = new SortedList();
				foreach (int code in info.CharacterMap.Codes)
				{
					int glyph = info.GetGlyphIndex(code);
					if (code > 0 && code < 0x10000 && glyph != 0 && (!isSubset || glyphs.ContainsKey(glyph)))
						glyphsByCid[code] = glyph;
				}
				new TrueTypeReader(file).Font.WriteCidFont(stream, glyphsByCid);
				return;
			}
			if (isSubset)
				file.LimitGlyphsToGlyphs(glyphs);
			file.Save(stream);
		}
	}
}
