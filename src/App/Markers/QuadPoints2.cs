namespace App.Markers
{
	/// <summary>
	/// Quad points whose array is stored as it is into a markup annotation's /QuadPoints.
	/// </summary>
	internal class QuadPoints2 : QuadPoints
	{
		internal static new DictionaryWrapper Factory(PdfObject pdfObject) { return new QuadPoints2(pdfObject); }

		public QuadPoints2(PdfObject pdfObject) : base(pdfObject) { }

		public PdfArray ArrayObject
		{
			get { return Target as PdfArray; }
		}
	}
}
