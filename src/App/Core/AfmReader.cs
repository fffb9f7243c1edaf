using System;
using System.IO;
using System.Text;
using System.Globalization;

namespace App.Core
{
	/// <summary>
	/// Splits an .afm stream into blank-separated tokens: integers come back as long, reals as
	/// double, anything else as string.
	/// </summary>
	internal class AfmReader
	{
		public enum TokenKind
		{
			Integer,
			Real,
			Name,
			End
		}

		private Stream stream;

		public AfmReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Moves past the next token equal to keyword. Returns false at the end of the stream.
		/// </summary>
		public bool FindKeyword(string keyword)
		{
			string token;
			while ((token = ReadWord()) != null)
			{
				if (token == keyword)
					return true;
			}
			return false;
		}

		public TokenKind ReadToken(ref object value)
		{
			string token = ReadWord();
			long integer;
			double real;
			if (token == null)
			{
				value = "";
				return TokenKind.End;
			}
			if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out integer))
			{
				value = integer;
				return TokenKind.Integer;
			}
			if (double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
			{
				value = real;
				return TokenKind.Real;
			}
			value = token;
			return TokenKind.Name;
		}

		private string ReadWord()
		{
			StringBuilder word = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0)
			{
				if (b > 32)
					word.Append((char)b);
				else if (word.Length > 0)
					break;
			}
			return word.Length > 0 ? word.ToString() : null;
		}
	}
}
