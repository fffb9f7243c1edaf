namespace App.Markers
{
	/// <summary>
	/// A text field (/FT /Tx).
	/// </summary>
	internal class TextField : Field
	{
		public TextField(PdfObject obj) : base(obj)
		{
		}
	}
}
