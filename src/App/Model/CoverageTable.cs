/*
 * Copies one glyph coverage table out of a shared buffer and maps a glyph id to its coverage
 * index, or -1 when the glyph is absent. The constructor keeps only the bytes that format 1 (glyph
 * array) or format 2 (range records) needs. LookupCoverageIndex then searches that copy.
 */
using System.IO;

namespace App.Model
{
	/// <summary>
	/// Summary description for CoverageTable.
	/// </summary>
	///
	class CoverageTable
	{
		byte[] data;
		int format, count;
		public CoverageTable( byte[] buffer, int offset)
		{
			format = (int)StreamReader.ReadUInt16( buffer, offset );
			count = (int)StreamReader.ReadUInt16( buffer, offset+2 );
			int arrayLen;
			switch( format )
			{
				case 1:
					// Format 1 is 4 header bytes plus 2 bytes per glyph id; for example, count 5
					// copies 14 bytes.
					arrayLen = ( count + 2 ) * 2;
					data = new byte[arrayLen];
					for( int i = 0; i < arrayLen; i++ )
					{
						data[i] = buffer[offset + i];
					}
					break;
				case 2:
					// Format 2 is 4 header bytes plus 6-byte range records holding start, end and
					// start index.
					arrayLen = count*6 + 4;
					data = new byte[arrayLen];
					for( int i = 0; i < arrayLen; i++ )
					{
						data[i] = buffer[offset + i];
					}
					break;
				// Any other format leaves data null, and every lookup then returns -1.
				default:
					break;
			}
		}

		public int LookupCoverageIndex( int glyphId )
		{
			int low, high, mid, curVal;
			switch( format )
			{
				case 1:
					// glyph indexes
					low = count;
					high = count; mid = 0;
					curVal = 0;		// for debug only

					// Halving moves mid toward the last entry not above glyphId, and a linear scan
					// up to high then looks for an exact match. For ids 10,20,30,40,50 and glyph
					// 40, mid becomes 3 and index 3 is returned.
					while( low > 1)
					{
						low = low/2 ;
						curVal =  (int)StreamReader.ReadUInt16(data, 4+(mid+low-1)*2 );
						if( curVal <= glyphId)
							mid = mid + low;
						else
							high = mid + low ;
					}
					for( mid = ( mid > 0 ? mid : 1 ) ; mid <= high ; mid ++)
					{
						if( (int)StreamReader.ReadUInt16( data, 4+ ( mid-1)*2) == glyphId)
							return( mid-1 );				// glyph found
					}
					return( -1 );							// glyph not found
				case 2:
					low = count;
					high = count ; mid = 0;
					curVal = 0;				// for debug only

					while( low > 1)
					{
						low = low/2 ;
						curVal = (int)StreamReader.ReadUInt16( data, 4 + ( (mid+low-1) * 6) );
						if( curVal <= glyphId)					// range start
							mid = mid + low ;
						else
							high = mid + low;
					}

					for( ; mid < high; mid ++)
					{
						curVal = (int)StreamReader.ReadUInt16( data, 4 + mid * 6);
						if( curVal > glyphId)		// range start
						{
							break;
						}
					}

					// Record mid-1 is the last range starting at or below glyphId. The result is
					// glyphId - start + startIndex; for example, range 30..39 with start index 10
					// maps 33 to 13.
					if( mid == 0 || (int)StreamReader.ReadUInt16( data, 6 + ( (mid-1) * 6) ) < glyphId)
					{
						return( -1 ) ;
					}
					else
					{
						return( glyphId - (int)StreamReader.ReadUInt16( data, 4 + ( (mid-1) * 6) ) +
							(int)StreamReader.ReadUInt16( data, 8 + ( (mid-1) * 6) ) );
					}
				default:
					return( -1 );
			}
		}
	}
}
