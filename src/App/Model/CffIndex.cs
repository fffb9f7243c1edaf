using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// A CFF INDEX: a count, an offset size, count + 1 offsets (from 1) and the object data. Reads
	/// the objects out of a CFF buffer and writes a list of objects back in the same form.
	/// </summary>
	class CffIndex
	{
		/// <summary>
		/// Reads the INDEX at offset and moves offset past it. An INDEX whose offsets run outside
		/// the buffer throws InvalidDataException.
		/// </summary>
		public static byte[][] Read( byte[] data, ref int offset )
		{
			int count = (int)StreamReader.ReadUInt16( data, offset );
			if ( count == 0 )
			{
				offset += 2;
				return new byte[0][];
			}
			int size = data[offset + 2];
			if ( size < 1 || size > 4 )
				throw new InvalidDataException( "CFF INDEX with offset size " + size );
			int offsets = offset + 3, start = offsets + ( count + 1 )*size - 1;
			byte[][] items = new byte[count][];
			int from = ReadOffset( data, offsets, size );
			for ( int i = 0; i < count; i++ )
			{
				int to = ReadOffset( data, offsets + ( i + 1 )*size, size );
				if ( from < 1 || to < from || start + to > data.Length )
					throw new InvalidDataException( "CFF INDEX runs outside the data" );
				items[i] = new byte[to - from];
				System.Array.Copy( data, start + from, items[i], 0, to - from );
				from = to;
			}
			offset = start + from;
			return items;
		}

		private static int ReadOffset( byte[] data, int at, int size )
		{
			if ( at + size > data.Length )
				throw new InvalidDataException( "CFF INDEX runs outside the data" );
			int value = 0;
			for ( int i = 0; i < size; i++ )
				value = ( value << 8 ) | data[at + i];
			return value;
		}

		/// <summary>
		/// Writes the objects (byte arrays) as an INDEX with the smallest offset size.
		/// </summary>
		public static void Write( Stream output, IList items )
		{
			StreamWriter.WriteUInt16( output, (uint)items.Count );
			if ( items.Count == 0 )
				return;
			int total = 1;
			foreach ( byte[] item in items )
				total += item.Length;
			int size = total < 0x100 ? 1 : total < 0x10000 ? 2 : total < 0x1000000 ? 3 : 4;
			output.WriteByte( (byte)size );
			int offset = 1;
			for ( int i = 0; i <= items.Count; i++ )
			{
				for ( int shift = ( size - 1 )*8; shift >= 0; shift -= 8 )
					output.WriteByte( (byte)( offset >> shift ) );
				if ( i < items.Count )
					offset += ( (byte[])items[i] ).Length;
			}
			foreach ( byte[] item in items )
				output.Write( item, 0, item.Length );
		}
	}
}
