using System.IO;

namespace App.Compression.Options
{
	/// <summary>
	/// Writes a zip archive entry by entry: PutNextEntry starts a file, Write adds its bytes and
	/// CloseEntry ends it. Finish writes the central directory and leaves the underlying stream
	/// open.
	/// </summary>
	internal class ZipOutputStream : ICSharpCode.SharpZipLib.Zip.ZipOutputStream
	{
		public ZipOutputStream(Stream output) : base(output)
		{
			IsStreamOwner = false;
		}
	}
}
