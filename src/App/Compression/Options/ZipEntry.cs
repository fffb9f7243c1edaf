namespace App.Compression.Options
{
	/// <summary>
	/// One file of a zip archive, by its name inside the archive. Method is the compression method,
	/// as a Level: Store keeps the bytes as they are, Deflate compresses them.
	/// </summary>
	internal class ZipEntry : ICSharpCode.SharpZipLib.Zip.ZipEntry
	{
		public ZipEntry(string name) : base(name)
		{
		}

		public Level Method
		{
			get { return (Level)(int)CompressionMethod; }
			set { CompressionMethod = (ICSharpCode.SharpZipLib.Zip.CompressionMethod)(int)value; }
		}
	}
}
