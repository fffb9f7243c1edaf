using System;
using System.Collections;
using System.Text;

namespace Xml.Formatting.Index.Info
{
	/// <summary>
	/// The index ranges of one index key: those begun and not yet ended (OpenRanges, by the id of
	/// their index-range-begin) and those closed, each from the page of its begin to the page of
	/// its end.
	/// </summary>
	internal class IndexRangeInfo
	{
		private Hashtable openRanges = new Hashtable();
		private ArrayList ranges = new ArrayList();

		public Hashtable OpenRanges
		{
			get { return openRanges; }
		}

		/// <summary>
		/// Closes the range begun under the id name.
		/// </summary>
		public void Add(Index begin, Index end, string name)
		{
			openRanges.Remove(name);
			ranges.Add(new int[] { begin.Page, end.Page });
		}

		/// <summary>
		/// The pages of the key in order, ranges that meet or overlap merged: "3, 5–7", a range
		/// written with the range separator and the ranges apart with the list separator.
		/// </summary>
		public string GetCitations(string listSeparator, string rangeSeparator)
		{
			ArrayList sorted = new ArrayList(ranges);
			sorted.Sort(new RangeComparer());
			StringBuilder text = new StringBuilder();
			int first = 0;
			int last = -1;
			foreach(int[] range in sorted)
			{
				if(last >= 0 && range[0] <= last + 1)
				{
					last = Math.Max(last, range[1]);
					continue;
				}
				Append(text, first, last, listSeparator, rangeSeparator);
				first = range[0];
				last = range[1];
			}
			Append(text, first, last, listSeparator, rangeSeparator);
			return text.ToString();
		}

		private static void Append(StringBuilder text, int first, int last, string listSeparator, string rangeSeparator)
		{
			if(last < 0)
				return;
			if(text.Length > 0)
				text.Append(listSeparator);
			text.Append(first);
			if(last > first)
				text.Append(rangeSeparator).Append(last);
		}

		private class RangeComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return ((int[])x)[0].CompareTo(((int[])y)[0]);
			}
		}
	}
}
