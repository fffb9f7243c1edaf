namespace App.Markers
{
	/// <summary>
	/// A push button (/FT /Btn with the push-button flag).
	/// </summary>
	internal class PushButtonField : Field
	{
		public PushButtonField(PdfObject obj) : base(obj)
		{
		}
	}
}
