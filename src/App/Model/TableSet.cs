/*
 * Keeps subtables keyed by a platform id and an encoding id. It reads and writes them as a 2-byte
 * field, a 2-byte count, 8-byte records (platform, encoding, 32-bit offset), then the subtable
 * bodies. AddEntry keeps each pair unique by replacing any entry with the same pair. Save sorts
 * the list in place by platform then encoding, renders each FontTable to memory to learn its
 * length, then writes the records with computed offsets and the bodies in that order.
 */
using System;
using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// Summary description for TableSet.
	/// </summary>
	class TableSet
	{
		public TableSet()
		{
		}
		/// <summary>
		/// Reads the count at byte 2 and the records from byte 4, passing each offset to FontTable
		/// exactly as read.
		/// </summary>
		public TableSet( Stream stream )
		{
			stream.Seek( 2, SeekOrigin.Begin );
			byte[] buffer = new byte[8];
			stream.Read( buffer, 0, 2 );
			uint count = StreamReader.ReadUInt16( buffer );
			int platformId, encodingId, offset, position;
			FontTable subtable = null;

			for ( int i = 0; i < count; i++ )
			{
				stream.Read( buffer, 0, 8 );
				platformId = (int)StreamReader.ReadUInt16( buffer );
				encodingId = (int)StreamReader.ReadUInt16( buffer, 2 );
				offset = StreamReader.ReadInt32( buffer, 4 );
				// The position just after this record is saved and restored, so the next record is
				// read from the right place whatever FontTable does with the stream.
				position = (int)stream.Position;
				subtable = new FontTable( stream, offset );
				subtable.PlatformId = platformId;
				subtable.EncodingId = encodingId;
				entries.Add( subtable );
				stream.Seek( position, SeekOrigin.Begin );
			}
		}
		private ArrayList entries = new ArrayList();

		/// <summary>
		/// Returns null for an index at or past the end of the list.
		/// </summary>
		public FontTable GetEntry( int index )
		{
			if ( index < entries.Count )
				return (entries[index] as FontTable);
			return null;
		}

		/// <summary>
		/// Any entry with the same platform and encoding is removed first, and a -1 from FindEntry
		/// is ignored. The new table is then appended at the end.
		/// </summary>
		public void AddEntry( FontTable table )
		{
			RemoveEntryAt( FindEntry( table.PlatformId, table.EncodingId ) );
			entries.Add( table );
		}

		public int FindEntry( int platformId, int encodingId )
		{
			for ( int i = 0; i < entries.Count; i++ )
			{
				if ( ( entries[i] as FontTable ).PlatformId == platformId &&
					( entries[i] as FontTable ).EncodingId == encodingId )
					return i;
			}
			return -1;
		}

		public void RemoveEntryAt( int index )
		{
			if ( index >= entries.Count || index < 0 )
				return;
			entries.RemoveAt( index );
		}

		public void ClearEntries()
		{
			entries.Clear();
		}

		public void Save( Stream output )
		{
			// Two zero bytes fill the first header field, followed by the entry count.
			byte[] header = new byte[2];
			output.Write( header, 0, 2 );

			StreamWriter.WriteUInt16( output, (uint)entries.Count );
			int count = entries.Count;
			object temp;

			// Bubble sort by PlatformId, then EncodingId, swapping only when strictly greater, so
			// equal pairs keep their order. It reorders entries itself, so GetEntry indexes change
			// after a save.
			for ( int i = 0; i < count-1; i++ )
			{
				for ( int j = 1; j < count; j++ )
				{
					if ( ( entries[j-1] as FontTable ).PlatformId > ( entries[j] as FontTable ).PlatformId )
					{
						temp = entries[j];
						entries[j] = entries[j-1];
						entries[j-1] = temp;
					}
					else if ( ( entries[j-1] as FontTable ).PlatformId == ( entries[j] as FontTable ).PlatformId &&
						( entries[j-1] as FontTable ).EncodingId > ( entries[j] as FontTable ).EncodingId )
					{
						temp = entries[j];
						entries[j] = entries[j-1];
						entries[j-1] = temp;
					}
				}
			}

			MemoryStream[] streams = new MemoryStream[count];
			for ( int i = 0; i < count; i++ )
			{
				streams[i] = new MemoryStream();
				(entries[i] as FontTable).Save( streams[i] );
			}

			// Bodies start after the 4-byte header and 8 bytes per record; for example, two bodies
			// of 20 and 30 bytes get offsets 20 and 40.
			int offset = 4 + 8*count;
			for ( int i = 0; i < count; i++ )
			{
				StreamWriter.WriteUInt16( output, (uint)(entries[i] as FontTable).PlatformId );
				StreamWriter.WriteUInt16( output, (uint)(entries[i] as FontTable).EncodingId );
				StreamWriter.WriteUInt32( output, (uint)offset );
				offset += (int)streams[i].Length;
			}

			// Bodies are written in the sorted order, which matches the offsets written above.
			for ( int i = 0; i < count; i++ )
			{
				int length = (int)streams[i].Length;
				byte[] data = new byte[length];
				streams[i].Position = 0;
				streams[i].Read( data, 0, length );
				output.Write( data, 0, length );
			}
		}
	}
}
