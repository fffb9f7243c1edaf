using System.IO;
using System.IO.Compression;

namespace App.Markers
{
	/// <summary>
	/// The FlateDecode filter: zlib data, that is a two-byte header, the deflate data and an
	/// Adler-32 checksum of the plain bytes.
	/// </summary>
	internal sealed class FlateFilter
	{
		private FlateFilter()
		{
		}

		public static byte[] Encode(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			output.WriteByte(0x78);
			output.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
				deflate.Write(data, 0, data.Length);
			uint a = 1, b = 0;
			foreach (byte value in data)
			{
				a = (a + value) % 65521;
				b = (b + a) % 65521;
			}
			uint adler = (b << 16) | a;
			output.WriteByte((byte)(adler >> 24));
			output.WriteByte((byte)(adler >> 16));
			output.WriteByte((byte)(adler >> 8));
			output.WriteByte((byte)adler);
			return output.ToArray();
		}

		public static byte[] Decode(byte[] data)
		{
			MemoryStream output = new MemoryStream();
			using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
				inflate.CopyTo(output);
			return output.ToArray();
		}
	}
}
