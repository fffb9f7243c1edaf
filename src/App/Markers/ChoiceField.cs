namespace App.Markers
{
	/// <summary>
	/// A list or combo box (/FT /Ch).
	/// </summary>
	internal class ChoiceField : Field
	{
		public ChoiceField(PdfObject obj) : base(obj)
		{
		}
	}
}
