namespace App.Markers
{
	/// <summary>
	/// The additional actions of a form field (/AA: keystroke, format, validate, calculate).
	/// </summary>
	internal class FieldActions : PdfWrapper
	{
		public static FieldActions Factory(PdfObject obj)
		{
			return new FieldActions(obj);
		}

		public FieldActions(PdfObject obj) : base(obj)
		{
		}
	}
}
