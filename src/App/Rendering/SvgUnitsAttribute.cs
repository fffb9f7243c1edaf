namespace App.Rendering
{
	/// <summary>
	/// The units of a pattern, mask, clip path or gradient: 0 for userSpaceOnUse, 1 for
	/// objectBoundingBox.
	/// </summary>
	internal class SvgUnitsAttribute : SvgNumberAttribute
	{
		private static readonly string[] Keywords = { "userSpaceOnUse", "objectBoundingBox" };

		public SvgUnitsAttribute(string text, int defaultValue)
			: base(Parse(text, Keywords, defaultValue).Value, Parse(text, Keywords, defaultValue).IsDefault)
		{
		}

		public new int Value
		{
			get { return (int)base.Value; }
		}
	}
}
