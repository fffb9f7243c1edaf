namespace App.Markers
{
	/// <summary>
	/// A halftone dictionary or stream of a graphics state.
	/// </summary>
	internal class Halftone : PdfWrapper
	{
		public static Halftone Factory(PdfObject obj)
		{
			return new Halftone(obj);
		}

		public Halftone(PdfObject obj) : base(obj)
		{
		}
	}
}
