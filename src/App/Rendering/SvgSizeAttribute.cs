namespace App.Rendering
{
	/// <summary>
	/// A width or height: a length that may not be negative. A negative size is left at its
	/// default.
	/// </summary>
	internal class SvgSizeAttribute : SvgLengthAttribute
	{
		public SvgSizeAttribute(string text, double defaultValue)
			: base(text != null && text.Trim().StartsWith("-") ? null : text, defaultValue)
		{
		}
	}
}
