using System.IO;

namespace App.Model
{
	/// <summary>
	/// A CFF charset: the string id (or, in a CID-keyed font, the CID) of each glyph. Glyph 0 is
	/// always .notdef (id 0).
	/// </summary>
	class GlyphIndexMap
	{
		private int[] ids;

		/// <summary>
		/// Reads the charset at offset for count glyphs. Offsets 0, 1 and 2 are the predefined
		/// ISOAdobe, Expert and ExpertSubset charsets; only ISOAdobe (ids 0 to 228) is known here,
		/// the others give id 0.
		/// </summary>
		public GlyphIndexMap( byte[] data, int offset, int count )
		{
			ids = new int[count];
			if ( offset == 0 )
			{
				for ( int i = 0; i < count && i <= 228; i++ )
					ids[i] = i;
				return;
			}
			if ( offset < 3 )
				return;
			int format = data[offset++];
			for ( int glyph = 1; glyph < count; )
			{
				if ( offset >= data.Length )
					throw new InvalidDataException( "CFF charset runs outside the data" );
				if ( format == 0 )
				{
					ids[glyph++] = (int)StreamReader.ReadUInt16( data, offset );
					offset += 2;
					continue;
				}
				if ( format != 1 && format != 2 )
					throw new InvalidDataException( "CFF charset format " + format );
				int first = (int)StreamReader.ReadUInt16( data, offset );
				int left = format == 1 ? data[offset + 2] : (int)StreamReader.ReadUInt16( data, offset + 2 );
				offset += format == 1 ? 3 : 4;
				for ( int i = 0; i <= left && glyph < count; i++ )
					ids[glyph++] = first + i;
			}
		}

		public int Count
		{
			get { return ids.Length; }
		}

		public int GetStringId( int glyph )
		{
			return glyph >= 0 && glyph < ids.Length ? ids[glyph] : 0;
		}

		/// <summary>
		/// The first glyph with the id, or 0.
		/// </summary>
		public int GetGlyph( int id )
		{
			int glyph = System.Array.IndexOf( ids, id );
			return glyph < 0 ? 0 : glyph;
		}
	}
}
