using System;
using App.Core;

namespace Core.Model
{
	/// <summary>
	/// Text kept as written: an identifier, a quoted string or a shorthand's whole value.
	/// </summary>
	internal class LiteralValue : CssValue
	{
		private string text;

		public LiteralValue(string text)
		{
			this.text = text;
		}

		public LiteralValue(CssString text) : this(text.ToString())
		{
		}

		public string String
		{
			get { return text; }
		}

		public int Type
		{
			get { return ValueTypes.String; }
		}

		public override string ToString()
		{
			return text;
		}
	}
}
