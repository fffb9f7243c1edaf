using System.IO;

namespace App.Compression.Modes.Streams
{
	/// <summary>
	/// Reads what a zlib stream holds (a reply sent with Content-Encoding: deflate).
	/// </summary>
	internal class DeflateReadStream : ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream
	{
		public DeflateReadStream(Stream input) : base(input)
		{
		}
	}
}
