namespace App.Model
{
	/// <summary>
	/// Reads the big-endian numbers of font files out of byte buffers.
	/// </summary>
	class StreamReader
	{
		public static uint ReadUInt16( byte[] buffer )
		{
			return ReadUInt16( buffer, 0 );
		}
		public static uint ReadUInt16( byte[] buffer, int offset )
		{
			return (uint)( ( buffer[offset] << 8 ) | buffer[offset+1] );
		}
		public static int ReadInt16( byte[] buffer )
		{
			return ReadInt16( buffer, 0 );
		}
		public static int ReadInt16( byte[] buffer, int offset )
		{
			return (short)ReadUInt16( buffer, offset );
		}
		public static uint ReadUInt32( byte[] buffer )
		{
			return ReadUInt32( buffer, 0 );
		}
		public static uint ReadUInt32( byte[] buffer, int offset )
		{
			return ( ReadUInt16( buffer, offset ) << 16 ) | ReadUInt16( buffer, offset+2 );
		}
		public static int ReadInt32( byte[] buffer )
		{
			return ReadInt32( buffer, 0 );
		}
		public static int ReadInt32( byte[] buffer, int offset )
		{
			return (int)ReadUInt32( buffer, offset );
		}

		/// <summary>
		/// Returns the position of "%!PS-AdobeFont" or "%!FontType1" in the first bytes of the
		/// stream, or -1. The stream is rewound.
		/// </summary>
		public static int FindType1Header( System.IO.Stream stream )
		{
			byte[] head = new byte[64];
			stream.Seek( 0, System.IO.SeekOrigin.Begin );
			int length = stream.Read( head, 0, head.Length );
			stream.Seek( 0, System.IO.SeekOrigin.Begin );
			string text = System.Text.Encoding.ASCII.GetString( head, 0, length );
			int index = text.IndexOf( "%!PS-AdobeFont" );
			return index >= 0 ? index : text.IndexOf( "%!FontType1" );
		}
	}
}
