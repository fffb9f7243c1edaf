/*
 * Reads a format word at stream offset 4 and a version after it. Only when format is 0 are the
 * next 32 signed 16-bit values stored in metrics; otherwise metrics stay zero.
 */
using System.IO;

namespace App.Model
{
	/// <summary>
	/// Summary description for FontHeader.
	/// </summary>
	class FontHeader
	{
		public FontHeader()
		{
		}
		public FontHeader( Stream stream )
		{
			stream.Seek( 4, SeekOrigin.Begin );
			byte[] buffer = new byte[4];
			stream.Read( buffer, 0, 2 );
			int format = (int)StreamReader.ReadUInt16( buffer );
			stream.Read( buffer, 0, 2 );
			version = (int)StreamReader.ReadUInt16( buffer );
			if ( format != 0 )
				return;
			for ( int i = 0; i < 32; i++ )
			{
				stream.Read( buffer, 0, 2 );
				metrics[i] = StreamReader.ReadInt16( buffer );
			}
		}

		public int version = 0;
		public int[] metrics = new int[32];


		public void Save( Stream output )
		{
		}
	}
}
