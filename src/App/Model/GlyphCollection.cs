using System.Collections;

namespace App.Model
{
	/// <summary>
	/// The glyph programs of a CFF font with what they share: the global subroutines and, per
	/// font dictionary (one in a name-keyed font), the local subroutines and the default and
	/// nominal widths. FDSelect gives each glyph's font dictionary.
	/// </summary>
	class GlyphCollection
	{
		private ArrayList programs = new ArrayList();
		private ArrayList fontDicts = new ArrayList();
		private byte[][] globalSubrs;
		private byte[][][] localSubrs;
		private double[] defaultWidths, nominalWidths;
		private GlyphIndexMap charset;

		public GlyphCollection( byte[][] charStrings, byte[][] globalSubrs, byte[][][] localSubrs, double[] defaultWidths, double[] nominalWidths, int[] fdSelect, GlyphIndexMap charset )
		{
			for ( int i = 0; i < charStrings.Length; i++ )
			{
				programs.Add( FontProgram.Create( new System.IO.MemoryStream( charStrings[i], false ) ) );
				fontDicts.Add( fdSelect == null ? 0 : fdSelect[i] );
			}
			this.globalSubrs = globalSubrs;
			this.localSubrs = localSubrs;
			this.defaultWidths = defaultWidths;
			this.nominalWidths = nominalWidths;
			this.charset = charset;
		}

		public int Count
		{
			get { return programs.Count; }
		}

		public FontProgram Get( int index )
		{
			return (FontProgram)programs[index];
		}

		public int IndexOf( FontProgram program )
		{
			return programs.IndexOf( program );
		}

		/// <summary>
		/// Exchanges two glyphs' programs with their font dictionaries.
		/// </summary>
		public void Swap( int first, int second )
		{
			object program = programs[first];
			programs[first] = programs[second];
			programs[second] = program;
			object fontDict = fontDicts[first];
			fontDicts[first] = fontDicts[second];
			fontDicts[second] = fontDict;
		}

		public int GetFontDict( int glyph )
		{
			return glyph >= 0 && glyph < fontDicts.Count ? (int)fontDicts[glyph] : 0;
		}

		public byte[][] GlobalSubrs
		{
			get { return globalSubrs; }
		}

		public byte[][] GetLocalSubrs( int fontDict )
		{
			return localSubrs[fontDict];
		}

		public double GetDefaultWidth( int fontDict )
		{
			return defaultWidths[fontDict];
		}

		public double GetNominalWidth( int fontDict )
		{
			return nominalWidths[fontDict];
		}

		/// <summary>
		/// The glyph of a Standard Encoding code, as the accented characters of seac name their
		/// base and accent; 0 when the font lacks it.
		/// </summary>
		public int GetStandardGlyph( int code )
		{
			if ( code < 0 || code > 255 || StringPool.StandardEncoding[code] == 0 )
				return 0;
			return charset.GetGlyph( StringPool.StandardEncoding[code] );
		}
	}
}
