using System;
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// A CFF font (the first font of a CFF FontSet, such as the "CFF " table of an OpenType font):
	/// its Top DICT, strings, charset, encoding, private dictionaries and glyph programs. Widths
	/// and bounds come from running the charstrings. WriteCidFont writes a CID-keyed CFF of some
	/// of its glyphs.
	/// </summary>
	class Font2
	{
		private string name;
		private TopDict top;
		private TopDict charStrings = new TopDict();
		private TopDict[] privates;
		private StringPool strings;
		private GlyphIndexMap charset;
		private GlyphNameList encoding = new GlyphNameList();
		private GlyphCollection glyphs;
		private bool cidKeyed;
		private ArrayList privateAt = new ArrayList();

		/// <summary>
		/// Reads a CFF font. Data that is not CFF, or whose structures run outside it, throws
		/// InvalidDataException.
		/// </summary>
		public Font2( byte[] data )
		{
			if ( data == null || data.Length < 4 || data[0] != 1 || data[2] < 4 )
				throw new InvalidDataException( "Not a CFF font" );
			int offset = data[2];
			byte[][] names = CffIndex.Read( data, ref offset );
			byte[][] topDicts = CffIndex.Read( data, ref offset );
			strings = new StringPool( CffIndex.Read( data, ref offset ) );
			byte[][] globalSubrs = CffIndex.Read( data, ref offset );
			if ( names.Length == 0 || topDicts.Length == 0 )
				throw new InvalidDataException( "CFF font set without a font" );
			name = System.Text.Encoding.ASCII.GetString( names[0] );
			top = new TopDict( topDicts[0], 0, topDicts[0].Length, strings );
			offset = top.GetInt( DictKeys.CharStrings, 0 );
			if ( offset <= 0 )
				throw new InvalidDataException( "CFF font without CharStrings" );
			byte[][] programs = CffIndex.Read( data, ref offset );
			charset = new GlyphIndexMap( data, top.GetInt( DictKeys.Charset, 0 ), programs.Length );
			strings.Charset = charset;
			cidKeyed = top.GetOperands( DictKeys.ROS ) != null;
			int[] fdSelect = null;
			if ( cidKeyed )
			{
				offset = top.GetInt( DictKeys.FDArray, 0 );
				byte[][] fontDicts = CffIndex.Read( data, ref offset );
				privates = new TopDict[fontDicts.Length];
				for ( int i = 0; i < fontDicts.Length; i++ )
					privates[i] = ReadPrivate( data, new TopDict( fontDicts[i], 0, fontDicts[i].Length, strings ) );
				fdSelect = ReadFDSelect( data, top.GetInt( DictKeys.FDSelect, 0 ), programs.Length );
			}
			else
			{
				privates = new TopDict[] { ReadPrivate( data, top ) };
				ReadEncoding( data, top.GetInt( DictKeys.Encoding, 0 ) );
			}
			byte[][][] localSubrs = new byte[privates.Length][][];
			double[] defaultWidths = new double[privates.Length], nominalWidths = new double[privates.Length];
			for ( int i = 0; i < privates.Length; i++ )
			{
				localSubrs[i] = new byte[0][];
				int subrs = privates[i].GetInt( DictKeys.Subrs, 0 );
				if ( subrs > 0 )
				{
					offset = (int)privateAt[i] + subrs;
					localSubrs[i] = CffIndex.Read( data, ref offset );
				}
				defaultWidths[i] = privates[i].GetInt( DictKeys.DefaultWidthX, 0 );
				nominalWidths[i] = privates[i].GetInt( DictKeys.NominalWidthX, 0 );
			}
			glyphs = new GlyphCollection( programs, globalSubrs, localSubrs, defaultWidths, nominalWidths, fdSelect, charset );
			if ( !cidKeyed )
			{
				for ( int i = programs.Length - 1; i >= 0; i-- )
					charStrings.Add( GetGlyphName( i ), new IntDictEntry( i ) );
			}
		}

		/// <summary>
		/// The Private DICT named by a Top or Font DICT; its offset goes to privateAt.
		/// </summary>
		private TopDict ReadPrivate( byte[] data, TopDict dict )
		{
			double[] at = dict.GetOperands( DictKeys.Private );
			if ( at == null || at.Length < 2 )
				throw new InvalidDataException( "CFF font without a Private DICT" );
			privateAt.Add( (int)at[1] );
			return new TopDict( data, (int)at[1], (int)at[0], strings );
		}

		private static int[] ReadFDSelect( byte[] data, int offset, int count )
		{
			int[] select = new int[count];
			if ( offset <= 0 || offset >= data.Length )
				throw new InvalidDataException( "CID-keyed CFF font without FDSelect" );
			if ( data[offset] == 0 )
			{
				for ( int i = 0; i < count; i++ )
					select[i] = data[offset + 1 + i];
				return select;
			}
			int ranges = (int)StreamReader.ReadUInt16( data, offset + 1 );
			for ( int i = 0; i < ranges; i++ )
			{
				int at = offset + 3 + i*3;
				int first = (int)StreamReader.ReadUInt16( data, at ), next = (int)StreamReader.ReadUInt16( data, at + 3 );
				for ( int glyph = first; glyph < next && glyph < count; glyph++ )
					select[glyph] = data[at + 2];
			}
			return select;
		}

		/// <summary>
		/// The Standard Encoding (offset 0) or a custom encoding of formats 0 and 1 with its
		/// supplements. The Expert Encoding (offset 1) is not known here and leaves every code
		/// .notdef.
		/// </summary>
		private void ReadEncoding( byte[] data, int offset )
		{
			for ( int code = 0; code < 256; code++ )
				encoding.Set( code, offset == 0 ? strings.GetString( StringPool.StandardEncoding[code] ) : ".notdef" );
			if ( offset < 2 )
				return;
			int format = data[offset];
			int count = data[offset + 1], at = offset + 2, glyph = 1;
			if ( ( format & 0x7F ) == 0 )
			{
				for ( int i = 0; i < count; i++ )
					encoding.Set( data[at++], GetGlyphName( glyph++ ) );
			}
			else
			{
				for ( int i = 0; i < count; i++, at += 2 )
				{
					for ( int code = data[at]; code <= data[at] + data[at + 1] && code < 256; code++ )
						encoding.Set( code, GetGlyphName( glyph++ ) );
				}
			}
			if ( ( format & 0x80 ) == 0 )
				return;
			int supplements = data[at++];
			for ( int i = 0; i < supplements; i++, at += 3 )
				encoding.Set( data[at], strings.GetString( (int)StreamReader.ReadUInt16( data, at + 1 ) ) );
		}

		/// <summary>
		/// The Top DICT entries; FontInfo gives the Top DICT itself (CFF keeps the Type 1 FontInfo
		/// entries there), CharStrings the glyph names with their indices.
		/// </summary>
		public IPrototype this[DictKeys key]
		{
			get
			{
				if ( key == DictKeys.FontInfo )
					return top;
				if ( key == DictKeys.CharStrings )
					return charStrings;
				return top[key];
			}
		}

		public string PostScriptName
		{
			get { return name; }
		}

		public string FamilyName
		{
			get { return GetText( DictKeys.FamilyName ); }
		}

		public string FullName
		{
			get { return GetText( DictKeys.FullName ); }
		}

		public string Weight
		{
			get { return GetText( DictKeys.Weight ); }
		}

		private string GetText( DictKeys key )
		{
			StringValue value = top[key] as StringValue;
			return value == null ? null : value.Value;
		}

		public bool IsCidKeyed
		{
			get { return cidKeyed; }
		}

		public int GlyphCount
		{
			get { return glyphs.Count; }
		}

		public GlyphCollection Glyphs
		{
			get { return glyphs; }
		}

		public StringPool Strings
		{
			get { return strings; }
		}

		/// <summary>
		/// The glyph names by character code.
		/// </summary>
		public GlyphNameList Encoding
		{
			get { return encoding; }
		}

		/// <summary>
		/// A copy of the FontBBox (all 0 when the font has none).
		/// </summary>
		public int[] FontBBox
		{
			get
			{
				double[] box = top.GetOperands( DictKeys.FontBBox );
				int[] result = new int[4];
				for ( int i = 0; box != null && i < 4 && i < box.Length; i++ )
					result[i] = (int)Math.Round( box[i] );
				return result;
			}
		}

		/// <summary>
		/// The glyph's name; in a CID-keyed font, "cid" and its CID.
		/// </summary>
		public string GetGlyphName( int glyph )
		{
			int id = charset.GetStringId( glyph );
			return cidKeyed ? "cid" + id : strings.GetString( id );
		}

		/// <summary>
		/// 0 (.notdef) for a name the font lacks.
		/// </summary>
		public int GetGlyphIndex( string glyphName )
		{
			IntDictEntry entry = charStrings[glyphName] as IntDictEntry;
			return entry == null ? 0 : entry.IntValue;
		}

		/// <summary>
		/// Runs the glyph's program into a fresh sink, which then holds its width and bounds.
		/// </summary>
		public OutlineSink Render( int glyph )
		{
			OutlineSink sink = new OutlineSink();
			glyphs.Get( glyph ).Render( sink, glyphs, glyph );
			return sink;
		}

		public int GetWidth( int glyph )
		{
			return (int)Math.Round( Render( glyph ).Width );
		}

		public int GetAdvanceWidth( string glyphName )
		{
			return GetWidth( GetGlyphIndex( glyphName ) );
		}

		/// <summary>
		/// The bounds of the glyph that the encoding gives the character code.
		/// </summary>
		public void GetGlyphBounds( int code, int[] bounds )
		{
			GetGlyphBounds( encoding.GetName( code ), bounds );
		}

		public void GetGlyphBounds( string glyphName, int[] bounds )
		{
			Render( GetGlyphIndex( glyphName ) ).Bounds.CopyTo( bounds, 0 );
		}

		/// <summary>
		/// Writes a CID-keyed CFF font (Registry Adobe, Ordering Identity) holding .notdef and the
		/// glyphs of glyphsByCid (CID to glyph index, CIDs above 0), in CID order, with the
		/// subroutines and private dictionaries unchanged, so that a PDF CIDFontType0 can show
		/// its CIDs.
		/// </summary>
		public void WriteCidFont( Stream output, SortedList glyphsByCid )
		{
			ArrayList programs = new ArrayList(), cids = new ArrayList(), select = new ArrayList();
			programs.Add( ReadProgram( 0 ) );
			select.Add( glyphs.GetFontDict( 0 ) );
			int lastCid = 0;
			foreach ( DictionaryEntry entry in glyphsByCid )
			{
				int glyph = (int)entry.Value;
				programs.Add( ReadProgram( glyph ) );
				cids.Add( (int)entry.Key );
				select.Add( glyphs.GetFontDict( glyph ) );
				lastCid = (int)entry.Key;
			}
			// Two passes: offsets are written in five bytes, so the Top DICT's size does not
			// depend on them.
			MemoryStream topDict = WriteTopDict( new int[4], lastCid + 1 );
			MemoryStream body = new MemoryStream();
			ArrayList topDicts = new ArrayList();
			topDicts.Add( topDict.ToArray() );
			CffIndex.Write( body, topDicts );
			CffIndex.Write( body, new byte[][] { System.Text.Encoding.ASCII.GetBytes( "Adobe" ), System.Text.Encoding.ASCII.GetBytes( "Identity" ) } );
			CffIndex.Write( body, glyphs.GlobalSubrs );
			byte[] nameIndex = NameIndex();
			int start = 4 + nameIndex.Length;
			int[] offsets = new int[4];
			offsets[0] = start + (int)body.Length;
			body.WriteByte( 0 );
			foreach ( int cid in cids )
				StreamWriter.WriteUInt16( body, (uint)cid );
			offsets[1] = start + (int)body.Length;
			body.WriteByte( 3 );
			int ranges = 0;
			MemoryStream rangeData = new MemoryStream();
			for ( int i = 0; i < select.Count; i++ )
			{
				if ( i > 0 && (int)select[i] == (int)select[i - 1] )
					continue;
				StreamWriter.WriteUInt16( rangeData, (uint)i );
				rangeData.WriteByte( (byte)(int)select[i] );
				ranges++;
			}
			StreamWriter.WriteUInt16( body, (uint)ranges );
			rangeData.WriteTo( body );
			StreamWriter.WriteUInt16( body, (uint)select.Count );
			offsets[2] = start + (int)body.Length;
			CffIndex.Write( body, programs );
			offsets[3] = start + (int)body.Length;
			// Each Font DICT names its Private DICT, written after the FDArray; the FDArray's
			// size is fixed by the five-byte operands.
			ArrayList fontDicts = new ArrayList();
			for ( int i = 0; i < privates.Length; i++ )
				fontDicts.Add( new byte[11] );
			MemoryStream fdArray = new MemoryStream();
			CffIndex.Write( fdArray, fontDicts );
			int privateAt = offsets[3] + (int)fdArray.Length;
			MemoryStream privateData = new MemoryStream();
			for ( int i = 0; i < privates.Length; i++ )
			{
				MemoryStream dict = new MemoryStream();
				privates[i].WriteEntries( dict, DictKeys.Subrs );
				byte[][] subrs = glyphs.GetLocalSubrs( i );
				if ( subrs.Length > 0 )
					TopDict.WriteEntry( dict, DictKeys.Subrs, (int)dict.Length + 6 );
				MemoryStream fontDict = new MemoryStream();
				TopDict.WriteEntry( fontDict, DictKeys.Private, (int)dict.Length, privateAt + (int)privateData.Length );
				fontDicts[i] = fontDict.ToArray();
				dict.WriteTo( privateData );
				if ( subrs.Length > 0 )
					CffIndex.Write( privateData, subrs );
			}
			fdArray.SetLength( 0 );
			CffIndex.Write( fdArray, fontDicts );
			fdArray.WriteTo( body );
			privateData.WriteTo( body );
			topDicts[0] = WriteTopDict( offsets, lastCid + 1 ).ToArray();
			MemoryStream topIndex = new MemoryStream();
			CffIndex.Write( topIndex, topDicts );
			output.Write( new byte[] { 1, 0, 4, 4 }, 0, 4 );
			output.Write( nameIndex, 0, nameIndex.Length );
			topIndex.WriteTo( output );
			output.Write( body.GetBuffer(), (int)topIndex.Length, (int)( body.Length - topIndex.Length ) );
		}

		private byte[] NameIndex()
		{
			MemoryStream index = new MemoryStream();
			CffIndex.Write( index, new byte[][] { System.Text.Encoding.ASCII.GetBytes( name ) } );
			return index.ToArray();
		}

		/// <summary>
		/// charset, FDSelect, CharStrings and FDArray offsets, in that order.
		/// </summary>
		private MemoryStream WriteTopDict( int[] offsets, int cidCount )
		{
			MemoryStream dict = new MemoryStream();
			TopDict.WriteEntry( dict, DictKeys.ROS, 391, 392, 0 );
			top.WriteEntries( dict, DictKeys.ROS, DictKeys.CIDCount, DictKeys.Charset, DictKeys.Encoding, DictKeys.CharStrings, DictKeys.Private, DictKeys.FDArray, DictKeys.FDSelect,
				DictKeys.Version, DictKeys.Notice, DictKeys.FullName, DictKeys.FamilyName, DictKeys.Weight, DictKeys.Copyright, DictKeys.PostScript, DictKeys.BaseFontName, DictKeys.FontName, DictKeys.UniqueID, DictKeys.XUID, DictKeys.UIDBase );
			TopDict.WriteEntry( dict, DictKeys.CIDCount, cidCount );
			TopDict.WriteEntry( dict, DictKeys.Charset, offsets[0] );
			TopDict.WriteEntry( dict, DictKeys.FDSelect, offsets[1] );
			TopDict.WriteEntry( dict, DictKeys.CharStrings, offsets[2] );
			TopDict.WriteEntry( dict, DictKeys.FDArray, offsets[3] );
			return dict;
		}

		private byte[] ReadProgram( int glyph )
		{
			FontProgram program = glyphs.Get( glyph );
			byte[] data = new byte[program.Length];
			if ( program.Stream != null )
			{
				program.Stream.Position = 0;
				program.Stream.Read( data, 0, data.Length );
			}
			return data;
		}
	}
}
