using System;
using System.Text;

namespace Core.Model
{
	/// <summary>
	/// Finds the encoding of a text from the byte order mark at its start.
	/// </summary>
	internal sealed class EncodingDetector
	{
		private EncodingDetector()
		{
		}

		/// <summary>
		/// The encoding the byte order mark names, or null when there is none; start is the index
		/// of the first byte after the mark (0 when skipMark is false).
		/// </summary>
		public static Encoding Detect(byte[] preamble, bool skipMark, out int start)
		{
			Encoding encoding = null;
			int length = 0;
			if (preamble.Length >= 4 && preamble[0] == 0xFF && preamble[1] == 0xFE && preamble[2] == 0 && preamble[3] == 0)
			{
				encoding = new UTF32Encoding(false, true);
				length = 4;
			}
			else if (preamble.Length >= 4 && preamble[0] == 0 && preamble[1] == 0 && preamble[2] == 0xFE && preamble[3] == 0xFF)
			{
				encoding = new UTF32Encoding(true, true);
				length = 4;
			}
			else if (preamble.Length >= 3 && preamble[0] == 0xEF && preamble[1] == 0xBB && preamble[2] == 0xBF)
			{
				encoding = Encoding.UTF8;
				length = 3;
			}
			else if (preamble.Length >= 2 && preamble[0] == 0xFF && preamble[1] == 0xFE)
			{
				encoding = Encoding.Unicode;
				length = 2;
			}
			else if (preamble.Length >= 2 && preamble[0] == 0xFE && preamble[1] == 0xFF)
			{
				encoding = Encoding.BigEndianUnicode;
				length = 2;
			}
			start = skipMark ? length : 0;
			return encoding;
		}
	}
}
