namespace App.Rendering
{
	/// <summary>
	/// An attribute kept as text: an id, a link, a rule name or a reference such as "#marker".
	/// An absent attribute has the empty string as its value; "none" counts as none.
	/// </summary>
	internal class SvgStringAttribute
	{
		private string value;
		private bool hasValue;

		public SvgStringAttribute(string value)
		{
			hasValue = value != null;
			this.value = value == null ? "" : value.Trim();
		}

		public string Value
		{
			get { return value; }
		}

		public bool HasValue
		{
			get { return hasValue && value.Length != 0; }
		}

		public bool IsNone
		{
			get { return !HasValue || value == "none"; }
		}

		/// <summary>
		/// A reference written as url(#id) becomes "#id"; anything else is kept as written.
		/// </summary>
		public static SvgStringAttribute FromUrl(string text)
		{
			if (text != null)
			{
				text = text.Trim();
				if (text.StartsWith("url("))
				{
					int end = text.IndexOf(')');
					text = text.Substring(4, (end < 0 ? text.Length : end) - 4).Trim().Trim('\'', '"');
				}
			}
			return new SvgStringAttribute(text);
		}
	}
}
