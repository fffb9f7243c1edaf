using System;
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// The tables of a TrueType (sfnt) font file by tag. Reads the table directory, gives out and
	/// replaces tables, drops unused glyph outlines for a subset and writes the file back.
	/// </summary>
	class FontFile
	{
		private SortedList tables = new SortedList( StringComparer.Ordinal );
		private uint version = 0x00010000;
		private TrueTypeReader outlines;

		public FontFile()
		{
		}
		public FontFile( Stream stream )
		{
			byte[] buffer = new byte[16];
			stream.Seek( 0, SeekOrigin.Begin );
			stream.Read( buffer, 0, 12 );
			version = StreamReader.ReadUInt32( buffer );
			int count = (int)StreamReader.ReadUInt16( buffer, 4 );
			for ( int i = 0; i < count; i++ )
			{
				stream.Seek( 12 + i*16, SeekOrigin.Begin );
				stream.Read( buffer, 0, 16 );
				string tag = System.Text.Encoding.ASCII.GetString( buffer, 0, 4 );
				int offset = (int)StreamReader.ReadUInt32( buffer, 8 );
				byte[] data = new byte[StreamReader.ReadUInt32( buffer, 12 )];
				stream.Seek( offset, SeekOrigin.Begin );
				stream.Read( data, 0, data.Length );
				tables[tag] = data;
			}
		}

		/// <summary>
		/// "TrueType" for glyf outlines, "OpenType" for CFF ones.
		/// </summary>
		public string TablePrefix
		{
			get { return tables.ContainsKey( "CFF " ) ? "OpenType" : "TrueType"; }
		}

		public byte[] GetTableData( string tag )
		{
			return tables[tag] as byte[];
		}

		/// <summary>
		/// A missing table gives null.
		/// </summary>
		public Stream GetTable( string tag )
		{
			byte[] data = GetTableData( tag );
			return data == null ? null : new MemoryStream( data, false );
		}

		public void SetTable( Stream stream, string tag )
		{
			byte[] data = new byte[stream.Length];
			stream.Position = 0;
			stream.Read( data, 0, data.Length );
			tables[tag] = data;
		}

		public void RemoveTable( string tag )
		{
			tables.Remove( tag );
		}

		public ArrayList CMaps
		{
			get
			{
				ArrayList cmaps = new ArrayList();
				Stream cmap = GetTable( "cmap" );
				if ( cmap != null )
				{
					TableSet set = new TableSet( cmap );
					FontTable entry;
					for ( int i = 0; ( entry = set.GetEntry( i ) ) != null; i++ )
						cmaps.Add( entry );
				}
				return cmaps;
			}
		}

		public int GlyphCount
		{
			get { return (int)StreamReader.ReadUInt16( GetTableData( "maxp" ), 4 ); }
		}

		/// <summary>
		/// The glyph programs of the CFF outlines.
		/// </summary>
		public GlyphCollection Glyphs
		{
			get
			{
				if ( outlines == null )
					outlines = new TrueTypeReader( this );
				return outlines.Glyphs;
			}
		}

		/// <summary>
		/// The advance of a glyph in font units, from the hmtx table.
		/// </summary>
		public int GetAdvanceWidth( int glyph )
		{
			int metrics = (int)StreamReader.ReadUInt16( GetTableData( "hhea" ), 34 );
			return (int)StreamReader.ReadUInt16( GetTableData( "hmtx" ), System.Math.Min( glyph, metrics - 1 )*4 );
		}

		/// <summary>
		/// Left, bottom, right and top of a glyph in font units: from its glyf header, or by
		/// running its CFF program. An empty glyph gives all 0.
		/// </summary>
		public void GetGlyphBounds( int glyph, int[] bounds )
		{
			byte[] glyf = GetTableData( "glyf" );
			if ( glyf == null )
			{
				Glyphs.Get( glyph ).Render( new OutlineSink(), Glyphs, glyph );
				Glyphs.Get( glyph ).CopyBoundsTo( bounds );
				return;
			}
			int[] offsets = GetGlyphOffsets();
			for ( int i = 0; i < 4; i++ )
				bounds[i] = offsets[glyph + 1] - offsets[glyph] < 10 ? 0 : StreamReader.ReadInt16( glyf, offsets[glyph] + 2 + i*2 );
		}

		/// <summary>
		/// Offsets of each glyph in the glyf table; one more entry than there are glyphs.
		/// </summary>
		public int[] GetGlyphOffsets()
		{
			byte[] loca = GetTableData( "loca" );
			bool longOffsets = StreamReader.ReadInt16( GetTableData( "head" ), 50 ) != 0;
			int count = GlyphCount + 1;
			int[] offsets = new int[count];
			for ( int i = 0; i < count; i++ )
				offsets[i] = longOffsets ? (int)StreamReader.ReadUInt32( loca, i*4 ) : (int)StreamReader.ReadUInt16( loca, i*2 ) * 2;
			return offsets;
		}

		/// <summary>
		/// Keeps the outlines of the glyphs whose indices are the keys of glyphs, of glyph 0 and of
		/// the parts of composite glyphs; the other glyphs stay in place with empty outlines, so
		/// glyph indices do not change.
		/// </summary>
		public void LimitGlyphsToGlyphs( Hashtable glyphs )
		{
			byte[] glyf = GetTableData( "glyf" );
			if ( glyf == null )
				return;
			int[] offsets = GetGlyphOffsets();
			int count = offsets.Length - 1;
			bool[] keep = new bool[count];
			Stack pending = new Stack();
			pending.Push( 0 );
			foreach ( object key in glyphs.Keys )
				pending.Push( Convert.ToInt32( key ) );
			while ( pending.Count > 0 )
			{
				int glyph = (int)pending.Pop();
				if ( glyph < 0 || glyph >= count || keep[glyph] )
					continue;
				keep[glyph] = true;
				int at = offsets[glyph];
				if ( offsets[glyph + 1] - at < 10 || StreamReader.ReadInt16( glyf, at ) >= 0 )
					continue;
				// A composite glyph: flags, glyph index, then arguments and an optional scale.
				at += 10;
				int flags;
				do
				{
					flags = (int)StreamReader.ReadUInt16( glyf, at );
					pending.Push( (int)StreamReader.ReadUInt16( glyf, at + 2 ) );
					at += 4 + ( ( flags & 1 ) != 0 ? 4 : 2 );
					if ( ( flags & 8 ) != 0 ) at += 2;
					else if ( ( flags & 0x40 ) != 0 ) at += 4;
					else if ( ( flags & 0x80 ) != 0 ) at += 8;
				}
				while ( ( flags & 0x20 ) != 0 );
			}
			MemoryStream newGlyf = new MemoryStream();
			MemoryStream newLoca = new MemoryStream();
			for ( int i = 0; i < count; i++ )
			{
				StreamWriter.WriteUInt32( newLoca, (uint)newGlyf.Length );
				if ( keep[i] )
				{
					newGlyf.Write( glyf, offsets[i], offsets[i + 1] - offsets[i] );
					while ( newGlyf.Length % 4 != 0 )
						newGlyf.WriteByte( 0 );
				}
			}
			StreamWriter.WriteUInt32( newLoca, (uint)newGlyf.Length );
			SetTable( newGlyf, "glyf" );
			SetTable( newLoca, "loca" );
			byte[] head = (byte[])GetTableData( "head" ).Clone();
			head[50] = 0;
			head[51] = 1;
			tables["head"] = head;
		}

		/// <summary>
		/// Writes the table directory and the tables, four-byte aligned, with their checksums and
		/// the head table's checksum adjustment.
		/// </summary>
		public void Save( Stream output )
		{
			int count = tables.Count, power = 1, log = 0;
			while ( power * 2 <= count )
			{
				power *= 2;
				log++;
			}
			MemoryStream file = new MemoryStream();
			StreamWriter.WriteUInt32( file, version );
			StreamWriter.WriteUInt16( file, (uint)count );
			StreamWriter.WriteUInt16( file, (uint)( power*16 ) );
			StreamWriter.WriteUInt16( file, (uint)log );
			StreamWriter.WriteUInt16( file, (uint)( ( count - power )*16 ) );
			int offset = 12 + count*16, headOffset = -1;
			if ( tables.ContainsKey( "head" ) )
			{
				byte[] head = (byte[])GetTableData( "head" ).Clone();
				head[8] = head[9] = head[10] = head[11] = 0;
				tables["head"] = head;
			}
			foreach ( DictionaryEntry entry in tables )
			{
				byte[] data = (byte[])entry.Value;
				if ( (string)entry.Key == "head" )
					headOffset = offset;
				file.Write( System.Text.Encoding.ASCII.GetBytes( (string)entry.Key ), 0, 4 );
				StreamWriter.WriteUInt32( file, CheckSum( data ) );
				StreamWriter.WriteUInt32( file, (uint)offset );
				StreamWriter.WriteUInt32( file, (uint)data.Length );
				offset += ( data.Length + 3 ) & ~3;
			}
			foreach ( byte[] data in tables.Values )
			{
				file.Write( data, 0, data.Length );
				while ( file.Length % 4 != 0 )
					file.WriteByte( 0 );
			}
			byte[] bytes = file.ToArray();
			if ( headOffset >= 0 )
			{
				uint adjustment = 0xB1B0AFBA - CheckSum( bytes );
				bytes[headOffset + 8] = (byte)( adjustment >> 24 );
				bytes[headOffset + 9] = (byte)( adjustment >> 16 );
				bytes[headOffset + 10] = (byte)( adjustment >> 8 );
				bytes[headOffset + 11] = (byte)adjustment;
			}
			output.Write( bytes, 0, bytes.Length );
		}

		private static uint CheckSum( byte[] data )
		{
			uint sum = 0;
			for ( int i = 0; i < data.Length; i += 4 )
			{
				uint word = 0;
				for ( int j = 0; j < 4; j++ )
					word = ( word << 8 ) | ( i + j < data.Length ? data[i + j] : (uint)0 );
				sum += word;
			}
			return sum;
		}
	}
}
