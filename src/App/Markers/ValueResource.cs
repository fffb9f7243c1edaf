namespace App.Markers
{
	/// <summary>
	/// An item of a value collection; Data is the object the collection stores.
	/// </summary>
	internal class ValueResource : PdfWrapper
	{
		public static ValueResource Factory(PdfObject obj)
		{
			return new ValueResource(obj);
		}

		public ValueResource(PdfObject obj) : base(obj)
		{
		}

		public PdfItem Data
		{
			get { return baseObject; }
		}
	}
}
