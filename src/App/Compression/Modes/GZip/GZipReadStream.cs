using System.IO;

namespace App.Compression.Modes.GZip
{
	/// <summary>
	/// Reads a gzip-compressed stream (.wmz, .emz) as the plain data; over SharpZipLib's reader.
	/// </summary>
	internal class GZipReadStream : ICSharpCode.SharpZipLib.GZip.GZipInputStream
	{
		public GZipReadStream( Stream input ) : base( input )
		{
		}
	}
}
