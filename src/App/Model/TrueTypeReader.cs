namespace App.Model
{
	/// <summary>
	/// Reads the outlines of an sfnt font file: the CFF font of its "CFF " table, read on first
	/// use.
	/// </summary>
	class TrueTypeReader
	{
		private FontFile file;
		private Font2 font;

		public TrueTypeReader( FontFile file )
		{
			this.file = file;
		}

		/// <summary>
		/// Throws InvalidDataException when the file has no CFF outlines or they cannot be read.
		/// </summary>
		public Font2 Font
		{
			get
			{
				if ( font == null )
				{
					byte[] data = file.GetTableData( "CFF " );
					if ( data == null )
						throw new System.IO.InvalidDataException( "The font file has no CFF table" );
					font = new Font2( data );
				}
				return font;
			}
		}

		public GlyphCollection Glyphs
		{
			get { return Font.Glyphs; }
		}
	}
}
