using System.IO;

namespace App.Compression.Modes.Streams
{
	/// <summary>
	/// Reads what a gzip stream holds (a reply sent with Content-Encoding: gzip).
	/// </summary>
	internal class GZipReadStream : ICSharpCode.SharpZipLib.GZip.GZipInputStream
	{
		public GZipReadStream(Stream input) : base(input)
		{
		}
	}
}
