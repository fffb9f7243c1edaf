using System;
using System.Collections;
using System.IO;
using System.Text;

namespace Reader.Unicode
{
	/// <summary>
	/// Liang's hyphenation over TeX patterns, read from a pattern file in the format of the
	/// hyphen library (hyph_en_US.dic): the first line names the encoding, LEFTHYPHENMIN and
	/// RIGHTHYPHENMIN lines give how many letters stay before and go after a hyphen, each other
	/// line is a pattern such as ".ach4" (letters with the values between them; an odd value
	/// allows a hyphen there). Lines after NEXTLEVEL (compound words) are not read.
	/// </summary>
	internal class Hyphenator
	{
		private static Hashtable loaded = new Hashtable();

		private Hashtable patterns = new Hashtable();
		private int maxLength;
		private int leftMin = 2;
		private int rightMin = 3;

		private Hyphenator(string file)
		{
			Encoding encoding = Encoding.UTF8;
			using(StreamReader first = new StreamReader(file, Encoding.ASCII))
			{
				string name = first.ReadLine();
				try
				{
					if(name != null && name.Trim().Length > 0)
						encoding = Encoding.GetEncoding(name.Trim().Replace("ISO8859", "ISO-8859"));
				}
				catch(ArgumentException)
				{
				}
			}
			using(StreamReader reader = new StreamReader(file, encoding))
			{
				reader.ReadLine();
				string line;
				while((line = reader.ReadLine()) != null)
				{
					line = line.Trim();
					if(line.Length == 0 || line[0] == '%')
						continue;
					if(line == "NEXTLEVEL")
						break;
					string[] parts = line.Split(' ');
					if(parts.Length == 2 && parts[0] == "LEFTHYPHENMIN")
						leftMin = int.Parse(parts[1]);
					else if(parts.Length == 2 && parts[0] == "RIGHTHYPHENMIN")
						rightMin = int.Parse(parts[1]);
					else if(parts.Length == 1)
						AddPattern(line);
				}
			}
		}

		/// <summary>
		/// The hyphenator of the patterns for the language and country in the directory: the file
		/// hyph_language_COUNTRY.dic, else hyph_language.dic; null when there is none. Each file
		/// is read once.
		/// </summary>
		public static Hyphenator Load(string directory, string language, string country)
		{
			if(directory == null || language == null || language.Length == 0)
				return null;
			directory = directory.Replace('\\', Path.DirectorySeparatorChar);
			string[] names = { "hyph_" + language.ToLower() + "_" + (country == null ? "" : country.ToUpper()) + ".dic", "hyph_" + language.ToLower() + ".dic" };
			foreach(string name in names)
			{
				string file = Path.Combine(directory, name);
				if(!File.Exists(file))
					continue;
				lock(loaded)
				{
					Hyphenator hyphenator = (Hyphenator)loaded[file];
					if(hyphenator == null)
						loaded[file] = hyphenator = new Hyphenator(file);
					return hyphenator;
				}
			}
			return null;
		}

		public int LeftMin
		{
			get { return leftMin; }
		}

		public int RightMin
		{
			get { return rightMin; }
		}

		/// <summary>
		/// A pattern as its letters and the values before, between and after them; a part after
		/// a slash (a change of spelling at the break) is left out.
		/// </summary>
		private void AddPattern(string pattern)
		{
			int slash = pattern.IndexOf('/');
			if(slash >= 0)
				pattern = pattern.Substring(0, slash);
			StringBuilder letters = new StringBuilder();
			ArrayList values = new ArrayList();
			values.Add(0);
			foreach(char c in pattern)
			{
				if(c >= '0' && c <= '9')
					values[values.Count - 1] = c - '0';
				else
				{
					letters.Append(c);
					values.Add(0);
				}
			}
			patterns[letters.ToString()] = (int[])values.ToArray(typeof(int));
			maxLength = Math.Max(maxLength, letters.Length);
		}

		/// <summary>
		/// The places a hyphen may go in the word: for each index i in the result, the word may
		/// break before its character i. At least left letters stay before a break and right
		/// letters go after it (the patterns' own minimums where these are less).
		/// </summary>
		public ArrayList Hyphenate(string word, int left, int right)
		{
			left = Math.Max(Math.Max(left, leftMin), 1);
			right = Math.Max(right, rightMin);
			ArrayList points = new ArrayList();
			if(word.Length < left + right)
				return points;
			string text = "." + word.ToLower() + ".";
			int[] values = new int[text.Length + 1];
			for(int start = 0; start < text.Length; start++)
			{
				for(int length = 1; length <= maxLength && start + length <= text.Length; length++)
				{
					int[] pattern = (int[])patterns[text.Substring(start, length)];
					if(pattern == null)
						continue;
					for(int i = 0; i < pattern.Length; i++)
						values[start + i] = Math.Max(values[start + i], pattern[i]);
				}
			}
			// values[i + 1] stands between the word's characters i - 1 and i.
			for(int i = left; i <= word.Length - right; i++)
			{
				if(values[i + 1] % 2 == 1)
					points.Add(i);
			}
			return points;
		}
	}
}
