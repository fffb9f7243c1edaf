namespace App.Markers
{
	/// <summary>
	/// A set of radio buttons (/FT /Btn with the radio flag).
	/// </summary>
	internal class RadioButtonField : Field
	{
		public RadioButtonField(PdfObject obj) : base(obj)
		{
		}
	}
}
