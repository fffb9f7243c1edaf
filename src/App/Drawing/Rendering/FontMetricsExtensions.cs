using System;
using App.Drawing.Charting;

namespace App.Drawing.Rendering
{
	/// <summary>
	/// What the formula boxes ask of a font beyond IFontFace and IFontMetrics.
	/// </summary>
	internal static class FontMetricsExtensions
	{
		/// <summary>
		/// The em in units of the metrics. The font layer gives every metric as a fraction of the
		/// em, so a size in points times a metric is points.
		/// </summary>
		public static double EmScale(this IFontMetrics metrics)
		{
			return 1;
		}

		/// <summary>
		/// Whether the font has a glyph for the character code (the standard fonts give -1 for
		/// none, font files glyph 0).
		/// </summary>
		public static bool HasCharacter(this IFontFace font, int code, bool exact)
		{
			return font.GetGlyphIndex(code) > 0;
		}
	}
}
