namespace App.Markers
{
	/// <summary>
	/// A check box (/FT /Btn without the push-button and radio flags).
	/// </summary>
	internal class CheckBoxField : Field
	{
		public CheckBoxField(PdfObject obj) : base(obj)
		{
		}
	}
}
