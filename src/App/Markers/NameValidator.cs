namespace App.Markers
{
	/// <summary>
	/// Checks a PDF name before it is written. A name may not be empty or hold a NUL, which has no
	/// #XX escape.
	/// </summary>
	internal sealed class NameValidator
	{
		private NameValidator()
		{
		}

		public static System.Exception Validate(string name)
		{
			if (name == null || name.Length == 0)
				return new PdfException("Empty PDF name");
			if (name.IndexOf('\0') >= 0)
				return new PdfException("PDF name contains NUL: " + name);
			return null;
		}
	}
}
