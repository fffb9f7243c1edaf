/*
 * Keeps a stream's bytes in a Stream field, with a flag telling whether those bytes are already
 * encoded. GetData, OpenStream and OpenData all go through GetDecodedData, which inflates only
 * when /Filter is exactly FlateDecode. Each setter reads the incoming stream into a fresh
 * MemoryStream, so later writes to the caller's stream do not reach this object.
 */
using System.IO;
using App.Markers;

namespace Document.Objects
{
	/// <summary>
	/// A stream: its dictionary and its data. Data given unencoded is Flate-compressed when the
	/// stream is written; /Length is set then.
	/// </summary>
	internal sealed class PdfStreamObject : PdfValue, PdfStream
	{
		private Stream data;
		private PdfDictionaryObject dictionary;
		private bool encoded;
		public int ObjectNumber;
		public int GenerationNumber;

		public PdfStreamObject(Stream data, PdfDictionaryObject dictionary, bool encoded)
		{
			this.data = data;
			this.dictionary = dictionary;
			this.encoded = encoded;
			// The same dictionary instance is kept and linked back to this stream as its parent.
			dictionary.Parent = this;
		}

		public override PdfObjectType Kind
		{
			get { return PdfObjectType.Stream; }
		}

		public PdfDictionary Dictionary
		{
			get { return dictionary; }
		}

		public bool IsExternal
		{
			// An /F key of any value makes the stream count as external.
			get { return dictionary.ContainsKey("F"); }
		}

		public bool IsEncrypted
		{
			get { return false; }
		}

		public CryptFilter CryptFilter
		{
			get { return null; }
		}

		/// <summary>
		/// Compresses unencoded data and sets /Filter and /Length to match the data written.
		/// </summary>
		public Stream GetDataStream()
		{
			if (!encoded)
			{
				// ReadAll rewinds the old stream first, so the whole data is compressed whatever
				// its position.
				data = new MemoryStream(FlateFilter.Encode(ReadAll(data)));
				dictionary["Filter"] = App.Markers.PdfFactory.CreateName("FlateDecode");
				encoded = true;
			}
			// /Length is refreshed on every call. For data given through SetRawData or
			// SetEncodedData, it is the byte count as stored.
			dictionary["Length"] = App.Markers.PdfFactory.CreateInteger(data.Length);
			data.Position = 0;
			return data;
		}

		private static byte[] ReadAll(Stream stream)
		{
			// The stream must be seekable. It is read in 4096-byte chunks, so 10000 bytes take
			// reads of 4096, 4096 and 1808.
			stream.Position = 0;
			MemoryStream copy = new MemoryStream();
			byte[] buffer = new byte[4096];
			int n;
			while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
				copy.Write(buffer, 0, n);
			return copy.ToArray();
		}

		public Stream GetRawData()
		{
			data.Position = 0;
			return data;
		}

		public Stream GetData()
		{
			return GetDecodedData();
		}

		public Stream OpenStream()
		{
			return GetDecodedData();
		}

		public Stream OpenData()
		{
			return GetDecodedData();
		}

		public Stream GetDecodedData()
		{
			if (!encoded)
				return GetRawData();
			PdfName filter = dictionary["Filter"] as PdfName;
			if (filter != null && filter.Value == "FlateDecode")
				return new MemoryStream(FlateFilter.Decode(ReadAll(data)));
			// Any other filter, or a filter array, gets the stored bytes back still encoded.
			return GetRawData();
		}

		public Stream GetEncodedData(PdfItem filter, PdfItem decodeParms)
		{
			return GetDataStream();
		}

		public void SetData(Stream stream)
		{
			SetDecodedData(stream, true);
		}

		public void SetRawData(Stream stream)
		{
			SetRawData(stream, false);
		}

		public void SetDecodedData(Stream stream)
		{
			SetDecodedData(stream, true);
		}

		public void SetEncodedData(Stream stream, PdfItem filter, PdfItem decodeParms)
		{
			SetEncodedData(stream, filter, decodeParms, false);
		}

		public void SetData(Stream stream, bool compress)
		{
			SetDecodedData(stream, compress);
		}

		public void SetRawData(Stream stream, bool compress)
		{
			data = new MemoryStream(ReadAll(stream));
			// Marking the data encoded stops GetDataStream from compressing it again, and /Filter
			// is left as it was.
			encoded = true;
			IsModified = true;
		}

		/// <summary>
		/// Without compression the data is stored as it is and any filter is dropped.
		/// </summary>
		public void SetDecodedData(Stream stream, bool compress)
		{
			data = new MemoryStream(ReadAll(stream));
			dictionary.Remove("Filter");
			// With compress true, encoded becomes false, so the next GetDataStream call compresses
			// the data and adds /Filter.
			encoded = !compress;
			IsModified = true;
		}

		public void SetEncodedData(Stream stream, PdfItem filter, PdfItem decodeParms, bool compress)
		{
			data = new MemoryStream(ReadAll(stream));
			// Both entries are stored as given, and encoded is set so the bytes are not compressed
			// again.
			dictionary["Filter"] = filter;
			dictionary["DecodeParms"] = decodeParms;
			encoded = true;
			IsModified = true;
		}

		internal override void AssignOwner(App.Markers.Document owner)
		{
			// Only the dictionary takes the owner, and this stream passes it on without keeping
			// it.
			dictionary.AssignOwner(owner);
		}

		public override object Clone()
		{
			// The copy gets its own bytes and a cloned dictionary, and its constructor points that
			// dictionary back at the new stream.
			return new PdfStreamObject(new MemoryStream(ReadAll(data)), (PdfDictionaryObject)dictionary.Clone(), encoded);
		}
	}
}
