using System.IO;
using System.Collections;

namespace App.Model
{
	/// <summary>
	/// Collects name records and writes them as a name table (format 0), sorted by platform,
	/// encoding, language and name id: Windows strings in UTF-16BE, the others in single bytes.
	/// </summary>
	class NameRecordSink
	{
		private SortedList records = new SortedList();

		/// <summary>
		/// A second record with the same ids replaces the first.
		/// </summary>
		public void Add( NameRecord record )
		{
			records[(long)record.PlatformId << 48 | (long)record.EncodingId << 32 | (long)record.LanguageId << 16 | (long)record.NameId] = record;
		}

		public int Count
		{
			get { return records.Count; }
		}

		public void Save( Stream output )
		{
			MemoryStream strings = new MemoryStream();
			StreamWriter.WriteUInt16( output, 0 );
			StreamWriter.WriteUInt16( output, (uint)records.Count );
			StreamWriter.WriteUInt16( output, (uint)( 6 + records.Count*12 ) );
			foreach ( NameRecord record in records.Values )
			{
				string text = record.value == null ? "" : record.value;
				byte[] bytes = record.PlatformId == 3 ? System.Text.Encoding.BigEndianUnicode.GetBytes( text ) : System.Text.Encoding.ASCII.GetBytes( text );
				StreamWriter.WriteUInt16( output, (uint)record.PlatformId );
				StreamWriter.WriteUInt16( output, (uint)record.EncodingId );
				StreamWriter.WriteUInt16( output, (uint)record.LanguageId );
				StreamWriter.WriteUInt16( output, (uint)record.NameId );
				StreamWriter.WriteUInt16( output, (uint)bytes.Length );
				StreamWriter.WriteUInt16( output, (uint)strings.Length );
				strings.Write( bytes, 0, bytes.Length );
			}
			strings.WriteTo( output );
		}
	}
}
