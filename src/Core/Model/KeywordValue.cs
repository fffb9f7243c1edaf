using System;

namespace Core.Model
{
	/// <summary>
	/// A keyword of a property; its type is the keyword's positive code.
	/// </summary>
	internal class KeywordValue : CssValue
	{
		private int code;
		private string name;

		public KeywordValue(int code, string name)
		{
			this.code = code;
			this.name = name;
		}

		public int Type
		{
			get { return code; }
		}

		public override string ToString()
		{
			return name;
		}
	}
}
