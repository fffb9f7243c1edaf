namespace App.Markers
{
	/// <summary>
	/// An item of a named entry collection; Data is the object the collection stores.
	/// </summary>
	internal class NamedResourceItem : PdfWrapper
	{
		public static NamedResourceItem Factory(PdfObject obj)
		{
			return new NamedResourceItem(obj);
		}

		public NamedResourceItem(PdfObject obj) : base(obj)
		{
		}

		public PdfItem Data
		{
			get { return baseObject; }
		}
	}
}
