namespace App.Markers
{
	/// <summary>
	/// A destination array: the page and how to show it, such as [page /XYZ left top zoom].
	/// </summary>
	internal class Destination : PdfWrapper
	{
		public static Destination Factory(PdfObject obj)
		{
			return obj is PdfArray ? new Destination(obj) : null;
		}

		public Destination(PdfObject obj) : base(obj)
		{
		}

		public PdfArray Array
		{
			get { return baseObject as PdfArray; }
		}
	}
}
