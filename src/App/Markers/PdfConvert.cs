/*
 * Both overloads build a new direct array through PdfFactory and only read the input.
 */
namespace App.Markers
{
	/// <summary>
	/// Turns number lists into PDF arrays.
	/// </summary>
	internal sealed class PdfConvert
	{
		private PdfConvert()
		{
		}

		public static PdfArray ToArray(double[] values)
		{
			// Whole doubles such as 2.0 become integers, others like 2.5 reals.
			return PdfFactory.CreateArray(false, values);
		}

		public static PdfArray ToArray(int[] values)
		{
			PdfArray array = PdfFactory.CreateArray();
			foreach (int value in values)
				array.Add(PdfFactory.CreateInteger(value));
			return array;
		}
	}
}
