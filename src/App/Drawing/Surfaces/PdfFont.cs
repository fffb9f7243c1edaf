using System;
using System.IO;
using System.Collections;
using App.Drawing.Charting;

namespace App.Drawing.Surfaces
{
	/// <summary>
	/// One of the fourteen standard PDF fonts: measured with the AFM tables of DrawingSurface and
	/// never embedded. Glyph indices are positions in those tables; Glyphs maps each character the
	/// font has to its position.
	/// </summary>
	internal class PdfFont : IFontFace
	{
		private GlyphCategory kind;
		private IFontMetrics metrics;
		private Hashtable glyphs = new Hashtable();
		private Hashtable kerningPairs = new Hashtable();
		private FontStyle style;
		private bool isBold;

		/// <summary>
		/// With loadMetrics false the metric tables are read on first use.
		/// </summary>
		public PdfFont(GlyphCategory kind, bool loadMetrics)
		{
			this.kind = kind;
			ushort[] codes = kind == GlyphCategory.Narrow ? DrawingSurface.DingbatsCodes : kind == GlyphCategory.Halfwidth ? DrawingSurface.SymbolCodes : DrawingSurface.StandardCodes;
			// The Latin fonts are shown in WinAnsiEncoding (PdfFontResource), so they have its
			// characters only; its unused codes point at a ligature it lacks.
			for (int i = codes.Length - 1; i >= 0; i--)
				if (codes != DrawingSurface.StandardCodes || (i != DrawingSurface.EncodingIndices[0] && Array.IndexOf(DrawingSurface.EncodingIndices, (ushort)i) >= 0))
					glyphs[(int)codes[i]] = i;
			if ((int)kind < 12 && (int)kind % 4 >= 2)
				style = (int)kind < 4 ? FontStyle.Italic : FontStyle.Bold;
			if (loadMetrics)
				metrics = new Type1FontMetrics(kind);
		}

		public GlyphCategory Name { get { return kind; } }
		public string Path { get { return null; } }
		public bool IsEmbedded { get { return false; } set { } }
		public bool IsSubset { get { return false; } set { } }
		public string Description { get { return PostScriptName; } }
		public string PostScriptName { get { return Type1FontMetrics.fontNames[(int)kind]; } }
		public string FullName { get { return PostScriptName; } }
		public Hashtable Glyphs { get { return glyphs; } }
		public bool IsBold { get { return isBold; } set { isBold = value; } }
		FontStyle IFontFace.Style { get { return style; } set { style = value; } }

		/// <summary>
		/// Italic for the Times italics, Italic as well for the obliques, which the font style
		/// enum calls Bold.
		/// </summary>
		public System.Drawing.FontStyle Style
		{
			get { return (Weight >= 700 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular) | (style != FontStyle.Normal ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular); }
		}

		public ushort Weight { get { return (ushort)((int)kind < 12 && (int)kind % 2 == 1 ? 700 : 400); } }
		public float Ascent { get { return (float)Metrics.LeftBearing(); } }
		public IFontMetrics Metrics
		{
			get { return metrics ?? (metrics = new Type1FontMetrics(kind)); }
			set { metrics = value; }
		}
		public Hashtable KerningPairs { get { return kerningPairs; } }
		public bool HasOutlines { get { return true; } }
		public bool HasBitmaps { get { return false; } }
		public bool IsValid { get { return true; } }

		/// <summary>
		/// -1 for a character the font lacks.
		/// </summary>
		public int GetGlyphIndex(int code)
		{
			object index = glyphs[code];
			return index == null ? -1 : (int)index;
		}

		/// <summary>
		/// Nothing is embedded, so every glyph is available.
		/// </summary>
		public bool TrySubset(int glyph, bool force) { return true; }
		public void Unload(int glyph) { }
		public bool TryApply(int glyph, bool apply, bool force) { return glyph >= 0; }

		public bool Compare(IFontDescriptor descriptor)
		{
			return descriptor.Families != null && descriptor.Families.Length > 0
				&& PostScriptName.StartsWith(descriptor.Families[0].Name, StringComparison.OrdinalIgnoreCase)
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
		/// A standard font has no font program to write.
		/// </summary>
		public void WriteTo(Stream stream, bool embed) { }
	}
}
