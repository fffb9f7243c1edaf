using System.IO;

namespace App.Model
{
	/// <summary>
	/// The OS/2 table of a font file, with the fields that are worked out from its glyphs. A table
	/// older than version 2 is taken up to version 2, which has the x-height and cap height.
	/// </summary>
	class Os2Table
	{
		private byte[] data;

		public int AvgCharWidth;
		public int WeightClass;
		public uint[] UnicodeRanges = new uint[4];
		public int Selection;
		public int FirstCharIndex;
		public int LastCharIndex;
		public int TypoAscender;
		public int TypoDescender;
		public int TypoLineGap;
		public int WinAscent;
		public int WinDescent;
		public int XHeight;
		public int CapHeight;

		public Os2Table( Stream stream )
		{
			data = new byte[System.Math.Max( 96, stream.Length )];
			stream.Position = 0;
			stream.Read( data, 0, (int)stream.Length );
			if ( StreamReader.ReadUInt16( data, 0 ) < 2 )
				data[1] = 2;
			AvgCharWidth = StreamReader.ReadInt16( data, 2 );
			WeightClass = (int)StreamReader.ReadUInt16( data, 4 );
			for ( int i = 0; i < 4; i++ )
				UnicodeRanges[i] = StreamReader.ReadUInt32( data, 42 + i*4 );
			Selection = (int)StreamReader.ReadUInt16( data, 62 );
			FirstCharIndex = (int)StreamReader.ReadUInt16( data, 64 );
			LastCharIndex = (int)StreamReader.ReadUInt16( data, 66 );
			TypoAscender = StreamReader.ReadInt16( data, 68 );
			TypoDescender = StreamReader.ReadInt16( data, 70 );
			TypoLineGap = StreamReader.ReadInt16( data, 72 );
			WinAscent = (int)StreamReader.ReadUInt16( data, 74 );
			WinDescent = (int)StreamReader.ReadUInt16( data, 76 );
			XHeight = StreamReader.ReadInt16( data, 86 );
			CapHeight = StreamReader.ReadInt16( data, 88 );
		}

		public void Save( Stream output )
		{
			MemoryStream table = new MemoryStream();
			table.Write( data, 0, 2 );
			StreamWriter.WriteInt16( table, AvgCharWidth );
			StreamWriter.WriteUInt16( table, (uint)WeightClass );
			table.Write( data, 6, 36 );
			foreach ( uint range in UnicodeRanges )
				StreamWriter.WriteUInt32( table, range );
			table.Write( data, 58, 4 );
			StreamWriter.WriteUInt16( table, (uint)Selection );
			// Codes above 0xFFFF are written as 0xFFFF.
			StreamWriter.WriteUInt16( table, (uint)System.Math.Min( FirstCharIndex, 0xFFFF ) );
			StreamWriter.WriteUInt16( table, (uint)System.Math.Min( LastCharIndex, 0xFFFF ) );
			StreamWriter.WriteInt16( table, TypoAscender );
			StreamWriter.WriteInt16( table, TypoDescender );
			StreamWriter.WriteInt16( table, TypoLineGap );
			StreamWriter.WriteUInt16( table, (uint)WinAscent );
			StreamWriter.WriteUInt16( table, (uint)WinDescent );
			table.Write( data, 78, 8 );
			StreamWriter.WriteInt16( table, XHeight );
			StreamWriter.WriteInt16( table, CapHeight );
			table.Write( data, 90, data.Length - 90 );
			table.WriteTo( output );
		}
	}
}
