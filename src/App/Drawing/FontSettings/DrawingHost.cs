using System;
using App.Core;
using App.Drawing.Charting;
using Reader.Drawing;

namespace App.Drawing.FontSettings
{
	/// <summary>
	/// Finds the font for a font request among the fonts of a drawing context: the requested
	/// families in order, then the default family of the font settings. Missing weight or slant is
	/// made up with a DecoratedFont when the pseudo-font settings allow it.
	/// </summary>
	internal class DrawingHost
	{
		/// <summary>
		/// The standard fonts that stand for the generic families.
		/// </summary>
		private static string GetStandardName(FontFamily family)
		{
			switch (family.Kind)
			{
				case FontFamily.SansSerif2: return "Helvetica";
				case FontFamily.Monospace: return "Courier";
				case FontFamily.Custom: return family.Name;
				default: return "Times";
			}
		}

		/// <summary>
		/// The face of the first requested family that has the character code. found tells whether
		/// one did. Otherwise, unless exact is set, the default family of the "font" settings is
		/// used and a warning is logged.
		/// </summary>
		public IFontFace ResolveFont(IFontDescriptor descriptor, int code, bool exact, XpsDrawingContext context, ref bool found)
		{
			string names = "";
			if (descriptor.Families != null)
			{
				foreach (FontFamily family in descriptor.Families)
				{
					IFontFace face = Match(context, family, descriptor, code);
					if (face != null)
					{
						found = true;
						return face;
					}
					names += (names.Length > 0 ? ", " : "") + family.ToString();
				}
			}
			found = false;
			if (exact)
				return null;
			FontConfiguration settings = context.Resources.GetChild("font") as FontConfiguration;
			IFontFace fallback = settings == null ? null : Match(context, settings.FontFamily, descriptor, code);
			if (fallback == null)
				fallback = Match(context, FontFamily.SerifFamily, descriptor, -1);
			if (context.Model != null && fallback != null)
				context.Model.Warnings.Add(new Warning("Font '" + names + "' is not found; " + fallback.PostScriptName + " is used instead.", "Fonts", descriptor));
			return fallback;
		}

		/// <summary>
		/// The closest font of a family by weight and style, weighed with the selection penalties;
		/// null when the family has none, or when the closest lacks the code (-1 asks for none).
		/// </summary>
		private IFontFace Match(XpsDrawingContext context, FontFamily family, IFontDescriptor descriptor, int code)
		{
			string name = GetStandardName(family);
			FilterArgs best = null;
			int bestPenalty = int.MaxValue;
			bool italic = descriptor.Style != FontStyle.Normal;
			foreach (FilterArgs args in context.Layers.Values)
			{
				string candidate = args.FontFamily;
				if (candidate == null || !(string.Compare(candidate, name, true) == 0 || (args is App.Drawing.Surfaces.Type1FontInfo && (candidate.StartsWith(name + "-", StringComparison.OrdinalIgnoreCase) || candidate == name + "-Roman"))))
					continue;
				if (!context.RaiseLayerFilter(args))
					continue;
				PseudoFontSettings settings = args.Settings;
				int penalty = args.Flags > descriptor.Weight ? (args.Flags - descriptor.Weight) / 100 * settings.PenaltyWeightBolder : (descriptor.Weight - args.Flags) / 100 * settings.PenaltyWeightLighter;
				bool candidateItalic = (args.Style & System.Drawing.FontStyle.Italic) != 0;
				if (italic != candidateItalic)
					penalty += italic ? settings.PenaltyStyleNormal : settings.PenaltyStyleOther;
				if (penalty < bestPenalty || (penalty == bestPenalty && args.GetType() == best.GetType() && args.CompareTo(best) < 0))
				{
					best = args;
					bestPenalty = penalty;
				}
			}
			if (best == null)
				return null;
			IFontFace face = best.CreateFace(true);
			// Glyph 0 is the missing glyph of a font file; the standard fonts give -1 instead.
			int glyph = code < 0 ? 1 : face.GetGlyphIndex(code);
			if (glyph < 0 || (glyph == 0 && face.IsEmbedded))
				return null;
			// With pseudo fonts on, a lighter or upright face stands in for a bold or slanted one:
			// stroked outlines, sheared glyphs.
			PseudoFontSettings pseudo = best.Settings;
			bool bolder = descriptor.Weight >= 600 && face.Weight < 600;
			bool slanted = italic && (best.Style & System.Drawing.FontStyle.Italic) == 0;
			if (pseudo != null && pseudo.UsePseudoFonts && (bolder || slanted))
				face = new DecoratedFont(face, slanted ? descriptor.Style : face.Style, bolder ? (float)descriptor.Weight / face.Weight : 1f, 1f, new UnderlineSettings(pseudo.BoldThickness * 50, pseudo.ItalicAngle, pseudo.BackslantAngle, pseudo.BoldShift, true));
			return face;
		}
	}
}
