/*
 * Loads signed 16-bit glyph ids from the stream's current position into glyphIds, taking Length/2
 * values, so a trailing odd byte is ignored.
 */
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// Summary description for GlyphIndexList.
	/// </summary>
	class GlyphIndexList
	{
		public GlyphIndexList()
		{
		}
		public GlyphIndexList( Stream stream )
		{
			int count = (int)stream.Length / 2;
			byte[] buffer = new byte[2];
			for ( int i = 0; i < count; i++ )
			{
				stream.Read( buffer, 0, 2 );
				glyphIds.Add( StreamReader.ReadInt16( buffer ) );
			}
		}

		public ArrayList glyphIds = new ArrayList();


		public void Save( Stream output )
		{
		}
	}
}
