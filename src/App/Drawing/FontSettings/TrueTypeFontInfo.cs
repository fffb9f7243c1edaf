/*
 * Describes one font file by its path, family, PostScript name, weight class and italic flag, so
 * the file need not be opened until a face is asked for. GetFontFile loads the face once and keeps
 * it; Release drops it, so the next call reads the file again.
 */
using System;
using App.Drawing.Charting;
using App.Model;

namespace App.Drawing.FontSettings
{
	/// <summary>
	/// A TrueType font file in the font folders. Its face is loaded on first use and embedded in
	/// the output.
	/// </summary>
	internal class TrueTypeFontInfo : FilterArgs
	{
		private string path, family, postScriptName;
		private ushort weight;
		private bool italic;
		private FontDefinition face;

		/// <summary>
		/// Reads the family, names, weight and italic flag from the file itself.
		/// </summary>
		public TrueTypeFontInfo(string path, PseudoFontSettings settings)
			: base(settings, true)
		{
			FontInfo info = new FontInfo(path);
			this.path = path;
			family = info.FamilyName;
			postScriptName = info.PostScriptName;
			weight = info.WeightClass;
			italic = info.IsItalic;
		}

		/// <summary>
		/// Takes the same details as given, without opening the file.
		/// </summary>
		public TrueTypeFontInfo(string path, string family, string postScriptName, ushort weight, bool italic, PseudoFontSettings settings)
			: base(settings, true)
		{
			this.path = path;
			this.family = family;
			this.postScriptName = postScriptName;
			this.weight = weight;
			this.italic = italic;
		}

		public override string Path
		{
			get { return path; }
		}

		public override string FontFamily
		{
			get { return family; }
		}

		public string PostScriptName
		{
			get { return postScriptName; }
		}

		public override ushort Flags
		{
			// Flags carries the weight class read or given, not style bits.
			get { return weight; }
		}

		public override System.Drawing.FontStyle Style
		{
			get { return italic ? System.Drawing.FontStyle.Italic : System.Drawing.FontStyle.Regular; }
		}

		public override IFontFace GetFontFile(bool vertical)
		{
			// Only the first call after construction or Release builds the face; later calls reuse
			// it.
			if (face == null)
				face = new FontDefinition(new FontInfo(path));
			face.IsBold = vertical;
			return face;
		}

		public override void Release()
		{
			face = null;
		}
	}
}
