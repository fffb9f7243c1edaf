namespace App.Markers
{
	/// <summary>
	/// A media clip or rendition dictionary; Data is the object the collection stores.
	/// </summary>
	internal class MediaResource : PdfWrapper
	{
		public static MediaResource Factory(PdfObject obj)
		{
			return new MediaResource(obj);
		}

		public MediaResource(PdfObject obj) : base(obj)
		{
		}

		public PdfItem Data
		{
			get { return baseObject; }
		}
	}
}
