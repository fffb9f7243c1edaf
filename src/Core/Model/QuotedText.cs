using System;
using App.Core;

namespace Core.Model
{
	//**********************************************************************
	/// <summary>
	/// La classe QuotedText
	/// </summary>
	//**********************************************************************
	internal class QuotedText: CssValue
	{
		//******************************************************************
		private string text;
		private bool quoted;
		public QuotedText(string text, bool quoted)
		{
			this.text = text;
			this.quoted = quoted;
		}
		/// <summary>
		/// Text given alone is treated as unquoted.
		/// </summary>
		public QuotedText(string text) : this(text, false)
		{
		}
		/// <summary>Initializes a new instance of the QuotedText class</summary>
		public QuotedText(CssString value) : this(value.ToString())
		{
		}
		public string String
		{
			get { return text; }
		}
		public bool IsQuoted
		{
			get { return quoted; }
		}
		/// <summary>
		/// Quotes are not added back, so quoted and unquoted values print alike.
		/// </summary>
		public override string ToString()
		{
			// Should always return the same thing
			return text;
		}
		public override bool Equals(object obj)
		{
			QuotedText other = obj as QuotedText;
			return other != null && text.Equals(other.text) && quoted.Equals(other.quoted);
		}
		/// <summary>
		/// Quoting is left out of the hash; equal values always share text, so the hash stays
		/// consistent with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			// Hash on the string content
			return text.GetHashCode();
		}
		public int Type
		{
			get { return -4; }
		}
	}
}
