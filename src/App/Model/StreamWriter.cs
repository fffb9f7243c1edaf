/*
 * Writes integers to a stream big-endian, high byte first; the signed and 32-bit writers all
 * reduce to pairs of WriteUInt16 calls.
 */
using System.IO;

namespace App.Model
{
	/// <summary>
	/// Writes the big-endian numbers of font files to a stream.
	/// </summary>
	class StreamWriter
	{
		public static void WriteUInt16( Stream output, uint value )
		{
			output.WriteByte( (byte)( value >> 8 ) );
			output.WriteByte( (byte)value );
		}
		public static void WriteInt16( Stream output, int value )
		{
			// The cast keeps the two's-complement bits, so -2 writes FF FE.
			WriteUInt16( output, (uint)value );
		}
		public static void WriteUInt32( Stream output, uint value )
		{
			WriteUInt16( output, value >> 16 );
			WriteUInt16( output, value & 0xFFFF );
		}
		public static void WriteInt32( Stream output, int value )
		{
			WriteUInt32( output, (uint)value );
		}
	}
}
