namespace App.Rendering
{
	/// <summary>
	/// A fill or stroke value: none, a colour (currentColor takes the color property) or a
	/// reference to a gradient or pattern, url(#id), with a fallback colour.
	/// </summary>
	internal class SvgPaintAttribute
	{
		private bool isNone;
		private SvgColor color;
		private SvgStringAttribute reference;

		public SvgPaintAttribute(string text, string currentColor)
		{
			text = text == null ? "" : text.Trim();
			if (text.StartsWith("url("))
			{
				int end = text.IndexOf(')');
				reference = SvgStringAttribute.FromUrl(end < 0 ? text : text.Substring(0, end + 1));
				if (end >= 0)
					color = Resolve(text.Substring(end + 1).Trim(), currentColor);
			}
			else if (text == "none" || text.Length == 0)
				isNone = true;
			else
			{
				color = Resolve(text, currentColor);
				isNone = color == null;
			}
		}

		private static SvgColor Resolve(string text, string currentColor)
		{
			if (text == "currentColor")
				text = currentColor;
			return SvgColor.Parse(text);
		}

		public bool IsNone
		{
			get { return isNone; }
		}

		public bool IsReference
		{
			get { return reference != null && reference.HasValue; }
		}

		public SvgColor GetColor()
		{
			return color;
		}

		public SvgStringAttribute GetReference()
		{
			return reference;
		}
	}
}
