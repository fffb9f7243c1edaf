namespace App.Markers
{
	/// <summary>
	/// An item of an entry collection; Data is the view whose object the collection stores.
	/// </summary>
	internal class ResourceItem : PdfWrapper
	{
		public static ResourceItem Factory(PdfObject obj)
		{
			return new ResourceItem(obj);
		}

		public ResourceItem(PdfObject obj) : base(obj)
		{
		}

		public PdfWrapper Data
		{
			get { return this; }
		}
	}
}
