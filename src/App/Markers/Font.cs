namespace App.Markers
{
	/// <summary>
	/// A font dictionary, as a graphics state's /Font entry refers to it.
	/// </summary>
	internal class Font : PdfWrapper
	{
		public static Font Factory(PdfObject obj)
		{
			return new Font(obj);
		}

		public Font(PdfObject obj) : base(obj)
		{
		}
	}
}
