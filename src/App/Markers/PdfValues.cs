/*
 * Thin static wrappers over PdfFactory; GetName and CreateName make the same call.
 */
namespace App.Markers
{
	/// <summary>
	/// Shorthands for making single PDF values.
	/// </summary>
	internal sealed class PdfValues
	{
		private PdfValues()
		{
		}

		public static PdfName GetName(string name)
		{
			return PdfFactory.CreateName(name);
		}

		public static PdfName CreateName(string name)
		{
			return PdfFactory.CreateName(name);
		}

		/// <summary>
		/// Each whole value becomes an integer and any other a real, as PdfFactory.CreateNumber
		/// decides.
		/// </summary>
		public static PdfArray FromArray(double[] values)
		{
			return PdfFactory.CreateArray(false, values);
		}

		public static PdfReal Create(double value)
		{
			// Always a real, even for a whole value such as 3.0.
			return PdfFactory.CreateReal(value);
		}

		public static PdfString Create(string value)
		{
			return PdfFactory.CreateString(value);
		}
	}
}
