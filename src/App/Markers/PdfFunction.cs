namespace App.Markers
{
	/// <summary>
	/// A function dictionary or stream (/FunctionType 0, 2, 3 or 4).
	/// </summary>
	internal class PdfFunction : PdfWrapper
	{
		public static PdfFunction Factory(PdfObject obj)
		{
			return new PdfFunction(obj);
		}

		public PdfFunction(PdfObject obj) : base(obj)
		{
		}
	}
}
