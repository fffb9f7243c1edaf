namespace App.Markers
{
	/// <summary>
	/// A signature field (/FT /Sig).
	/// </summary>
	internal class SignatureField : Field
	{
		public SignatureField(PdfObject obj) : base(obj)
		{
		}
	}
}
