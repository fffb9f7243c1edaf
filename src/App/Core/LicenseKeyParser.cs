using System;
using System.Collections;
using System.Text;

namespace App.Core {
	/// <summary>
	/// Turns key text into the numbers the licence calls take.
	/// </summary>
	internal sealed class LicenseKeyParser {
		private LicenseKeyParser() {
		}

		/// <summary>
		/// Reads a key written as hexadecimal groups separated by '-', '.' or blanks. A null key,
		/// or one with a group that is not hexadecimal, gives no numbers.
		/// </summary>
		public static uint[] Parse(string key) {
			ArrayList words = new ArrayList();
			if (key != null) {
				foreach (string group in key.Split('-', '.', ' ')) {
					if (group.Length == 0) {
						continue;
					}
					uint word;
					if (!UInt32.TryParse(group, System.Globalization.NumberStyles.AllowHexSpecifier, null, out word)) {
						return new uint[0];
					}
					words.Add(word);
				}
			}
			return (uint[])words.ToArray(typeof(uint));
		}

		public static byte[] GetAsciiBytes(string text) {
			return Encoding.ASCII.GetBytes(text);
		}
	}
}
