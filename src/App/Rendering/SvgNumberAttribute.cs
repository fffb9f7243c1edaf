namespace App.Rendering
{
	/// <summary>
	/// A plain number (an opacity, a miter limit, an angle) or a keyword index (visibility,
	/// display, text-anchor, fill-rule, units), with the default used when it is not given.
	/// </summary>
	internal class SvgNumberAttribute
	{
		private double value;
		private bool isDefault;

		public SvgNumberAttribute(double value, bool isDefault)
		{
			this.value = value;
			this.isDefault = isDefault;
		}

		public SvgNumberAttribute(double value) : this(value, false)
		{
		}

		public double Value
		{
			get { return value; }
		}

		public bool IsDefault
		{
			get { return isDefault; }
		}

		public double GetValue()
		{
			return value;
		}

		/// <summary>
		/// The number in text, or the default when there is none or it does not parse.
		/// </summary>
		public static SvgNumberAttribute Parse(string text, double defaultValue)
		{
			double number;
			if (text != null && SvgNode.TryParseNumber(text.Trim(), out number))
				return new SvgNumberAttribute(number, false);
			return new SvgNumberAttribute(defaultValue, true);
		}

		/// <summary>
		/// The index of text among the keywords, or the default when it is none of them.
		/// </summary>
		public static SvgNumberAttribute Parse(string text, string[] keywords, int defaultValue)
		{
			if (text != null)
			{
				int index = System.Array.IndexOf(keywords, text.Trim());
				if (index >= 0)
					return new SvgNumberAttribute(index, false);
			}
			return new SvgNumberAttribute(defaultValue, true);
		}
	}
}
