namespace App.Rendering
{
	/// <summary>
	/// baseline-shift: baseline (the default), sub, super, a percentage of the font size or a
	/// length.
	/// </summary>
	internal class SvgBaselineShift
	{
		private string text;
		private SvgLengthAttribute length;

		public SvgBaselineShift(string text)
		{
			this.text = text == null ? "baseline" : text.Trim();
			length = new SvgLengthAttribute(this.text, 0);
		}

		public bool IsBaseline
		{
			get { return text == "baseline" || (!IsSub && !IsSuper && length.IsDefault); }
		}

		public bool IsSub
		{
			get { return text == "sub"; }
		}

		public bool IsSuper
		{
			get { return text == "super"; }
		}

		public bool IsPercentage
		{
			get { return length.IsPercentage; }
		}

		public bool HasSuffix
		{
			get { return text.EndsWith("%"); }
		}

		public string Text
		{
			get { return text; }
		}

		public double Value
		{
			get { return length.GetValue(); }
		}
	}
}
