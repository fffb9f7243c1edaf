namespace App.Markers
{
	/// <summary>
	/// The function that maps a tint to the alternate colour space of a Separation or DeviceN
	/// space.
	/// </summary>
	internal class TintFunction : PdfWrapper
	{
		public static TintFunction Factory(PdfObject obj)
		{
			return new TintFunction(obj);
		}

		public TintFunction(PdfObject obj) : base(obj)
		{
		}
	}
}
