namespace App.Markers
{
	/// <summary>
	/// The profile values stored after the components of a colour array.
	/// </summary>
	internal class ColorProfile : NumericArray
	{
		public ColorProfile(PdfArray values) : base(values, values.Count)
		{
		}
	}
}
