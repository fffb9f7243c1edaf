using System;
using System.Text;
using Publishing;
using Reader.Collections;

namespace App.Core
{
	/// <summary>
	/// Immutable style text with value equality, so it can key a Hashtable. Reading past the end
	/// gives '\0', and the Skip and Parse methods move a cursor over the text.
	/// </summary>
	internal sealed class CssString
	{
		private readonly string text;

		public CssString(string text)
		{
			this.text = text == null ? string.Empty : text;
		}

		public static explicit operator CssString(string text)
		{
			return text == null ? null : new CssString(text);
		}

		public static bool IsNullOrEmpty(CssString value)
		{
			return ReferenceEquals(value, null) || value.text.Length == 0;
		}

		public int Length
		{
			get { return text.Length; }
		}

		public char this[int index]
		{
			get { return index >= 0 && index < text.Length ? text[index] : '\0'; }
		}

		public override string ToString()
		{
			return text;
		}

		public override bool Equals(object obj)
		{
			CssString other = obj as CssString;
			return !ReferenceEquals(other, null) && other.text == text;
		}

		public override int GetHashCode()
		{
			return text.GetHashCode();
		}

		public CssString Trim()
		{
			return new CssString(text.Trim());
		}

		public CssString Substring(int start, int length)
		{
			if (start >= text.Length)
			{
				return new CssString(string.Empty);
			}
			return new CssString(text.Substring(start, Math.Min(length, text.Length - start)));
		}

		public int IndexOf(char c, int start)
		{
			return start >= text.Length ? -1 : text.IndexOf(c, start);
		}

		/// <summary>
		/// Moves the cursor past white space; true while text remains.
		/// </summary>
		public bool SkipWhiteSpace(ref int position)
		{
			while (position < text.Length && char.IsWhiteSpace(text[position]))
			{
				position++;
			}
			return position < text.Length;
		}

		/// <summary>
		/// Skips white space, then the separator if it is there (it is optional); true while text
		/// remains after it.
		/// </summary>
		public bool SkipChar(char separator, ref int position)
		{
			if (SkipWhiteSpace(ref position) && text[position] == separator)
			{
				position++;
			}
			return SkipWhiteSpace(ref position);
		}

		/// <summary>
		/// Skips white space and a sign; gives where the number starts.
		/// </summary>
		private int StartNumber(ref int k)
		{
			SkipWhiteSpace(ref k);
			int start = k;
			if (this[k] == '+' || this[k] == '-')
			{
				k++;
			}
			return start;
		}

		private int SkipDigits(ref int k)
		{
			int digits = 0;
			while (char.IsDigit(this[k]))
			{
				k++;
				digits++;
			}
			return digits;
		}

		/// <summary>
		/// Reads an optionally signed decimal number. The cursor stays put when there is none.
		/// </summary>
		public bool ParseNumber(ref int position, out double number)
		{
			number = 0;
			int k = position;
			int start = StartNumber(ref k);
			int digits = SkipDigits(ref k);
			if (this[k] == '.' && char.IsDigit(this[k + 1]))
			{
				k++;
				digits += SkipDigits(ref k);
			}
			if (digits == 0)
			{
				return false;
			}
			number = double.Parse(text.Substring(start, k - start), System.Globalization.CultureInfo.InvariantCulture);
			position = k;
			return true;
		}

		public bool ParseInteger(ref int position, out int number)
		{
			number = 0;
			int k = position;
			int start = StartNumber(ref k);
			if (SkipDigits(ref k) == 0 || !int.TryParse(text.Substring(start, k - start), System.Globalization.NumberStyles.AllowLeadingSign, System.Globalization.CultureInfo.InvariantCulture, out number))
			{
				return false;
			}
			position = k;
			return true;
		}

		/// <summary>
		/// Reads one hexadecimal digit; -1, with the cursor unmoved, when there is none.
		/// </summary>
		public int ReadHexDigit(ref int position)
		{
			char c = this[position];
			int value;
			if (c >= '0' && c <= '9')
			{
				value = c - '0';
			}
			else if (c >= 'a' && c <= 'f')
			{
				value = c - 'a' + 10;
			}
			else if (c >= 'A' && c <= 'F')
			{
				value = c - 'A' + 10;
			}
			else
			{
				return -1;
			}
			position++;
			return value;
		}

		/// <summary>
		/// Length of the value token at the position: it ends at white space, a separator, a
		/// bracket or a quote.
		/// </summary>
		public int GetTokenLength(int position)
		{
			int k = position;
			while (k < text.Length)
			{
				char c = text[k];
				if (char.IsWhiteSpace(c) || c == ',' || c == '/' || c == '(' || c == ')' || c == ';' || c == '"' || c == '\'')
				{
					break;
				}
				k++;
			}
			return k - position;
		}

		/// <summary>
		/// Length of the quoted text that opens at the position, both quotes included; an
		/// unclosed quote runs to the end.
		/// </summary>
		public int GetQuotedLength(char quote, int position)
		{
			int end = IndexOf(quote, position + 1);
			return (end < 0 ? text.Length : end + 1) - position;
		}

		/// <summary>
		/// Length of the name (letters, digits, '-', '_', '.') at the position.
		/// </summary>
		public int GetNameLength(int position)
		{
			int k = position;
			while (k < text.Length && (char.IsLetterOrDigit(text[k]) || text[k] == '-' || text[k] == '_' || text[k] == '.'))
			{
				k++;
			}
			return k - position;
		}

		/// <summary>
		/// The keyword the slice names, or a tag of code 0 when the table does not hold it.
		/// </summary>
		public Tag Lookup(KeywordTable table, int start, int length)
		{
			return table.Lookup(Substring(start, length).text);
		}

		/// <summary>
		/// The keyword the slice names; a name the table does not hold yet is added to it.
		/// </summary>
		public Tag GetTag(KeywordTable table, int start, int length)
		{
			return table[Substring(start, length).text];
		}
	}
}
