/*
 * Holds a cmap subtable as a SortedList from code to glyph, so the codes stay in ascending order
 * for GetFirstCode, GetLastCode, GetNextCode and Save. The stream constructor reads the format
 * header and loads the rest of the subtable into one buffer. It then decodes that buffer by format
 * into Map calls, and any other format leaves the map empty. Save encodes the map back in Format,
 * behind a 6-byte header.
 */
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// One cmap subtable: a map from character codes to glyph indices. Formats 0, 4, 6 and 12 are
	/// read; formats 0, 4 and 6 are written.
	/// </summary>
	class FontTable
	{
		/// <summary>
		/// Keys are int codes in ascending order. Map overwrites an existing code, so a duplicate
		/// keeps its last glyph.
		/// </summary>
		private SortedList glyphs = new SortedList();

		public int PlatformId;
		public int EncodingId;
		/// <summary>
		/// A new table defaults to format 4, so Save writes format 4 unless Format is changed.
		/// </summary>
		public int Format = 4;

		public FontTable()
		{
		}
		public FontTable( Stream stream, int offset )
		{
			stream.Seek( offset, SeekOrigin.Begin );
			byte[] buffer = new byte[12];
			stream.Read( buffer, 0, 2 );
			Format = (int)StreamReader.ReadUInt16( buffer );
			int length;
			// Formats 8 and up have format, reserved, a 32-bit length and a 32-bit language, which
			// is 12 header bytes. Older formats have format, length and language as 16-bit values,
			// which is 6 bytes.
			if ( Format >= 8 )
			{
				stream.Read( buffer, 0, 10 );
				length = (int)StreamReader.ReadUInt32( buffer, 2 ) - 12;
			}
			else
			{
				stream.Read( buffer, 0, 4 );
				length = (int)StreamReader.ReadUInt16( buffer ) - 6;
			}
			// The data buffer starts after the header, so all the offsets below are relative to
			// it.
			byte[] data = new byte[length];
			stream.Read( data, 0, length );
			switch ( Format )
			{
				case 0:
					for ( int code = 0; code < 256 && code < length; code++ )
						Map( code, data[code] );
					break;
				case 4:
				{
					int segments = (int)StreamReader.ReadUInt16( data ) / 2;
					// In format 4 data, the end codes start at 8, after segCountX2, searchRange,
					// entrySelector and rangeShift. A 2-byte pad then comes before the start
					// codes, which is why starts is 10 plus the size of the ends array.
					int ends = 8, starts = 10 + segments*2, deltas = starts + segments*2, ranges = deltas + segments*2;
					for ( int i = 0; i < segments; i++ )
					{
						int start = (int)StreamReader.ReadUInt16( data, starts + i*2 );
						int end = (int)StreamReader.ReadUInt16( data, ends + i*2 );
						int delta = StreamReader.ReadInt16( data, deltas + i*2 );
						int range = (int)StreamReader.ReadUInt16( data, ranges + i*2 );
						// The loop stops at 0xFFFF, so the closing segment never maps a code.
						for ( int code = start; code <= end && code != 0xFFFF; code++ )
						{
							int glyph;
							// For example, code 65 with delta -29 gives glyph 36, taken modulo
							// 65536.
							if ( range == 0 )
								glyph = ( code + delta ) & 0xFFFF;
							else
							{
								// idRangeOffset counts from its own slot in the range array. An
								// offset past the data gives 0, and that code is then skipped.
								int at = ranges + i*2 + range + ( code - start )*2;
								glyph = at + 1 < length ? (int)StreamReader.ReadUInt16( data, at ) : 0;
								if ( glyph != 0 )
									glyph = ( glyph + delta ) & 0xFFFF;
							}
							// Glyph 0 is never stored, so a code mapped to 0 reads the same as an
							// unmapped one.
							if ( glyph != 0 )
								Map( code, glyph );
						}
					}
					break;
				}
				case 6:
				{
					// Format 6 holds the first code and an entry count, then one glyph per
					// consecutive code.
					int first = (int)StreamReader.ReadUInt16( data );
					int count = (int)StreamReader.ReadUInt16( data, 2 );
					for ( int i = 0; i < count; i++ )
						Map( first + i, (int)StreamReader.ReadUInt16( data, 4 + i*2 ) );
					break;
				}
				case 12:
				{
					// Each 12-byte group holds a start code, an end code and a start glyph. For
					// example, codes 0x1F600 to 0x1F602 starting at glyph 500 map to 500, 501 and
					// 502.
					int groups = (int)StreamReader.ReadUInt32( data );
					for ( int i = 0; i < groups; i++ )
					{
						int start = (int)StreamReader.ReadUInt32( data, 4 + i*12 );
						int end = (int)StreamReader.ReadUInt32( data, 8 + i*12 );
						int glyph = (int)StreamReader.ReadUInt32( data, 12 + i*12 );
						for ( int code = start; code <= end; code++ )
							Map( code, glyph + code - start );
					}
					break;
				}
			}
		}

		public void Map( int code, int glyph )
		{
			glyphs[code] = glyph;
		}

		/// <summary>
		/// Unmapped codes give glyph 0.
		/// </summary>
		public int GetGlyphIndex( int code )
		{
			object glyph = glyphs[code];
			return glyph == null ? 0 : (int)glyph;
		}

		public int GetFirstCode( ref int glyph )
		{
			// On an empty map, both the glyph and the returned code are 0.
			if ( glyphs.Count == 0 )
				return glyph = 0;
			glyph = (int)glyphs.GetByIndex( 0 );
			return (int)glyphs.GetKey( 0 );
		}

		public int GetLastCode( ref int glyph )
		{
			if ( glyphs.Count == 0 )
				return glyph = 0;
			glyph = (int)glyphs.GetByIndex( glyphs.Count - 1 );
			return (int)glyphs.GetKey( glyphs.Count - 1 );
		}

		/// <summary>
		/// The mapped code that follows code, or code itself when there is none.
		/// </summary>
		public int GetNextCode( int code, ref int glyph )
		{
			// IndexOfKey gives -1 for an unmapped code. The scan then finds the first key above
			// it.
			int index = glyphs.IndexOfKey( code ) + 1;
			if ( index <= 0 )
			{
				for ( index = 0; index < glyphs.Count && (int)glyphs.GetKey( index ) < code; index++ ) ;
			}
			// When there is no later code, the method returns code itself and leaves glyph
			// unchanged.
			if ( index >= glyphs.Count )
				return code;
			glyph = (int)glyphs.GetByIndex( index );
			return (int)glyphs.GetKey( index );
		}

		public ICollection Codes
		{
			get { return glyphs.Keys; }
		}

		public void Save( Stream output )
		{
			MemoryStream body = new MemoryStream();
			if ( Format == 0 )
			{
				// Writes one byte for each code from 0 to 255, with 0 for unmapped codes.
				for ( int code = 0; code < 256; code++ )
					body.WriteByte( (byte)GetGlyphIndex( code ) );
			}
			else if ( Format == 6 )
			{
				// The range runs from the first mapped code to the last, with gaps written as 0.
				// An empty map gives first 0 and a count of 0.
				int first = glyphs.Count == 0 ? 0 : (int)glyphs.GetKey( 0 );
				int last = glyphs.Count == 0 ? -1 : (int)glyphs.GetKey( glyphs.Count - 1 );
				StreamWriter.WriteUInt16( body, (uint)first );
				StreamWriter.WriteUInt16( body, (uint)( last - first + 1 ) );
				for ( int code = first; code <= last; code++ )
					StreamWriter.WriteUInt16( body, (uint)GetGlyphIndex( code ) );
			}
			else
			{
				// One segment per run of consecutive codes with consecutive glyphs, plus the
				// closing 0xFFFF segment.
				ArrayList starts = new ArrayList(), ends = new ArrayList(), deltas = new ArrayList();
				foreach ( DictionaryEntry entry in glyphs )
				{
					int code = (int)entry.Key, glyph = (int)entry.Value;
					// Codes from 0xFFFF up are not written in format 4.
					if ( code >= 0xFFFF )
						break;
					int last = ends.Count - 1;
					// A run grows while the codes stay consecutive and the delta stays the same.
					// For example, 65→36 and 66→37 both have delta -29 and become one segment, 65
					// to 66.
					if ( last >= 0 && (int)ends[last] == code - 1 && (int)deltas[last] == glyph - code )
						ends[last] = code;
					else
					{
						starts.Add( code );
						ends.Add( code );
						deltas.Add( glyph - code );
					}
				}
				starts.Add( 0xFFFF );
				ends.Add( 0xFFFF );
				// The closing segment's delta of 1 maps 0xFFFF to glyph 0.
				deltas.Add( 1 );
				// For example, 5 segments give power 4 and log 2, so searchRange is 8 and
				// rangeShift is 2.
				int segments = starts.Count, power = 1, log = 0;
				while ( power * 2 <= segments )
				{
					power *= 2;
					log++;
				}
				StreamWriter.WriteUInt16( body, (uint)( segments*2 ) );
				StreamWriter.WriteUInt16( body, (uint)( power*2 ) );
				StreamWriter.WriteUInt16( body, (uint)log );
				StreamWriter.WriteUInt16( body, (uint)( ( segments - power )*2 ) );
				foreach ( int end in ends )
					StreamWriter.WriteUInt16( body, (uint)end );
				// This is the reserved pad between the end codes and the start codes.
				StreamWriter.WriteUInt16( body, 0 );
				foreach ( int start in starts )
					StreamWriter.WriteUInt16( body, (uint)start );
				foreach ( int delta in deltas )
					StreamWriter.WriteUInt16( body, (uint)( delta & 0xFFFF ) );
				// Every idRangeOffset is written as 0, so readers rely on the deltas alone.
				for ( int i = 0; i < segments; i++ )
					StreamWriter.WriteUInt16( body, 0 );
			}
			StreamWriter.WriteUInt16( output, (uint)Format );
			// The length includes the 6-byte header, and the language field that follows is
			// written as 0.
			StreamWriter.WriteUInt16( output, (uint)( body.Length + 6 ) );
			StreamWriter.WriteUInt16( output, 0 );
			body.WriteTo( output );
		}
	}
}
