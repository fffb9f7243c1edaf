namespace App.Markers
{
	/// <summary>
	/// A PDF date string such as "D:20240131120000+01'00'". A missing string gives a null
	/// String.
	/// </summary>
	internal class PdfDate
	{
		private string text;

		public PdfDate(PdfString value)
		{
			text = value == null ? null : value.Value;
		}

		public PdfDate(System.DateTime time)
		{
			text = time.ToString("'D:'yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
		}

		public string String
		{
			get { return text; }
		}
	}
}
